using maui_welletia.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace maui_welletia.Services.Messages
{
    public class StuMessages : IMessages
    {
        public async Task<List<Econtent>> GetStuEContent()
        {
            // Create an instance of HttpClient  
            using HttpClient client = new HttpClient();
            var url = helpers.AppSettings.ApiUrl + "WelleTiaStudents/getAssignmentsEContent";
            client.BaseAddress = new Uri(url);

            // Serialize the request data to JSON  
            var registerData = new { Z_RegNo = Session.Registration, Class = "" };
            var jsonContent = JsonConvert.SerializeObject(registerData);
            var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

            // Define the API endpoint  
            string apiUrl = "";

            // Send a POST request to the API  
            using HttpResponseMessage response = await client.PostAsync(apiUrl, content);
            // Check if the response is successful  
            if (response.IsSuccessStatusCode)
            {
                var rtndata = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<List<Econtent>>(rtndata);
            }
            return null;
        }
        public async Task<List<EMessages>> GetStuMessages()
        {
            // Create an instance of HttpClient  
            using HttpClient client = new HttpClient();
            var url = helpers.AppSettings.ApiUrl + "WelleTiaStudents/MessageDetails";
            client.BaseAddress = new Uri(url);

            // Serialize the request data to JSON  
            var registerData = new { Z_RegNo = Session.Registration, Class = "" };
            var jsonContent = JsonConvert.SerializeObject(registerData);
            var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

            // Define the API endpoint  
            string apiUrl = "";

            // Send a POST request to the API  
            using HttpResponseMessage response = await client.PostAsync(apiUrl, content);
            // Check if the response is successful  
            if (response.IsSuccessStatusCode)
            {
                var rtndata = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<List<EMessages>>(rtndata);
            }
            return null;
        }
        public async Task<List<EResult>> GetStuResult()
        {
            // Create an instance of HttpClient  
            using HttpClient client = new HttpClient();
            var url = helpers.AppSettings.ApiUrl + "WelleTiaStudents/ResultMaster";
            client.BaseAddress = new Uri(url);

            // Serialize the request data to JSON  
            var registerData = new { Z_RegNo = Session.Registration, Class = "" };
            var jsonContent = JsonConvert.SerializeObject(registerData);
            var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

            // Define the API endpoint  
            string apiUrl = "";

            // Send a POST request to the API  
            using HttpResponseMessage response = await client.PostAsync(apiUrl, content);
            // Check if the response is successful  
            if (response.IsSuccessStatusCode)
            {
                var rtndata = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<List<EResult>>(rtndata);
            }
            return null;
        }
        public async Task<List<EResultDetails>> GetStuResultDetails(string rid,string cid)
        {
            // Create an instance of HttpClient  
            using HttpClient client = new HttpClient();
            var url = helpers.AppSettings.ApiUrl + "WelleTiaStudents/ResultMasterDetails";
            client.BaseAddress = new Uri(url);

            // Serialize the request data to JSON  
            var registerData = new { z_regno = Session.Registration, rid = rid,cid = cid };
            var jsonContent = JsonConvert.SerializeObject(registerData);
            var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

            // Define the API endpoint  
            string apiUrl = "";

            // Send a POST request to the API  
            using HttpResponseMessage response = await client.PostAsync(apiUrl, content);
            // Check if the response is successful  
            if (response.IsSuccessStatusCode)
            {
                var rtndata = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<List<EResultDetails>>(rtndata);
            }
            return null;
        }
        public async Task<List<TransportDetails>> Gettransportdetails()
        {
            // Create an instance of HttpClient  
            using HttpClient client = new HttpClient();
            var url = helpers.AppSettings.ApiUrl + "WelleTiaStudents/getTransportdetails";
            client.BaseAddress = new Uri(url);

            // Serialize the request data to JSON  
            var registerData = new { Z_RegNo = Session.Registration, Class = "" };
            var jsonContent = JsonConvert.SerializeObject(registerData);
            var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

            // Define the API endpoint  
            string apiUrl = "";

            // Send a POST request to the API  
            using HttpResponseMessage response = await client.PostAsync(apiUrl, content);
            // Check if the response is successful  
            if (response.IsSuccessStatusCode)
            {
                var rtndata = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<List<TransportDetails>>(rtndata);
            }
            return null;
        }
        public async Task<List<feesDetails>> Getfeedetails()
        {
            // Create an instance of HttpClient  
            using HttpClient client = new HttpClient();
            var url = helpers.AppSettings.ApiUrl + "WelleTiaStudents/getFeePaymentDetails";
            client.BaseAddress = new Uri(url);

            // Serialize the request data to JSON  
            var registerData = new { Z_RegNo = Session.Registration, Class = "" };
            var jsonContent = JsonConvert.SerializeObject(registerData);
            var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

            // Define the API endpoint  
            string apiUrl = "";

            // Send a POST request to the API  
            using HttpResponseMessage response = await client.PostAsync(apiUrl, content);
            // Check if the response is successful  
            if (response.IsSuccessStatusCode)
            {
                var rtndata = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<List<feesDetails>>(rtndata);
            }
            return null;
        }
        public async Task<List<TestDetails>> TestDetailsData()
        {
            // Create an instance of HttpClient  
            using HttpClient client = new HttpClient();
            var url = helpers.AppSettings.ApiUrl + "WelleTiaStudents/CADetails";
            client.BaseAddress = new Uri(url);

            // Serialize the request data to JSON  
            var registerData = new { Z_RegNo = Session.Registration, Class = "" };
            var jsonContent = JsonConvert.SerializeObject(registerData);
            var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

            // Define the API endpoint  
            string apiUrl = "";

            // Send a POST request to the API  
            using HttpResponseMessage response = await client.PostAsync(apiUrl, content);
            // Check if the response is successful  
            if (response.IsSuccessStatusCode)
            {
                var rtndata = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<List<TestDetails>>(rtndata);
            }
            return null;
        }
        public async Task<string> Changepassword(string old , string newpass)
        {
            // Create an instance of HttpClient  
            using HttpClient client = new HttpClient();
            var url = helpers.AppSettings.ApiUrl + "WelleTiaStudents/WelleTiaChangePwd";
            client.BaseAddress = new Uri(url);

            // Serialize the request data to JSON  
            var registerData = new { s_RegNo = Session.Registration, Oldpwd = old , Newpwd = newpass };
            var jsonContent = JsonConvert.SerializeObject(registerData);
            var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

            // Define the API endpoint  
            string apiUrl = "";

            // Send a POST request to the API  
            using HttpResponseMessage response = await client.PostAsync(apiUrl, content);
            // Check if the response is successful  
            if (response.IsSuccessStatusCode)
            {
                var rtndata = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<string>(rtndata);
            }
            return null;
        }

       

    }
}
