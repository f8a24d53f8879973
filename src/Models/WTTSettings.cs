/*
 * Settings returns the shared static PluginSettings, not values held on this object.
 */
using Telrebex.Data;

namespace Telrebex.Models
{
    public class WttSettings
    {
        public string ApiKey { get; set; }
        public string AccessToken { get; set; }
        public PluginSettings Settings => PluginSettings.Settings;
    }
}
