using System;

using System.IO;
using System.ComponentModel;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a set of graphics states which control graphics rendering.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfGraphicsState
    {

        #region .ctor
        /// <summary>
        /// Creates new instance of the <see cref="PdfGraphicsState"/> class.
        /// </summary>
        public PdfGraphicsState()
        {
            // The defaults stand for an initial state of black gray stroke and fill, a width of 1,
            // flat caps, miter joins, a miter limit of 10 and no dash, so that WriteStyle emits
            // an operator only when a pen or brush moves away from these values.
            this._strokeColorSpace = new PdfGrayColorSpace();
            this._strokeColorSpaceId = "/DeviceGray";
            this._strokePatternColorID = string.Empty;
            this._strokeColor = new double[] { 0.0 };

            this._fillColorSpace = new PdfGrayColorSpace();
            this._fillColorSpaceID = "/DeviceGray";
            this._fillPatternColorID = string.Empty;
            this._fillColor = new double[] { 0.0 };

            this._strokeAlpha = 1.0d;
            this._fillAlpha = 1.0d;

            this._lineWidth = 1.0d;
            this._lineCap = PdfLineCap.Flat;
            this._lineJoin = PdfLineJoin.Miter;
            this._dashPhase = 0.0d;
            // A null dash pattern means a solid line; WriteStyle compares against this
            // reference, so a pen whose pattern is also null writes no dash operator.
            this._dashPattern = null;
            this._miterLimit = 10.0d;

            this._ctm = new PdfMatrix();

            this._tm = new PdfMatrix();
            this._tlm = new PdfMatrix();
            this._characterSpacing = 0.0d;
            this._wordSpacing = 0.0d;
            this._horizontalScaling = 1.0d;
            this._textLeading = 0.0d;
            this._textRenderingMode = PdfTextRenderingMode.FillText;
            this._textRisePos = 0.0d;
            this._fontSize = 0.0d;
            this._fontDictionary = null;
            this._cDepth = 0;
            this._blendMode = PdfBlendMode.Normal;
            this._softClipName = string.Empty;
            this._activeClipMask = null;
        }

        /// <summary>
        /// Creates new instance of the <see cref="PdfGraphicsState"/> class.
        /// </summary>
        /// <param name="source">Cloned object state will be used to initialize new instance.</param>
        public PdfGraphicsState(PdfGraphicsState source)
        {
            // Color spaces, pattern ids, the font dictionary and the clip mask are shared with the
            // source, while the color and dash arrays and the matrices are copied, so later edits
            // to those arrays or matrices on either state do not reach the other.
            this._strokeColorSpace = source.StrokeColorSpace;
            this._strokeColorSpaceId = source.StrokeColorSpaceID;
            this._strokePatternColorID = source.StrokePatternColorID;
            // A null source color is left unset here rather than replaced by a default, so a
            // copied state can hold a null StrokeColor.
            if (source.StrokeColor != null)
                this._strokeColor = (double[])source.StrokeColor.Clone();

            this._fillColorSpace = source.FillColorSpace;
            this._fillColorSpaceID = source.FillColorSpaceID;
            this._fillPatternColorID = source.FillPatternColorID;
            if (source.FillColor != null)
                this._fillColor = (double[])source.FillColor.Clone();

            this._strokeAlpha = source.StrokeAlpha;
            this._fillAlpha = source.FillAlpha;

            this._lineWidth = source.LineWidth;
            this._lineCap = source.LineCap;
            this._lineJoin = source.LineJoin;
            this._dashPhase = source.DashPhase;
            if (source.DashPattern != null)
                this._dashPattern = (double[])source.DashPattern.Clone();
            this._miterLimit = source.MiterLimit;

            this._ctm = new PdfMatrix(source.CTM);

            this._tm = new PdfMatrix(source.Tm);
            this._tlm = new PdfMatrix(source.Tlm);
            this._characterSpacing = source.CharacterSpacing;
            this._wordSpacing = source.WordSpacing;
            this._horizontalScaling = source.HorizontalScaling;
            this._textLeading = source.TextLeading;
            this._textRenderingMode = source.TextRenderingMode;
            this._textRisePos = source.TextRise;
            this._fontSize = source.FontSize;
            // The font dictionary id is copied here but never set by the default constructor, so a
            // fresh state starts with a null id.
            this._fontDictionaryID = source.FontDictionaryID;
            this._fontDictionary = source.FontDictionary;

            this._cDepth = source.ClipDepth;
            this._blendMode = source.BlendMode;
            this._softClipName = source.SoftClipName;
            this._activeClipMask = source._activeClipMask;
        }
        #endregion

        #region Public members
        internal PdfPathVisualObject ActiveClipMask
        {
            get {
                return this._activeClipMask;
            }
            set {
                this._activeClipMask = value;
            }
        }

        internal string SoftClipName
        {
            get {
                return this._softClipName; }
            set {
                this._softClipName = value;
            }
        }

        /// <summary>
        /// Gets or sets the stroke color for the current instance of the <see cref="PdfGraphicsState"/> object.
        /// </summary>
        /// <remarks>The number of components in a color depends on the current the color space type.
        /// For example the color components for a DeviceRGB color space are red, green and blue.</remarks>
        /// <seealso cref="StrokeColorSpace"/>
        public virtual double[] StrokeColor
        {
            get {
                return this._strokeColor;
            }
            set {
                this._strokeColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the stroke color space for the current instance of the <see cref="PdfGraphicsState"/> object.
        /// </summary>
        /// <seealso cref="StrokeColor"/>
        public PdfColorSpace StrokeColorSpace
        {
            get {
                return this._strokeColorSpace;
            }
            set {
                this._strokeColorSpace = value;
            }
        }

        /// <summary>
        /// Get keyed by id object which represents current stroke pattern color. 
        /// </summary>
        public string StrokePatternColorID
        {
            get {
                return this._strokePatternColorID;
            }
            set {
                this._strokePatternColorID = value;
            }
        }

        /// <summary>
        /// Gets keyed by ID color space dictionary for the current instance of the <see cref="PdfGraphicsState"/> object.
        /// </summary>
        public string StrokeColorSpaceID
        {
            get {
                return this._strokeColorSpaceId;
            }
            set {
                this._strokeColorSpaceId = value;
            }
        }

        /// <summary>
        /// Gets or sets the fill color for the current instance of the <see cref="PdfGraphicsState"/> object.
        /// </summary>
        /// <remarks>The number of components in a color depends on the current the color space type.
        /// For example the color components for a DeviceRGB color space are red, green and blue.</remarks>
        /// <seealso cref="FillColorSpace"/>
        public virtual double[] FillColor
        {
            get {
                return this._fillColor;
            }
            set {
                this._fillColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the fill color space for the current instance of the <see cref="PdfGraphicsState"/> object.
        /// </summary>
        /// <seealso cref="FillColor"/>
        public PdfColorSpace FillColorSpace
        {
            get {
                return this._fillColorSpace;
            }
            set {
                this._fillColorSpace = value;
            }
        }

        /// <summary>
        /// Gets the keyed by id object which represents current fill pattern color.
        /// </summary>
        public string FillPatternColorID
        {
            get {
                return this._fillPatternColorID;
            }
            set {
                this._fillPatternColorID = value;
            }
        }

        /// <summary>
        /// Gets keyed by ID color space dictionary for the current instance of the <see cref="PdfGraphicsState"/> object.
        /// </summary>
        public string FillColorSpaceID
        {
            get {
                return this._fillColorSpaceID;
            }
            set {
                this._fillColorSpaceID = value;
            }
        }

        /// <summary>
        /// Gets or sets line width for the current instance of the <see cref="PdfGraphicsState"/> class.
        /// </summary>
        public double LineWidth
        {
            get {
                return this._lineWidth;
            }
            set {
                this._lineWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets miter limit for the current instance of the <see cref="PdfGraphicsState"/> class.
        /// </summary>
        public double MiterLimit
        {
            get {
                return this._miterLimit;
            }
            set {
                this._miterLimit = value;
            }
        }

        /// <summary>
        /// Gets or sets line cap style for the current instance of the <see cref="PdfGraphicsState"/> class.
        /// </summary>
        /// <seealso cref="PdfLineCap"/>
        public PdfLineCap LineCap
        {
            get {
                return this._lineCap;
            }
            set {
                this._lineCap = value;
            }
        }

        /// <summary>
        /// Gets or sets line join style for the current instance of the <see cref="PdfGraphicsState"/> class.
        /// </summary>
        /// <seealso cref="PdfLineJoin"/>
        public PdfLineJoin LineJoin
        {
            get {
                return this._lineJoin;
            }
            set {
                this._lineJoin = value;
            }
        }

        /// <summary>
        /// Gets or sets the blend mode for the current instance of the <see cref="PdfGraphicsState"/> class.
        /// </summary>
        public PdfBlendMode BlendMode
        {
            get { return this._blendMode; }
            set {
                this._blendMode = value; }
        }


        /// <summary>
        /// Gets or sets stroke opacity value for  the current instance of the <see cref="PdfGraphicsState"/> class.
        /// </summary>
        /// <remarks>Valid values are between 0.0 (transparent) and 1.0 (opaque).</remarks>
        public double StrokeAlpha
        {
            get {
                return this._strokeAlpha;
            }
            set {
                this._strokeAlpha = value;
            }
        }

        /// <summary>
        /// Gets or sets fill opacity value for the current instance of the <see cref="PdfGraphicsState"/> class.
        /// </summary>
        /// <remarks>Valid values are between 0.0 (transparent) and 1.0 (opaque).</remarks>
        public double FillAlpha
        {
            get {
                return this._fillAlpha;
            }
            set {
                this._fillAlpha = value;
            }
        }

        /// <summary>
        /// Gets or sets dash phase value for the current instance of the <see cref="PdfGraphicsState"/> class.
        /// </summary>
        public double DashPhase
        {
            get {
                return this._dashPhase;
            }
            set {
                this._dashPhase = value;
            }
        }

        /// <summary>
        /// Gets or sets dash pattern array for the current instance of the <see cref="PdfGraphicsState"/> class.
        /// </summary>
        public double[] DashPattern
        {
            get {
                return this._dashPattern;
            }
            set {
                this._dashPattern = value;
            }
        }

        /// <summary>
        /// Gets or sets current CTM transformation matrix of the current instance of the <see cref="PdfGraphicsState"/> class.
        /// </summary>
        public PdfMatrix CTM
        {
            get {
                return this._ctm;
            }
            set {
                this._ctm = value;
            }
        }

        /// <summary>
        /// Gets or sets font dictionary for the current instance of the <see cref="PdfGraphicsState"/> class.
        /// </summary>
        public PdfCosDictionary FontDictionary
        {
            get {
                return this._fontDictionary;
            }
            set {
                this._fontDictionary = value;
            }
        }

        /// <summary>
        /// Gets or sets font size for the current instance of the <see cref="PdfGraphicsState"/> class.
        /// </summary>
        public double FontSize
        {
            get {
                return this._fontSize;
            }
            set {
                this._fontSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the font dictionay ID for the current instance of the <see cref="PdfGraphicsState"/> class.
        /// </summary>
        public string FontDictionaryID
        {
            get {
                return this._fontDictionaryID;
            }
            set {
                this._fontDictionaryID = value;
            }
        }

        /// <summary>
        /// Gets or sets text space transformation matrix.
        /// </summary>
        public PdfMatrix Tm
        {
            get {
                return this._tm;
            }
            set {
                this._tm = value;
            }
        }

        /// <summary>
        /// Gets or sets text line transformation matrix.
        /// </summary>
        public PdfMatrix Tlm
        {
            get {
                return this._tlm;
            }
            set {
                this._tlm = value;
            }
        }

        /// <summary>
        /// Gets or sets character spacing value.
        /// </summary>
        public double CharacterSpacing
        {
            get { return this._characterSpacing; }
            set {
                this._characterSpacing = value;
            }
        }

        /// <summary>
        /// Gets or sets word spacing value.
        /// </summary>
        public double WordSpacing
        {
            get {
                return this._wordSpacing;
            }
            set {
                this._wordSpacing = value;
            }
        }

        /// <summary>
        /// Gets or sets horizontal text spacing (scaling) value.
        /// </summary>
        public double HorizontalScaling
        {
            get {
                return this._horizontalScaling;
            }
            set {
                this._horizontalScaling = value;
            }
        }

        /// <summary>
        /// Gets or sets text leading value.
        /// </summary>
        public double TextLeading
        {
            get {
                return this._textLeading;
            }
            set {
                this._textLeading = value;
            }
        }

        /// <summary>
        /// Gets or sets text rendering mode.
        /// </summary>
        public PdfTextRenderingMode TextRenderingMode
        {
            get {
                return this._textRenderingMode;
            }
            set {
                this._textRenderingMode = value;
            }
        }


        /// <summary>
        /// Gets or sets text rise value.
        /// </summary>
        public double TextRise
        {
            get {
                return this._textRisePos;
            }
            set {
                this._textRisePos = value;
            }
        }

        /// <summary>
        /// Gets or sets clip depth, this value indicates number of nested clip paths.
        /// </summary>
        /// <remarks>The _cDepth value must be incremented during each nested clip path and must be
        /// decremented after restoring pervious graphic state.</remarks>
        public int ClipDepth
        {
            get {
                return this._cDepth;
            }
            set {
                this._cDepth = value;
            }
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Writes the stroke color and line settings of the given pen where they differ from the current state.
        /// </summary>
        internal void WriteStyle(Stream stream, PdfPen activePenBase, PdfContentStreamContainer content)
        {

            // A null pen changes nothing; neither color nor line settings are written.
            if (activePenBase == null)
                return;

            #region Set color space and color
            //Check the color space
            if (activePenBase.Color != null)
            {

                var csName = "";
                string pn = null;
                double[] pc = null;

                // A pattern color needs a pattern resource name as well as a color space name;
                // only an uncolored tiling pattern also carries a paint color and a named
                // underlying color space.
                if (activePenBase.Color.ColorSpace.Type == PdfColorSpaceType.Pattern)
                {
                    PdfPattern pt = (activePenBase.Color.ColorSpace as PdfPatternColorSpace).Pattern;

                    if (pt is PdfUncoloredTilingPattern)
                    {
                        // This cast assumes that any pen with an uncolored tiling pattern is a
                        // PdfPatternPen; any other pen type would give null here and fail on the
                        // next line.
                        var penPattern = activePenBase as PdfPatternPen;
                        if (penPattern.UncoloredPatternPaintColor == null)
                            throw new ArgumentException("The pattern pen uses an uncolored pattern but it does not specify a color for painting the pattern.");

                        pc = penPattern.UncoloredPatternPaintColor.Components;
                        string csn = content.AddColorSpaceResource(penPattern.UncoloredPatternPaintColor.ColorSpace);

                        csName = content.AddColorSpaceResource(activePenBase.Color.ColorSpace);

                        var patternColorSpace = activePenBase.Color.ColorSpace as PdfPatternColorSpace;
                        // The pattern color space's second entry is set to the name of the paint
                        // color's space, so the pattern space refers to the space its paint
                        // components are given in.
                        patternColorSpace.ColorSpaceArray[1] = new PdfCosName(csn);
                    }
                    else
                        csName = "/Pattern";

                    pn = content.AddPatternResource(pt);
                }
                else
                    csName = content.AddColorSpaceResource(activePenBase.Color.ColorSpace);

                // The operators are written only when the pen color differs from the stroke color
                // already in effect, which keeps the content stream free of repeated settings.
                if (!activePenBase.Color.MatchesComponents(this._strokeColor))
                {
                    //To compare - new color space key with current color space key.
                    if (!activePenBase.Color.ColorSpace.Equals(this._strokeColorSpace))
                    {
                        ContentStreamWriter.SetStrokeColorSpace(stream, csName);
                    }

                    // The state keeps the pen's own component array and does not copy it, unlike
                    // the dash pattern below.
                    this._strokeColor = activePenBase.Color.Components;
                    this._strokeColorSpace = activePenBase.Color.ColorSpace;

                    // When pn is null this is a plain color; pn without pc is a colored pattern;
                    // when both are set this is an uncolored pattern with its paint components.
                    if (pn == null)
                        ContentStreamWriter.SetStrokeColor(stream, this._strokeColorSpace, this._strokeColor, 0, this._strokeColor.Length);
                    else if (pc == null)
                        ContentStreamWriter.SetStrokeColorN(stream, this._strokeColorSpace, pn, null, 0, 0);
                    else
                        ContentStreamWriter.SetStrokeColorN(stream, this._strokeColorSpace, pn, pc, 0, pc.Length);
                }
            }
            #endregion

            #region Set line properties
            if (activePenBase.Width != this._lineWidth)
            {
                this._lineWidth = activePenBase.Width;
                ContentStreamWriter.SetLineWidth(stream, this._lineWidth);
            }
            if (activePenBase.LineCap != this._lineCap)
            {
                this._lineCap = activePenBase.LineCap;
                ContentStreamWriter.SetLineCap(stream, (int)this._lineCap);
            }
            if (activePenBase.LineJoin != this._lineJoin)
            {
                this._lineJoin = activePenBase.LineJoin;
                ContentStreamWriter.SetLineJoin(stream, (int)this._lineJoin);
            }
            // The dash arrays are compared by reference, so an equal but separate array still
            // causes the dash operator to be written again.
            if (activePenBase.DashOffset != this._dashPhase || activePenBase.DashPattern != this._dashPattern)
            {
                this._dashPhase = activePenBase.DashOffset;
                // The dash pattern is cloned so that later edits to the pen's array cannot
                // silently change the recorded state.
                this._dashPattern = activePenBase.DashPattern != null ? (double[])activePenBase.DashPattern.Clone() : null;
                ContentStreamWriter.SetDashPattern(stream, this._dashPattern, this._dashPhase);
            }
            #endregion
        }

        /// <summary>
        /// Writes the fill color of the given brush where it differs from the current state.
        /// </summary>
        internal void WriteStyle(Stream stream, PdfBrush activeBrush, PdfContentStreamContainer content)
        {
            // A brush with no color leaves the fill state untouched.
            if (activeBrush == null || activeBrush.Color == null)
                return;

            var csName = "";
            string pn = null;
            double[] pc = null;

            if (activeBrush.Color.ColorSpace.Type == PdfColorSpaceType.Pattern)
            {

                PdfPattern pt = (activeBrush.Color.ColorSpace as PdfPatternColorSpace).Pattern;

                if (pt is PdfUncoloredTilingPattern)
                {

                    // This cast assumes that any brush with an uncolored tiling pattern is a
                    // PdfPatternBrush.
                    var brushPattern = activeBrush as PdfPatternBrush;
                    if (brushPattern.UncoloredPatternPaintColor == null)
                        throw new ArgumentException("The pattern brush uses an uncolored pattern but it does not specify a color for painting the pattern.");

                    pc = brushPattern.UncoloredPatternPaintColor.Components;
                    string csn = content.AddColorSpaceResource(brushPattern.UncoloredPatternPaintColor.ColorSpace);

                    csName = content.AddColorSpaceResource(activeBrush.Color.ColorSpace);

                    var patternColorSpace = activeBrush.Color.ColorSpace as PdfPatternColorSpace;
                    patternColorSpace.ColorSpaceArray[1] = new PdfCosName(csn);
                }
                else
                    csName = "/Pattern";

                pn = content.AddPatternResource(pt);
            }
            else
                csName = content.AddColorSpaceResource(activeBrush.Color.ColorSpace);



            // As with the stroke color, the fill operators are written only when the fill color
            // actually differs from the current one.
            if (!activeBrush.Color.MatchesComponents(this._fillColor))
            {
                    

                //To compare - new color space key with current color space key.
                if (!activeBrush.Color.ColorSpace.Equals(this._fillColorSpace))
                {
                    ContentStreamWriter.SetFillColorSpace(stream, csName);
                }

                this._fillColor = activeBrush.Color.Components;
                this._fillColorSpace = activeBrush.Color.ColorSpace;

                if (pn == null)
                    ContentStreamWriter.SetFillColor(stream, this._fillColorSpace, this._fillColor, 0, this._fillColor.Length);
                else if (pc == null)
                    ContentStreamWriter.SetFillColorN(stream, this._fillColorSpace, pn, null, 0, 0);
                else
                    ContentStreamWriter.SetFillColorN(stream, this._fillColorSpace, pn, pc, 0, pc.Length);
            }
        }

        /// <summary>
        /// returns font name without sub-type prefix
        /// </summary>
        internal string GetBaseFontName()
        {
            // The method returns an empty string when no font is set or the dictionary has no
            // BaseFont entry.
            string result = "";
            if (this._fontDictionary != null)
            {
                result = this._fontDictionary.GetStringValue("/BaseFont", "");
                // check sub-type prefix
                int ind = result.IndexOf("+");
                if (ind >= 0)
                {
                    result = result.Substring(ind + 1);
                }
                else if (result.StartsWith(@"/"))
                {
                    result = result.Substring(1);
                }
            }

            return result;
        }
        #endregion

        #region Private members
        private PdfPathVisualObject _activeClipMask;
        private string _softClipName;
        private double[] _strokeColor;
        private PdfColorSpace _strokeColorSpace;
        private string _strokePatternColorID;
        private string _strokeColorSpaceId;

        private double[] _fillColor;
        private PdfColorSpace _fillColorSpace;
        private string _fillPatternColorID;
        private string _fillColorSpaceID;

        private double _lineWidth;
        private PdfLineCap _lineCap;
        private PdfLineJoin _lineJoin;
        private double _strokeAlpha;
        private double _fillAlpha;
        private double _dashPhase;
        private double[] _dashPattern;
        private double _miterLimit;

        private PdfMatrix _ctm;

        private PdfCosDictionary _fontDictionary;
        private double _fontSize;
        private string _fontDictionaryID;
        private PdfMatrix _tm;
        private PdfMatrix _tlm;
        private double _characterSpacing;
        private double _wordSpacing;
        private double _horizontalScaling;
        private double _textLeading;
        private PdfTextRenderingMode _textRenderingMode;
        private double _textRisePos;

        private int _cDepth;

        private PdfBlendMode _blendMode;

        #endregion
    }
}
