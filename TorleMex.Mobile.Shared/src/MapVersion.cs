/*
 * Pairs a display title with a map history record; both are plain settable properties.
 */
using TorleMex.Mobile.Model.Mapping;

namespace TorleMex.Mobile.Shared
{
    public class MapVersion
    {
        public MapVersion()
        {

        }

        public string Title { get; set; }
        public MapHistory History { get; set; }
    }
}
