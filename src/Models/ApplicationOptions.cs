/*
 * Holds the application's option flags and PNR remark qualifiers as settable properties. The
 * initializers give the defaults: most flags start true, and the two remark qualifiers start as
 * "I" and an empty string.
 */
using Pelvirio.ApplicationFramework.Models.ThrustCarbon;

namespace LorviNix.Models
{
    public class ApplicationOptions
    {
        public bool EmailAddressAutoSelected { get; set; } = true;

        public bool AllowedToCopyFromPreview { get; set; }

        public bool RetrieveETickets { get; set; } = true;

        public bool RetrieveFares { get; set; } = true;

        public string PNRRemarkFirstQualifier { get; set; } = "I";

        public string PNRRemarkSecondQualifier { get; set; } = string.Empty;

        public bool PNRRemarkTurnedOff { get; set; }

        public bool RememberUserOutputSettings { get; set; }

        public bool HotelAndCarShouldBeAllDayEventsInICS { get; set; }

        public bool ShowDepartedSegmentsAutoSelected { get; set; } = true;

        public bool AutoEndPNR { get; set; } = true;

        public bool AccountInfoUseCurrentLocation { get; set; } = true;

        /// <summary>
        /// Has no initializer, so this stays null until something assigns it.
        /// </summary>
        public ThrustCarbonConfig ThrustCarbonConfiguration { get; set; }
    }
}
