/*
 * Fetches the student's messages when the page is built and binds them to monthList, covering the
 * page with a loader overlay while the fetch runs.
 */
using maui_welletia.Models;
using maui_welletia.Services.Messages;

namespace maui_welletia.Views;

public partial class StudentMessages : ContentPage
{
    List<EMessages> MessageList = new();
    public StudentMessages()
    {
        InitializeComponent();
        // GetMessages is async void, so the constructor returns before the messages arrive.
        GetMessages();
    }

    void ShowLoader(bool show)
    {
        LoaderOverlay.IsVisible = show;
        // Disables the main content so it cannot be used while the overlay is up.
        MainContent.IsEnabled = !show;
    }

    public async void GetMessages()
    {

            ShowLoader(true);
            BusyIndicator.IsRunning = true; // Show busy indicator
            MessageList = await new StuMessages().GetStuMessages();
            monthList.ItemsSource = MessageList;
            BusyIndicator.IsRunning = false; // Hide busy indicator
        ShowLoader(false);
        }
}
