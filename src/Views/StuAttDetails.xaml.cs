using maui_welletia.Services.Attendance;
using maui_welletia.Models;

namespace maui_welletia.Views;

public partial class StuAttDetails : ContentPage
{
    List<AttDetails> AttMonthList = new List<AttDetails>();

	public StuAttDetails(string d)
	{
		InitializeComponent();

        AttMon(d);
    }

    public async void AttMon(string s)
    {
        ShowLoader(true);

        AttMonthList = await ((IAttendance)new Services.Attendance.Attendance()).GetAttDetails(s);
        monthList.ItemsSource = AttMonthList;

        if (AttMonthList.Count > 0)
        {
            attp.Text = AttMonthList[0].AttMonth.ToString();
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
