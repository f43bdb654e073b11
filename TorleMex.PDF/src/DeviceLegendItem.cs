/*
 * Holds a device type name together with the red, green, blue and alpha bytes of its color.
 */
namespace TorleMex.PDF
{
    public class DeviceLegendItem
    {
        public string DeviceType { get; set; }
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public byte Alpha { get; set; }
    }
}
