/*
 * Sends a generated itinerary email by one of three routes. The first delivers it directly over
 * SMTP. The second builds it through the Outlook COM object model and either sends it or shows it
 * as a draft. The third writes an .eml draft to disk and opens it through the shell. Every route
 * first adds header and footer entries to the shared data dictionary and then renders the body and
 * subject from the selected template with that dictionary, so this order matters. Attachments are
 * an optional PDF stream, an optional Word file path and ICS streams named by their dictionary
 * values. Failures are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Shared.Templating;
using LorviNix.Models;
using Serilog;
using Attachment = System.Net.Mail.Attachment;

namespace LorviNix.Utilities
{
    internal class EmailFunctions
    {
        /// <summary>
        /// Shared logger tagged with this class as its source context; each step writes a progress
        /// line, so the log shows how far a failed send got.
        /// </summary>
        private static readonly ILogger _log = SerilogHelper.NAFLogger.ForContext<EmailFunctions>();

        #region Email

        // this is the email method for ItiniaryToX (still on .Net FX and using System.net.mail plus Windows SMTP configs)
        internal static void SendEmail(ItineraryGenerateOptions model, Stream pdfData, string wordDocFilePath, Dictionary<Stream, string> icsFiles, Dictionary<string, object> dataDictionary)
        {
            // Process email template settings
            _log.Information("Email - Start");

            // Generate Header and Footer
            HandleHeaderAndFooter(model, dataDictionary);

            // Generate Template
            string email = GenerateEmailTemplate(model, dataDictionary);

            // Set From address - Either From model or User Settings
            _log.Information("Email - Generate From");
            // The model's From address is used only when the template shows the From field and
            // something was typed; otherwise the SMTP settings address is used. MailAddress
            // rejects an empty or malformed string, so an empty fallback stops the send here,
            // before any message is built.
            var fromAddress = model.SelectedTemplateDefinition.DisplayOptions.EmailFromVisible && !string.IsNullOrEmpty(model.FromEmail) ? new MailAddress(model.FromEmail) : new MailAddress(model.SMTPSettings.FromEmailAddress);

            // Generate subject line
            var subjectLine = GenerateEmailSubject(model, dataDictionary);
            // End process

            // Build email message
            _log.Information("Email - Build Email Message");
            // Disposing the message at the end of this block also disposes its attachments and the
            // streams they wrap, so Send has to happen inside the block.
            using (var message = new MailMessage
            {
                From = fromAddress,
                Body = email,
                Subject = subjectLine
            })
            {
                // To Emails
                foreach (var toAddress in model.Emails.Where(em => em.IsSelected))
                {
                    _log.Information("Email - To Email: {Email}", toAddress.Email);
                    // Only entries marked IsSelected become To recipients.
                    message.To.Add(toAddress.Email);
                }

                // CC Emails
                if (model.SelectedTemplateDefinition.DisplayOptions.EmailCCVisible && !string.IsNullOrEmpty(model.CCEmail))
                {
                    _log.Information("Email - CC Email: {Email}", model.CCEmail);
                    message.CC.Add(string.Join(",", model.CCEmail.Replace(";", ",").Split(',').Where(a => !string.IsNullOrWhiteSpace(a))));
                }

                // BCC Emails
                if (model.SelectedTemplateDefinition.DisplayOptions.EmailBCCVisible && !string.IsNullOrEmpty(model.BCCEmail))
                {
                    _log.Information("Email - BCC Email: {Email}", model.BCCEmail);
                    // Uses the same comma and semicolon splitting as the CC list above.
                    message.Bcc.Add(string.Join(",", model.BCCEmail.Replace(";", ",").Split(',').Where(a => !string.IsNullOrWhiteSpace(a))));
                    // If in Tag Mode add the hard coded BCC address from XML Config file to the mail item
                    if (model.TAGMode)
                    {
                        _log.Information("Email - TAG Auto BCC: {Email}", model.SMTPSettings.BccEmailAddress);
                        // The TAG-mode settings address is added only in this branch, that is,
                        // only when a BCC was also typed; the else branch below adds the settings
                        // BCC whenever it is non-empty, whether or not TAG mode is on.
                        message.Bcc.Add(model.SMTPSettings.BccEmailAddress);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(model.SMTPSettings.BccEmailAddress))
                    {
                        _log.Information("Outlook - BCC Email from SMTP Settings: {Email}", model.SMTPSettings.BccEmailAddress);
                        message.Bcc.Add(model.SMTPSettings.BccEmailAddress);
                    }
                }

                message.IsBodyHtml = true;

                _log.Information("Email - Create SMTP Client");
                // Network delivery to the configured host; the client is disposed when the
                // enclosing block ends, after Send.
                using var smtpClient = new SmtpClient
                {
                    Host = model.SMTPSettings.SMTPHost,
                    EnableSsl = model.SMTPSettings.SMTPUseSSL,
                    DeliveryMethod = SmtpDeliveryMethod.Network
                };
                // -1 is what SMTPDefinition stores for a missing or empty port; in that case the
                // client keeps its own default port.
                if (model.SMTPSettings.SMTPPort != -1)
                {
                    smtpClient.Port = model.SMTPSettings.SMTPPort;
                }

                _log.Information("Email - Apply Credentials");
                // Credentials are always set, even when the username and password are empty
                // strings.
                smtpClient.Credentials = new NetworkCredential(model.SMTPSettings.SMTPUsername, model.SMTPSettings.SMTPPassword);
                // The timeout is in milliseconds, so the synchronous Send gets 30 seconds before
                // it throws.
                smtpClient.Timeout = 30000;

                // Email - Attach PDF
                if (pdfData != null)
                {
                    _log.Information("Email - Attach PDF");
                    var pdfName = GetPDFName(model, dataDictionary);
                    // The stream is read from its current position, so the caller must rewind it
                    // after writing. The name comes from the attachment file name template through
                    // GetPDFName.
                    message.Attachments.Add(new Attachment(pdfData, pdfName));
                }

                // Email - Attach Word Doc
                if (!string.IsNullOrEmpty(wordDocFilePath))
                {
                    _log.Information("Email - Attach Word Doc");
                    // The second argument is the media type, and the attachment name is taken from
                    // the file path. On this path the file is read from disk and is not deleted.
                    message.Attachments.Add(new Attachment(wordDocFilePath, "application/octet-stream"));
                }

                // Email - Attach ICS File
                if (icsFiles.Any())
                {
                    _log.Information("Email - Attach ICS files");
                    foreach (var file in icsFiles)
                    {
                        // Each dictionary key is the content stream and its value is the
                        // attachment name. icsFiles must not be null, because Any is called on it.
                        message.Attachments.Add(new Attachment(file.Key, file.Value));
                    }
                }

                // Email - Send
                _log.Information("Email - Send");
                try
                {
                    smtpClient.Send(message);
                }
                catch (System.Exception ex)
                {
                    _log.Error(ex, "Error whilst sending Email command");
                    // Logged and then rethrown so the caller sees the failure; nothing is retried.
                    throw ex;
                }
            }

            _log.Information("Email - End");
        }

        #endregion

        #region Outlook methods

        /// <summary>
        /// Builds the mail through the Outlook COM object model. When createInOutlook is true the
        /// item is opened for the user to edit; otherwise it is sent at once. Attachments are
        /// written to temp files, attached by value and deleted straight away, and the caller's
        /// Word file is deleted as well.
        /// </summary>
        internal static void SendEmailUsingOutlook(ItineraryGenerateOptions model, Stream pdfData, string wordDocFilePath, Dictionary<Stream, string> icsFiles, Dictionary<string, object> dataDictionary, bool createInOutlook)
        {
            _log.Information("Outlook Classic - Start");

            try
            {
                _log.Information("Outlook - Create Application/Message");
                // Creates the COM object registered under this class ID and casts it to the
                // Outlook Application interface; the cast fails if the object does not expose that
                // interface.
                var outlookApplication = (Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                MailItem mailItem = (MailItem)outlookApplication.CreateItem(OlItemType.olMailItem);

                // Generate Header and Footer
                HandleHeaderAndFooter(model, dataDictionary);

                // Generate Template
                string email = GenerateEmailTemplate(model, dataDictionary);
                string emailSubject = GenerateEmailSubject(model, dataDictionary);

                // Assign Fields to object
                mailItem.HTMLBody = email;
                mailItem.Subject = emailSubject;

                // Set address collections from model
                var recipients = mailItem.Recipients;

                // "To:" addresses
                foreach (var toAddress in model.Emails.Where(em => em.IsSelected))
                {
                    _log.Information("Outlook - To Email: {Email}", toAddress.Email);
                    // A recipient added without a Type is a To recipient. Resolve tries to match
                    // the entry against the address book, but its result is not checked, so an
                    // unresolved entry stays on the item.
                    recipients.Add(toAddress.Email).Resolve();
                }

                // "Cc:" addresses
                if (model.SelectedTemplateDefinition.DisplayOptions.EmailCCVisible
                    && !string.IsNullOrEmpty(model.CCEmail))
                {
                    _log.Information("Outlook - CC Email: {Email}", model.CCEmail);
                    foreach (var ccAddress in model.CCEmail.Replace(';', ',').Split(new []{','}, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                    {
                        Recipient newRecipient = recipients.Add(ccAddress);
                        // The type has to be set on each entry, because Add on its own creates a
                        // To recipient.
                        newRecipient.Type = (int)OlMailRecipientType.olCC;
                        newRecipient.Resolve();
                    }
                }

                // "Bcc:" addresses
                if (model.SelectedTemplateDefinition.DisplayOptions.EmailBCCVisible
                    && !string.IsNullOrEmpty(model.BCCEmail))
                {
                    _log.Information("Outlook - BCC Email: {Email}", model.BCCEmail);
                    foreach (var bccAddress in model.BCCEmail.Replace(';', ',').Split(new []{','}, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                    {
                        Recipient newRecipient = recipients.Add(bccAddress);
                        newRecipient.Type = (int)OlMailRecipientType.olBCC;
                        newRecipient.Resolve();
                    }
                    // If in Tag Mode add the hard coded BCC address from XML Config file to the mail item
                    if (model.TAGMode)
                    {
                        _log.Information("Outlook - TAG Auto BCC: {Email}", model.SMTPSettings.BccEmailAddress);
                        // Added as a single recipient without splitting, unlike the settings
                        // address in the else branch below, which may hold several addresses
                        // separated by commas or semicolons.
                        Recipient newRecipient = recipients.Add(model.SMTPSettings.BccEmailAddress);
                        newRecipient.Type = (int)OlMailRecipientType.olBCC;
                        newRecipient.Resolve();
                    }
                }
                else
                {
                    if (model.SMTPSettings != null && !string.IsNullOrEmpty(model.SMTPSettings.BccEmailAddress))
                    {
                        _log.Information("Outlook - BCC Email from SMTP Settings: {Email}", model.SMTPSettings.BccEmailAddress);
                        foreach (var bccAddress in model.SMTPSettings.BccEmailAddress.Replace(';', ',').Split(new []{','}, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                        {
                            Recipient newRecipient = recipients.Add(bccAddress);
                            newRecipient.Type = (int)OlMailRecipientType.olBCC;
                            newRecipient.Resolve();
                        }
                    }
                }

                _log.Information("Outlook - Process Attachments");
                // Positions start one past the body length and increase by one per attachment, so
                // each attachment gets a later position than the one before it.
                int attachmentHtmlPosition = mailItem.HTMLBody.Length + 1;
                // By-value attachments are copied into the mail item, which is why the source
                // files can be deleted right after Add.
                int attachmentType = (int)OlAttachmentType.olByValue;

                if (pdfData != null)
                {
                    _log.Information("Outlook - Attach PDF");
                    // The template-made PDF name is turned into a file path. That file is created
                    // or overwritten, filled from the stream's current position, closed, attached
                    // and then deleted.
                    var fileName = FilePathUtils.BuildFullFilePath(GetPDFName(model, dataDictionary));
                    using (var fileStream = File.Create(fileName))
                    {
                        pdfData.CopyTo(fileStream);
                        // The file is closed before Add so its contents are flushed and it is no
                        // longer held open; the using block then disposes an already-closed
                        // stream, which does nothing further.
                        fileStream.Close();
                        mailItem.Attachments.Add(fileName, attachmentType, attachmentHtmlPosition, Type.Missing);
                        attachmentHtmlPosition++;

                        // Clear memory and temp files
                        File.Delete(fileName);
                    }
                }

                if (!string.IsNullOrEmpty(wordDocFilePath))
                {
                    _log.Information("Outlook - Attach Word Doc");
                    // The caller's Word file is attached and then deleted, so the path cannot be
                    // used after this call, unlike in SendEmail.
                    mailItem.Attachments.Add(wordDocFilePath, attachmentType, attachmentHtmlPosition, Type.Missing);
                    attachmentHtmlPosition++;

                    // Clear memory and temp files
                    File.Delete(wordDocFilePath);
                }

                if (icsFiles.Any())
                {
                    _log.Information("Outlook - Attach ICS Files");
                    foreach (var file in icsFiles)
                    {
                        // Each ICS file goes through the same create, copy, close, attach and
                        // delete cycle as the PDF and is named by its dictionary value.
                        var fileName = FilePathUtils.BuildFullFilePath(file.Value);
                        using (var fileStream = File.Create(fileName))
                        {
                            file.Key.CopyTo(fileStream);
                            fileStream.Close();
                            mailItem.Attachments.Add(fileName, attachmentType, attachmentHtmlPosition, Type.Missing);
                            attachmentHtmlPosition++;

                            // Clear memory and temp files
                            File.Delete(fileName);
                        }
                    }
                }

                // Send mail
                _log.Information("Outlook - Send/Create");
                if (createInOutlook) {
                    // Display opens the item for editing without sending it; Type.Missing leaves
                    // the optional modal argument unset.
                    mailItem.Display(Type.Missing);
                } else {
                    mailItem.Send();
                }
                
                // Drops the method's references to the COM objects once the mail has been handed
                // over.
                recipients = null;
                mailItem = null;
                outlookApplication = null;
            }
            catch (System.Exception ex)
            {
                _log.Error(ex, "Error whilst sending Email via Outlook Classic");
                throw ex; // re-throw exception to allow default try/catch to display MsgBox
            }

            _log.Information("Outlook Classic - End");
        }

        /// <summary>
        /// Produces a draft instead of sending: the message is written as an .eml file and opened
        /// through the shell, and nothing reaches a mail server here.
        /// </summary>
        internal static void SendEmailUsingOutlookNew(ItineraryGenerateOptions model, Stream pdfData, string wordDocFilePath, Dictionary<Stream, string> icsFiles, Dictionary<string, object> dataDictionary)
        {
            _log.Information("Outlook New - Start");

            try
            {
                _log.Information("Create new Mail Message");

                // Generate Header and Footer
                HandleHeaderAndFooter(model, dataDictionary);

                string email = GenerateEmailTemplate(model, dataDictionary);
                string emailSubject = GenerateEmailSubject(model, dataDictionary);

                using var mailMessage = new MailMessage();
                // The model's From address is used only when the template shows the From field and a
                // value was entered; otherwise the SMTP settings address is used.
                mailMessage.From = model.SelectedTemplateDefinition.DisplayOptions.EmailFromVisible && !string.IsNullOrEmpty(model.FromEmail) ? new MailAddress(model.FromEmail) : new MailAddress(model.SMTPSettings.FromEmailAddress);
                mailMessage.Subject = emailSubject;
                mailMessage.IsBodyHtml = true;
                mailMessage.Body = email;

                foreach (var toAddress in model.Emails.Where(em => em.IsSelected))
                {
                    _log.Information("Outlook - To Email: {Email}", toAddress.Email);
                    mailMessage.To.Add(toAddress.Email);
                }

                if (model.SelectedTemplateDefinition.DisplayOptions.EmailCCVisible && !string.IsNullOrEmpty(model.CCEmail))
                {
                    _log.Information("Outlook - CC Email: {Email}", model.CCEmail);
                    // Uses the same comma and semicolon splitting as in SendEmail.
                    mailMessage.CC.Add(string.Join(",", model.CCEmail.Replace(';', ',').Split(',').Where(a => !string.IsNullOrWhiteSpace(a))));
                }

                if (model.SelectedTemplateDefinition.DisplayOptions.EmailBCCVisible && !string.IsNullOrEmpty(model.BCCEmail))
                {
                    _log.Information("Outlook - BCC Email: {Email}", model.BCCEmail);
                    mailMessage.Bcc.Add(string.Join(",", model.BCCEmail.Replace(';', ',').Split(',').Where(a => !string.IsNullOrWhiteSpace(a))));
                    // If in Tag Mode add the hard coded BCC address from XML Config file to the mail item
                    if (model.TAGMode)
                    {
                        _log.Information("Outlook - TAG Auto BCC: {Email}", model.SMTPSettings.BccEmailAddress);
                        mailMessage.Bcc.Add(model.SMTPSettings.BccEmailAddress);
                    }
                }
                else
                {
                    if (model.SMTPSettings != null && !string.IsNullOrEmpty(model.SMTPSettings.BccEmailAddress))
                    {
                        _log.Information("Outlook - BCC Email from SMTP Settings: {Email}", model.SMTPSettings.BccEmailAddress);
                        // Here the settings BCC is split like the typed lists, while in TAG mode
                        // above it is added whole.
                        mailMessage.Bcc.Add(string.Join(",", model.SMTPSettings.BccEmailAddress.Replace(';', ',').Split(',').Where(a => !string.IsNullOrWhiteSpace(a))));
                    }
                }

                // Target path for the finished draft: the path built from an empty name, with
                // ".eml" appended.
                string emlFilePath = FilePathUtils.BuildFullFilePath(string.Empty) + ".eml";

                _log.Information("Outlook - Process Attachments");
                if (pdfData != null)
                {
                    _log.Information("Outlook - Attach PDF");
                    var fileName = FilePathUtils.BuildFullFilePath(GetPDFName(model, dataDictionary));
                    using (var fileStream = File.Create(fileName))
                    {
                        pdfData.CopyTo(fileStream);
                        fileStream.Close();
                        // These attachments keep their files open until the message is disposed, after the
                        // draft is opened, so the temp files are not deleted on this path.
                        mailMessage.Attachments.Add(new Attachment(fileName));
                    }
                }

                if (!string.IsNullOrEmpty(wordDocFilePath))
                {
                    _log.Information("Outlook - Attach Word Doc");
                    // No media type is given, so the Attachment constructor infers one from the
                    // file name; the Word file is not deleted on this path.
                    mailMessage.Attachments.Add(new Attachment(wordDocFilePath));
                }

                if (icsFiles.Any())
                {
                    _log.Information("Outlook - Attach ICS Files");
                    foreach (KeyValuePair<Stream, string> file in icsFiles)
                    {
                        var fileName = FilePathUtils.BuildFullFilePath(file.Value);
                        using (var fileStream = File.Create(fileName))
                        {
                            file.Key.CopyTo(fileStream);
                            fileStream.Close();
                            // As with the PDF above, these temp files stay on disk.
                            mailMessage.Attachments.Add(new Attachment(fileName));
                        }
                    }
                }

                using (var smtpClient = new SmtpClient())
                {
                    // Pickup-directory delivery writes the message as an .eml file into the temp
                    // folder instead of sending it over the network.
                    smtpClient.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    smtpClient.PickupDirectoryLocation = FilePathUtils.TempFolderPath;
                    smtpClient.Send(mailMessage);
                    var directory = new DirectoryInfo(smtpClient.PickupDirectoryLocation);
                    // The pickup file gets a generated name, so the newest .eml in the folder is
                    // taken as the one just written and renamed to emlFilePath. First throws if no
                    // .eml exists, and MoveTo throws if a file is already at emlFilePath.
                    directory.GetFiles("*.eml").OrderByDescending(f => f.LastWriteTime).First().MoveTo(emlFilePath);
                }

                var eml = File.ReadAllLines(emlFilePath, System.Text.Encoding.UTF8).ToList();
                // The X-Unsent header, placed ahead of all other headers, marks the file as an
                // unsent draft, so the mail client opens it for editing and sending.
                eml.Insert(0, "X-Unsent: 1");
                File.WriteAllLines(emlFilePath, eml, System.Text.Encoding.UTF8);

                // UseShellExecute opens the file with whatever program the system associates with
                // .eml files.
                Process.Start(new ProcessStartInfo(emlFilePath) { UseShellExecute = true });
            }
            catch (System.Exception ex)
            {
                _log.Error(ex, "Error whilst sending Email via Outlook New");
                throw ex; // re-throw exception to allow default try/catch to display MsgBox
            }

            _log.Information("Outlook - End");
        }

        // Generate Email Template
        private static string GenerateEmailTemplate(ItineraryGenerateOptions model, Dictionary<string, object> dataDictionary)
        {
            _log.Information("Email Common - Generate Template");
            // Renders the body from the selected template with the data dictionary; header and
            // footer entries appear only if HandleHeaderAndFooter ran first.
            return TemplateGenerator.Generate(dataDictionary, model.SelectedTemplateDefinition.EmailTemplate);
        }

        // Generate Email Subject
        private static string GenerateEmailSubject(ItineraryGenerateOptions model, Dictionary<string, object> dataDictionary)
        {
            _log.Information("Email Common - Generate Subject");
            // Newlines and tabs from the template's layout are removed with no space put in their
            // place: "Trip to\n\tRome" becomes "Trip toRome".
            return TemplateGenerator.Generate(dataDictionary, model.SelectedTemplateDefinition.EmailSubjectTemplate).Replace("\n", "").Replace("\t", "");
        }

        // Generate Header and Footer
        private static void HandleHeaderAndFooter(ItineraryGenerateOptions model, Dictionary<string, object> dataDictionary)
        {
            // Add header
            if (model.SelectedTemplateDefinition.DisplayOptions.EmailHeaderVisible){
                _log.Information("Email Common - Add Header");
                // Dictionary.Add throws on an existing key, so calling this twice with the same
                // dictionary fails; each send route calls it once, before rendering.
                dataDictionary.Add("EmailHeader", model.EmailHeader);
            }

            // Add footer
            if (model.SelectedTemplateDefinition.DisplayOptions.EmailFooterVisible){
                _log.Information("Email Common - Add Footer");
                // As with the header, the key is added only when the footer is visible, so
                // otherwise the template sees no EmailFooter entry.
                dataDictionary.Add("EmailFooter", model.EmailFooter);
            }
        }

        /// <summary>
        /// Builds the attachment name from its own template, strips newlines and tabs as the
        /// subject does, and then makes sure the name ends in .pdf.
        /// </summary>
        private static string GetPDFName(ItineraryGenerateOptions model, Dictionary<string, object> dataDictionary)
        {
            var pdfName = TemplateGenerator.Generate(dataDictionary, model.SelectedTemplateDefinition.EmailAttachmentFileNameTemplate).Replace("\n", "").Replace("\t", "");
            // The check ignores letter case: "Itinerary" becomes "Itinerary.pdf", while
            // "Itinerary.PDF" is left as it is.
            if (!pdfName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                pdfName += ".pdf";
            }
            return pdfName;
        }

        #endregion
    }
}
