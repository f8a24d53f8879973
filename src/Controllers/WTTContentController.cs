/*
 * Receives JSON posts from the component and persists parts of a ContentSetting in the dynamic
 * data store. Each action loads the stored setting for the posted content id and language, copies
 * the fields it owns onto it, remaps the store and then saves. Post copies the keyword fields, and
 * each of the other three actions copies a single field. Exceptions become a Success false result
 * that carries the message instead of an HTTP error.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Telrebex.Data;

namespace Telrebex.Controllers
{
    public class WTTContentController : Controller
    {
        [HttpPost]
        public JsonResult Post(ContentSetting wtt)
        {
            try
            {
                // GetContentSetting returns a new unsaved ContentSetting when nothing matches. A
                // null post throws here and is reported through the catch as Success false.
                var contentSetting = new DdsFactory().GetContentSetting(wtt.ContentId, wtt.LanguageId);

                if (wtt != null)
                {
                    if (contentSetting != null)
                    {
                        // Copying onto the loaded object keeps its Id, so saving updates that
                        // record rather than adding a second one for the same content and
                        // language.
                        contentSetting.ContentId = wtt.ContentId;
                        contentSetting.Keywords = wtt.Keywords;
                        contentSetting.RuleSet = wtt.RuleSet;
                        contentSetting.Language = wtt.Language;
                        contentSetting.Synonyms = wtt.Synonyms;
                        contentSetting.LanguageId = wtt.LanguageId;

                        // The store definition is remapped to the current ContentSetting shape
                        // before the save.
                        new DdsFactory().UpdateContentSettingDds();
                        new DdsFactory().SaveContentSetting(contentSetting);
                    }
                    else
                    {
                        new DdsFactory().SaveContentSetting(wtt);
                    }
                }

                return Json(new { Success = true, Error = "" });
            }
            catch (Exception ex)
            {
                // The HTTP status stays 200, so callers must check Success to detect failure.
                return Json(new { Success = false, Error = ex.Message });
            }
        }

        /// <summary>
        /// Only JobTitleData changes; the other stored fields keep their saved values.
        /// </summary>
        [HttpPost]
        public JsonResult SaveJobSettings(ContentSetting wtt)
        {
            try
            {
                var contentSetting = new DdsFactory().GetContentSetting(wtt.ContentId, wtt.LanguageId);

                if (wtt != null)
                {
                    // When no record matched, the loaded object is a new
                    // ContentSetting(ContentId). Saving it creates a record holding only ContentId
                    // and this field, with a null LanguageId.
                    if (contentSetting != null)
                    {
                        contentSetting.JobTitleData = wtt.JobTitleData;

                        new DdsFactory().UpdateContentSettingDds();
                        new DdsFactory().SaveContentSetting(contentSetting);
                    }
                }

                return Json(new { Success = true, Error = "" });
            }
            catch (Exception ex)
            {
                return Json(new { Success = false, Error = ex.Message });
            }
        }

        /// <summary>
        /// Only ContentQualitySettings changes; the remaining fields are left as stored.
        /// </summary>
        [HttpPost]
        public JsonResult SaveSettings(ContentSetting wtt)
        {
            try
            {
                var contentSetting = new DdsFactory().GetContentSetting(wtt.ContentId, wtt.LanguageId);

                if (wtt != null)
                {
                    if (contentSetting != null)
                    {
                        contentSetting.ContentQualitySettings = wtt.ContentQualitySettings;

                        new DdsFactory().UpdateContentSettingDds();
                        new DdsFactory().SaveContentSetting(contentSetting);
                    }
                }

                return Json(new { Success = true, Error = "" });
            }
            catch (Exception ex)
            {
                return Json(new { Success = false, Error = ex.Message });
            }
        }

        /// <summary>
        /// ContentQualitySuggestions is marked AllowHtml, so posted HTML in it binds without
        /// request validation rejecting it.
        /// </summary>
        [HttpPost]
        public JsonResult SaveSuggestions(ContentSetting wtt)
        {
            try
            {
                var contentSetting = new DdsFactory().GetContentSetting(wtt.ContentId, wtt.LanguageId);

                if (wtt != null)
                {
                    if (contentSetting != null)
                    {
                        contentSetting.ContentQualitySuggestions = wtt.ContentQualitySuggestions;

                        new DdsFactory().UpdateContentSettingDds();
                        new DdsFactory().SaveContentSetting(contentSetting);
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
