/*
 * Loads transport details from StuMessages when built, showing the loader overlay and disabling
 * the content until the list arrives and becomes the ItemsSource.
 */
using maui_welletia.Models;
using maui_welletia.Services.Messages;

namespace maui_welletia.Views;

public partial class StuTransport : ContentPage
{
    List<TransportDetails> TransportList = new();
    public StuTransport()
    {
        InitializeComponent();
        // The constructor does not await this call, so the page appears before the data arrives.
        GetTransport();
    }

    void ShowLoader(bool show)
    {
        LoaderOverlay.IsVisible = show;
        MainContent.IsEnabled = !show;
    }

    public async void GetTransport()
    {
        ShowLoader(true);
        BusyIndicator.IsRunning = true;
        TransportList = await new StuMessages().Gettransportdetails();
        transportList.ItemsSource = TransportList;
        BusyIndicator.IsRunning = false;
        ShowLoader(false);
    }
}
