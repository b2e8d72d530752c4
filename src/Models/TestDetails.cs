/*
 * String-only test marks row that the CADetails request deserializes as a list; MaxMarks,
 * MarksObtained, MAxNo and MinNo are all text, and Color arrives with the data rather than being
 * computed here.
 */
namespace maui_welletia.Models
{
    public class TestDetails
    {
        public string SrNo { get; set; }
        public string Course { get; set; }
        public string TestName { get; set; }
        public string Class { get; set; }
        public string Teacher { get; set; }
        public string Section { get; set; }
        public string RegNo { get; set; }
        public string MaxMarks { get; set; }
        public string MarksObtained { get; set; }
        public string Color { get; set; }
        public string EntryDate { get; set; }
        public string Month { get; set; }
        public string MAxNo { get; set; }
        public string MinNo { get; set; }

    }
}
