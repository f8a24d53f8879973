using EPiServer.Framework;
using EPiServer.Framework.Initialization;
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
                //Fix error The provided URL string 'WttSettings/Get' in route 'Mcl/WTTSettings/Get' matches an existing route. Choose a different URL to avoid the conflict.
                List<Route> routestoRemove = new List<Route>();
                for (int i = 0; i < RouteTable.Routes.Count; i++)
                {
                    // The table holds RouteBase entries, and only Route instances have a Url to
                    // compare, so other entries are left in place.
                    if (RouteTable.Routes[i] is Route) 
                    {
                        Route currentRoute = (Route)RouteTable.Routes[i];
                        // Routing matches URLs without regard to case, and so does this check.
                        if (currentRoute.Url.Equals("WttSettings/Get", StringComparison.OrdinalIgnoreCase) || currentRoute.Url.Equals("WttSettings/Post", StringComparison.OrdinalIgnoreCase) || currentRoute.Url.Equals("WttContent/Post", StringComparison.OrdinalIgnoreCase) || currentRoute.Url.Equals("WttContent/SaveSettings", StringComparison.OrdinalIgnoreCase) || currentRoute.Url.Equals("WttContent/SaveSuggestions", StringComparison.OrdinalIgnoreCase))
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

                // MapRoute throws if a route with the same name is already registered, so a name
                // that is taken is left to its owner and the others are still mapped.
                if (RouteTable.Routes["WTTSettings/Get"] == null) RouteTable.Routes.MapRoute("WTTSettings/Get", "WTTSettings/Get", new { controller = "WTTSettings", action = "Get" });
                if (RouteTable.Routes["WTTSettings/Post"] == null) RouteTable.Routes.MapRoute("WTTSettings/Post", "WTTSettings/Post", new { controller = "WTTSettings", action = "Post" });
                if (RouteTable.Routes["WTTContent/Post"] == null) RouteTable.Routes.MapRoute("WTTContent/Post", "WTTContent/Post", new { controller = "WTTContent", action = "Post" });
                if (RouteTable.Routes["WTTContent/SaveSettings"] == null) RouteTable.Routes.MapRoute("WTTContent/SaveSettings", "WTTContent/SaveSettings", new { controller = "WTTContent", action = "SaveSettings" });
                if (RouteTable.Routes["WTTContent/SaveSuggestions"] == null) RouteTable.Routes.MapRoute("WTTContent/SaveSuggestions", "WTTContent/SaveSuggestions", new { controller = "WTTContent", action = "SaveSuggestions" });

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
