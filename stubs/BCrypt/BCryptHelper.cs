// Stand-in for DevOne.Security.Cryptography.BCrypt, which no registry here serves: the one member
// the program calls, handed on to BCrypt.Net-Next.
namespace DevOne.Security.Cryptography.BCrypt
{
    public static class BCryptHelper
    {
        public static string HashPassword(string password, string salt)
        {
            return global::BCrypt.Net.BCrypt.HashPassword(password, salt);
        }
    }
}
