namespace TorleMex.Mobile.Shared
{
    /// <summary>
    /// Fixed lists shown in pickers: month names, report periods and US states.
    /// </summary>
    public static class BoilerPlate
    {
        /// <summary>
        /// Full month names; index is the month number minus one.
        /// </summary>
        public static readonly string[] Months =
        {
            "January", "February", "March", "April", "May", "June",
            "July", "August", "September", "October", "November", "December"
        };

        /// <summary>
        /// The invariant "MMM" abbreviations; index is the month number minus one.
        /// </summary>
        public static readonly string[] MonthsPhone =
        {
            "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"
        };

        /// <summary>
        /// The report periods that the activity and audit screens switch on.
        /// </summary>
        public static readonly string[] ReportPeriods = { "Month", "Qtr", "Year" };

        /// <summary>
        /// US state codes for the location search; "Any" does not filter by state.
        /// </summary>
        public static readonly string[] States =
        {
            "Any",
            "AL", "AK", "AZ", "AR", "CA", "CO", "CT", "DE", "DC", "FL", "GA", "HI", "ID", "IL", "IN",
            "IA", "KS", "KY", "LA", "ME", "MD", "MA", "MI", "MN", "MS", "MO", "MT", "NE", "NV", "NH",
            "NJ", "NM", "NY", "NC", "ND", "OH", "OK", "OR", "PA", "RI", "SC", "SD", "TN", "TX", "UT",
            "VT", "VA", "WA", "WV", "WI", "WY"
        };
    }
}
