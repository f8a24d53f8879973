/*
 * Defines the global settings record, plus a static copy of it that is loaded lazily.
 */
using System.Web.Mvc;
using EPiServer.Data;
using EPiServer.Data.Dynamic;

namespace Telrebex.Data
{
    [EPiServerDataStore(AutomaticallyCreateStore = true, AutomaticallyRemapStore = true)]
    public class PluginSettings : IDynamicData
    {
        /// <summary>
        /// Loaded on first access and never reloaded, so later saves through DdsFactory are not
        /// reflected here.
        /// </summary>
        private static PluginSettings _settings;

        public static PluginSettings Settings
        {
            get
            {
                if (_settings == null) _settings = new DdsFactory().GetPluginSettings();
                return _settings;
            }
        }

        public Identity Id { get; set; }
        public string ApiKey { get; set; }
        public string AccessToken { get; set; }
        [AllowHtml]
        public string DocTypesTemplates { get; set; }

        /// <summary>
        /// Saves the cached static Settings object, not this instance.
        /// </summary>
        public void Save() => new DdsFactory().SavePluginSettings(Settings);
    }
}
