using maui_welletia.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace maui_welletia.Services.HolidayList
{
    class HolidayService : IHoliday
    {
        public async Task<List<Holidays>> GetHolidays()
        {
            // Create an instance of HttpClient  
            using HttpClient client = new HttpClient();
            var url = helpers.AppSettings.ApiUrl + "WelleTiaStudents/GetSchoolHolidays";
            client.BaseAddress = new Uri(url);

            // Define the API endpoint  
            string apiUrl = "";

            // Send a GET request to the API  
            using HttpResponseMessage response = await client.GetAsync(apiUrl);
            // Check if the response is successful  
            if (response.IsSuccessStatusCode)
            {
                var rtndata = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<List<Holidays>>(rtndata);
            }
            return null;
        }
    }
}
