/*
 * Reads and writes the add-on's global PluginSettings record as JSON. Get returns the token, key
 * and templates. Post copies the posted values onto the stored record, remaps the store and saves,
 * reporting any failure in the JSON body.
 */
using System;
using System.Web.Mvc;
using Telrebex.Data;

namespace Telrebex.Controllers
{
    public class WTTSettingsController : Controller
    {
        /// <summary>
        /// Projection sent by Get, limited to the three editable values so the record's Id is not
        /// serialized.
        /// </summary>
        public struct WttSettingsData
        {
            public string AccessToken { get; set; }
            public string ApiKey { get; set; }
            public string DocTypesTemplates { get; set; }
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public JsonResult Get()
        {
            var wttSettings = new DdsFactory().GetPluginSettings();
            var data = new WttSettingsData { AccessToken = wttSettings.AccessToken, ApiKey = wttSettings.ApiKey, DocTypesTemplates = wttSettings.DocTypesTemplates };
            
            // AllowGet is required because MVC otherwise refuses to return JSON to GET requests.
            return Json(data, JsonRequestBehavior.AllowGet);
        }


        [AcceptVerbs(HttpVerbs.Post)]
        public JsonResult Post(PluginSettings wtt)
        {
            try
            {
                // An empty store yields a new PluginSettings, so the first Post adds a record.
                // Later posts overwrite the record returned first.
                var pluginSettings = new DdsFactory().GetPluginSettings();

                if (wtt != null)
                {
                    if (pluginSettings != null)
                    {
                        // Copying onto the loaded object keeps its Id, so the save updates that
                        // record.
                        pluginSettings.AccessToken = wtt.AccessToken;
                        pluginSettings.ApiKey = wtt.ApiKey;
                        pluginSettings.DocTypesTemplates = wtt.DocTypesTemplates;

                        new DdsFactory().UpdatePluginsSettings();
                        new DdsFactory().SavePluginSettings(pluginSettings);
                    }
                    else
                    {
                        new DdsFactory().SavePluginSettings(wtt);
                    }
                }

                return Json(new { Success = true, Error = "" });
            }
            catch (Exception ex)
            {
                return Json(new { Success = false, Error = ex.Message });
            }
        }
    }
}
