/*
 * Holds a mutable pair of doubles, exposed as X and Y.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    internal class DoublePair
    {
        private double first;



        private double second;



        /// <summary>
        /// Leaves both components at zero until X or Y is set.
        /// </summary>
        internal DoublePair()
        { }


        internal DoublePair(double first, double second)

        {
            this.first = first;

            this.second = second;
        }



        internal double X
        {
            get { return first; }

            set { first = value; }
        }



        internal double Y
        {
            get { return second; }

            set { second = value; }
        }
    }
}
