/*
 * Async contract for a student's e-content, messages, results, result details by rid and cid,
 * transport, fees and tests, plus a password change returning a string.
 */
using maui_welletia.Models;

namespace maui_welletia.Services.Messages
{
    public interface IMessages
    {
        Task<List<Econtent>> GetStuEContent();
        Task<List<EMessages>> GetStuMessages();
        Task<List<EResult>> GetStuResult();
        Task<List<EResultDetails>> GetStuResultDetails(string rid, string cid);
        Task<List<TransportDetails>> Gettransportdetails();
        Task<List<feesDetails>> Getfeedetails();
        Task<List<TestDetails>> TestDetailsData();
        Task<string> Changepassword(string old, string newpass);
    }
}
