/*
 * Runs a password-change form. The button handler validates the two entries, then Result sends the
 * new password and its confirmation through StuMessages and shows the outcome in a message
 * overlay. On a "success" reply the password is saved to SecureStorage under "password", and
 * dismissing the overlay then pushes HomePage. On any other reply, dismissing only hides the
 * overlay.
 */
using System;
using maui_welletia.Services.Messages;
using UIMock;

namespace maui_welletia.Views;

public partial class ChangePassword : ContentPage
{

    /// <summary>
    /// Set only after a successful change and read on dismiss, so navigation follows only that
    /// case.
    /// </summary>
    private bool _navigateAfterDismiss = false;
    public ChangePassword()
    {
        InitializeComponent();
    }
    private void Button_Clicked(object sender, EventArgs e)
    {
        if (!ValidateFields())
            return;

        Result();
    }

    // ---------------- VALIDATION ----------------
    private bool ValidateFields()
    {
        // Both checks run independently, so both errors can show together; "abc" entered twice
        // flags only the length rule, since the trimmed values match.
        bool isValid = true;

        // Reset errors
        lblNewPasswordError.IsVisible = false;
        lblConfirmPasswordError.IsVisible = false;

        // UserName holds the new password and password its confirmation; trimming makes "abcd "
        // and "abcd" equal.
        string newPass = UserName.Text?.Trim() ?? string.Empty;
        string confirmPass = password.Text?.Trim() ?? string.Empty;

        // New Password Validation
        if (string.IsNullOrWhiteSpace(newPass))
        {
            lblNewPasswordError.Text = "New password is required";
            lblNewPasswordError.IsVisible = true;
            isValid = false;
        }
        else if (newPass.Length < 4)
        {
            lblNewPasswordError.Text = "Password must be at least 4 characters";
            lblNewPasswordError.IsVisible = true;
            isValid = false;
        }

        // Confirm Password Validation
        if (string.IsNullOrWhiteSpace(confirmPass))
        {
            lblConfirmPasswordError.Text = "Please confirm your password";
            lblConfirmPasswordError.IsVisible = true;
            isValid = false;
        }
        else if (newPass != confirmPass)
        {
            lblConfirmPasswordError.Text = "Passwords do not match";
            lblConfirmPasswordError.IsVisible = true;
            isValid = false;
        }

        return isValid;
    }
    // ---------------- API RESULT ----------------
    public async void Result()
    {
        // Reached only after ValidateFields passes, so neither Text is null here.
        string newPassword = UserName.Text.Trim();
        string confirmPassword = password.Text.Trim();

        BusyOverlay.IsVisible = true;
        IMessages stuMessages = new StuMessages();

        string res = await stuMessages.Changepassword(newPassword, confirmPassword);
        BusyOverlay.IsVisible = false;
        if (res == "success")
        {
            await SecureStorage.Default.SetAsync("password", newPassword);
            _navigateAfterDismiss = true;
            showpopup("Password Updated");

        }
        else
        {
            showpopup("Error. Password Not Updated");
        }
    }


    // ---------------- POPUP ----------------
    public void showpopup(string message)
    {
        lblMessageText.Text = message;
        messageOverlay.IsVisible = true;
    }

    private async void OnMessageOverlayDismiss(object sender, EventArgs e)
    {
        messageOverlay.IsVisible = false;
        if (_navigateAfterDismiss)
        {
            // Cleared before navigating so a later dismissal does not push HomePage again.
            _navigateAfterDismiss = false;
            await Navigation.PushAsync(new UIMock.HomePage());
        }

    }
}
