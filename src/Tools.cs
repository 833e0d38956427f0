using System;
using System.Security.Cryptography;
using System.Text;

namespace PelvoDor.Services
{
    /// <summary>
    /// Password hashing for USER_LOGIN_AUTH: the salt is derived from the login, so none is stored.
    /// </summary>
    public class Tools
    {
        public string CreateSalt(string login)
        {
            return Hash(login);
        }

        public string CreatePasswordHash(string pass, string salt)
        {
            return Hash(pass + salt);
        }

        private static string Hash(string text)
        {
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
