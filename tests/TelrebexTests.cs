/*
 * Tests the add-on's controllers, the data factory, the route registration and the script
 * serializer against the stub CMS. Before each test the constructor registers page 5 in "en" and
 * "sv", a single-site resolver and the localhost site URL. Parallel runs are off because the tests
 * share static state: the ServiceLocator, SiteDefinition.Current, RouteTable.Routes and the
 * in-memory stores of DynamicDataStoreFactory.Instance. Saved data outlives each test, so each
 * test that saves content settings uses its own content id (8, 7 or 5).
 */
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using EPiServer;
using EPiServer.Core;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Telrebex;
using Telrebex.Controllers;
using Telrebex.Data;
using Telrebex.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telrebex.Tests
{
    public class TelrebexTests
    {
        /// <summary>
        /// Each entry is both the URL below EPiServer/Telrebex/ and the controller/action pair that
        /// the route is expected to resolve to.
        /// </summary>
        private static readonly string[] Endpoints = { "WTTSettings/Get", "WTTSettings/Post", "WTTContent/Post", "WTTContent/SaveJobSettings", "WTTContent/SaveSettings", "WTTContent/SaveSuggestions" };

        public TelrebexTests()
        {
            var pages = new InMemoryContentLoader();
            pages.Add(new PageData { ContentLink = new ContentReference("5"), Language = new CultureInfo("en"), Name = "Start" });
            // Both languages are named "Start", so the Swedish preview URL becomes "/sv/start/".
            pages.Add(new PageData { ContentLink = new ContentReference("5"), Language = new CultureInfo("sv"), Name = "Start" });
            ServiceLocator.Current.Register<IContentLoader>(pages);
            ServiceLocator.Current.Register<ISiteDefinitionResolver>(new SiteDefinitionResolver());
            SiteDefinition.Current = new SiteDefinition { SiteUrl = new System.Uri("http://localhost:8080/") };
        }

        [Fact]
        public void SettingsPostedAreWhatGetAnswers()
        {
            // The HTML value checks that markup survives the save and load round trip.
            new WTTSettingsController().Post(new PluginSettings { ApiKey = "key", AccessToken = "token", DocTypesTemplates = "<b>doc</b>" });

            var data = (WTTSettingsController.WttSettingsData)new WTTSettingsController().Get().Data;
            Assert.Equal("key", data.ApiKey);
            Assert.Equal("token", data.AccessToken);
            Assert.Equal("<b>doc</b>", data.DocTypesTemplates);
        }

        [Fact]
        public void ContentSettingsAreKeptPerLanguageAndEachSaveChangesItsOwnField()
        {
            var controller = new WTTContentController();
            // The first Post for "en" sets four fields. Each later save carries only its own
            // field, and the assertions check that the earlier fields are kept.
            controller.Post(new ContentSetting(8) { LanguageId = "en", Keywords = "k-en", RuleSet = "r", Language = "English", Synonyms = "s" });
            controller.Post(new ContentSetting(8) { LanguageId = "sv", Keywords = "k-sv" });
            controller.SaveJobSettings(new ContentSetting(8) { LanguageId = "en", JobTitleData = "job" });
            controller.SaveSettings(new ContentSetting(8) { LanguageId = "en", ContentQualitySettings = "quality" });
            controller.SaveSuggestions(new ContentSetting(8) { LanguageId = "en", ContentQualitySuggestions = "<p>tip</p>" });

            var en = new DdsFactory().GetContentSetting(8, "en");
            Assert.Equal(new[] { "k-en", "r", "English", "s", "job", "quality", "<p>tip</p>" },
                new[] { en.Keywords, en.RuleSet, en.Language, en.Synonyms, en.JobTitleData, en.ContentQualitySettings, en.ContentQualitySuggestions });
            var sv = new DdsFactory().GetContentSetting(8, "sv");
            Assert.Equal("k-sv", sv.Keywords);
            Assert.Null(sv.JobTitleData);

            // Null input must answer with Data whose Success property is false. Reflection reads
            // it because Data is typed as object.
            foreach (var failed in new[] { controller.Post(null), controller.SaveJobSettings(null), controller.SaveSettings(null), controller.SaveSuggestions(null) })
                Assert.False((bool)failed.Data.GetType().GetProperty("Success").GetValue(failed.Data));
        }

        [Fact]
        public void ASettingWithoutLanguageServesUntilOneOfTheContentHasALanguage()
        {
            var dds = new DdsFactory();
            // A setting with no language is returned for any language, here "en".
            dds.SaveContentSetting(new ContentSetting(7) { Keywords = "old" });
            Assert.Equal("old", dds.GetContentSetting(7, "en").Keywords);

            // Once content 7 has a setting in "sv", "en" no longer falls back to the one without a
            // language and gets an empty Keywords.
            dds.SaveContentSetting(new ContentSetting(7) { LanguageId = "sv", Keywords = "sv" });
            Assert.Null(dds.GetContentSetting(7, "en").Keywords);
            Assert.Equal("sv", dds.GetContentSetting(7, "sv").Keywords);
        }

        [Fact]
        public void ComponentModelHoldsThePageAndItsLanguageSettings()
        {
            var settings = new DdsFactory().GetPluginSettings();
            settings.DocTypesTemplates = "templates";
            new DdsFactory().SavePluginSettings(settings);
            new DdsFactory().SaveContentSetting(new ContentSetting(5) { LanguageId = "sv", Keywords = "k5" });
            // The component is expected to follow the UI culture, so it picks the "sv" setting
            // saved just above.
            CultureInfo.CurrentUICulture = new CultureInfo("sv");

            // "5_12" parses to page 5 with WorkID 12. The stub UrlResolver turns page 5 in "sv"
            // into "/sv/start/" and appends "?epieditmode=true" for edit mode.
            var model = (TelrebexData)((ViewResult)Component("5_12").Index()).Model;
            Assert.Equal("http://localhost:8080/", model.SiteUrl);
            Assert.Equal("/sv/start/?epieditmode=true", model.PreviewUrl);
            Assert.Equal("/EPiServer/Telrebex", model.RootPath);
            Assert.Equal("templates", model.DocTypesTemplates);
            Assert.Equal("k5", model.ContentSettings.Keywords);

            // Page 99 is not in the loader, yet the view must still get a model with no preview
            // URL and an empty setting that carries id 99.
            var missing = (TelrebexData)((ViewResult)Component("99").Index()).Model;
            Assert.Null(missing.PreviewUrl);
            Assert.Equal(99, missing.ContentSettings.ContentId);
            Assert.Null(missing.ContentSettings.LanguageId);
        }

        [Fact]
        public void AdminScreenRendersTheModuleView()
        {
            Assert.Equal("/EPiServer/Telrebex/Views/Main/Index.cshtml", ((ViewResult)new MainController().Index()).ViewName);
        }

        [Fact]
        public void InitializedModulesRouteEveryEndpoint()
        {
            // The route table is static, so routes left by other tests are removed before the
            // modules register theirs.
            RouteTable.Routes.Clear();
            new InitializationEngine().Initialize();

            foreach (var endpoint in Endpoints)
            {
                // GetRouteData returns null when no route matches, and reading Values then fails
                // the test.
                var route = RouteTable.Routes.GetRouteData(new Context("EPiServer/Telrebex/" + endpoint));
                Assert.Equal(endpoint, route.Values["controller"] + "/" + route.Values["action"]);
            }
        }

        [Fact]
        public void PackageInitializerReplacesStaleRoutesAndLeavesTakenNames()
        {
            RouteTable.Routes.Clear();
            // An unnamed route with a lower-case URL stands for a leftover registration that the
            // initializer must remove.
            var stale = new Route("wttsettings/get", new MvcRouteHandler());
            RouteTable.Routes.Add(stale);
            // This name is already taken by another route, which must survive untouched.
            var owner = RouteTable.Routes.MapRoute("WTTContent/Post", "EPiServer/Telrebex/WTTContent/Post");

            // A null context checks that the initializer does not depend on its argument.
            new TelrebexPackageInitializer().Initialize(null);

            Assert.DoesNotContain(stale, RouteTable.Routes);
            foreach (var name in new[] { "WTTSettings/Get", "WTTSettings/Post", "WTTContent/SaveSettings", "WTTContent/SaveSuggestions" })
                Assert.Equal(name, ((Route)RouteTable.Routes[name]).Url);
            Assert.Same(owner, RouteTable.Routes["WTTContent/Post"]);
        }

        [Fact]
        public void ScriptSerializationWritesCamelCaseNamesWithoutQuotes()
        {
            // Keys are camel-cased and unquoted, and null properties are still written as null.
            Assert.Equal("{siteUrl:\"/s\",previewUrl:null,rootPath:null,docTypesTemplates:null,contentSettings:null}",
                Extensions.JavaScriptConvert.SerializeObject(new TelrebexData { SiteUrl = "/s" }).ToString());
        }

        private static TMComponentController Component(string id)
        {
            var controller = new TMComponentController();
            // The query "id=..." supplies the page reference that the component reads.
            controller.ControllerContext = new ControllerContext(new Context("EPiServer/Telrebex/TMComponent", "id=" + id), new RouteData(), controller);
            return controller;
        }

        private class Context : HttpContextBase
        {
            public Context(string path, string query = "") { Request = new FakeRequest { Path = path, Query = HttpUtility.ParseQueryString(query) }; }
            public override HttpRequestBase Request { get; }
        }

        private class FakeRequest : HttpRequestBase
        {
            /// <summary>
            /// This field hides the base Path instead of overriding it, so reading Path through
            /// HttpRequestBase still throws NotImplementedException.
            /// </summary>
            public new string Path;
            public NameValueCollection Query;
            /// <summary>
            /// Routing reads this path from its third character onward, plus PathInfo, so the "~/"
            /// prefix is required for the route URLs to match.
            /// </summary>
            public override string AppRelativeCurrentExecutionFilePath => "~/" + Path;
            public override string PathInfo => "";
            public override NameValueCollection QueryString => Query;
        }
    }
}
