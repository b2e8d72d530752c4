/*
 * String-only fee payment row deserialized from the fee-details reply; amounts such as dues, fine,
 * discount, paid and balance are text, so any arithmetic on them must parse them first.
 */
namespace maui_welletia.Models
{
    public class feesDetails
    {
        public string ReceiptNo { get; set; }
        public string RegNo { get; set; }
        public string TotalDue { get; set; }
        public string PrevBalance { get; set; }
        public string Fine { get; set; }
        public string TotalAmountWithBalance { get; set; }
        public string TotalPaid { get; set; }
        public string Balance { get; set; }
        public string Discount { get; set; }
        public string ReceiptDate { get; set; }
        public string Details {  get; set; }
        public string TransportFee { get; set; }
        public string MonthlyFee {  get; set; }
    }
}
