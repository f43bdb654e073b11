/*
 * Groups a location, pest group, chart type and date range into one set of chart query values.
 */
using System;

namespace TorleMex.Mobile.Model.Parameters
{
    public class PestChartParameter
    {
        public Guid LocaitonId { get; set; }

        /// <summary>
        /// Both are plain strings, so any text or null is accepted.
        /// </summary>
        public string PestGroup { get; set; }

        public string ChartType { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
