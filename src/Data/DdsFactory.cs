/*
 * Wraps the two dynamic data stores the add-on uses: one for the global plug-in settings and one
 * for per-content settings. Each instance resolves or creates both stores when it is constructed,
 * and the controllers create a fresh instance for each call. Both reads fall back to a new unsaved
 * object when nothing matches, so they never return null. The Update methods remap a store
 * definition to the current class and then fetch the store reference again.
 */
using System.Linq;
using EPiServer.Data.Dynamic;

namespace Telrebex.Data
{
    public class DdsFactory
    {
        private DynamicDataStore _generalSettingDataStore;
        private DynamicDataStore _contentSettingDataStore;

        public DdsFactory()
        {
            _generalSettingDataStore = DynamicDataStoreFactory.Instance.GetStore(typeof(PluginSettings)) ?? DynamicDataStoreFactory.Instance.CreateStore(typeof(PluginSettings));
            _contentSettingDataStore = DynamicDataStoreFactory.Instance.GetStore(typeof(ContentSetting)) ?? DynamicDataStoreFactory.Instance.CreateStore(typeof(ContentSetting));
        }

        public PluginSettings GetPluginSettings()
        {
            _generalSettingDataStore.Refresh();

            var query = (from items in _generalSettingDataStore.Items<PluginSettings>()
                         select items);

            // With several stored records, only the first one returned is used. An empty store
            // yields a new PluginSettings with null fields.
            return query.Count() > 0 ? query.ToList().FirstOrDefault() : new PluginSettings();
        }

        public void SavePluginSettings(PluginSettings generalSetting)
        {
            _generalSettingDataStore.Save(generalSetting);

            _generalSettingDataStore.Refresh();
        }

        public void UpdatePluginsSettings()
        {
            var dds = DynamicDataStoreFactory.Instance.GetStore(typeof(PluginSettings));
            // Remap aligns the stored definition with the current PluginSettings properties, and
            // CommitChanges persists it.
            dds.StoreDefinition.Remap(typeof(PluginSettings));
            dds.StoreDefinition.CommitChanges();
            dds.Refresh();

            // The reference is fetched again after remapping so that later saves use the updated
            // definition.
            _generalSettingDataStore = DynamicDataStoreFactory.Instance.GetStore(typeof(PluginSettings)) ?? DynamicDataStoreFactory.Instance.CreateStore(typeof(PluginSettings));
        }

        public ContentSetting GetContentSetting(int contentId, string languageId)
        {
            _contentSettingDataStore.Refresh();

            var query = (from items in _contentSettingDataStore.Items<ContentSetting>()
                         where items.ContentId == contentId
                         select items);


            // Language matching applies only when some record for this content has a LanguageId.
            // For example, records for content 42 in "en" and "sv" with a request for "de" give a
            // new ContentSetting(42). If every record for 42 has a null LanguageId, the first one
            // is returned whatever language is asked for.
            if (query.Where(items => items.LanguageId != null).Count() > 0)
            {
                var langQuery = query.Where(items => items.LanguageId == languageId);
                return langQuery.Count() > 0 ? langQuery.ToList().FirstOrDefault() : new ContentSetting(contentId);
            }
            else
                return query.Count() > 0 ? query.ToList().FirstOrDefault() : new ContentSetting(contentId);
        }

        public void SaveContentSetting(ContentSetting contentSetting)
        {
            // Objects loaded from the store keep their Id, so saving them updates that record,
            // while new objects are added.
            _contentSettingDataStore.Save(contentSetting);
        }

        public void UpdateContentSettingDds()
        {
            var dds = DynamicDataStoreFactory.Instance.GetStore(typeof(ContentSetting));
            dds.StoreDefinition.Remap(typeof(ContentSetting));
            dds.StoreDefinition.CommitChanges();
            dds.Refresh();

            _contentSettingDataStore = DynamicDataStoreFactory.Instance.GetStore(typeof(ContentSetting)) ?? DynamicDataStoreFactory.Instance.CreateStore(typeof(ContentSetting));
        }

    }
}
