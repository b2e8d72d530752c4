/*
 * Builds the page, then shows a loader overlay and busy indicator, binds a new holidayViewModel,
 * and hides both again.
 */
using maui_welletia.ViewModels;

namespace maui_welletia.Views;
public partial class holidaysList : ContentPage
{
	public holidaysList()
	{
		InitializeComponent();
		// This runs after InitializeComponent because LoaderOverlay and BusyIndicator exist only
		// once the XAML is loaded.
		LoadHolidays();
	}

	public void LoadHolidays()
	{
        ShowLoader(true);

        BusyIndicator.IsRunning = true;

        BindingContext = new holidayViewModel();

        BusyIndicator.IsRunning = false;

        ShowLoader(false);
    }

    private void ShowLoader(bool show)
    {
        LoaderOverlay.IsVisible = show;
    }
}
