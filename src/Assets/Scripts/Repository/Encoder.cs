/*
 * Converts strings to and from Base64 over their UTF-8 bytes. Repository passes every preference
 * key and value through it.
 */
using System;
using System.Text;

namespace Assets.Scripts.Repository
{
    public class Encoder
    {
        /// <summary>
        /// Кодирование строки в Base-64
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            // An empty input gives an empty result, which is what Repository's missing-key path
            // depends on.
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Декодирование строки из Base-64
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            // Convert.FromBase64String throws FormatException when the input is not valid Base64.
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
