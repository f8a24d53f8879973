/*
 * Defines the per-content record kept in the dynamic data store, found by ContentId and
 * LanguageId. The store is created and remapped automatically when the properties change.
 */
using System.Web.Mvc;
using EPiServer.Data;
using EPiServer.Data.Dynamic;

namespace Telrebex.Data
{

    [EPiServerDataStore(AutomaticallyCreateStore = true, AutomaticallyRemapStore = true)]
    public class ContentSetting : IDynamicData
    {
        public Identity Id { get; set; }
        public int ContentId { get; set; }
        public string Keywords { get; set; }
        public string Language { get; set; }
        public string Synonyms { get; set; }
        public string RuleSet { get; set; }
        public string ContentQualitySettings { get; set; }
        /// <summary>
        /// AllowHtml lets posted HTML bind into this property without request validation rejecting
        /// it.
        /// </summary>
        [AllowHtml]
        public string ContentQualitySuggestions { get; set; }
        public string LanguageId { get; set; }
        public string JobTitleData { get; set; }

        public ContentSetting() { }
        /// <summary>
        /// Used for settings not yet stored; Id and LanguageId stay null.
        /// </summary>
        public ContentSetting(int contentId)
        {
            ContentId = contentId;
        }
    }
}
