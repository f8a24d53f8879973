/*
 * Registers routes for the add-on's JSON endpoints once the CMS web initialization module has run.
 * Each route maps a URL under the protected root plus "Telrebex/" to one controller action. The
 * flag stops a second Initialize call from adding the same route names again, which the route
 * table rejects with an exception.
 */
using EPiServer;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.Shell;
using System.Web.Mvc;
using System.Web.Routing;

namespace Telrebex
{
    [ModuleDependency(typeof(EPiServer.Web.InitializationModule))]
    [InitializableModule]
    public class PublishEventInitializationModule : IInitializableModule
    {
        private bool _initialized = false;

        public void Initialize(InitializationEngine context)
        {
            if (!_initialized)
            {
                _initialized = true;
                var absoluteUri = UriSupport.CreateAbsoluteUri(new EPiServer.Url(Paths.ProtectedRootPath));
                string route = string.Format("{0}Telrebex/", Paths.ProtectedRootPath);
                // Route URLs must not start with "/", so the leading character is dropped:
                // "/EPiServer/Telrebex/" becomes "EPiServer/Telrebex/".
                route = route.Substring(1, route.Length - 1);

                RouteTable.Routes.MapRoute("WTTSettings/Get", route + "WTTSettings/Get", new { controller = "WTTSettings", action = "Get" });
                RouteTable.Routes.MapRoute("WTTSettings/Post", route + "WTTSettings/Post", new { controller = "WTTSettings", action = "Post" });

                RouteTable.Routes.MapRoute("WTTContent/Post", route + "WTTContent/Post", new { controller = "WTTContent", action = "Post" });
                RouteTable.Routes.MapRoute("WTTContent/SaveJobSettings", route + "WTTContent/SaveJobSettings", new { controller = "WTTContent", action = "SaveJobSettings" });
                RouteTable.Routes.MapRoute("WTTContent/SaveSettings", route + "WTTContent/SaveSettings", new { controller = "WTTContent", action = "SaveSettings" });
                RouteTable.Routes.MapRoute("WTTContent/SaveSuggestions", route + "WTTContent/SaveSuggestions", new { controller = "WTTContent", action = "SaveSuggestions" });
            }
        }
        /// <summary>
        /// Registered routes are left in place; nothing is undone here.
        /// </summary>
        public void Uninitialize(InitializationEngine context)
        {
        }
    }
}
