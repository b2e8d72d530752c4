/*
 * Shows the onboarding screen and, if a username is saved in Preferences, logs in again with the
 * stored credentials. On success it pushes a home page picked by the saved role; on failure it
 * shows a message overlay and pushes the login page.
 */
using maui_welletia.Models;
using System;
using UIMock.Services;

namespace UIMock
{
    public partial class OnboardingPage : ContentPage
    {
        private readonly ILogin _Login = new LoginService();
        private string _deviceToken;
        public OnboardingPage()
        {
            // LoginOnToken is async void, so the constructor does not wait for it and goes on to
            // InitializeComponent while the login is in progress.
            if (Preferences.ContainsKey("username"))
            {
                LoginOnToken();
            }
            InitializeComponent();
            BindingContext = new OnboardingPageViewModel();
        }


        public void showpopup(string message)
        {
            lblMessageText.Text = message;
            messageOverlay.IsVisible = true;
        }

        private void OnMessageOverlayDismiss(object sender, EventArgs e)
        {
            messageOverlay.IsVisible = false;
        }

        private async void LoginOnToken()
        { 

            string UserName = Preferences.Get("username", "DefaultValue");
            string Password = await SecureStorage.Default.GetAsync("password") ?? "DefaultValue";
            string Roleid = Preferences.Get("roleid", "DefaultValue");
            // A returned username of "NA" means the login failed.
            UIMock.Models.UserInfo logindata = await _Login.Login(UserName, Password, "NA");
            if (logindata.username != "NA")
            {
                Session.Registration = UserName;
                // Only a saved role of "5" opens HomePage; any other role, including the
                // "DefaultValue" used when none is saved, opens StaffHomePage.
                if (Roleid == "5")
                {
                    await Navigation.PushAsync(new HomePage());
                }
                else
                {
                    await Navigation.PushAsync(new StaffHomePage());

                }

            }
            else
            {

                // The overlay is shown on this page before the login page is pushed on top of it.
                showpopup("Please Login Again");
                await Navigation.PushAsync(new LoginPage());

            }

        }
    }
}
