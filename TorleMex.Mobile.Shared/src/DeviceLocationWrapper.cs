/*
 * Holds a device location and its device type as one settable pair; the parameterless constructor
 * leaves both unset, and the other sets both at once.
 */
using TorleMex.Mobile.Model.Mapping;

namespace TorleMex.Mobile.Shared
{
    public class DeviceLocationWrapper
    {
        private DeviceLocation _dl;
        public DeviceLocation DeviceLocation
        {
            get { return _dl; }
            set { _dl = value; }
        }

        private DeviceType _dt;
        public DeviceType DeviceType
        {
            get { return _dt; }
            set { _dt = value; }
        }

        public DeviceLocationWrapper()
        {
        }

        public DeviceLocationWrapper(DeviceLocation dl, DeviceType dt)
        {
            _dl = dl;
            _dt = dt;
        }
    }
}
