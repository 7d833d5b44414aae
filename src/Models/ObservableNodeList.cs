/*
 * Observable list of OutputOption items that can render its selected items as one comma-separated
 * string of short titles.
 */
using System.Collections.ObjectModel;
using System.Text;

namespace LorviNix.Models
{
    public class ObservableNodeList : ObservableCollection<OutputOption>
    {
        public ObservableNodeList()
            : base()
        {
        }

        /// <summary>
        /// Example: items titled X (selected), Y (not selected) and Z (selected) give "X,Z"; with
        /// nothing selected the result is empty.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var item in Items)
            {
                if (item.IsSelected)
                {
                    sb.Append(item.ShortTitle);
                    sb.Append(",");
                }
            }

            // Only the separator after the last title goes.
            return sb.Length == 0 ? string.Empty : sb.ToString(0, sb.Length - 1);
        }
    }
}
