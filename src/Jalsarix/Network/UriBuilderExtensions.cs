using System;
using System.Security.Cryptography;
using System.Text;

namespace Jalsarix.Network
{
    /// <summary>
    /// Chained steps that build a game server URI: path segments, query pairs and the signature.
    /// </summary>
    public static class UriBuilderExtensions
    {
        /// <summary>
        /// Appends path to the builder's path with exactly one slash between them, so "/user/" + id
        /// after "http://host:port" gives "/user/id".
        /// </summary>
        public static UriBuilder Path(this UriBuilder builder, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return builder;
            }
            string current = builder.Path ?? string.Empty;
            builder.Path = current.TrimEnd('/') + "/" + path.TrimStart('/');
            return builder;
        }

        /// <summary>
        /// Adds key=value to the query, both escaped; a null value is sent as empty.
        /// </summary>
        public static UriBuilder Query(this UriBuilder builder, string key, string value)
        {
            string pair = Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value ?? string.Empty);
            string current = builder.Query ?? string.Empty;
            if (current.StartsWith("?", StringComparison.Ordinal))
            {
                current = current.Substring(1);
            }
            builder.Query = current.Length == 0 ? pair : current + "&" + pair;
            return builder;
        }

        /// <summary>
        /// Signs the request: adds sign=lowercase hex SHA-256 of the UTF-8 body followed by
        /// NetworkConst.SignKey. The server computes the same digest over the body it receives and
        /// answers 955 when they differ, so the body must be final before this call.
        /// </summary>
        public static UriBuilder Encrpt(this UriBuilder builder, string body)
        {
            return builder.Query("sign", Sign(body));
        }

        private static string Sign(string body)
        {
            byte[] data = Encoding.UTF8.GetBytes((body ?? string.Empty) + NetworkConst.SignKey);
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(data);
                StringBuilder hex = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
