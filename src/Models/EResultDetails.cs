/*
 * Holds the single text field of a result-details reply entry.
 */
namespace maui_welletia.Models
{
    public class EResultDetails
    {
        public string Resulthtml { get; set; }
    
    }
}
