/*
 * Event arguments carrying one template display name, which the constructor copies into a public
 * field.
 */
using System;

namespace LorviNix.Models
{
    public class DefaultTemplateEventArgs : EventArgs 
    {
        public string TemplateDisplayName;

        public DefaultTemplateEventArgs(string templateDisplayName)
        {
            this.TemplateDisplayName = templateDisplayName;
        }
     }
}
