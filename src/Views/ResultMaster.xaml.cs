/*
 * Loads student results when the page is built and shows them in a list, with an overlay blocking
 * input while loading; tapping an item opens a detail page.
 */
namespace maui_welletia.Views;

using maui_welletia.Models;
using maui_welletia.Services.Messages;

public partial class ResultMaster : ContentPage
{
    List<EResult> ResultList = new List<EResult>();

    public ResultMaster()
	{
		InitializeComponent();

        // Result is async void, so the constructor returns before the list is filled.
        Result();
    }

    async public void Result()
    {
        ShowLoader(true);

        BusyIndicator.IsRunning = true;

        ResultList = await new StuMessages().GetStuResult();

        monthList.ItemsSource = ResultList;

        BusyIndicator.IsRunning = false;

        ShowLoader(false);
    }

    void ShowLoader(bool show)
    {
        LoaderOverlay.IsVisible = show;
        MainContent.IsEnabled = !show;
    }

    void ViewResult(object sender, TappedEventArgs e)
    {
        if (e != null)
        {
            // The tap's parameter, converted to text, is passed to the detail page.
            Navigation.PushAsync(new ResultView(e.Parameter.ToString()));
        }
    }
}
