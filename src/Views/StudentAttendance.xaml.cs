/*
 * Loads attendance months from an Attendance service when the page is built, binds them to the
 * month list and shows the first entry's Overall figure as a percentage, with a loader blocking
 * input meanwhile; tapping an item opens its detail page.
 */
using maui_welletia.Models;
using maui_welletia.Services.Attendance;
namespace maui_welletia.Views;

public partial class StudentAttendance : ContentPage
{
    List<AttMonths> AttMonthList = new List<AttMonths>();
    public StudentAttendance()
    {
        InitializeComponent();
        // AttMon is async void and not awaited, so the constructor returns before loading ends.
        AttMon();
    }

    public async void AttMon()
    {
        ShowLoader(true);
        IAttendance attendance = new Attendance();
        AttMonthList = await attendance.GetAttMonths();
        monthList.ItemsSource = AttMonthList;
        // An empty result shows " -- %" so index 0 is never read.
        if (AttMonthList.Count > 0)
        {
            attp.Text = AttMonthList[0].Overall.ToString() + " %";
        }
        else
        {
            attp.Text = " -- %";
        }
        ShowLoader(false);
    }
    private void monthList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var selectedMonth = e.CurrentSelection[0] as AttMonths;
    }
    private void ViewAtt(object sender, TappedEventArgs e)
    {
        string itemId = e.Parameter.ToString();
        Navigation.PushAsync(new StuAttDetails(itemId));
    }

    private void ShowLoader(bool show)
    {
        LoaderOverlay.IsVisible = show;
        MainContent.IsEnabled = !show;
    }
}
