/*
 * Plain record, all strings, of a student's profile as IUserProfile returns it, including
 * Appversion and AppUrl values.
 */
namespace UIMock.Models
{
    public class StuProfile
    {
        public string RegNo { get; set; }
        public string CandidateName { get; set; }
        public string FatherName { get; set; }
        public string Class { get; set; }
        public string Section { get; set; }
        public string RollNo { get; set; }
        public string StuMobileNo { get; set; }
        public string Appversion { get; set; }
        public string AppUrl { get; set; }
    }
}
