/*
 * View model for the edit-mode component, combining site and preview URLs, root path, templates
 * and the content's stored setting.
 */
using Telrebex.Data;

namespace Telrebex.Models
{
    public class TelrebexData
    {
        public string SiteUrl { get; set; }
        public string PreviewUrl { get; set; }
        public string RootPath { get; set; }
        public string DocTypesTemplates { get; set; }
        public ContentSetting ContentSettings { get; set; }
    }
}
