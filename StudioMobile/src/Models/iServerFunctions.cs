/*
 * Contract for checking an email and password login; it returns nothing.
 */
namespace StudioMobile.Models
{
    public interface IServerFunctions
    {
        void VerifyLogin(string strEmail, string strPassword);
    }
}
