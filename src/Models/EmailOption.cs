namespace LorviNix.Models
{
    /// <summary>
    /// One "To" address; only selected addresses receive the e-mail.
    /// </summary>
    public class EmailOption
    {
        public string Email { get; set; }

        public bool IsSelected { get; set; }
    }
}
