using System;

namespace Jalsarix.Network
{
    /// <summary>
    /// Settings of the game server connection. The server address comes from the environment
    /// variable GAME_SERVER_URL (default http://127.0.0.1:5080); it is read on each access, so a
    /// change of the variable applies to the next request.
    /// </summary>
    public static class NetworkConst
    {
        private const string ServerUrlSetting = "GAME_SERVER_URL";
        private const string DefaultServerAddress = "http://127.0.0.1:5080";

        public const byte MaxConnectionPerServer = 4;
        public static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(30);
        public static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Debug and release builds talk to the same server: the one the setting names.
        /// </summary>
        public static string Debug_ServerAddress
        {
            get { return ServerAddress; }
        }

        public static string Offcial_ServerAddress
        {
            get { return ServerAddress; }
        }

        public const string KEY_CLIENT_NAME = "Client-Name";
        public const string KEY_CLIENT_VERSION = "Client-Version";
        public const string ClientName = "basketball";
        public const string ClientVersion = "1.0.0";

        /// <summary>
        /// Shared with the game server for request signatures (UriBuilderExtensions.Encrpt).
        /// </summary>
        public const string SignKey = "bsk-basketball-sign-key";

        private static string ServerAddress
        {
            get
            {
                string url = Environment.GetEnvironmentVariable(ServerUrlSetting);
                return string.IsNullOrWhiteSpace(url) ? DefaultServerAddress : url.Trim();
            }
        }
    }
}
