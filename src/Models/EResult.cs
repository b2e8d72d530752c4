/*
 * String-only result row deserialized from the result-master reply; every field, the IDs included,
 * is kept as text.
 */
namespace maui_welletia.Models
{
    public class EResult
    {
        public string Session { get; set; }
        public string Details { get; set; }
        public string Class { get; set; }
        public string Section { get; set; }
        public string ID { get; set; }
        public string CID { get; set; }
        public string classid { get; set; }

    }
}
