namespace LorviNix.Models
{
    /// <summary>
    /// The templates of the e-mail's body, subject and PDF attachment name, and which fields the
    /// template shows.
    /// </summary>
    public class TemplateDefinition
    {
        public InterfaceDisplayOptions DisplayOptions { get; set; } = new InterfaceDisplayOptions();

        public string EmailTemplate { get; set; }

        public string EmailSubjectTemplate { get; set; }

        public string EmailAttachmentFileNameTemplate { get; set; }
    }
}
