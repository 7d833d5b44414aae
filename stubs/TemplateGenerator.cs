// Stand-in for the shared framework's TemplateGenerator (Pelvirio.ApplicationFramework), which no
// registry serves: it hands on to Scriban, so templates read {{ PNR }}.
using System.Collections.Generic;
using Scriban;

namespace Pelvirio.ApplicationFramework.Shared.Templating
{
    /// <summary>
    /// Renders a template with the data dictionary.
    /// </summary>
    public static class TemplateGenerator
    {
        /// <summary>
        /// Renders the template with each dictionary entry as a variable; nothing is escaped.
        /// </summary>
        public static string Generate(Dictionary<string, object> data, string template)
        {
            return Template.Parse(template).Render(data);
        }
    }
}
