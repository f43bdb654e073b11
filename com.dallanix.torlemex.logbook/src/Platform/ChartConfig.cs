/*
 * Picks the vertical axis range for a chart from the largest value it must show. The minimum is
 * always zero, and the maximum and tick interval come from a fixed table of value ranges. Callers
 * construct it with the peak value and then read the three properties.
 */
using Android.Runtime;
using Android.Graphics;
using Java.Util;
using Java.Lang;

namespace com.dallanix.torlemex.logbook.Platform
{
    public class ChartConfig
    {
        public ChartConfig(int max)
        {
            Minimum = 0;
            // The ranges do not overlap, so at most one branch assigns. If max is zero or
            // negative, nothing matches and Maximum and Interval stay 0. For example, max 120
            // falls in 100–199, which gives Maximum 200 and Interval 20, or ten ticks.
            if (max > 0 & max < 11)
            {
                Maximum = 10;
                Interval = 1;
            }
            if (max > 10 & max < 50)
            {
                Maximum = 50;
                Interval = 5;
            }
            if (max > 49 & max < 100)
            {
                Maximum = 100;
                Interval = 10;
            }
            if (max > 99 & max < 200)
            {
                Maximum = 200;
                Interval = 20;
            }
            if (max > 199 & max < 500)
            {
                Maximum = 500;
                Interval = 50;
            }
            if (max > 499 & max < 1000)
            {
                Maximum = 1000;
                Interval = 100;
            }
            if (max > 999 & max < 2000)
            {
                Maximum = 2000;
                Interval = 200;
            }
            if (max > 1999 & max < 3000)
            {
                Maximum = 3000;
                Interval = 300;
            }
            if (max > 2999 & max < 5000)
            {
                Maximum = 5000;
                Interval = 500;
            }
            // This range and the next one give six and five ticks rather than ten.
            if (max > 4999 & max < 15000)
            {
                Maximum = 15000;
                Interval = 2500;
            }
            if (max > 14999 & max < 25000)
            {
                Maximum = 25000;
                Interval = 5000;
            }
            // This range has no upper limit, so every max of 25000 or more gets the same 250000
            // axis with 25 ticks.
            if (max > 24999)
            {
                Maximum = 250000;
                Interval = 10000;
            }
        }
        public float Minimum { get; set; }
        public float Maximum { get; set; }
        public float Interval { get; set; }
    }
}
