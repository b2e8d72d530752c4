/*
 * Login result that LoginService deserializes from JSON: a username and a RoleID.
 */
namespace UIMock.Models
{
    public class UserInfo
    {
        public string username { get; set; }
        public string RoleID { get; set; }
    }
}
