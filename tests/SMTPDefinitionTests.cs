/*
 * Checks how the SMTPDefinition constructor reads an SMTP XML element. Each child sets one
 * setting, and missing or empty values fall back to defaults. Text that cannot be parsed as a
 * number or a flag throws a FormatException.
 */
using System;
using System.Xml.Linq;
using LorviNix.Models;
using Xunit;

namespace LorviNix.Tests
{
    public class SMTPDefinitionTests
    {
        [Fact]
        public void ReadsEverySettingFromTheElement()
        {
            var smtp = new SMTPDefinition(XElement.Parse(
                "<SMTP><FromAddress>from@example.com</FromAddress><BccAddress>bcc@example.com</BccAddress>" +
                "<SMTPServerAddress>mail.example.com</SMTPServerAddress><SMTPPort>2525</SMTPPort>" +
                "<SMTPUserName>user</SMTPUserName><SMTPPassword>secret</SMTPPassword><SMTPUseSSL> True </SMTPUseSSL></SMTP>"));

            Assert.Equal("from@example.com", smtp.FromEmailAddress);
            Assert.Equal("bcc@example.com", smtp.BccEmailAddress);
            Assert.Equal("mail.example.com", smtp.SMTPHost);
            Assert.Equal(2525, smtp.SMTPPort);
            Assert.Equal("user", smtp.SMTPUsername);
            Assert.Equal("secret", smtp.SMTPPassword);
            Assert.True(smtp.SMTPUseSSL);
        }

        [Theory]
        [InlineData("<SMTP />")]
        [InlineData("<SMTP><SMTPPort></SMTPPort><SMTPUseSSL></SMTPUseSSL></SMTP>")]
        public void MissingOrEmptyPortGivesMinusOneAndNoSSL(string xml)
        {
            // An absent element and an empty one both give port -1, SSL off and an empty host
            // rather than null.
            var smtp = new SMTPDefinition(XElement.Parse(xml));

            Assert.Equal(-1, smtp.SMTPPort);
            Assert.False(smtp.SMTPUseSSL);
            Assert.Equal(string.Empty, smtp.SMTPHost);
        }

        [Theory]
        [InlineData("<SMTP><SMTPPort>twenty-five</SMTPPort></SMTP>")]
        [InlineData("<SMTP><SMTPUseSSL>yes</SMTPUseSSL></SMTP>")]
        public void TextThatIsNotANumberOrFlagThrows(string xml)
        {
            // The exception comes from the constructor itself, so a bad port or flag fails as soon
            // as the settings are built.
            Assert.Throws<FormatException>(() => new SMTPDefinition(XElement.Parse(xml)));
        }
    }
}
