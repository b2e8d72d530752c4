/*
 * Drives the app through sign-in, saved sign-in, password change, theme switching and sign-out,
 * checking which page ends up current and what is kept in Preferences and SecureStorage. Each test
 * starts the app itself, either empty or with a saved username, password and role id, and then
 * acts only through taps and typing on the screen. The tests show the password kept in
 * SecureStorage and never in Preferences, and the role id picking between the student and staff
 * home pages.
 */
using maui_welletia.Models;
using maui_welletia.Views;
using UIMock;
using UIMock.Services;

public class SignInTests : AppTest
{
    [Fact]
    public void Start_shows_onboarding()
    {
        StartApp();

        Assert.IsType<OnboardingPage>(Current);
        Assert.Contains("Ensure to keep", Screen);
    }

    [Fact]
    public async Task Onboarding_lists_slides_and_arrow_opens_sign_in()
    {
        StartApp();
        // The onboarding page's view model is expected to hold exactly three slides before the
        // arrow icon is tapped.
        Assert.Equal(3, ((OnboardingPageViewModel)Current.BindingContext).OnboardingList.Count);

        await Tap("(icon f176)");

        await UntilShown<LoginPage>();
    }

    /// <summary>
    /// Starts the app, pushes a fresh login page on the main thread rather than tapping through
    /// onboarding, fills both fields and taps Log In, then returns whatever page is current
    /// straight after the tap.
    /// </summary>
    async Task<LoginPage> SignIn(string username, string password)
    {
        StartApp();
        await Phone.OnMain(() => Window.Page.Navigation.PushAsync(new LoginPage()));
        await Type("Enter username", username);
        await Type("Enter password", password);
        await Tap("Log In");
        return (LoginPage)Current;
    }

    [Fact]
    public async Task Student_signs_in_to_student_home_and_is_saved()
    {
        // S1001 is a student account, and its stored role id is expected to be 5.
        await SignIn("S1001", "pass123");

        await UntilShown<HomePage>();
        Assert.Equal("S1001", Session.Registration);
        Assert.Equal("S1001", Preferences.Get("username", ""));
        Assert.Equal("pass123", await SecureStorage.Default.GetAsync("password"));
        Assert.False(Preferences.ContainsKey("password"));
        Assert.Equal("5", Preferences.Get("roleid", ""));
    }

    [Fact]
    public async Task Staff_signs_in_to_staff_home()
    {
        // T01 is a staff account with role id 3, which leads to the staff home page instead of the
        // student one.
        await SignIn("T01", "teach123");

        await UntilShown<StaffHomePage>();
        Assert.Equal("3", Preferences.Get("roleid", ""));
    }

    [Fact]
    public async Task Sign_in_errors()
    {
        // The password is a single space, and it still counts as missing, so input that is only
        // whitespace fails the required check.
        var login = await SignIn("", " ");
        Assert.Contains("Username is required", Screen);
        Assert.Contains("Password is required", Screen);
        // Failing the field checks never shows the busy overlay, so no sign-in request is made.
        Assert.False(Named<Grid>(login, "BusyOverlay").IsVisible);

        await Type("Enter username", "S1001");
        await Type("Enter password", "wrong");
        await Tap("Log In");
        // A refused login clears the earlier field errors, stays on the same page and saves
        // nothing.
        await Until(() => Screen.Contains("Invalid UserName and Password"));
        Assert.DoesNotContain("Username is required", Screen);
        Assert.Same(login, Current);
        Assert.False(Preferences.ContainsKey("username"));
    }

    [Fact]
    public async Task Saved_sign_in_opens_the_saved_role_home()
    {
        // Passing a username, password and role id to StartApp stands for a saved sign-in, so the
        // app skips the login page and signs in by itself.
        StartApp("T01", "teach123", "3");

        await UntilShown<StaffHomePage>();
        Assert.Equal("T01", Session.Registration);
    }

    [Fact]
    public async Task Refused_saved_sign_in_asks_to_sign_in_again()
    {
        StartApp("S1001", "old-password", "5");
        // The onboarding page is captured first because the "Please Login Again" message is set on
        // it before the login page takes its place.
        var onboarding = Current;

        await UntilShown<LoginPage>();
        Assert.Equal("Please Login Again", Named<Label>(onboarding, "lblMessageText").Text);
    }

    [Fact]
    public async Task Change_password_updates_it_and_returns_home()
    {
        await Open("S1001", () => new HomePage());
        await Tap("Change Password");
        await UntilShown<ChangePassword>();

        await Type("Enter new password", "newpass");
        await Type("Confirm password", "newpass");
        await Tap("Update Password");

        await Until(() => Screen.Contains("Password Updated"));
        Assert.Equal("newpass", await SecureStorage.Default.GetAsync("password"));
        Assert.False(Preferences.ContainsKey("password"));
        await Tap("OK");
        await UntilShown<HomePage>();
        // The test treats a username of NA as a refused login, so the new password is accepted and
        // the old one is not.
        Assert.Equal("S1001", (await new LoginService().Login("S1001", "newpass", "NA")).username);
        Assert.Equal("NA", (await new LoginService().Login("S1001", "pass123", "NA")).username);
    }

    [Fact]
    public async Task Refused_password_change_keeps_the_saved_password()
    {
        // S9999 is an account the server refuses; the saved password is set after the page opens
        // so there is a known value to compare against.
        await Open("S9999", () => new ChangePassword());
        await SecureStorage.Default.SetAsync("password", "pass123");
        await Type("Enter new password", "newpass");
        await Type("Confirm password", "newpass");
        await Tap("Update Password");

        await Until(() => Screen.Contains("Error. Password Not Updated"));
        Assert.Equal("pass123", await SecureStorage.Default.GetAsync("password"));
        Assert.False(Preferences.ContainsKey("password"));
    }

    /// <summary>
    /// Each row gives the two inputs and the expected error for each field, with null meaning that
    /// field's error label stays hidden: empty inputs fail both checks, three characters is below
    /// the four-character minimum, and abcd against abce fails only the match check.
    /// </summary>
    [Theory]
    [InlineData("", "", "New password is required", "Please confirm your password")]
    [InlineData("abc", "abc", "Password must be at least 4 characters", null)]
    [InlineData("abcd", "abce", null, "Passwords do not match")]
    public async Task Change_password_checks(string newPassword, string confirm, string newError, string confirmError)
    {
        var page = await Open("S1001", () => new ChangePassword());
        await Type("Enter new password", newPassword);
        await Type("Confirm password", confirm);
        await Tap("Update Password");

        Assert.Equal(newError != null, Named<Label>(page, "lblNewPasswordError").IsVisible);
        Assert.Equal(confirmError != null, Named<Label>(page, "lblConfirmPasswordError").IsVisible);
        if (newError != null) Assert.Contains(newError, Screen);
        if (confirmError != null) Assert.Contains(confirmError, Screen);
        Assert.False(Named<Grid>(page, "BusyOverlay").IsVisible);
        // Whatever errors were shown, the original password still signs in, so no change reached
        // the server.
        Assert.Equal("S1001", (await new LoginService().Login("S1001", "pass123", "NA")).username);
    }

    [Fact]
    public async Task Profile_menu_switches_theme()
    {
        await Open("S1001", () => new HomePage());
        await Tap("Profile");
        Assert.Contains("Dark Mode", Screen);

        // Each tap on Dark Mode flips the theme, so two taps go from Dark back to Light.
        await Tap("Dark Mode");
        Assert.Equal(AppTheme.Dark, Application.Current.UserAppTheme);
        await Tap("Dark Mode");
        Assert.Equal(AppTheme.Light, Application.Current.UserAppTheme);
    }

    [Fact]
    public async Task Sign_out_clears_saved_sign_in_and_quits()
    {
        StartApp("S1001", "pass123", "5");
        var home = await UntilShown<HomePage>();
        var overlay = Named<Grid>(home, "logoutOverlay");

        await Tap("Logout");
        Assert.True(overlay.IsVisible);
        await Tap("Cancel");
        Assert.False(overlay.IsVisible);
        // Pressing the hardware back button on the home page opens the same logout confirmation
        // again instead of leaving.
        await Phone.Back(Window);
        Assert.True(overlay.IsVisible);
        await Tap("Confirm");

        // Confirming removes all three saved sign-in values, so the next start shows the login
        // flow again.
        Assert.False(Preferences.ContainsKey("username"));
        Assert.Null(await SecureStorage.Default.GetAsync("password"));
        Assert.False(Preferences.ContainsKey("roleid"));
        Assert.True(Phone.QuitRequested);
    }
}
