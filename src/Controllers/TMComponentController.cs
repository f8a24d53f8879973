/*
 * Serves the Telrebex component shown inside CMS edit mode. Index reads the content reference from
 * the "id" query value and derives the numeric page id from it. GetContent then builds a
 * TelrebexData model for the view from the site URL, the edit-mode preview URL and language, the
 * plug-in settings and the stored setting for that content. GetPageData catches every failure and
 * returns empty page data, so the later lookup then uses a null language.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Globalization;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ViewComposition;
using EPiServer.Web;
using EPiServer.Web.Routing;
using System;
using System.Web.Mvc;
using Telrebex.Data;
using Telrebex.Models;

namespace Telrebex.Controllers
{
    [IFrameComponent(Url = "TMComponent", Categories = "cms", Title = "Telrebex", MinHeight = 400, Description = "Telrebex Add-on for EPiServer CMS")]
    public class TMComponentController : Controller
    {
        [Authorize(Roles = "WebEditors,WebAdmins")]
        public ActionResult Index()
        {
            var contentLink = Request.QueryString["id"];

            var strId = contentLink;
            // For a reference such as "42_7", only the text before the underscore, "42", is kept
            // as the page id.
            var underscoreIndex = strId.IndexOf("_");
            if (underscoreIndex >= 0)
                strId = strId.Substring(0, underscoreIndex);
            // Text that is not numeric makes Convert.ToInt32 throw FormatException. A missing "id"
            // value already throws at IndexOf.
            var id = Convert.ToInt32(strId);


            TelrebexData model = GetContent(contentLink, id);

            return View(model);
        }

        private TelrebexData GetContent(string contentLink, int id)
        {
            var siteUrl = GetSiteDefinition(contentLink);
            TMPageData tmPageData = GetPageData(contentLink);
            var pluginSettings = new DdsFactory().GetPluginSettings();
            // The lookup uses the language resolved by GetPageData. Setting LanguageId afterwards
            // means a newly created setting also carries that language.
            var contentSettings = new DdsFactory().GetContentSetting(id, tmPageData.languageId);
            contentSettings.LanguageId = tmPageData.languageId;

            var model = new TelrebexData
            {
                SiteUrl = siteUrl,
                PreviewUrl = tmPageData.previewUrl,
                RootPath = ControllerHelpers.GetProtRootPath,
                DocTypesTemplates = pluginSettings.DocTypesTemplates,
                ContentSettings = contentSettings
            };

            return model;
        }

        private TMPageData GetPageData(string contentLink)
        {
            // Preview links are resolved for edit context, not the live view.
            var contextMode = ContextMode.Edit;

            try
            {
                var contentLoader = ServiceLocator.Current.GetInstance<IContentLoader>();
                var content = contentLoader.Get<PageData>(new ContentReference(contentLink), ContentLanguage.PreferredCulture);
                // The preview URL uses the content's own language rather than the preferred
                // culture requested above.
                var previewUrl = UrlResolver.Current.GetUrl(ContentReference.Parse(contentLink), content.Language.ToString(), new VirtualPathArguments { ContextMode = contextMode });

                var tmPageData = new TMPageData
                {
                    previewUrl = previewUrl,
                    languageId = content.Language.ToString()
                };

                return tmPageData;
            }
            catch (System.Exception)
            {
                // Any failure, such as an unknown reference, yields a TMPageData whose fields are
                // both null.
                return new TMPageData();
            }
        }
        protected string GetSiteDefinition(string id)
        {
            var siteDefResolver = ServiceLocator.Current.GetInstance<ISiteDefinitionResolver>();
            // Failures in this lookup are not caught here and reach the caller.
            var siteDefinition = siteDefResolver.GetByContent(ContentReference.Parse(id), true, true);
            return siteDefinition.SiteUrl.ToString();
        }
    }

    /// <summary>
    /// Plain carrier for the two values GetPageData extracts.
    /// </summary>
    internal class TMPageData
    {
        public string previewUrl;
        public string languageId;
    }
}
