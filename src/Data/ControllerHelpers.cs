/*
 * Builds paths under the protected root. With root "/EPiServer/", GetViewLocation("Index") yields
 * "/EPiServer/Telrebex/Views/Main/Index.cshtml".
 */
using System.Web;
using EPiServer.Shell;

namespace Telrebex.Data
{
    public class ControllerHelpers
    {
        public static string GetProtRootPath => $"{Paths.ProtectedRootPath}Telrebex";
        public static string GetViewLocation(string viewName)
        {
            return $"{Paths.ProtectedRootPath}Telrebex/Views/Main/{viewName}.cshtml";
        }
    }
}
