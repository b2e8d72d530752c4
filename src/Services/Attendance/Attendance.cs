using maui_welletia.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace maui_welletia.Services.Attendance
{
    class Attendance : IAttendance
    {
        public async Task<List<AttDetails>> GetAttDetails(string mth)
        {
            // Create an instance of HttpClient  
            using HttpClient client = new HttpClient();
            var url = helpers.AppSettings.ApiUrl + "WelleTiaStudents/AttendanceDetails";
            client.BaseAddress = new Uri(url);

            // Serialize the request data to JSON  
            var registerData = new { Z_RegNo = Session.Registration, Class = mth };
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
                return JsonConvert.DeserializeObject<List<AttDetails>>(rtndata);
            }
            return null;
        }
       public async Task<List<AttMonths>> GetAttMonths()
        {
            // Create an instance of HttpClient  
            using HttpClient client = new HttpClient();
            var url = helpers.AppSettings.ApiUrl + "WelleTiaStudents/AttendanceMonths";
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
                return JsonConvert.DeserializeObject<List<AttMonths>>(rtndata);
            }
            return null;
        }
    }
}
