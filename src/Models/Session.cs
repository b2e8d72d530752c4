/*
 * Static app-wide state; the services' POST bodies take Registration from here.
 */
namespace maui_welletia.Models
{
    public static class Session
    {
        public static string Registration { get; set; }
        public static string FCm { get; set; } = "NA";
    }
    
}
