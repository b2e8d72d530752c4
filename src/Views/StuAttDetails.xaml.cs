/*
 * Loads one month's per-day attendance records into the list as the page is built, labels the page
 * with the first record's month, and shows a loading overlay while fetching.
 */
using maui_welletia.Services.Attendance;
using maui_welletia.Models;

namespace maui_welletia.Views;

public partial class StuAttDetails : ContentPage
{
    List<AttDetails> DayList = new List<AttDetails>();

	public StuAttDetails(string month)
	{
		InitializeComponent();

        // Not awaited, so the constructor returns before the data arrives; the overlay covers the
        // page meanwhile.
        AttMon(month);
    }

    public async void AttMon(string month)
    {
        ShowLoader(true);

        DayList = await new Services.Attendance.Attendance().GetAttDetails(month);
        monthList.ItemsSource = DayList;

        // An empty result clears the label instead of reading DayList[0].
        if (DayList.Count > 0)
        {
            attp.Text = DayList[0].AttMonth.ToString();
        }
        else
        {
            attp.Text = "";
        }

        ShowLoader(false);
    }

    private void ShowLoader(bool show)
    {
        LoaderOverlay.IsVisible = show;
    }
}
