/*
 * Event arguments carrying one remark display name, which the constructor copies into a public
 * field.
 */
using System;

namespace LorviNix.Models
{
    public class DefaultRemarkEventArgs : EventArgs 
    {
        public string RemarkDisplayName;

        public DefaultRemarkEventArgs(string remarkDisplayName)
        {
            this.RemarkDisplayName = remarkDisplayName;
        }
     }
}
