// Stand-in for EPiServer CMS: the Dynamic Data Store, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EPiServer.Data
{
    public class Identity
    {
        public Guid ExternalId { get; set; }
        public static Identity NewIdentity() => new Identity { ExternalId = Guid.NewGuid() };
    }
}

namespace EPiServer.Data.Dynamic
{
    public interface IDynamicData
    {
        Identity Id { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class EPiServerDataStoreAttribute : Attribute
    {
        public bool AutomaticallyCreateStore { get; set; }
        public bool AutomaticallyRemapStore { get; set; }
    }

    public class StoreDefinition
    {
        /// <summary>
        /// Both do nothing in this stub, while EPiServer updates the store's stored type mapping.
        /// </summary>
        public void Remap(Type type) { }
        public void CommitChanges() { }
    }

    public class DynamicDataStore
    {
        private static readonly MethodInfo Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private readonly Dictionary<Guid, object> _items = new Dictionary<Guid, object>();

        public StoreDefinition StoreDefinition { get; } = new StoreDefinition();

        public void Refresh() { }

        // Items are stored and handed out as copies, so a change counts only once it is saved.
        public Identity Save(object value)
        {
            var data = (IDynamicData)value;
            if (data.Id == null) data.Id = Identity.NewIdentity();
            // MemberwiseClone copies are shallow, so nested objects stay shared between the caller
            // and the store.
            lock (_items) _items[data.Id.ExternalId] = Clone.Invoke(value, null);
            return data.Id;
        }

        public IQueryable<T> Items<T>()
        {
            lock (_items) return _items.Values.OfType<T>().Select(item => (T)Clone.Invoke(item, null)).ToList().AsQueryable();
        }
    }

    public class DynamicDataStoreFactory
    {
        private readonly Dictionary<Type, DynamicDataStore> _stores = new Dictionary<Type, DynamicDataStore>();

        public static DynamicDataStoreFactory Instance { get; } = new DynamicDataStoreFactory();

        public DynamicDataStore GetStore(Type type)
        {
            lock (_stores) return _stores.TryGetValue(type, out var store) ? store : null;
        }

        public DynamicDataStore CreateStore(Type type)
        {
            lock (_stores) return GetStore(type) ?? (_stores[type] = new DynamicDataStore());
        }
    }
}
