/*
 * String-only holiday row; the holiday service deserializes a list of these from a GET reply.
 */
namespace maui_welletia.Models
{
    public class Holidays
    {
        public string Id { get; set; }
        public string HolidayDate { get; set; }
        public string Details { get; set; }
        public string HolidayDateR { get; set; }
        public string HDay { get; set; }
    }
}
