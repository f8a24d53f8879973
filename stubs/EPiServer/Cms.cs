// Stand-in for EPiServer CMS: the services, content, URLs and plug-in attributes that the add-on uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Web;

namespace EPiServer
{
    public interface IContentLoader
    {
        T Get<T>(ContentReference contentLink, CultureInfo language);
    }

    // The content store: pages by id and language.
    public class InMemoryContentLoader : IContentLoader
    {
        private readonly List<PageData> _pages = new List<PageData>();

        public void Add(PageData page) => _pages.Add(page);

        public T Get<T>(ContentReference contentLink, CultureInfo language)
        {
            var page = _pages.FirstOrDefault(p => p.ContentLink.ID == contentLink.ID && p.Language.Name == language.Name);
            // A missing page throws ArgumentException in this stub, where EPiServer throws
            // ContentNotFoundException.
            if (page == null) throw new ArgumentException($"No content {contentLink.ID} in language '{language.Name}'.");
            return (T)(object)page;
        }
    }

    public class Url
    {
        private readonly string _url;
        public Url(string url) { _url = url; }
        public override string ToString() => _url;
    }

    public static class UriSupport
    {
        public static Uri CreateAbsoluteUri(Url url) => new Uri(SiteDefinition.Current.SiteUrl, url.ToString());
    }
}

namespace EPiServer.Core
{
    public class ContentReference
    {
        // Parses "5" and "5_12" (content id and work id).
        public ContentReference(string complexReference)
        {
            var parts = complexReference.Split('_');
            ID = int.Parse(parts[0]);
            WorkID = parts.Length > 1 ? int.Parse(parts[1]) : 0;
        }

        public int ID { get; }
        public int WorkID { get; }

        public static ContentReference Parse(string complexReference) => new ContentReference(complexReference);
    }

    public class PageData
    {
        public ContentReference ContentLink { get; set; }
        public CultureInfo Language { get; set; }
        public string Name { get; set; }
    }
}

namespace EPiServer.Globalization
{
    public static class ContentLanguage
    {
        public static CultureInfo PreferredCulture => CultureInfo.CurrentUICulture;
    }
}

namespace EPiServer.ServiceLocation
{
    public class ServiceLocator
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public static ServiceLocator Current { get; } = new ServiceLocator();

        public void Register<T>(T service) => _services[typeof(T)] = service;
        public T GetInstance<T>() => (T)_services[typeof(T)];
    }
}

namespace EPiServer.Web
{
    public enum ContextMode { Default, Edit }

    public class SiteDefinition
    {
        public static SiteDefinition Current { get; set; }
        public Uri SiteUrl { get; set; }
    }

    public interface ISiteDefinitionResolver
    {
        SiteDefinition GetByContent(ContentReference contentLink, bool fallbackToWildcard, bool fallbackToEmpty);
    }

    // One site: the one that the host's setting names.
    public class SiteDefinitionResolver : ISiteDefinitionResolver
    {
        /// <summary>
        /// Ignores all three arguments and returns the single current site, where EPiServer looks
        /// up the site that holds the content.
        /// </summary>
        public SiteDefinition GetByContent(ContentReference contentLink, bool fallbackToWildcard, bool fallbackToEmpty) => SiteDefinition.Current;
    }
}

namespace EPiServer.Web.Routing
{
    public class VirtualPathArguments
    {
        public ContextMode ContextMode { get; set; }
    }

    public class UrlResolver
    {
        public static UrlResolver Current { get; } = new UrlResolver();

        public string GetUrl(ContentReference contentLink, string language, VirtualPathArguments arguments)
        {
            var page = ServiceLocator.Current.GetInstance<IContentLoader>().Get<PageData>(contentLink, new CultureInfo(language));
            // The path is built from the language and the lower-cased, escaped page name, not from
            // URL segments and routing as in EPiServer.
            var url = $"/{language}/{Uri.EscapeDataString(page.Name.ToLowerInvariant())}/";
            return arguments.ContextMode == ContextMode.Edit ? url + "?epieditmode=true" : url;
        }
    }
}

namespace EPiServer.Shell
{
    public static class Paths
    {
        /// <summary>
        /// Fixed here, while EPiServer reads this path from configuration.
        /// </summary>
        public static string ProtectedRootPath => "/EPiServer/";
    }
}

namespace EPiServer.Shell.ViewComposition
{
    [AttributeUsage(AttributeTargets.Class)]
    public class IFrameComponentAttribute : Attribute
    {
        public string Url { get; set; }
        public string Categories { get; set; }
        public string Title { get; set; }
        public int MinHeight { get; set; }
        public string Description { get; set; }
    }
}

namespace EPiServer.PlugIn
{
    public enum PlugInArea { AdminConfigMenu }

    [AttributeUsage(AttributeTargets.Class)]
    public class GuiPlugInAttribute : Attribute
    {
        public PlugInArea Area { get; set; }
        public string DisplayName { get; set; }
        public string Url { get; set; }
    }
}
