/*
 * Onboarding view model with three image names and a Position that raises a change only when its
 * value differs. Its command pushes LoginPage onto the first window's navigation stack.
 */
using System.Windows.Input;

namespace UIMock
{
    public class OnboardingPageViewModel : BaseViewModel
    {
        private int _position;

        public List<string> OnboardingList { get; } = new() { "onboarding1.png", "onboarding2.png", "onboarding3.png" };

        public int Position
        {
            get => _position;
            set
            {
                if (_position == value)
                    return;
                _position = value;
                OnPropertyChanged(nameof(Position));
            }
        }

        public ICommand ICommandNavToLoginPage { get; } = new Command(async () =>
            await Application.Current.Windows[0].Page.Navigation.PushAsync(new LoginPage()));
    }
}
