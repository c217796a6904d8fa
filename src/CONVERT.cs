using System;
using System.Text;

namespace FenbeNia
{
    class CONVERT
    {
        /// <summary>
        /// Base64 z bajtów UTF-8 tekstu; null daje "".
        /// </summary>
        public string base64Encode(string data)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(data ?? ""));
        }

        /// <summary>
        /// Zabezpiecza tekst wstawiany do zapytania serialize_data w adresie URL.
        /// </summary>
        public string replacer(string data)
        {
            return (data ?? "").Replace("%", "%25").Replace("&", "%26").Replace("+", "%2B").Replace("#", "%23");
        }
    }
}
