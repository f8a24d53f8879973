/*
 * Registers a Telrebex entry in the CMS admin menu. Its Index action renders the Index view from
 * the add-on's protected folder.
 */
using EPiServer.PlugIn;
using System.Web.Mvc;
using Telrebex.Data;

namespace Telrebex.Controllers
{
    [GuiPlugIn(Area = PlugInArea.AdminConfigMenu, DisplayName = "Telrebex", Url = "~/EpiServer/Telrebex/Main")]
    public class MainController : Controller
    {
        public ActionResult Index() => View(ControllerHelpers.GetViewLocation("Index"));
    }
}
