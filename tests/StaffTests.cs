/*
 * Checks the staff home page, the messages a staff member sees and the attendance marking flow for
 * one class. Every test signs in as T01 and waits until the class list is bound and the page has
 * loaded before tapping anything. Marking attendance is checked end to end: codes are changed per
 * student, confirmed through an overlay with counts, saved, reloaded from the server, and then
 * reflected as a marked class on a fresh staff home page.
 */
using maui_welletia.Models;
using maui_welletia.Views;
using UIMock;

public class StaffTests : AppTest
{
    async Task<StaffHomePage> StaffHome()
    {
        var home = await Open("T01", () => new StaffHomePage());
        // Taps before the class list is bound would find no class rows, so the helper waits for
        // ItemsSource and then for loading to finish.
        await Until(() => Named<CollectionView>(home, "classesCollection").ItemsSource != null);
        await Loaded(home);
        return home;
    }

    /// <summary>
    /// Tapping a class row opens its menu overlay, and Mark Attendance in that menu leads to the
    /// attendance page.
    /// </summary>
    async Task<MarkAttendancePage> MarkAttendance(string schoolClass)
    {
        await Tap(schoolClass);
        await Tap("Mark Attendance");
        return await UntilShown<MarkAttendancePage>();
    }

    [Fact]
    public async Task Staff_home_shows_name_classes_and_a_class_menu()
    {
        var home = await StaffHome();
        Assert.Equal("Meera Iyer", Named<Label>(home, "staffName").Text);
        var classes = Rows<StaffClassDetail>(Named<CollectionView>(home, "classesCollection"));
        Assert.Equal(new[] { "Class 5", "Class 6" }, classes.Select(c => c.Class));
        // Before any attendance is saved, every class carries the same status colour, #EF4444.
        Assert.All(classes, c => Assert.Equal("#EF4444", c.StatusDotColor));
        Assert.False(Named<Grid>(home, "updateOverlay").IsVisible);

        await Tap("Class 6");
        Assert.True(Named<Grid>(home, "classMenuOverlay").IsVisible);
        Assert.Equal("Class 6", Named<Label>(home, "lblMenuClassName").Text);
        Assert.Equal("Section: B", Named<Label>(home, "lblMenuSection").Text);

        var page = await MarkAttendance("Class 6");
        Assert.Equal("Class 6", Named<Label>(page, "lblClassName").Text);
    }

    [Fact]
    public async Task Messages_tile_lists_the_messages_of_the_staff_members_classes()
    {
        await StaffHome();
        await Tap("Messages");
        var messages = await Shown<EMessages>(await UntilShown<StudentMessages>(), "monthList");
        // Messages are expected newest first.
        Assert.Equal(new[] { "14 Dec 2026", "12 Dec 2026", "10 Dec 2026" }, messages.Select(m => m.Date));
    }

    [Fact]
    public async Task Marking_attendance_saves_the_codes_and_marks_the_class()
    {
        await StaffHome();
        var page = await MarkAttendance("Class 5");
        var list = Named<CollectionView>(page, "studentList");

        await Tap("Show List");
        await Until(() => list.ItemsSource != null);
        await Loaded(page);
        var students = Rows<StudentAttendanceItem>(list);
        Assert.Equal(new[] { "Aarav Sharma", "Diya Patel", "Kabir Singh" }, students.Select(s => s.CandidateName));
        Assert.Equal("3 student(s) found", Named<Label>(page, "lblStudentCount").Text);

        // Afterwards the codes read P, A, L, so the first student keeps the starting code and the
        // summary counts are one each.
        await Tap("A", 1);
        await Tap("L", 2);
        Assert.Equal("PAL", string.Concat(students.Select(s => s.AttCode)));

        await Tap("Save Attendance");
        Assert.True(Named<Grid>(page, "confirmOverlay").IsVisible);
        Assert.Equal(new[] { "1", "1", "1" }, new[] { "lblPresentCount", "lblAbsentCount", "lblLeaveCount" }.Select(n => Named<Label>(page, n).Text));
        // The confirmation date is today, in the form dd MMM yyyy.
        Assert.Equal(DateTime.Today.ToString("dd MMM yyyy"), Named<Label>(page, "lblConfirmDate").Text);
        await Tap("Cancel");
        Assert.False(Named<Grid>(page, "confirmOverlay").IsVisible);

        await Tap("Save Attendance");
        await Tap("Confirm");
        await Until(() => Named<Label>(page, "lblMessageText").Text == "Attendance saved successfully.");
        await Loaded(page);

        // Clearing ItemsSource on the main thread means the next Show List has to fetch again, so
        // the PAL check below proves the codes came back from the saved data and not from the rows
        // still in memory.
        await Phone.OnMain(() => list.ItemsSource = null);
        await Tap("Show List");
        await Until(() => list.ItemsSource != null);
        Assert.Equal("PAL", string.Concat(Rows<StudentAttendanceItem>(list).Select(s => s.AttCode)));

        var classes = Rows<StaffClassDetail>(Named<CollectionView>(await StaffHome(), "classesCollection"));
        // Opening a new staff home shows only Class 5 marked, and its status colour changes from
        // the unmarked #EF4444 to #22C55E.
        Assert.Equal(new[] { true, false }, classes.Select(c => c.IsMarked));
        Assert.Equal("#22C55E", classes[0].StatusDotColor);
    }
}
