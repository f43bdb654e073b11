/*
 * Describes one kind of map device: its type code, description, mode, creator, fill color, a
 * visibility flag and a combined display label.
 */
using System;

namespace TorleMex.Mobile.Model.Mapping
{
    public class DeviceType
    {
        public DeviceType()
        {
        }
        public Guid Id { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public string DeviceMode { get; set; }
        public string CreatedBy { get; set; }
        public string FillColor { get; set; }
        public bool IsVisible { get; set; }
        /// <summary>
        /// Built on each read as Description, a space, then the trimmed Type in brackets. For
        /// example, " ST " with "Snap trap" gives "Snap trap (ST)". Type must not be null, because
        /// Trim is called on it.
        /// </summary>
        public string FullDescription { get { return Description + " (" + Type.Trim() + ")"; } }
    }
}
