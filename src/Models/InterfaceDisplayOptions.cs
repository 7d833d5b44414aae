/*
 * Holds nine visibility switches for parts of the output form, each a property over a private
 * field. EmailFunctions reads the From, CC, BCC, header and footer switches to decide which typed
 * values and template entries go into a mail.
 */
namespace LorviNix.Models
{
    public class InterfaceDisplayOptions
    {
        /// <summary>
        /// Every backing field starts true, so a new instance shows every part until a caller
        /// clears a flag.
        /// </summary>
        private bool _emailFromVisible = true;
        private bool _emailCCVisible = true;
        private bool _emailBCCVisible = true;
        private bool _remarkSelectorVisible = true;
        private bool _estaSelectorVisible = true;
        private bool _emailHeaderVisible = true;
        private bool _emailFooterVisible = true;
        private bool _agentNameVisible = true;
        private bool _timeformatVisible = true;

        /// <summary>
        /// When false, the mail From address always comes from the SMTP settings, whatever the user
        /// typed.
        /// </summary>
        public bool EmailFromVisible
        {
            get { return _emailFromVisible; }
            set { _emailFromVisible = value; }
        }

        public bool EmailCCVisible
        {
            get { return _emailCCVisible; }
            set { _emailCCVisible = value; }
        }

        /// <summary>
        /// When false, typed BCC text is ignored and only the SMTP settings BCC is used, if it is
        /// set.
        /// </summary>
        public bool EmailBCCVisible
        {
            get { return _emailBCCVisible; }
            set { _emailBCCVisible = value; }
        }

        public bool RemarkSelectorVisible
        {
            get { return _remarkSelectorVisible; }
            set { _remarkSelectorVisible = value; }
        }

        public bool EstaSelectorVisible
        {
            get { return _estaSelectorVisible; }
            set { _estaSelectorVisible = value; }
        }

        /// <summary>
        /// When false, no EmailHeader entry is added to the template data.
        /// </summary>
        public bool EmailHeaderVisible
        {
            get { return _emailHeaderVisible; }
            set { _emailHeaderVisible = value; }
        }

        public bool EmailFooterVisible
        {
            get { return _emailFooterVisible; }
            set { _emailFooterVisible = value; }
        }

        public bool AgentNameVisible
        {
            get { return _agentNameVisible; }
            set { _agentNameVisible = value; }
        }

        public bool TimeFormatVisible
        {
            get { return _timeformatVisible; }
            set { _timeformatVisible = value; }
        }
    }
}
