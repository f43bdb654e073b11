/*
 * One pie slice: a numeric value with short and long labels.
 */
namespace TorleMex.Mobile.Model.V3.Mobile
{
    public class PieChartData
    {
        public double Value { get; set; }
        public string Label { get; set; }
        public string LongLabel { get; set; }
    }
}
