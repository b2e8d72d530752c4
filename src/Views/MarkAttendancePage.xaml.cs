/*
 * Lets a user load a class's students for a picked date, mark each as present, absent or on leave,
 * review the totals, and post the marks to the web API. FetchStudentList fills the shared
 * _students list. The tap handlers change its items in place, and the save path reads them.
 * OnSaveAttendanceClicked only opens a confirmation overlay with the counts;
 * OnConfirmSaveAttendance does the actual post. ShowLoader wraps each request, and save results
 * appear in a message overlay rather than an alert.
 */
namespace maui_welletia.Views;

using maui_welletia.Models;
using Newtonsoft.Json;

public partial class MarkAttendancePage : ContentPage
{
    private readonly int _classId;
    /// <summary>
    /// Null until a successful fetch, then replaced as a whole on each fetch; both save handlers
    /// return early while it is null or empty.
    /// </summary>
    private List<StudentAttendanceItem> _students;

    public MarkAttendancePage(int classId, string className, string section)
    {
        InitializeComponent();
        _classId = classId;
        lblClassName.Text = className;
        lblSection.Text = "Section: " + section;
        datePicker.Date = DateTime.Today;
    }

    // The student card template, built in MarkAttendancePage.StudentCard.cs.
    private object LoadDataTemplate() => new StudentCardTemplate { root = this }.LoadDataTemplate();

    private sealed partial class StudentCardTemplate
    {
        /// <summary>
        /// Gives the card template a reference back to this page.
        /// </summary>
        public MarkAttendancePage root;
    }

    private async void OnShowListClicked(object sender, EventArgs e)
    {
        await FetchStudentList();
    }

    private async Task FetchStudentList()
    {
        try
        {
            ShowLoader(true);

            // Formatted as day-month-year with dashes, the same form the save request uses for
            // AttDate.
            string dateStr = datePicker.Date?.ToString("dd-MM-yyyy");

            using var client = new HttpClient();
            // The class id travels as a string and the date under the Dob key.
            var data = new { ClassId = _classId.ToString(), Dob = dateStr };
            var content = new StringContent(JsonConvert.SerializeObject(data), System.Text.Encoding.UTF8, "application/json");
            var response = await client.PostAsync(helpers.AppSettings.ApiUrl + "WelleTiaStudents/getStudentListTomarkAtt", content);

            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync();
                _students = JsonConvert.DeserializeObject<List<StudentAttendanceItem>>(json);
                studentList.ItemsSource = _students;
                // Falls back to 0 when the body deserializes to null, such as a literal JSON null.
                lblStudentCount.Text = $"{_students?.Count ?? 0} student(s) found";
                lblStudentCount.IsVisible = true;
                // The save panel appears only when at least one student came back.
                savePanel.IsVisible = _students != null && _students.Count > 0;
            }
            else
            {
                await DisplayAlert("Error", "Failed to fetch student list", "OK");
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "OK");
        }
        finally
        {
            ShowLoader(false);
        }
    }

    private void OnPresentTapped(object sender, TappedEventArgs e)
    {
        // Any parameter that is not a student item is ignored, so the tap does nothing.
        if (e.Parameter is StudentAttendanceItem student)
            student.AttCode = "P";
    }

    private void OnAbsentTapped(object sender, TappedEventArgs e)
    {
        if (e.Parameter is StudentAttendanceItem student)
            student.AttCode = "A";
    }

    private void OnLeaveTapped(object sender, TappedEventArgs e)
    {
        if (e.Parameter is StudentAttendanceItem student)
            student.AttCode = "L";
    }

    private void OnSaveAttendanceClicked(object sender, EventArgs e)
    {
        if (_students == null || _students.Count == 0) return;

        // A null AttCode counts as present, matching the default applied when the request is
        // built. For example, codes null, "A" and "P" give 2 present, 1 absent and 0 leave.
        int present = _students.Count(s => (s.AttCode ?? "P") == "P");
        int absent  = _students.Count(s => s.AttCode == "A");
        int leave   = _students.Count(s => s.AttCode == "L");

        lblPresentCount.Text = present.ToString();
        lblAbsentCount.Text  = absent.ToString();
        lblLeaveCount.Text   = leave.ToString();
        lblConfirmDate.Text  = datePicker.Date?.ToString("dd MMM yyyy");

        confirmOverlay.IsVisible = true;
    }

    private void OnConfirmDismiss(object sender, EventArgs e)
    {
        confirmOverlay.IsVisible = false;
    }

    private async void OnConfirmSaveAttendance(object sender, EventArgs e)
    {
        // Hiding the overlay first closes it even when the empty check below returns without
        // sending.
        confirmOverlay.IsVisible = false;

        if (_students == null || _students.Count == 0) return;

        try
        {
            ShowLoader(true);

            // AttBy becomes an empty string when Session has no registration, and null remarks are
            // sent as empty strings.
            var request = new AttendanceRequest
            {
                AttDate = datePicker.Date?.ToString("dd-MM-yyyy"),
                AttBy   = Session.Registration ?? "",
                Class   = _classId.ToString(),
                Students = _students.Select(s => new StudentAttendanceDto
                {
                    RollNumber    = s.RollNumber,
                    CandidateName = s.CandidateName,
                    RegNo         = s.RegNo,
                    AttCode       = s.AttCode ?? "P",
                    Remarks       = s.Remarks ?? ""
                }).ToList()
            };

            using var client = new HttpClient();
            var jsonBody = JsonConvert.SerializeObject(request);
            var content = new StringContent(jsonBody, System.Text.Encoding.UTF8, "application/json");

            var response = await client.PostAsync(
                helpers.AppSettings.ApiUrl + "WelleTiaStudents/MarkStuAttendance", content);

            if (response.IsSuccessStatusCode)
            {
                // The body is read and discarded, so success rests on the status code alone.
                await response.Content.ReadAsStringAsync();
                ShowMessage("Success", "Attendance saved successfully.");
            }
            else
            {
                ShowMessage("Error", "Failed to save attendance. Please try again.");
            }
        }
        catch (Exception ex)
        {
            // Network and serialization failures show their raw exception message in the overlay.
            ShowMessage("Error", ex.Message);
        }
        finally
        {
            ShowLoader(false);
        }
    }

    private void ShowMessage(string title, string message)
    {
        lblMessageTitle.Text = title;
        lblMessageText.Text  = message;
        messageOverlay.IsVisible = true;
    }

    private void OnMessageOverlayDismiss(object sender, EventArgs e)
    {
        messageOverlay.IsVisible = false;
    }

    /// <summary>
    /// MainContent is disabled while the loader shows. Each caller's finally block turns the loader
    /// off again, so the page is re-enabled even after an error.
    /// </summary>
    private void ShowLoader(bool show)
    {
        LoaderOverlay.IsVisible = show;
        MainContent.IsEnabled = !show;
    }
}
