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
        /// Joins the ShortTitle of selected items with commas, e.g. "A,B", or returns an empty
        /// string when none is selected.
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

            // TrimEnd removes every trailing comma, including any at the end of the last title.
            return sb.ToString().TrimEnd(',');
        }
    }
}
