/*
 * Holds the timeout switch, the timeout value and proxy use; no logic.
 */
namespace BookingPluginForOffice2.Models {
    public class WebClientConfigurationModel {
        public bool IsTimeoutEnabled { get; set; }

        public int TimeoutValue { get; set; }

        public bool IsProxyNeeded { get; set; }
    }
}
