using System;
using System.IO;
using System.Linq;
using MimeKit;
using netDumbster.smtp;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Xunit;

namespace LorviNix.Tests
{
    /// <summary>
    /// Each job run as the program's start runs it, on an itinerary file the test writes.
    /// </summary>
    public class JobTests
    {
        private static string WriteItinerary(int smtpPort, string attachmentNameTemplate = "Trip-{{ PNR }}", string displayOptions = "", string bcc = "")
        {
            string folder = Directory.CreateTempSubdirectory("LorviNixTests").FullName;
            File.WriteAllText(Path.Combine(folder, "itinerary.pdf"), "%PDF-1.4");
            File.WriteAllText(Path.Combine(folder, "flight.ics"), "BEGIN:VCALENDAR\r\nEND:VCALENDAR\r\n");
            string path = Path.Combine(folder, "itinerary.xml");
            File.WriteAllText(path, @"<ItineraryEmail>
  <SMTP>
    <FromAddress>bookings@example.com</FromAddress>
    <BccAddress>archive@example.com</BccAddress>
    <SMTPServerAddress>127.0.0.1</SMTPServerAddress>
    <SMTPPort>PORT</SMTPPort>
  </SMTP>
  <Template>
    <EmailSubjectTemplate>Itinerary
{{ PNR }}</EmailSubjectTemplate>
    <EmailTemplate><![CDATA[<p>{{ EmailHeader }}</p><p>{{ Name }}</p><p>{{ EmailFooter }}</p>]]></EmailTemplate>
    <EmailAttachmentFileNameTemplate>NAME</EmailAttachmentFileNameTemplate>
    <DisplayOptions>OPTIONS</DisplayOptions>
  </Template>
  <FromEmail>agent@example.com</FromEmail>
  <CCEmail>office@example.com; boss@example.com</CCEmail>
  <EmailHeader>Hello</EmailHeader>
  <EmailFooter>Goodbye</EmailFooter>
  <Email>jane@example.com</Email>
  <Email Selected=""false"">john@example.com</Email>
  <Data><PNR>ABC123</PNR><Name>Jane Smith</Name></Data>
  <Pdf>itinerary.pdf</Pdf>
  <Ics>flight.ics</Ics>
  BCC
</ItineraryEmail>".Replace("PORT", smtpPort.ToString()).Replace("BCC", bcc).Replace("NAME", attachmentNameTemplate).Replace("OPTIONS", displayOptions));
            return path;
        }

        private static void AssertItinerary(MimeMessage message, string from, string pdfName)
        {
            Assert.Equal("ItineraryABC123", message.Subject);
            Assert.Equal(from, message.From.Mailboxes.Single().Address);
            Assert.Equal(new[] { "jane@example.com" }, message.To.Mailboxes.Select(m => m.Address));
            Assert.Equal(new[] { "office@example.com", "boss@example.com" }, message.Cc.Mailboxes.Select(m => m.Address));
            Assert.Equal("<p>Hello</p><p>Jane Smith</p><p>Goodbye</p>", message.HtmlBody);
            Assert.Equal(new[] { pdfName, "flight.ics" }, message.Attachments.Select(a => ((MimePart)a).FileName));
        }

        /// <summary>
        /// A name that ends in ".pdf" in any case keeps its name.
        /// </summary>
        [Theory]
        [InlineData("Trip-{{ PNR }}", "Trip-ABC123.pdf")]
        [InlineData("Trip-{{ PNR }}.PDF", "Trip-ABC123.PDF")]
        public void SmtpSendsTheItinerary(string attachmentNameTemplate, string pdfName)
        {
            using (var server = Configuration.Configure().WithRandomPort().Build())
            {
                Assert.Equal(0, Program.Main(new[] { "smtp", WriteItinerary(server.Configuration.Port, attachmentNameTemplate) }));

                var received = server.ReceivedEmail.Single();
                AssertItinerary(MimeMessage.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(received.Data))), "agent@example.com", pdfName);
            }
        }

        /// <summary>
        /// A filled-in BCC gets the settings' BCC too in TAG mode only; a hidden or empty one is
        /// replaced by the settings' BCC. A list that ends with a separator adds no empty address.
        /// </summary>
        [Theory]
        [InlineData("", "<BCCEmail>bcc@example.com</BCCEmail><TAGMode>true</TAGMode>", "bcc@example.com archive@example.com")]
        [InlineData("", "<BCCEmail>bcc@example.com</BCCEmail>", "bcc@example.com")]
        [InlineData("", "<BCCEmail>bcc@example.com;</BCCEmail>", "bcc@example.com")]
        [InlineData("<EmailBCCVisible>false</EmailBCCVisible>", "<BCCEmail>bcc@example.com</BCCEmail><TAGMode>true</TAGMode>", "archive@example.com")]
        public void SmtpBlindCopiesFollowTheTagRules(string displayOptions, string bcc, string blindCopies)
        {
            using (var server = Configuration.Configure().WithRandomPort().Build())
            {
                Assert.Equal(0, Program.Main(new[] { "smtp", WriteItinerary(server.Configuration.Port, displayOptions: displayOptions, bcc: bcc) }));

                Assert.Equal(blindCopies, string.Join(" ", server.ReceivedEmail.Single().BccAddresses.Select(a => a.Address)));
            }
        }

        /// <summary>
        /// Linux has no COM, so classic Outlook ends with the error; an unknown method gets the usage.
        /// </summary>
        [Theory]
        [InlineData("outlook-send", 1)]
        [InlineData("fax", 2)]
        public void ClassicOutlookOrAnUnknownMethodEndsWithAnError(string method, int exitCode)
        {
            Assert.Equal(exitCode, Program.Main(new[] { method, WriteItinerary(25) }));
        }

        /// <summary>
        /// A hidden From field is ignored even when a value was entered: the SMTP settings' From is
        /// used. A second draft with the same attachment names follows the first.
        /// </summary>
        [Fact]
        public void OutlookNewWritesAnUnsentDraftAndOpensIt()
        {
            string stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs"));
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

            string itinerary = WriteItinerary(25, displayOptions: "<EmailFromVisible>false</EmailFromVisible>");
            Assert.Equal(0, Program.Main(new[] { "outlook-new", itinerary }));
            Assert.Equal(0, Program.Main(new[] { "outlook-new", itinerary }));

            var draft = new DirectoryInfo(FilePathUtils.TempFolderPath).GetFiles("*.eml").OrderByDescending(f => f.LastWriteTime).First();
            Assert.Equal("X-Unsent: 1", File.ReadLines(draft.FullName).First());
            AssertItinerary(MimeMessage.Load(draft.FullName), "bookings@example.com", "Trip-ABC123.pdf");
        }
    }
}
