/*
 * Posts user name, password and token as JSON to the login endpoint under AppSettings.ApiUrl. A
 * success status is deserialized into UserInfo with Newtonsoft.Json, and any other status gives
 * null.
 */
using maui_welletia.helpers;
using Newtonsoft.Json;
using System.Text;
using UIMock.Models;

namespace UIMock.Services
{
    public class LoginService : ILogin
    {
        public async Task<UserInfo> Login(string username, string password, string token)
        {
            using HttpClient client = new HttpClient();
            // ApiUrl is joined by plain concatenation, so it needs a trailing slash. PostAsync's
            // empty relative URI then posts to this address itself.
            client.BaseAddress = new Uri(AppSettings.ApiUrl + "WelleTiaStudents/UserLogin");

            // The anonymous property names user, password and token become the JSON keys.
            var loginData = new { user = username, password = password, token = token };
            var content = new StringContent(JsonConvert.SerializeObject(loginData), Encoding.UTF8, "application/json");

            using HttpResponseMessage response = await client.PostAsync("", content);
            if (response.IsSuccessStatusCode)
            {
                var rtndata = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<UserInfo>(rtndata);
            }
            return null;
        }
    }
}
