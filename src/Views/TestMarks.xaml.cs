/*
 * Page that loads test details when it is built and binds them to a list, showing a loader overlay
 * that blocks the main content until the data arrives.
 */
using maui_welletia.Models;
using maui_welletia.Services.Messages;

namespace maui_welletia.Views;

public partial class TestMarks : ContentPage
{

    private List<TestDetails> TestList = new List<TestDetails>();
    public TestMarks()
    {
        InitializeComponent();
        // Result is not awaited, so the constructor returns and the page appears before the data
        // is loaded.
        Result();
    }
    private void ShowLoader(bool show)
    {
        LoaderOverlay.IsVisible = show;
        MainContent.IsEnabled = !show;
    }

    public async void Result()
    {
        // Show the overlay and disable MainContent first so nothing can be tapped while the list
        // is empty.
        ShowLoader(true);
        BusyIndicator.IsRunning = true;
        TestList = await new StuMessages().TestDetailsData();
        feelist.ItemsSource = TestList;
        BusyIndicator.IsRunning = false;
        ShowLoader(false);
    }
}
