using IXVEVO.ImageAssistant.ImagePal.Properties;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// The configuration the application runs with: the registry policy (HpiaPolicyConfiguration,
    /// which also applies its values to the settings), with the addresses the policy leaves
    /// unset taken from the data server of the settings (HTTPURL2).
    /// </summary>
    internal static class HpiaConfigProvider
    {
        /// <summary>
        /// A file always on the data server, fetched to learn whether it can be reached.
        /// </summary>
        private const string CONNECTION_TEST_FILE = "ref/platformList.cab";

        /// <summary>
        /// Where the usage reports go, below the data server.
        /// </summary>
        private const string USAGE_FILE = "usage";

        private static HpiaPolicyConfiguration.HpiaConfig _config;
        private static readonly object _lock = new object();

        public static HpiaPolicyConfiguration.HpiaConfig GetFinalConfig()
        {
            lock (_lock)
            {
                if (_config == null)
                {
                    var config = HpiaPolicyConfiguration.Load();
                    config.SourceBaseUrl ??= Settings.Default.HTTPURL2;
                    config.ConnectionTestUrls ??= new[] { config.SourceBaseUrl + CONNECTION_TEST_FILE };
                    config.UsageUrl ??= config.SourceBaseUrl + USAGE_FILE;
                    _config = config;
                }
                return _config;
            }
        }
    }
}
