/*
 * Async contract for attendance: the list of months and one month's details.
 */
using maui_welletia.Models;

namespace maui_welletia.Services.Attendance
{
    public interface IAttendance
    {
        Task<List<AttDetails>> GetAttDetails(string mth);
        Task<List<AttMonths>> GetAttMonths();
    }
}
