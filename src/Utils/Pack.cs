/*
 * Utils.Pack: text to Base64 (of its UTF-8 bytes) and back, for the export files.
 */
using System;
using System.Text;

namespace Utils
{
    public static class Pack
    {
        public static string ToBase64(string s)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        }

        public static string FromBase64(string s)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }
    }
}
