/*
 * String-only record of one attendance entry for a student, which the attendance service fills by
 * JSON deserialization.
 */
namespace maui_welletia.Models
{
    public class AttDetails
    {
        public string RegNo { get; set; }
        public string RollNo { get; set; }
        public string AttendanceDate { get; set; }
        public string dy { get; set; }
        public string AttDay { get; set; }
        public string AttMonth { get; set; }
        public string Attendance { get; set; }
        public string attColor { get; set; }
    }
}
