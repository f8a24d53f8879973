/*
 * Serializes an object into a JavaScript literal for Razor views. Property names are camel-cased
 * and left unquoted, and the result is wrapped in HtmlString so Razor writes it unencoded.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.IO;
using System.Web;

namespace Telrebex.Data
{
    public static class Extensions
    {

        public static class JavaScriptConvert
        {
            public static IHtmlString SerializeObject(object value)
            {
                using (StringWriter stringWriter = new StringWriter())
                using (JsonTextWriter jsonTextWriter = new JsonTextWriter(stringWriter))
                {
                    JsonSerializer serializer = new JsonSerializer
                    {
                        ContractResolver = new CamelCasePropertyNamesContractResolver()
                    };
                    // Unquoted names give {apiKey: "x"}, which is valid JavaScript but not strict
                    // JSON, so JSON.parse cannot read it.
                    jsonTextWriter.QuoteName = false;
                    serializer.Serialize(jsonTextWriter, value);

                    return new HtmlString(stringWriter.ToString());
                }
            }
        }
    }
}
