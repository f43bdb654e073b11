using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents the measurement properties of a rectilinear Measure dictionary.
    /// </summary>
    public class PdfRectilinearMeasure : PdfMeasure
    {
        private PdfNumberFormatCollection xFormat;
        private PdfNumberFormatCollection yFormat;
        private PdfNumberFormatCollection distanceFormat;
        private PdfNumberFormatCollection areaFormat;
        private PdfNumberFormatCollection angleFormat;
        private PdfNumberFormatCollection slopeFormat;

        /// <summary>
        /// Initializes new instance of PdfRectilinearMeasure class.
        /// </summary>
        public PdfRectilinearMeasure()
        {
            // A new measure is marked as rectilinear through its Subtype, so readers can tell it
            // apart from other measure kinds.
            cosMeasure[PdfNames.Subtype] = PdfNames.RL;
        }

        /// <summary>
        /// Wraps an existing dictionary as it is; the cached format fields stay null until their
        /// setters are called, so their getters do not reflect entries already in the dictionary.
        /// </summary>
        internal PdfRectilinearMeasure(PdfCosDictionary dict)
        {
            cosMeasure = dict;
        }

        /// <summary>
        /// Gets or sets the ratio representation of the scale factors between the rectilinear
        /// third-dimension display units and the rectilinear third-dimension drawing units of
        /// the registered measurement object to which the viewport applies.
        /// </summary>
        public string ScaleRatio
        {
            get
            {
                // Returns null when the R entry is missing.
                return cosMeasure.GetStringValue("/R", null);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("ScaleRatio");
                }

                cosMeasure[PdfNames.R] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets the number format dictionary for converting the horizontal xaxis
        /// drawing units of the registered measurement object to which the viewport applies
        /// into display units.
        /// </summary>
        public PdfNumberFormatCollection X
        {
            get
            {
                return xFormat;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("X");
                }

                xFormat = value;
                // Stores the collection's COS object in the dictionary, so later changes to that
                // object show up in the saved measure.
                cosMeasure[PdfNames.X] = xFormat.CosArray;
            }
        }

        /// <summary>
        /// Gets or sets the number format dictionary for converting the vertical vertical axis
        /// drawing units of the registered measurement object to which the viewport applies to display units.
        /// </summary>
        public PdfNumberFormatCollection Y
        {
            get
            {
                return yFormat;
            }

            set
            {
                // Y, Angle and Slope are optional: setting null removes the entry, whereas X,
                // Distance and Area reject null.
                yFormat = value;

                if (yFormat != null)
                {
                    cosMeasure[PdfNames.Y] = yFormat.CosArray;
                }
                else
                {
                    cosMeasure[PdfNames.Y] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the number format dictionary for converting the drawing unit distances of
        /// the xaxis and yaxis of the registered measurement object to which the viewport applies into display units.
        /// </summary>
        public PdfNumberFormatCollection Distance
        {
            get
            {
                return distanceFormat;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("Distance");
                }

                distanceFormat = value;
                cosMeasure[PdfNames.D] = distanceFormat.CosArray;
            }
        }

        /// <summary>
        /// Gets or sets the number format dictionary for converting the drawing area units
        /// of the registered measurement object to which the viewport applies into display units.
        /// </summary>
        public PdfNumberFormatCollection Area
        {
            get
            {
                return areaFormat;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("Area");
                }

                areaFormat = value;
                cosMeasure[PdfNames.A] = areaFormat.CosArray;
            }
        }

        /// <summary>
        /// Gets or sets the number format dictionary for converting drawing angle units of the
        /// registered measurement object to which the viewport applies into display units.
        /// </summary>
        public PdfNumberFormatCollection Angle
        {
            get
            {
                return angleFormat;
            }
            set
            {
                angleFormat = value;

                if (angleFormat != null)
                {
                    cosMeasure[PdfNames.T] = angleFormat.CosArray;
                }
                else
                {
                    cosMeasure[PdfNames.T] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the number format dictionary for converting the drawing slope
        /// units of the registered measurement object to which the viewport applies into display units.
        /// </summary>
        public PdfNumberFormatCollection Slope
        {
            get
            {
                return slopeFormat;
            }

            set
            {
                slopeFormat = value;

                if (slopeFormat != null)
                {
                    cosMeasure[PdfNames.S] = slopeFormat.CosArray;
                }
                else
                {
                    cosMeasure[PdfNames.S] = null;
                }
            }
        }

        /// <summary>
        /// Gets the origin of the rectilinear measure system.
        /// </summary>
        public PdfPoint Origin
        {
            get
            {
                PdfPoint origin = null;
                // An O entry that is missing, is not an array, or does not hold exactly two
                // numbers gives a null Origin.
                PdfCosArray orig = cosMeasure[PdfNames.O] as PdfCosArray;
                if (orig != null)
                {
                    double[] oval = orig.ToDoubleArray();
                    if (oval.Length == 2)
                    {
                        origin = new PdfPoint(oval[0], oval[1]);
                    }
                }

                return origin;
            }
        }

        /// <summary>
        /// Gets or sets the x coordinate along the yaxis at which the xaxis is to be drawn.
        /// This value is used only when the viewports registered measurement object Y dictionary
        /// entry is defined and positions the xaxis; if the Y dictionary entry is not defined
        /// then the CXY entry is ignored and the origin lies at the left edge of the bounding box.
        /// </summary>
        public double CXY
        {
            get
            {
                // Defaults to 0 when CXY is absent.
                return cosMeasure.GetNumberValue("/CXY", 0);
            }
            set
            {
                cosMeasure[PdfNames.CXY] = new PdfCosNumber(value);
            }
        }
    }

    /// <summary>
    /// Represents a viewport dictionary.
    /// </summary>
    public class PdfViewport
    {
        PdfCosDictionary dict;
        PdfStandardRectangle box;
        PdfMeasure measure;
        PdfPointData data;

        /// <summary>
        /// Initializes new instance of PdfViewport class.
        /// </summary>
        public PdfViewport()
        {
            // A new viewport starts with Type set to Viewport and a zero-sized BBox, so the
            // dictionary always has a BBox entry.
            this.dict = new PdfCosDictionaryContainer();
            dict[PdfNames.Type] = PdfNames.Viewport;
            this.Bounds = new PdfStandardRectangle(0, 0, 0, 0);
        }

        /// <summary>
        /// Wraps a parsed dictionary; BBox, Measure and PtData are read once here, so later direct
        /// edits to the dictionary do not reach these fields.
        /// </summary>
        internal PdfViewport(PdfCosDictionary dict)
        {
            this.dict = dict;

            PdfCosArray bbox = dict[PdfNames.BBox] as PdfCosArray;
            if (bbox != null)
            {
                this.box = new PdfStandardRectangle();
                this.box.CosArray = bbox;
            }

            PdfCosDictionary measure = dict[PdfNames.Measure] as PdfCosDictionary;
            if (measure != null)
            {
                // Chooses the concrete measure type from the dictionary's contents.
                this.measure = PdfMeasure.CreateFromDictionary(measure);
            }

            PdfCosDictionary ptData = dict[PdfNames.PtData] as PdfCosDictionary;
            if (ptData != null)
            {
                this.data = new PdfPointData(ptData);
            }
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return this.dict;
            }
        }

        /// <summary>
        /// Gets or sets a rectangle that specifies the page region occupied by the viewport.
        /// </summary>
        public PdfStandardRectangle Bounds
        {
            get
            {
                return this.box;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("Bounds");
                }

                this.box = value;
                // The wrapper and the BBox entry are kept in step; changing the rectangle's COS
                // object afterwards also changes the dictionary.
                dict[PdfNames.BBox] = value.CosArray;
            }
        }

        /// <summary>
        /// Gets or sets a text label to identify the viewport in the rectilinear measurement
        /// subsection of the measurement properties section of the Viewports clipboard user interface in a PDF consumer application.
        /// </summary>
        public string Name
        {
            get
            {
                return dict.GetStringValue("/Name", null);
            }
            set
            {
                if (value != null)
                {
                    dict[PdfNames.Name] = new PdfCosString(value);
                }
                else
                {
                    dict[PdfNames.Name] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets synonymous with this measurement dictionary, that is, the measure dictionary registered as the Measure entry of viewport dictionary.
        /// </summary>
        public PdfMeasure Measure
        {
            get
            {
                return measure;
            }
            set
            {
                measure = value;

                if (measure != null)
                {
                    dict[PdfNames.Measure] = measure.CosDictionary;
                }
                else
                {
                    dict[PdfNames.Measure] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets an array that specifies target anchors and their positions on the
        /// page, providing a means for PDF consumer applications to zoom a viewport so that
        /// specific page locations are displayed in user-specified positions within the viewport.
        /// </summary>
        public PdfPointData PointData
        {
            get
            {
                return data;
            }

            set
            {
                data = value;

                if (data != null)
                {
                    dict[PdfNames.PtData] = data.CosDictionary;
                }
                else
                {
                    dict[PdfNames.PtData] = null;
                }
            }
        }
    }

    /// <summary>
    /// Represents a dynamic, ordered set of PdfViewport that can be accessed by index.
    /// </summary>
    public class PdfViewportCollection : Collection<PdfViewport>
    {
        private PdfCosArray collection;

        /// <summary>
        /// Initialize new instance of PdfViewportCollection class.
        /// </summary>
        public PdfViewportCollection()
        {
            this.collection = new PdfCosArray();
        }

        /// <summary>
        /// Dictionaries that are not dictionaries are skipped, so wrapper indexes can drift from
        /// array indexes after such an entry.
        /// </summary>
        internal PdfViewportCollection(PdfCosArray coll)
        {
            this.collection = coll;

            for (int i = 0; i < coll.Length; i++)
            {
                PdfCosDictionary item = coll[i] as PdfCosDictionary;
                if (item != null)
                {
                    PdfViewport vp = new PdfViewport(item);
                    // Calls the base method on purpose: the override would try to insert the
                    // dictionary into the array that already holds it.
                    base.InsertItem(Count, vp);
                }
            }
        }

        internal PdfCosArray CosArray
        {
            get
            {
                return this.collection;
            }
        }

        /// <summary>
        /// Inserts the element at the specified index of the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="newViewport">The vp to insert.</param>
        protected override void InsertItem(int index, PdfViewport newViewport)
        {
            base.InsertItem(index, newViewport);

            // The IndexOf check stops a dictionary that is already in the array from being added
            // twice; a wrapper built on a dictionary already present is added to the list but not
            // to the array.
            if (this.collection.IndexOf(newViewport.CosDictionary) == -1)
            {
                this.collection.Insert(index, newViewport.CosDictionary);
            }
        }

        /// <summary>
        /// Replaces the PdfViewport element at the given position with the new one.
        /// </summary>
        /// <param name="index">The zero-based index of element to replace.</param>
        /// <param name="viewport">The item that replaces the element at the given position.</param>
        protected override void SetItem(int index, PdfViewport viewport)
        {
            // The old viewport's dictionary is replaced by reference in the array, at its own position.
            PdfViewport old = base[index];
            int pos = this.collection.IndexOf(old.CosDictionary);
            base.SetItem(index, viewport);
            if (pos != -1)
            {
                this.collection.Remove(old.CosDictionary);
                this.collection.Insert(pos, viewport.CosDictionary);
            }
        }

        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            // The dictionary is removed by reference rather than by index, because indexes may
            // differ from the array when non-dictionary entries were skipped.
            PdfViewport removed = base[index];
            base.RemoveItem(index);
            this.collection.Remove(removed.CosDictionary);
        }

        /// <summary>
        /// Clears items in this collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            this.collection.Clear();
        }
    }
}
