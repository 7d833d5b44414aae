/*
 * Reads SMTP connection settings from an XML element's child elements. Children that are absent
 * become empty strings, a port of -1 and SSL off.
 */
using System;
using System.Xml.Linq;

namespace LorviNix.Models
{
    public class SMTPDefinition
    {
        public Action<object> CloseAction { get; set; }
        public string FromEmailAddress { get; set; }
        public string BccEmailAddress { get; set; }
        public string SMTPHost { get; set; }
        public int SMTPPort { get; set; }
        public string SMTPUsername { get; set; }
        public string SMTPPassword { get; set; }
        public bool SMTPUseSSL { get; set; }

        public SMTPDefinition(XElement smtpElement)
        {
            // With a null element nothing is set, so the strings stay null, the port is 0 and SSL
            // is off.
            if (smtpElement != null)
            {
                this.FromEmailAddress = smtpElement.Element("FromAddress")?.Value ?? string.Empty;
                this.BccEmailAddress = smtpElement.Element("BccAddress")?.Value ?? string.Empty;
                this.SMTPHost = smtpElement.Element("SMTPServerAddress")?.Value ?? string.Empty;
                string portText = smtpElement.Element("SMTPPort")?.Value ?? "-1";
                // -1 marks "no port", which SendEmail reads as keeping the client's default port;
                // non-numeric text throws FormatException.
                this.SMTPPort = string.IsNullOrEmpty(portText) ? -1 : int.Parse(portText);
                this.SMTPUsername = smtpElement.Element("SMTPUserName")?.Value ?? string.Empty;
                this.SMTPPassword = smtpElement.Element("SMTPPassword")?.Value ?? string.Empty;
                string useSSLText = smtpElement.Element("SMTPUseSSL")?.Value ?? "false";
                // Empty or absent text gives false; otherwise bool.Parse accepts only true or
                // false in any letter case and throws for anything else.
                this.SMTPUseSSL = !string.IsNullOrEmpty(useSSLText) && bool.Parse(useSSLText);
            }
        }
    }
}
