/*
 * Loads a list of Econtent items from StuMessages into monthList, with the loader overlay and busy
 * indicator shown during the fetch, and opens tapped links externally.
 */
using maui_welletia.Models;
using maui_welletia.Services.Messages;
using maui_welletia.Views;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Windows.Input;
using Syncfusion.Maui.Core;

namespace maui_welletia.Views;

public partial class StuEcontent : ContentPage
{
    private List<Econtent> ContentList = new List<Econtent>();

    public ICommand TapCommand => new Command<string>(async (url) =>
    {
        await Launcher.OpenAsync(url);
    });

    public StuEcontent()
    {
        InitializeComponent();
        // The load runs as async void and returns at its first await, so BindingContext is set
        // before the list arrives.
        GetEContent();

        BindingContext = this;
    }


    private void ShowLoader(bool show)
    {
        LoaderOverlay.IsVisible = show;
    }
    public async void GetEContent()
    {
        ShowLoader(true);
        BusyIndicator.IsRunning = true;
        ContentList = await new StuMessages().GetStuEContent();
        monthList.ItemsSource = ContentList;
         BusyIndicator.IsRunning = false;
        ShowLoader(false);
    }

    private async void clickfile(object sender, TappedEventArgs e)
    {
        // The tap parameter must convert to an absolute URI string, or the Uri constructor throws.
        Uri uri = new Uri(e.Parameter.ToString());
        await Browser.Default.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
    }
}
