/*
 * Async login contract taking user name, password and token, returning UserInfo.
 */
using UIMock.Models;

namespace UIMock.Services
{
    public interface ILogin
    {
        Task<UserInfo> Login(string username, string password, string token);
    }
}
