/*
 * Empty view model that only inherits the property-change event from BaseViewModel.
 */
namespace UIMock
{
    public class LoginPageViewModel : BaseViewModel
    {
    }
}
