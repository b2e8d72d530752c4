using maui_welletia.Models;
using maui_welletia.Services.HomePage;
using Microsoft.Maui.Storage;
using Syncfusion.Maui.PullToRefresh;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text.Json;

namespace UIMock
{
    public partial class HomePage : ContentPage
    {
        string appurl = "";

        public HomePage()
        {
            InitializeComponent();
            getuserdetails();
        }

        private async void getuserdetails()
        {
            IUserProfile userProfile = new UserProfile();
            var profile = await userProfile.GetUserProfile();
            if (profile == null)
                return;

            lblName.Text = profile.CandidateName;
            lblClass.Text = "Class: " + profile.Class + " - " + profile.Section;
            lblRollNo.Text = "Roll No: " + profile.RollNo;
            lblFatherName.Text = "Father: " + profile.FatherName;

            if (profile.Appversion != App.AppVersion)
            {
                appurl = profile.AppUrl;
                updateOverlay.IsVisible = true;
            }
        }

        private async void DownloadApk_Clicked(object sender, EventArgs e)
        {
            updateOverlay.IsVisible = false;

            // Open URL
            if (!string.IsNullOrEmpty(appurl))
            {
                try
                {
                    await Launcher.OpenAsync(appurl);
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", "Cannot download APK: " + ex.Message, "OK");
                }
            }
        }

        private void OnUpdateOverlayDismiss(object sender, EventArgs e)
        {
            updateOverlay.IsVisible = false;
        }

        private void PullToRefresh_Refreshing(object sender, EventArgs e)
        {
            pullToRefresh.IsRefreshing = true;
            getuserdetails();
            pullToRefresh.IsRefreshing = false;
        }

        private void ViewAttendanceDetails(object sender, TappedEventArgs e)
        {
            Navigation.PushAsync(new maui_welletia.Views.holidaysList());
        }

        private void ViewAtt(object sender, TappedEventArgs e)
        {
            Navigation.PushAsync(new maui_welletia.Views.StudentAttendance());
        }
        private void mymessages(object sender, TappedEventArgs e)
        {
            Navigation.PushAsync(new maui_welletia.Views.StudentMessages());
        }
        private void myContent(object sender, TappedEventArgs e)
        {

#if !WINDOWS
            Navigation.PushAsync(new maui_welletia.Views.StuEcontent());
#else
            Navigation.PushAsync(new maui_welletia.Views.StuEcontentWeb());
#endif


        }
        private void ViewResult(object sender, TappedEventArgs e)
        {
            Navigation.PushAsync(new maui_welletia.Views.ResultMaster());
        }
        private void ViewFee(object sender, TappedEventArgs e)
        {
            Navigation.PushAsync(new maui_welletia.Views.FeeDashboardPage());
        }
        private void ViewTransport(object sender, TappedEventArgs e)
        {
            Navigation.PushAsync(new maui_welletia.Views.StuTransport());
        }

        private void ViewTest(object sender, TappedEventArgs e)
        {
            Navigation.PushAsync(new maui_welletia.Views.TestMarks());
        }
        private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            logoutOverlay.IsVisible = true;
        }


        private void OnLogoutOverlayDismiss(object sender, TappedEventArgs e)
        {
            logoutOverlay.IsVisible = false;
        }

        private void OnLogoutCancel(object sender, EventArgs e)
        {
            logoutOverlay.IsVisible = false;
        }

        private async void OnLogoutConfirm(object sender, EventArgs e)
        {
            logoutOverlay.IsVisible = false;

            SecureStorage.Default.Remove("username");
            SecureStorage.Default.Remove("password");
            SecureStorage.Default.Remove("roleid");
            Preferences.Remove("username");
            Preferences.Remove("password");
            Preferences.Remove("roleid");

            Application.Current.Quit();
        }
        protected override bool OnBackButtonPressed()
        {
            logoutOverlay.IsVisible = true;
            return true;
        }

        private void changepwd(object sender, TappedEventArgs e)
        {
            Navigation.PushAsync(new maui_welletia.Views.ChangePassword());
        }

        private void OnProfileTapped(object sender, TappedEventArgs e)
        {
            themeSwitch.IsToggled = Application.Current?.RequestedTheme == AppTheme.Dark;
            profileOverlay.IsVisible = true;
        }

        private void OnThemeSwitchToggled(object sender, ToggledEventArgs e)
        {
            // Switch ON → Dark mode, OFF → Light mode
            App.SetTheme(e.Value ? AppTheme.Dark : AppTheme.Light);
        }
        private void OnProfileOverlayDismiss(object sender, TappedEventArgs e)
        {
            profileOverlay.IsVisible = false;
        }

        private void OnProfileChangePassword(object sender, TappedEventArgs e)
        {
            profileOverlay.IsVisible = false;
            Navigation.PushAsync(new maui_welletia.Views.ChangePassword());
        }
        private void OnProfileLogout(object sender, TappedEventArgs e)
        {
            profileOverlay.IsVisible = false;
            TapGestureRecognizer_Tapped(sender, e);
        }
    }
}
