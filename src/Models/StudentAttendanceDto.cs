/*
 * AttendanceRequest groups the AttDate, AttBy and Class strings with a list of
 * StudentAttendanceDto entries, each holding roll number, name, RegNo, AttCode and Remarks;
 * Students stays null until assigned.
 */
using System.Collections.Generic;

namespace maui_welletia.Models
{
    public class StudentAttendanceDto
    {
        public string RollNumber { get; set; }
        public string CandidateName { get; set; }
        public string RegNo { get; set; }
        public string AttCode { get; set; }
        public string Remarks { get; set; }
    }

    public class AttendanceRequest
    {
        public string AttDate { get; set; }
        public string AttBy { get; set; }
        public string Class { get; set; }
        public List<StudentAttendanceDto> Students { get; set; }
    }

}
