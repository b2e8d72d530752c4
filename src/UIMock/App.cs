/*
 * Application whose window opens on OnboardingPage inside a NavigationPage, so later pages can be
 * pushed; SetTheme overrides the system theme app-wide.
 */
namespace UIMock
{
    public class App : Application
    {
        public const string AppVersion = "1.2"; // <-- Update this every new release

        protected override Window CreateWindow(IActivationState activationState) =>
            new Window(new NavigationPage(new OnboardingPage()));

        public static void SetTheme(AppTheme theme)
        {
            Current.UserAppTheme = theme;
        }
    }
}
