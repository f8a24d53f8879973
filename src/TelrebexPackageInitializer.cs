using EPiServer.Framework;
using EPiServer.Framework.Initialization; using EPiServer.Shell;
using EPiServer.Packaging;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Routing;
using System.Web.Mvc;

namespace Telrebex
{
    /// <summary>
    /// This runs after PackagingInitialization has initialized.
    /// </summary>
    [ModuleDependency(typeof(PackagingInitialization))]
    public class TelrebexPackageInitializer : PackageInitializer
    {
        public override void Initialize(InitializationEngine context)
        {
            base.Initialize(context);

            try
            {
                string str1 = Paths.ProtectedRootPath + "Telrebex/Controllers/";
                str1 = str1.Remove(0, 1);

                //Fix error The provided URL string 'WttSettings/Get' in route 'Mcl/WTTSettings/Get' matches an existing route. Choose a different URL to avoid the conflict.
                List<Route> routestoRemove = new List<Route>();
                for (int i = 0; i < RouteTable.Routes.Count; i++)
                {
                    // The table holds RouteBase entries, and only Route instances have a Url to
                    // compare, so other entries are left in place.
                    if (RouteTable.Routes[i] is Route) 
                    {
                        Route currentRoute = (Route)RouteTable.Routes[i];
                        // String.Equals here is ordinal and case-sensitive, so only routes whose
                        // Url matches one of these strings exactly are removed.
                        if (currentRoute.Url.Equals("WttSettings/Get") || currentRoute.Url.Equals("WttSettings/Post") || currentRoute.Url.Equals("WttContent/Post") || currentRoute.Url.Equals("WttContent/SaveSettings") || currentRoute.Url.Equals("WttContent/SaveSuggestions"))
                        {
                            routestoRemove.Add(currentRoute);

                        }
                    }
                }
                // Routes are collected first and removed afterwards, because removing inside the
                // index loop would shift the list and skip the entry after each removal.
                foreach (Route route in routestoRemove)
                {
                    RouteTable.Routes.Remove(route);
                }

                // MapRoute throws if a route with the same name is already registered. The empty
                // catch swallows that, so the remaining routes after the failing one go unmapped
                // without any error.
                RouteTable.Routes.MapRoute("WTTSettings/Get", "WTTSettings/Get", new { controller = "WTTSettings", action = "Get" });
                RouteTable.Routes.MapRoute("WTTSettings/Post", "WTTSettings/Post", new { controller = "WTTSettings", action = "Post" });
                RouteTable.Routes.MapRoute("WTTContent/Post", "WTTContent/Post", new { controller = "WTTContent", action = "Post" });
                RouteTable.Routes.MapRoute("WTTContent/SaveSettings", "WTTContent/SaveSettings", new { controller = "WTTContent", action = "SaveSettings" });
                RouteTable.Routes.MapRoute("WTTContent/SaveSuggestions", "WTTContent/SaveSuggestions", new { controller = "WTTContent", action = "SaveSuggestions" });

            }
            catch
            { }
        }

        public override void AfterInstall()
        {
        }

        public override void AfterUpdate()
        {
        }

        public override void BeforeUninstall()
        {
        }
    }
}
