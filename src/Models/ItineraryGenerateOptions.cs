using System.Collections.Generic;

namespace LorviNix.Models
{
    /// <summary>
    /// What the user chose for one itinerary e-mail: the template, the addresses, the header and
    /// footer, and the SMTP settings.
    /// </summary>
    public class ItineraryGenerateOptions
    {
        public TemplateDefinition SelectedTemplateDefinition { get; set; }

        public string FromEmail { get; set; }

        public string CCEmail { get; set; }

        public string BCCEmail { get; set; }

        /// <summary>
        /// In TAG mode a filled-in BCC also gets the SMTP settings' BCC address.
        /// </summary>
        public bool TAGMode { get; set; }

        public string EmailHeader { get; set; }

        public string EmailFooter { get; set; }

        public SMTPDefinition SMTPSettings { get; set; }

        public List<EmailOption> Emails { get; set; } = new List<EmailOption>();
    }
}
