// Stand-in for Outlook's interop types (Microsoft.Office.Interop.Outlook), which no registry
// serves: only what EmailFunctions calls, with Outlook's own enum values. Linux has no COM, so
// nothing here reaches Outlook.
namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olMailItem = 0
    }

    public enum OlMailRecipientType
    {
        olCC = 2,
        olBCC = 3
    }

    public enum OlAttachmentType
    {
        olByValue = 1
    }

    public interface Application
    {
        object CreateItem(OlItemType ItemType);
    }

    public interface MailItem
    {
        string HTMLBody { get; set; }
        string Subject { get; set; }
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        void Display(object Modal);
        void Send();
    }

    public interface Recipients
    {
        Recipient Add(string Name);
    }

    public interface Recipient
    {
        int Type { get; set; }
        bool Resolve();
    }

    public interface Attachments
    {
        void Add(object Source, object Type, object Position, object DisplayName);
    }
}
