/*
 * Async contract that fetches one StuProfile record for the user.
 */
using UIMock.Models;

namespace maui_welletia.Services.HomePage
{
    public interface IUserProfile
    {
        Task<StuProfile> GetUserProfile();
    }
}
