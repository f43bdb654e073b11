/*
 * Holds a shape as a type label plus a list of points.
 */
using System;
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.Mapping
{
    public class Geometry
    {
        public Geometry() { }

        /// <summary>
        /// Builds a geometry with exactly one point at (x, y). The parameterless constructor
        /// instead leaves Points null.
        /// </summary>
        public Geometry(float x, float y)
        {
            Points = new List<Point>();
            Points.Add(new Point(x, y));
        }

        public Guid Id { get; set; }
        public string GeometryType { get; set; }
        public List<Point> Points { get; set; }
    }

}
