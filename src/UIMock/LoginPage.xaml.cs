/*
 * Code-behind for the login page. It checks that the username and password fields are not blank,
 * then sends them with the session value to the login service. On success it stores the username
 * in Preferences and the password in SecureStorage, then opens a home page chosen by role. A
 * result whose username is "NA" counts as a failed login and shows the message overlay. The busy
 * overlay shows during the call and is hidden on both outcomes.
 */
using Syncfusion.Maui.Core;
using UIMock.Models;
using UIMock.Services;

namespace UIMock;

public partial class LoginPage : ContentPage
{
    private readonly ILogin _Login = new LoginService();

    public LoginPage()
    {
        InitializeComponent();
        BindingContext = new LoginPageViewModel();
    }

    public void showpopup(string message)
    {
        lblMessageText.Text = message;
        messageOverlay.IsVisible = true;
    }

    private void OnMessageOverlayDismiss(object? sender, EventArgs e)
    {
        messageOverlay.IsVisible = false;
    }

    /// <summary>
    /// Both fields are always checked, so both errors can show together. The errors are hidden
    /// first so earlier messages clear.
    /// </summary>
    private bool ValidateLoginFields()
    {
        bool isValid = true;
        
        lblUserNameError.IsVisible = false;
        lblPasswordError.IsVisible = false;

        string username = UserName.Text?.Trim() ?? string.Empty;
        string password = this.password.Text?.Trim() ?? string.Empty;

        if (string.IsNullOrWhiteSpace(username))
        {
            lblUserNameError.Text = "Username is required";
            lblUserNameError.IsVisible = true;
            isValid = false;
        }

        if (string.IsNullOrWhiteSpace(password))
        {
            lblPasswordError.Text = "Password is required";
            lblPasswordError.IsVisible = true;
            isValid = false;
        }

        return isValid;
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        if (!ValidateLoginFields())
            return;

        // Show busy overlay
        BusyOverlay.IsVisible = true;

        // The raw field text is sent. Validation only ensured that each trimmed value is
        // non-blank.
        UserInfo loginResult = await _Login.Login(UserName.Text, this.password.Text, maui_welletia.Models.Session.FCm);

        // The service signals a failed login with the username "NA".
        if (loginResult.username != "NA")
        {
            Preferences.Set("username", this.UserName.Text);
            await SecureStorage.Default.SetAsync("password", this.password.Text);

            // Hide busy overlay
            BusyOverlay.IsVisible = false;

            // Delay for 3 seconds
            await Task.Delay(3000);

            maui_welletia.Models.Session.Registration = this.UserName.Text;
            // Role "5" opens HomePage. Any other role opens StaffHomePage and has its own role id
            // stored.
            if (loginResult.RoleID == "5")
            {
                Preferences.Set("roleid", "5");
                await Navigation.PushAsync(new HomePage());
            }
            else
            {
                Preferences.Set("roleid", loginResult.RoleID);
                await Navigation.PushAsync(new StaffHomePage());
            }
        }
        else
        {
            // Hide busy overlay
            BusyOverlay.IsVisible = false;
            showpopup("Invalid UserName and Password");
        }
    }
}
