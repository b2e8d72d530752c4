/*
 * String-only row for assignment or e-content items, deserialized as a list from the e-content
 * reply; the file, video and display fields are all plain text and nothing here parses them.
 */
namespace maui_welletia.Models
{
    public class Econtent
    {
        public string Class { get; set; }
        public string Section { get; set; }
        public string Course { get; set; }
        public string Topic { get; set; }
        public string FileUploaded { get; set; }
        public string VideoUrl { get; set; }
        public string TeacherUid { get; set; }
        public string CId { get; set; }
        public string ClassId { get; set; }
        public string DisplayFile { get; set; }
        public string DisplayVideo { get; set; }

    }
}
