namespace LorviNix.Models
{
    /// <summary>
    /// One output the user can select; ObservableNodeList lists the short titles of those selected.
    /// </summary>
    public class OutputOption
    {
        public string ShortTitle { get; set; }

        public bool IsSelected { get; set; }
    }
}
