/*
 * Opens each tile of the student home page and checks the list or page it leads to, using the data
 * served for S1001 and, for empty lists, S1002. Home opens the student home for a registration,
 * and Shown waits for a named collection on the current page and returns its rows. Taps that open
 * links or downloads are checked through the text written to Output, and the update overlay
 * through a portal started with a changed release version.
 */
using maui_welletia.Models;
using maui_welletia.ViewModels;
using maui_welletia.Views;
using UIMock;

public class StudentHomeTests : AppTest
{
    Task<HomePage> Home(string registration = "S1001") => Open(registration, () => new HomePage());

    [Fact]
    public async Task Home_shows_profile_and_refreshes_on_pull()
    {
        var home = await Home();
        var name = Named<Label>(home, "lblName");
        await Until(() => name.Text == "Aarav Sharma");
        Assert.Contains("Class: Class 5 - A", Screen);
        Assert.False(Named<Grid>(home, "updateOverlay").IsVisible);

        // The name is blanked first so that waiting for it to reappear proves the downward swipe
        // reloaded the profile.
        await Phone.OnMain(() => name.Text = "");
        var pull = Named<ContentView>(home, "pullToRefresh");
        await Phone.OnMain(() => pull.GestureRecognizers.OfType<SwipeGestureRecognizer>().Single().SendSwiped(pull, SwipeDirection.Down));
        await Until(() => name.Text == "Aarav Sharma");
    }

    [Fact]
    public async Task Newer_release_offers_the_download()
    {
        // The portal is started with the version text 1.2 and 1.3; the update overlay is expected,
        // so the served release counts as newer than the app.
        await StartPortal("\"Appversion\": \"1.2\"", "\"Appversion\": \"1.3\"");
        var home = await Home();
        var overlay = Named<Grid>(home, "updateOverlay");
        await Until(() => overlay.IsVisible);

        await Tap("Download");

        // Download writes an open request for the APK under the portal's first URL and hides the
        // overlay.
        await Until(() => Output.ToString().Contains("open " + Portal.Urls.First() + "/downloads/school-app.apk"));
        Assert.False(overlay.IsVisible);
    }

    [Fact]
    public async Task Holidays_tile_lists_holidays_by_date()
    {
        await Home();
        await Tap("Holidays");

        var page = await UntilShown<holidaysList>();
        await Until(() => ((holidayViewModel)page.BindingContext).HolidayList != null);
        Assert.Equal(new[] { "Christmas", "Republic Day", "Holi" }, ((holidayViewModel)page.BindingContext).HolidayList.Select(h => h.Details));
    }

    [Fact]
    public async Task Attendance_tile_lists_months_and_a_month_opens_its_days()
    {
        await Home();
        await Tap("Attendance");
        var page = await UntilShown<StudentAttendance>();
        var months = await Shown<AttMonths>(page, "monthList");

        Assert.Equal(new[] { "October 2026", "November 2026" }, months.Select(m => m.MthName));
        Assert.Equal("56 %", Named<Label>(page, "attp").Text);
        // Present counts come back as strings, one per month in the same order as the month names.
        Assert.Equal(new[] { "3", "2" }, months.Select(m => m.Present));

        await Tap("November 2026");
        var days = await Shown<AttDetails>(await UntilShown<StuAttDetails>(), "monthList");
        // Each character is one day's code for November, in list order.
        Assert.Equal("PLPAA", string.Concat(days.Select(d => d.Attendance)));
        Assert.Equal("November 2026", Named<Label>(Current, "attp").Text);
    }

    [Fact]
    public async Task Messages_tile_lists_the_class_messages()
    {
        await Home();
        await Tap("Messages");

        var messages = await Shown<EMessages>(await UntilShown<StudentMessages>(), "monthList");
        Assert.Equal(2, messages.Count);
        Assert.Contains(messages, m => m.Message.StartsWith("Parent-teacher meeting"));
    }

    [Fact]
    public async Task EContent_tile_lists_content_and_a_link_opens()
    {
        await Home();
        await Tap("E-Content");
        var page = await UntilShown<StuEcontent>();
        var content = await Shown<Econtent>(page, "monthList");
        // The display flags are the strings True and False, not booleans, and each row can show a
        // file, a video or both.
        Assert.Equal(new[] { "True", "True", "False" }, content.Select(c => c.DisplayFile));
        Assert.Equal(new[] { "True", "False", "True" }, content.Select(c => c.DisplayVideo));

        // The first link icon opens the first item's file under the portal's first URL.
        await Tap("\uF08E");

        await Until(() => Output.ToString().Contains("open " + Portal.Urls.First() + "/files/fractions.pdf"));
    }

    [Fact]
    public async Task Results_tile_lists_exams_and_one_opens_its_sheet()
    {
        await Home();
        await Tap("Results");
        var page = await UntilShown<ResultMaster>();
        var exams = await Shown<EResult>(page, "monthList");
        Assert.Equal(new[] { "Half Yearly Examination", "First Term Test" }, exams.Select(e => e.Details));

        await Tap("Half Yearly Examination");
        var sheet = Named<WebView>(await UntilShown<ResultView>(), "view");
        await Until(() => sheet.Source is HtmlWebViewSource);
        var html = ((HtmlWebViewSource)sheet.Source).Html;
        Assert.Contains("<td>Maths</td><td>100</td><td>91</td>", html);
        Assert.Contains("<th>Total</th><th>300</th><th>253</th>", html);
        // The sheet adds up maximum and obtained marks and derives the percentage from them: 253
        // out of 300 is 84.333…, shown as 84.33.
        Assert.Contains("Percentage: 84.33 %", html);
    }

    [Fact]
    public async Task Test_marks_tile_lists_marks_coloured_by_percentage()
    {
        await Home();
        await Tap("Test Marks");

        var marks = await Shown<TestDetails>(await UntilShown<TestMarks>(), "feelist");
        // Each mark row gets its colour from its percentage, so the three rows come back with
        // three different colours.
        Assert.Equal(new[] { "#22C55E", "#EF4444", "#F59E0B" }, marks.Select(m => m.Color));
    }

    [Fact]
    public async Task Transport_tile_shows_the_route()
    {
        await Home();
        await Tap("Transport");

        var routes = await Shown<TransportDetails>(await UntilShown<StuTransport>(), "transportList");
        Assert.Equal("Ramesh Kumar", Assert.Single(routes).DriveName);
    }

    [Fact]
    public async Task Empty_lists_show_the_empty_view()
    {
        // S1002 has no transport route and no test marks, so both lists stay empty.
        await Home("S1002");
        await Tap("Transport");
        var page = await UntilShown<StuTransport>();
        Assert.Empty(await Shown<TransportDetails>(page, "transportList"));
        Assert.NotNull(Named<CollectionView>(page, "transportList").EmptyView);

        // Popping back to the home page on the main thread lets the next tile be tapped from
        // there.
        await Phone.OnMain(() => Window.Page.Navigation.PopAsync());
        await Tap("Test Marks");
        Assert.Empty(await Shown<TestDetails>(await UntilShown<TestMarks>(), "feelist"));
    }
}
