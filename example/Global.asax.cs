/*
 * Sets up the example host around the stub CMS. On start it sets the site URL from appSettings,
 * registers a content loader with sample pages and a site resolver, runs the initialization
 * modules, and maps routes for the admin plug-in and the editor component at the URLs their
 * attributes declare. It then replaces MVC's form value provider and adds a Razor view location.
 * On each request it sets the UI culture from the "epslanguage" query value, signs in Basic
 * credentials found in appSettings, and adds a Basic challenge to 401 responses.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using System.Web.Routing;
using EPiServer;
using EPiServer.Core;
using EPiServer.Framework.Initialization;
using EPiServer.PlugIn;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ViewComposition;
using EPiServer.Web;
using Telrebex.Controllers;
using Telrebex.Data;

namespace Example
{
    // The CMS's part: its services and sample pages, the add-on's modules and plug-in URLs, and a Basic sign-in stand-in.
    public class Global : HttpApplication
    {
        protected void Application_Start()
        {
            // The "SiteUrl" setting must be an absolute URI. A missing setting throws
            // ArgumentNullException, and a relative one throws UriFormatException, so the
            // application fails to start.
            SiteDefinition.Current = new SiteDefinition { SiteUrl = new Uri(WebConfigurationManager.AppSettings["SiteUrl"]) };
            var pages = new InMemoryContentLoader();
            // Pages 5 share one id across two languages, so the loader tells them apart by id plus
            // culture name: 5 in "en" is "Start" and 5 in "sv" is "Startsida".
            pages.Add(new PageData { ContentLink = new ContentReference("5"), Language = new CultureInfo("en"), Name = "Start" });
            pages.Add(new PageData { ContentLink = new ContentReference("5"), Language = new CultureInfo("sv"), Name = "Startsida" });
            pages.Add(new PageData { ContentLink = new ContentReference("6"), Language = new CultureInfo("en"), Name = "About us" });
            ServiceLocator.Current.Register<IContentLoader>(pages);
            ServiceLocator.Current.Register<ISiteDefinitionResolver>(new SiteDefinitionResolver());

            // Runs after the services above are registered, so any module that asks the
            // ServiceLocator for them finds them.
            new InitializationEngine().Initialize();

            // Route URLs may not begin with "~" or "/", so an attribute Url such as "~/a/b"
            // becomes "a/b". A controller without the attribute gives null here and start-up
            // fails.
            var adminUrl = typeof(MainController).GetCustomAttribute<GuiPlugInAttribute>().Url.TrimStart('~', '/');
            RouteTable.Routes.MapRoute("Telrebex admin", adminUrl, new { controller = "Main", action = "Index" });
            // The route is the protected root with its leading slash removed, then "/", then the
            // component attribute's Url.
            var componentUrl = ControllerHelpers.GetProtRootPath.TrimStart('/') + "/" + typeof(TMComponentController).GetCustomAttribute<IFrameComponentAttribute>().Url;
            RouteTable.Routes.MapRoute("Telrebex component", componentUrl, new { controller = "TMComponent", action = "Index" });

            // Single throws unless exactly one FormValueProviderFactory is registered.
            var forms = ValueProviderFactories.Factories.OfType<FormValueProviderFactory>().Single();
            // Replacing it at the same index keeps the order of the providers, so form values keep
            // their precedence over route and query values.
            ValueProviderFactories.Factories[ValueProviderFactories.Factories.IndexOf(forms)] = new RawFormValueProviderFactory();

            var razor = ViewEngines.Engines.OfType<RazorViewEngine>().Single();
            // Appended, so the default view locations are still searched first and this folder is
            // searched only when they miss.
            razor.ViewLocationFormats = razor.ViewLocationFormats.Concat(new[] { "~/EPiServer/Telrebex/Views/{1}/{0}.cshtml" }).ToArray();
        }

        // Mono's Request.Unvalidated.Form validates, which refuses [AllowHtml] fields: read those
        // from the raw form that dynamic request validation keeps aside.
        private class RawFormValueProviderFactory : ValueProviderFactory
        {
            public override IValueProvider GetValueProvider(ControllerContext context)
            {
                // The item is read as an object array whose first element is the raw form. If it
                // is absent or has another shape, raw is null.
                var raw = (HttpContext.Current.Items["__MWI_UNVALIDATED_DATA_KEY"] as object[])?[0] as NameValueCollection;
                // The second collection answers the reads that skip validation, so [AllowHtml]
                // fields come from the raw form when there is one, and from Request.Form
                // otherwise.
                return new NameValueCollectionValueProvider(context.HttpContext.Request.Form, raw ?? context.HttpContext.Request.Form, CultureInfo.CurrentCulture);
            }
        }

        protected void Application_BeginRequest()
        {
            var language = Request.QueryString["epslanguage"];
            // Only the UI culture changes. A name that is not a known culture throws
            // CultureNotFoundException and fails the request.
            if (language != null) Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
        }

        // Users are appSettings "user:NAME" = "PASSWORD|ROLE,ROLE".
        protected void Application_AuthenticateRequest()
        {
            var header = Request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ")) return;
            // Malformed Base64 throws FormatException. Splitting at the first ':' only lets the
            // password contain colons, so "ann:a:b" gives user "ann" and password "a:b".
            var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(new[] { ':' }, 2);
            // For example, "user:ann" = "pw|Editors,Admins" splits into "pw" and "Editors,Admins".
            var user = WebConfigurationManager.AppSettings["user:" + credentials[0]]?.Split('|');
            // The setting must contain '|', because user[1] is read for the roles. When the check
            // fails, Context.User stays unset and the request runs anonymously.
            if (user != null && credentials.Length == 2 && user[0] == credentials[1])
                Context.User = new GenericPrincipal(new GenericIdentity(credentials[0], "Basic"), user[1].Split(','));
        }

        protected void Application_EndRequest()
        {
            // The challenge makes browsers prompt for Basic credentials, which the next request
            // then carries.
            if (Response.StatusCode == 401) Response.AddHeader("WWW-Authenticate", "Basic realm=\"Telrebex example\"");
        }
    }
}
