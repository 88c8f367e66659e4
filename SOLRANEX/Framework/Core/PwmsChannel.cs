using System;
using Framework.Manager;

namespace Framework.Core
{
    /// <summary>
    /// The Cube's identity at the PWMS host: its channel id and the secret key its requests are hashed with (conf parameters).
    /// </summary>
    internal static class PwmsChannel
    {
        private const string ChannelIdKey = "CubePwmsChannelId";
        private const string SecretKeyKey = "CubePwmsSecretKey";

        public static int ChannelId
        {
            get
            {
                int channelId;
                // A missing or non-numeric value leaves ChannelId at 0 without raising an error.
                int.TryParse(SysConfigurationManager.GetConfParameterValue(ChannelIdKey), out channelId);
                return channelId;
            }
        }

        public static string SecretKey
        {
            // The key is read from configuration on every access and is not cached here.
            get { return SysConfigurationManager.GetConfParameterValue(SecretKeyKey); }
        }
    }
}
