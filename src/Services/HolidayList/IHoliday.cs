/*
 * Async contract that returns the holiday list as Holidays records.
 */
using maui_welletia.Models;

namespace maui_welletia.Services.HolidayList
{
    public interface IHoliday
    {
        Task<List<Holidays>> GetHolidays();
    }
}
