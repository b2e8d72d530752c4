/*
 * Loads a student's fee details when the page is built, binds them to the list view and fills the
 * monthly and transport fee labels from the first entry, with a loader overlay blocking the
 * content while the fetch runs.
 */
using maui_welletia.Models;
using maui_welletia.Services.Messages;
using maui_welletia.ViewModels;

namespace maui_welletia.Views;

using maui_welletia.Models;
using maui_welletia.Services.Messages;
using System.Collections.Generic;

public partial class StudentFee : ContentPage
{
    private List<feesDetails> FeeList = new List<feesDetails>();

    public StudentFee()
    {
        InitializeComponent();
        // Not awaited, so the constructor returns before the fees arrive.
        Result();
    }

    private void ShowLoader(bool show)
    {
        LoaderOverlay.IsVisible = show;
        MainContent.IsEnabled = !show; // disables swipe & clicks
    }


    public async void Result()
    {
        ShowLoader(true);
        BusyIndicator.IsRunning = true;
        IMessages callapi = new StuMessages();
        FeeList =await callapi.Getfeedetails();

        feelist.ItemsSource = FeeList;

        if (FeeList.Count > 0)
        {
            // Only the first entry's fees appear in the labels.
            mthfee.Text = FeeList[0].MonthlyFee.ToString();
            tfee.Text = FeeList[0].TransportFee.ToString();
        }
        else
        {
            mthfee.Text = "0";
            tfee.Text = "0";
        }

        BusyIndicator.IsRunning = false;

        ShowLoader(false);
    }

}
