/*
 * Adds a string extension that checks an email pattern whose last domain label has 2 to 12
 * letters.
 */
using System.Text.RegularExpressions;
using System.Net.Http;

namespace License
{
    public static class Extensions
    {
         public static bool IstEmail(this string email)
            => Regex.IsMatch(email, @"^([0-9a-zA-Z]([-\.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,12})$");
    }

}
