/*
 * Holds a mutable 2D coordinate as float X and Y. The parameterless constructor leaves both at
 * zero.
 */
namespace TorleMex.Mobile.Model.Mapping
{
    public class Point
    {
        public Point() { }

        public Point(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }
    }
}
