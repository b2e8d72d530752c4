/*
 * String-only message row, deserialized as a list from the message-details reply.
 */
namespace maui_welletia.Models
{
    public class EMessages
    {
        public string Date { get; set; }
        public string Message { get; set; }
        public string Teacher { get; set; }
        public string MsgCount { get; set; }
    }
}
