/*
 * String-only attendance summary row; the attendance service's months request deserializes its
 * JSON reply into a list of these.
 */
namespace maui_welletia.Models
{
    public class AttMonths
    {
        public string Mth { get; set; }
        public string Present { get; set; }
        public string TotalClases { get; set; }
        public string AttPercent { get; set; }
        public string Overall { get; set; }
        public string MthName { get; set; }
        public string attColor { get; set; }
    }
}
