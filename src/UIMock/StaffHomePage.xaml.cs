/*
 * A home page that loads the user's profile and then their class list from the API, using
 * Session.Registration in each request. This runs when the page is constructed and again on each
 * pull-to-refresh. The profile reply sets the displayed name and, when the version differs, stores
 * a download URL in appurl and shows an update overlay. Tapping a class saves it in _selectedClass
 * and opens a menu whose attendance entry opens MarkAttendancePage for that class. The remaining
 * handlers show or hide overlays or push other pages, and confirming logout clears stored
 * credentials and quits the app.
 */
using Syncfusion.Maui.PullToRefresh;
using maui_welletia.Models;

namespace UIMock
{
    public partial class StaffHomePage : ContentPage
    {
        /// <summary>
        /// Set only by OnClassMenuTapped and read by OnMarkAttendanceTapped. It stays null until a
        /// class is tapped, and in that case the attendance entry does nothing.
        /// </summary>
        private maui_welletia.Models.StaffClassDetail _selectedClass;

        /// <summary>
        /// Stays empty until a profile reports a version different from App.AppVersion, and
        /// DownloadApk_Clicked opens it only when it is non-empty.
        /// </summary>
        string appurl = "";

        public StaffHomePage()
        {
            InitializeComponent();

            pullToRefresh.Refreshing += PullToRefresh_Refreshing;
            // A constructor cannot await, so the load is started without waiting and the page
            // appears before any data arrives. Both loads catch their own exceptions.
            _ = LoadData();
        }

        private async Task LoadData()
        {
            // The two loads run one after the other. Each turns the loader on and off, so it hides
            // briefly between them.
            await LoadProfile();
            await LoadClasses();
        }
        private async Task LoadProfile()
        {
            try
            {
                ShowLoader(true);

                using var httpClient = new HttpClient();
                string apiUrl = maui_welletia.helpers.AppSettings.ApiUrl + "WelleTiaStudents/StudentsProfile";
                // BaseAddress holds the full endpoint, so PostAsync("") posts to exactly that URL.
                httpClient.BaseAddress = new Uri(apiUrl);

                // Sends the registration in both fields, whereas LoadClasses sends an empty
                // Reglogindo.
                var login = new
                {
                    Reglogno = Session.Registration,
                    Reglogindo = Session.Registration
                };

                var content = new StringContent(
                    Newtonsoft.Json.JsonConvert.SerializeObject(login),
                    System.Text.Encoding.UTF8,
                    "application/json"
                );

                using var response = await httpClient.PostAsync("", content);

                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    // The reply is read as a JSON array and only its first element is used. An
                    // empty or null array gives a null profile, and the name and overlay are then
                    // left unchanged.
                    var profile = Newtonsoft.Json.JsonConvert.DeserializeObject<List<UIMock.Models.StuProfile>>(json)?.FirstOrDefault();
                    if (profile != null)
                    {
                        // Strips the literal "( Sibling )" marker from the displayed name.
                        staffName.Text = profile.CandidateName?.Replace("( Sibling )", "");
                    }

                    // Any difference counts, not only a newer version: a server value of "1.2"
                    // against an app value of "1.3" still shows the overlay.
                    if (profile?.Appversion != null && profile.Appversion != App.AppVersion)
                    {
                        appurl = profile.AppUrl.ToString();
                        updateOverlay.IsVisible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors appear in the in-page message overlay. A non-success status code shows
                // nothing.
                showpopup(ex.Message);
            }
            finally
            {
                ShowLoader(false);
            }
        }

        private void OnUpdateOverlayDismiss(object sender, EventArgs e)
        {
            updateOverlay.IsVisible = false;
        }

        private async void DownloadApk_Clicked(object sender, EventArgs e)
        {
            // The overlay is closed before launching, so it is gone even if opening the URL fails.
            updateOverlay.IsVisible = false;

            if (!string.IsNullOrEmpty(appurl))
            {
                
                try
                {
                    // Normal behavior: Open web download
                    await Launcher.Default.OpenAsync(appurl);
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", "Cannot download APK: " + ex.Message, "OK");
                }
            }
        }


        private async Task LoadClasses()
        {
            try
            {
                ShowLoader(true);

                using (var client = new HttpClient())
                {
                    var loginData = new
                    {
                        Reglogno = Session.Registration,
                        Reglogindo = ""
                    };

                    var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(loginData), System.Text.Encoding.UTF8, "application/json");

                    // Here the full URL is passed directly rather than through BaseAddress.
                    var response = await client.PostAsync(maui_welletia.helpers.AppSettings.ApiUrl + "WelleTiaStudents/getUserClassDetails", content);

                    if (response.IsSuccessStatusCode)
                    {
                        // Items whose Class equals "All Classes" in any letter case are dropped. A
                        // null deserialization leaves classList null, which empties the
                        // CollectionView.
                        var json = await response.Content.ReadAsStringAsync();
                        // Deserialize to list of StaffClassDetail
                        var classList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<StaffClassDetail>>(json)
                            ?.Where(c => !string.Equals(c.Class, "All Classes", StringComparison.OrdinalIgnoreCase))
                            .ToList();

                        // Bind the list to CollectionView
                        classesCollection.ItemsSource = classList;
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike LoadProfile, failures here use a system alert instead of the message
                // overlay.
                await DisplayAlert("Error", ex.Message, "OK");
            }
            finally
            {
                ShowLoader(false);
            }
        }

        private void OnClassMenuTapped(object sender, TappedEventArgs e)
        {
            // A tap whose parameter is null or not a StaffClassDetail is ignored, and the menu
            // stays closed.
            var stdClass = e.Parameter as StaffClassDetail;
            if (stdClass != null)
            {
                _selectedClass = stdClass;
                lblMenuClassName.Text = stdClass.Class;
                lblMenuSection.Text = "Section: " + stdClass.Section;
                classMenuOverlay.IsVisible = true;
            }
        }

        private void OnClassMenuDismiss(object sender, TappedEventArgs e)
        {
            classMenuOverlay.IsVisible = false;
        }

        private async void OnMarkAttendanceTapped(object sender, TappedEventArgs e)
        {
            classMenuOverlay.IsVisible = false;
            if (_selectedClass != null)
            {
                // Passes the stored Id, Class and Section taken from the last tapped class.
                await Navigation.PushAsync(new maui_welletia.Views.MarkAttendancePage(_selectedClass.Id, _selectedClass.Class, _selectedClass.Section));
            }
        }

        private void ShowLoader(bool show)
        {
            // Show a loading indicator or overlay while async operation runs
            LoaderOverlay.IsVisible = show;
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

        private async void PullToRefresh_Refreshing(object sender, EventArgs e)
        {
            // The refresh indicator stays on until both loads finish. The loader overlay also
            // shows during each load.
            pullToRefresh.IsRefreshing = true;
            await LoadData();
            pullToRefresh.IsRefreshing = false;
        }

        private void mymessages(object sender, TappedEventArgs e)
        {
            // The push is not awaited, so the handler returns before navigation completes.
            Navigation.PushAsync(new maui_welletia.Views.StudentMessages());
        }
        private void ViewHolidays(object sender, TappedEventArgs e)
        {
            Navigation.PushAsync(new maui_welletia.Views.holidaysList());
        }

        private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            logoutOverlay.IsVisible = true;
        }

        private void OnLogoutOverlayDismiss(object sender, TappedEventArgs e)
        {
            logoutOverlay.IsVisible = false; // Tapping outside dismisses
        }

        private void OnLogoutCancel(object sender, EventArgs e)
        {
            logoutOverlay.IsVisible = false; // "Cancel" just closes the dialog
        }

        private async void OnLogoutConfirm(object sender, EventArgs e)
        {
            logoutOverlay.IsVisible = false;

            // Clear session/secure storage
            Microsoft.Maui.Storage.SecureStorage.Default.Remove("username");
            Microsoft.Maui.Storage.SecureStorage.Default.Remove("password");
            Microsoft.Maui.Storage.SecureStorage.Default.Remove("roleid");
            // The same three keys are removed from Preferences as well as SecureStorage, so values
            // kept in either store are cleared.
            Microsoft.Maui.Storage.Preferences.Remove("username");
            Microsoft.Maui.Storage.Preferences.Remove("password");
            Microsoft.Maui.Storage.Preferences.Remove("roleid");

            // Close the app
            Microsoft.Maui.Controls.Application.Current.Quit();
        }

        /// <summary>
        /// Returning true suppresses the default back navigation, so the back button cannot pop
        /// this page and only opens the logout dialog.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Always show the logout dialog when back is pressed
            logoutOverlay.IsVisible = true;

            // Prevent default back navigation
            return true;
        }

        private void changepwd(object sender, TappedEventArgs e)
        {
            Navigation.PushAsync(new maui_welletia.Views.ChangePassword());
        }

        private void OnProfileTapped(object sender, TappedEventArgs e)
        {
            // Setting the switch to match the current theme may raise OnThemeSwitchToggled, which
            // then reapplies the theme already in effect.
            themeSwitch.IsToggled = Application.Current?.RequestedTheme == AppTheme.Dark;
            profileOverlay.IsVisible = true;
        }

        private void OnThemeSwitchToggled(object sender, ToggledEventArgs e)
        {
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
            // Reuses the logout tap handler so that logout from the profile menu still goes
            // through the confirmation dialog.
            TapGestureRecognizer_Tapped(sender, e);
        }
    }
}
