/*
 * Turns a command line and an XML itinerary file into an ItineraryGenerateOptions model,
 * attachment streams and template data, then hands them to the EmailFunctions send method chosen
 * by the first argument. It returns 2 for a wrong argument count or an unknown method, 1 when
 * loading, parsing or sending throws, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LorviNix.Models;
using LorviNix.Utilities;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace LorviNix
{
    /// <summary>
    /// The start: reads one XML file and sends the itinerary by the chosen method. It is the
    /// try/catch that the send methods rethrow to: the error's message goes to standard error.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The accepted method names, matched case-sensitively; "outlook-send" and "outlook-create"
        /// share one send path.
        /// </summary>
        private static readonly string[] Methods = { "smtp", "outlook-send", "outlook-create", "outlook-new" };

        internal static int Main(string[] args)
        {
            // A call without exactly a method and a file, or with an unlisted method such as
            // "fax", returns 2 before the file is read.
            if (args.Length != 2 || !Methods.Contains(args[0]))
            {
                Console.Error.WriteLine("Usage: dotnet run --project src -- <smtp|outlook-send|outlook-create|outlook-new> FILE.xml");
                return 2;
            }

            try
            {
                var root = XElement.Load(args[1]);
                // File paths in the XML are relative to its folder.
                string folder = Path.GetDirectoryName(Path.GetFullPath(args[1]));
                // A missing Template element leaves template null, so the next member access
                // throws and the run ends with 1.
                var template = root.Element("Template");
                var displayOptions = new InterfaceDisplayOptions();
                foreach (var flag in template.Element("DisplayOptions")?.Elements() ?? Enumerable.Empty<XElement>())
                {
                    // Each child of DisplayOptions sets the bool property of the same name, so
                    // <EmailFromVisible>false</EmailFromVisible> sets EmailFromVisible to false. A
                    // name with no matching property makes GetProperty return null and ends the
                    // run with 1.
                    typeof(InterfaceDisplayOptions).GetProperty(flag.Name.LocalName).SetValue(displayOptions, (bool)flag);
                }

                // Absent elements become null strings. TAGMode defaults to false, and each Email
                // is selected unless its Selected attribute says otherwise.
                var model = new ItineraryGenerateOptions
                {
                    SelectedTemplateDefinition = new TemplateDefinition
                    {
                        DisplayOptions = displayOptions,
                        EmailSubjectTemplate = (string)template.Element("EmailSubjectTemplate"),
                        EmailTemplate = (string)template.Element("EmailTemplate"),
                        EmailAttachmentFileNameTemplate = (string)template.Element("EmailAttachmentFileNameTemplate")
                    },
                    FromEmail = (string)root.Element("FromEmail"),
                    CCEmail = (string)root.Element("CCEmail"),
                    BCCEmail = (string)root.Element("BCCEmail"),
                    TAGMode = (bool?)root.Element("TAGMode") ?? false,
                    EmailHeader = (string)root.Element("EmailHeader"),
                    EmailFooter = (string)root.Element("EmailFooter"),
                    SMTPSettings = new SMTPDefinition(root.Element("SMTP")),
                    Emails = root.Elements("Email").Select(e => new EmailOption { Email = e.Value, IsSelected = (bool?)e.Attribute("Selected") ?? true }).ToList()
                };

                // Data children become template variables keyed by element name, with their text
                // as the value; two children with the same name make ToDictionary throw.
                var dataDictionary = (root.Element("Data")?.Elements() ?? Enumerable.Empty<XElement>()).ToDictionary(e => e.Name.LocalName, e => (object)e.Value);
                Stream pdfData = root.Element("Pdf") == null ? null : File.OpenRead(Path.Combine(folder, root.Element("Pdf").Value));
                string wordDocFilePath = null;
                if (root.Element("WordDoc") != null)
                {
                    // The Outlook path deletes the file it is given, so it gets a copy.
                    wordDocFilePath = FilePathUtils.BuildFullFilePath(Path.GetFileName(root.Element("WordDoc").Value));
                    File.Copy(Path.Combine(folder, root.Element("WordDoc").Value), wordDocFilePath, true);
                }
                // Keys are the opened ICS streams and values are the bare file names used as
                // attachment names.
                var icsFiles = root.Elements("Ics").ToDictionary(e => (Stream)File.OpenRead(Path.Combine(folder, e.Value)), e => Path.GetFileName(e.Value));

                switch (args[0])
                {
                    case "smtp":
                        EmailFunctions.SendEmail(model, pdfData, wordDocFilePath, icsFiles, dataDictionary);
                        break;
                    case "outlook-new":
                        EmailFunctions.SendEmailUsingOutlookNew(model, pdfData, wordDocFilePath, icsFiles, dataDictionary);
                        break;
                    default:
                        // Both remaining names land here; only "outlook-create" passes true.
                        EmailFunctions.SendEmailUsingOutlook(model, pdfData, wordDocFilePath, icsFiles, dataDictionary, args[0] == "outlook-create");
                        break;
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Only the message is written, so the caller sees the error text but no stack
                // trace.
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
