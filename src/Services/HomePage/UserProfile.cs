using maui_welletia.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UIMock.Models;

namespace maui_welletia.Services.HomePage
{
    public class UserProfile : IUserProfile
    {
        public async Task<StuProfile> GetUserProfile()
        {
            // Create an instance of HttpClient  
            using HttpClient client = new HttpClient();
            var url = helpers.AppSettings.ApiUrl + "WelleTiaStudents/StudentsProfile";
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
                var userprofdata = JsonConvert.DeserializeObject<List<StuProfile>>(rtndata);
                return await Task.FromResult(userprofdata.FirstOrDefault() ?? new StuProfile());
            }
            return null;
        }
    }
}
