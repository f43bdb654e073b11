/*
 * Models a PDF text annotation on top of its COS dictionary. The public constructor fills a new
 * dictionary with a default subtype, icon, rectangle, color and flags and draws an appearance. The
 * internal constructor wraps a dictionary read from a document and changes nothing.
 * CreateAppearanceStream turns the icon name, outline color, interior color and opacity into a
 * compressed 20 by 20 Form XObject, stored as the normal appearance under AP. The IconName
 * (standard names only), InteriorColor and OutlineColor setters write their entry first and then
 * rebuild that appearance. Location replaces VisualRectangle for placement.
 */
using System;

using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents an PdfTextAnnotation annotation.
	/// </summary>
	public class PdfTextAnnotation: PdfMarkupAnnotation
	{
		/// <summary>
		/// Builds an annotation that has an appearance from the start. After construction the
		/// getters read InteriorColor from C and IconName from the Name entry. OutlineColor reads
		/// as black, because no /XFPDF:OC entry has been written yet.
		/// </summary>
		public PdfTextAnnotation()
		{
			// Dictionary entries are set before CreateAppearanceStream runs, because it reads the icon name
			// and the C color to build the appearance.
			this.AnnotationDictionary[PdfNames.Subtype] = (PdfCosObject)PdfNames.Text;
			this.AnnotationDictionary[PdfNames.Name] = (PdfCosObject)PdfNames.Note;
			// The 20 by 20 Rect matches the BBox that CreateAppearanceStream gives the appearance stream, so
			// the icon is drawn at its natural size.
			this.AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 20, 20 });
			// InteriorColor reads this C array back: with three components each is scaled by 255
			// and rounded, so 1, 1, 1 becomes RGB 255, 255, 255 (white).
			this.AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 1, 1 });
            this.annotationType = PdfAnnotationType.Text;
			// These three flags are set before the appearance is built, so the finished annotation
			// keeps a fixed size and orientation and is printed.
			this.NoZoom = true;
			this.NoRotate = true;
			this.Print = true;
			this.CreateAppearanceStream();
		}

		/// <summary>
		/// Wraps a dictionary loaded from a document. No defaults are written and
		/// CreateAppearanceStream is not called, so any existing AP entry is left as it is. This
		/// constructor does not assign this.appearance.
		/// </summary>
		internal PdfTextAnnotation(PdfCosDictionary annotationDictionary) :
			base(annotationDictionary)
		{
			this.annotationType = PdfAnnotationType.Text;
		}

		/// <summary>
		/// Each icon constant is written verbatim into the appearance stream after the color
		/// operators. CreateAppearanceStream picks one by comparing IconName with the listed names,
		/// and each string is used only there.
		/// </summary>
		private const string commentIcon = " 0 i 0.60 w 4 M 1 j 0 J []0 d 19.62 7.52 m 19.62 5.72 18.12 4.26 16.28 4.26 c 9.07 "
			+ "4.25 l 4.93 0.32 l 6.03 4.26 l 3.70 4.26 l 1.86 4.26 0.36 5.72 0.36 7.52 c 0.36 14.37 l 0."
			+ "36 16.17 1.86 17.63 3.70 17.63 c 16.28 17.63 l 18.12 17.63 19.62 16.17 19.62 14.37 c 19.6"
			+ "2 7.52 l h B 0 g 3.87 14.41 m 3.70 14.41 3.57 14.28 3.57 14.11 c 3.57 13.95 3.70 13.81 3.8"
			+ "7 13.81 c 16.10 13.81 l 16.27 13.81 16.41 13.95 16.41 14.11 c 16.41 14.28 16.27 14.41 16.1"
			+ "0 14.41 c 3.87 14.41 l h f 3.87 11.23 m 3.70 11.23 3.57 11.10 3.57 10.93 c 3.57 10.76 3.70"
			+ " 10.63 3.87 10.63 c 16.10 10.63 l 16.27 10.63 16.41 10.76 16.41 10.93 c 16.41 11.10 16.27"
			+ " 11.23 16.10 11.23 c 3.87 11.23 l h f 3.87 8.05 m 3.70 8.05 3.57 7.91 3.57 7.75 c 3.57 7.58"
			+ " 3.70 7.45 3.87 7.45 c 12.84 7.45 l 13.01 7.45 13.15 7.58 13.15 7.75 c 13.15 7.91 13.01 8."
			+ "05 12.84 8.05 c 3.87 8.05 l h f ";

		private const string checkIcon = " 0 i  15.30 16.62 m 9.51 12.17 6.22 5.87 5.96 5.56 c 5.77 6.06 4.79 8.89 4.73 9.92 c 2"
			+ ".99 9.02 0.31 8.84 y 3.28 5.03 5.87 0.30 v 6.02 0.32 7.64 7.10 18.65 13.45 c 16.32 15.02 1"
			+ "5.26 16.59 15.30 16.62 c h f 0 G 0.61 w 4 M 1 j 0 J []0 d  15.30 16.62 m 9.51 12.17 6.22 5"
			+ ".87 5.96 5.56 c 5.77 6.06 4.79 8.89 4.73 9.92 c 2.99 9.02 0.31 8.84 y 3.28 5.03 5.87 0.30 "
			+ "v 6.02 0.32 7.64 7.10 18.65 13.45 c 16.32 15.02 15.26 16.59 15.30 16.62 c h S";

		private const string circleIcon = " 0 i  9.97 19.59 m 4.68 19.59 0.40 15.28 0.40 9.97 c 0.40 4.66 4.68 0.36 9.97 0.36 c 15.26"
			+ " 0.36 19.55 4.66 19.55 9.97 c 19.55 15.28 15.26 19.59 9.97 19.59 c 9.97 3.40 m 6.36 3.40"
			+ " 3.42 6.34 3.42 9.97 c 3.42 13.60 6.36 16.55 9.97 16.55 c 13.59 16.55 16.52 13.60 16.52 9.9"
			+ "7 c 16.52 6.34 13.59 3.40 9.97 3.40 c h f 0 G 0.60 w 4 M 1 j 0 J []0 d  9.97 19.59 m 4.68 "
			+ "19.59 0.40 15.28 0.40 9.97 c 0.40 4.66 4.68 0.36 9.97 0.36 c 15.26 0.36 19.55 4.66 19.55 9"
			+ ".97 c 19.55 15.28 15.26 19.59 9.97 19.59 c 9.97 3.40 m 6.36 3.40 3.42 6.34 3.42 9.97 c 3.42"
			+ " 13.60 6.36 16.55 9.97 16.55 c 13.59 16.55 16.52 13.60 16.52 9.97 c 16.52 6.34 13.59 3.40 "
			+ "9.97 3.40 c h S ";

		private const string crossIcon = " 0 i  19.49 17.40 m 17.46 19.43 l 9.98 11.96 l 2.57 19.38 l 0.54 17.35 l 7.95 9.93 l 0.5"
			+ "3 2.51 l 2.56 0.48 l 9.98 7.90 l 17.45 0.43 l 19.48 2.46 l 12.01 9.93 l 19.49 17.40 l h f"
			+ " 0 G 0.59 w 4 M 0 j 0 J []0 d  19.49 17.40 m 17.46 19.43 l 9.98 11.96 l 2.57 19.38 l 0.54 "
			+ "17.35 l 7.95 9.93 l 0.53 2.51 l 2.56 0.48 l 9.98 7.90 l 17.45 0.43 l 19.48 2.46 l 12.01 9.9"
			+ "3 l 19.49 17.40 l h S ";

		private const string helpIcon = " 0 i 0.59 w 4 M 1 j 0 J []0 d  19.62 9.96 m 19.62 4.64 15.31 0.33 9.99 0.33 c 4.67 0.33 0."
			+ "36 4.64 0.36 9.96 c 0.36 15.28 4.67 19.59 9.99 19.59 c 15.31 19.59 19.62 15.28 19.62 9.96 "
			+ "c h B 1 1 1 rg 5.58 12.79 m 5.58 13.36 5.76 13.93 6.12 14.51 c 6.48 15.09 7.01 15.57 7.70 "
			+ "15.95 c 8.40 16.33 9.20 16.52 10.13 16.52 c 10.99 16.52 11.75 16.36 12.40 16.04 c 13.06 15"
			+ ".73 13.57 15.30 13.93 14.75 c 14.29 14.21 14.47 13.61 14.47 12.97 c 14.47 12.47 14.37 12.0"
			+ "3 14.16 11.65 c 13.96 11.27 13.71 10.94 13.43 10.67 c 13.15 10.39 12.64 9.93 11.91 9.28 c"
			+ " 11.71 9.09 11.54 8.93 11.42 8.79 c 11.30 8.65 11.21 8.52 11.14 8.41 c 11.09 8.29 11.04 8."
			+ "18 11.01 8.06 c 10.97 7.95 10.92 7.74 10.86 7.45 c 10.74 6.84 10.39 6.53 9.80 6.53 c 9.49 "
			+ "6.53 9.23 6.63 9.02 6.83 c 8.81 7.03 8.71 7.33 8.71 7.73 c 8.71 8.23 8.78 8.66 8.94 9.02 c"
			+ " 9.09 9.39 9.30 9.71 9.56 9.98 c 9.81 10.26 10.16 10.59 10.59 10.96 c 10.97 11.30 11.25 11"
			+ ".55 11.42 11.72 c 11.59 11.88 11.73 12.07 11.85 12.28 c 11.96 12.49 12.02 12.71 12.02 12.9"
			+ "6 c 12.02 13.43 11.84 13.83 11.49 14.16 c 11.14 14.48 10.68 14.64 10.13 14.64 c 9.48 14.64"
			+ " 9.00 14.48 8.69 14.15 c 8.38 13.82 8.12 13.34 7.91 12.69 c 7.71 12.03 7.32 11.69 6.76 11."
			+ "69 c 6.43 11.69 6.15 11.81 5.92 12.04 c 5.69 12.27 5.58 12.52 5.58 12.79 c 9.90 3.07 m 9.54"
			+ " 3.07 9.22 3.19 8.95 3.42 c 8.68 3.65 8.55 3.98 8.55 4.40 c 8.55 4.77 8.68 5.08 8.94 5.34 "
			+ "c 9.20 5.59 9.52 5.72 9.90 5.72 c 10.27 5.72 10.58 5.59 10.84 5.34 c 11.09 5.08 11.22 4.77"
			+ " 11.22 4.40 c 11.22 3.99 11.09 3.66 10.82 3.42 c 10.55 3.19 10.25 3.07 9.90 3.07 c h B ";

		private const string insertIcon = " 0 i 0.59 w 4 M 0 j 0 J []0 d  10.01 0.33 m 0.54 0.33 l 5.27 8.35 l 10.01 16.36 l 14.74 8."
			+ "35 l 19.47 0.33 l 10.01 0.33 l h B ";

		private const string keyIcon = " 0 i  9.17 10.50 m 9.85 11.19 l 9.89 11.43 9.74 11.45 v 9.50 11.48 8.97 11.35 8.61 1"
			+ "1.77 c 8.03 12.45 10.02 14.27 8.43 15.86 c 7.18 17.11 6.21 16.52 4.78 15.96 c 4.38 16.31"
			+ " 3.22 16.91 1.79 15.54 c 0.42 14.11 1.02 12.95 1.37 12.55 c 0.81 11.12 0.22 10.15 1.47 8.8"
			+ "9 c 3.06 7.31 4.88 9.30 5.56 8.72 c 5.98 8.36 5.85 7.83 5.88 7.59 c 5.90 7.44 6.14 7.47 y "
			+ "6.83 8.16 l 8.85 6.13 l 9.96 6.18 l 11.19 4.95 l 11.48 3.76 l 12.46 2.78 l 13.42 2.89 l 14."
			+ "19 2.12 l 13.81 1.03 l 14.28 0.55 l 16.61 0.62 l 17.30 1.30 l 17.33 2.34 l 9.17 10.50 l 3.6"
			+ "1 13.72 m 3.27 13.37 2.76 13.32 2.48 13.61 c 2.20 13.89 2.25 14.40 2.59 14.74 c 2.93 15.08"
			+ " 3.44 15.13 3.72 14.85 c 4.01 14.57 3.96 14.06 3.61 13.72 c h f 0.59 w 4 M 1 j 0 J []0 d  "
			+ "9.17 10.50 m 9.85 11.19 l 9.89 11.43 9.74 11.45 v 9.50 11.48 8.97 11.35 8.61 11.77 c 8.03 1"
			+ "2.45 10.02 14.27 8.43 15.86 c 7.18 17.11 6.21 16.52 4.78 15.96 c 4.38 16.31 3.22 16.91 1.7"
			+ "9 15.54 c 0.42 14.11 1.02 12.95 1.37 12.55 c 0.81 11.12 0.22 10.15 1.47 8.89 c 3.06 7.31 "
			+ "4.88 9.30 5.56 8.72 c 5.98 8.36 5.85 7.83 5.88 7.59 c 5.90 7.44 6.14 7.47 y 6.83 8.16 l 8."
			+ "85 6.13 l 9.96 6.18 l 11.19 4.95 l 11.48 3.76 l 12.46 2.78 l 13.42 2.89 l 14.19 2.12 l 13."
			+ "81 1.03 l 14.28 0.55 l 16.61 0.62 l 17.30 1.30 l 17.33 2.34 l 9.17 10.50 l 3.61 13.72 m 3.2"
			+ "7 13.37 2.76 13.32 2.48 13.61 c 2.20 13.89 2.25 14.40 2.59 14.74 c 2.93 15.08 3.44 15.13 3."
			+ "72 14.85 c 4.01 14.57 3.96 14.06 3.61 13.72 c h S 1 1 0 RG 9.26 9.04 m 8.88 8.66 l 16.55 "
			+ "0.99 l 16.93 1.36 l 9.26 9.04 l h f";

		private const string newParagraphIcon = " 0 i 0.58 w 4 M 0 j 0 J []0 d 6.49 8.83 m 0.58 8.83 l 3.53 14.10 l 6.49 19.37 l 9.44 14.10"
			+ " l 12.39 8.83 l 6.49 8.83 l h B 1 1 0 RG 0.97 0.12 m 0.97 7.13 l 2.77 7.13 l 4.18 4.56 l 4"
			+ ".58 3.82 4.98 2.95 5.29 2.16 c 5.31 2.16 l 5.22 3.08 5.19 4.03 5.19 5.09 c 5.19 7.13 l 6.6"
			+ "0 7.13 l 6.60 0.12 l 4.99 0.12 l 3.54 2.82 l 3.13 3.58 2.68 4.48 2.36 5.30 c 2.32 5.30 l 2."
			+ "37 4.36 2.39 3.37 2.39 2.23 c 2.39 0.12 l 0.97 0.12 l h f 7.93 7.03 m 8.41 7.12 9.07 7.18 1"
			+ "0.01 7.18 c 10.96 7.18 11.64 6.99 12.10 6.61 c 12.53 6.26 12.81 5.68 12.81 5.00 c 12.81 4."
			+ "30 12.60 3.72 12.20 3.33 c 11.67 2.83 10.89 2.60 9.98 2.60 c 9.78 2.60 9.60 2.61 9.46 2.64"
			+ " c 9.46 0.12 l 7.93 0.12 l 7.93 7.03 l 9.46 3.85 m 9.59 3.82 9.75 3.81 9.97 3.81 c 10.79 3."
			+ "81 11.29 4.24 11.29 4.94 c 11.29 5.59 10.87 5.97 10.09 5.97 c 9.78 5.97 9.57 5.95 9.46 5.9"
			+ "2 c 9.46 3.85 l h f ";

		private const string noteIcon = " 0 i 0.61 w 4 M 0 j 0 J []0 d  11.28 0.54 m 11.70 0.88 11.65 7.15 y 17.69 6.79 17.53 6."
			+ "54 v 17.44 6.41 11.07 0.36 11.28 0.54 c h B 10.97 0.41 m 11.48 0.41 11.80 1.25 11.79 2.30 c"
			+ " 11.78 3.98 11.79 5.98 y 14.71 5.98 16.36 6.00 v 17.11 6.00 17.61 6.41 17.62 6.84 c 17.62 8"
			+ ".26 17.62 19.65 y 0.38 19.65 l 0.38 0.40 l 10.97 0.42 l B 0 g 4.36 15.91 m 4.23 15.91 4.12"
			+ " 15.75 4.12 15.55 c 4.12 15.36 4.23 15.20 4.36 15.20 c 13.79 15.20 l 13.92 15.20 14.03 15.3"
			+ "6 14.03 15.55 c 14.03 15.75 13.92 15.91 13.79 15.91 c 4.36 15.91 l h f 4.36 12.16 m 4.23 12"
			+ ".16 4.12 12.00 4.12 11.81 c 4.12 11.61 4.23 11.45 4.36 11.45 c 13.79 11.45 l 13.92 11.45 14"
			+ ".03 11.61 14.03 11.81 c 14.03 12.00 13.92 12.16 13.79 12.16 c 4.36 12.16 l h f 4.36 8.41 m"
			+ " 4.23 8.41 4.12 8.25 4.12 8.06 c 4.12 7.86 4.23 7.70 4.36 7.70 c 11.27 7.70 l 11.41 7.70 11"
			+ ".51 7.86 11.51 8.06 c 11.51 8.25 11.41 8.41 11.27 8.41 c 4.36 8.41 l h f ";

		private const string paragraphIcon = " 0 i 0.59 w 4 M 1 j 0 J []0 d  0.52 14.81 m 1.36 19.69 6.83 19.71 10.61 19.43 c 10.61"
			+ " 13.02 10.61 6.73 10.61 0.37 c 10.14 0.37 9.67 0.37 9.01 0.37 c 9.01 6.24 9.01 11.54 9.01 "
			+ "17.78 c 8.32 17.78 7.86 17.78 7.20 17.78 c 7.20 11.92 7.20 6.19 7.20 0.37 c 6.69 0.37 6.25"
			+ " 0.37 5.65 0.37 c 5.65 3.29 5.65 5.79 5.65 8.77 c 2.43 8.63 -0.03 11.59 0.52 14.81 c h B ";

		private const string rightArrowIcon = " 0 i  12.89 13.65 m 9.12 13.65 l 14.45 8.32 l 0.34 8.32 l 0.34 5.65 l 14.45 5.65 l 9.12 0."
			+ "31 l 12.89 0.31 l 19.56 6.98 l 12.89 13.65 l h f 0 G 0.59 w 4 M 0 j 0 J []0 d  12.89 13.65"
			+ " m 9.12 13.65 l 14.45 8.32 l 0.34 8.32 l 0.34 5.65 l 14.45 5.65 l 9.12 0.31 l 12.89 0.31 l"
			+ " 19.56 6.98 l 12.89 13.65 l h S ";

		private const string rightPointerIcon = " 0 i  19.17 8.42 m 0.61 16.25 l 3.93 8.42 l 0.61 0.59 l 19.17 8.42 l h f 0 G 0.59 w 4 M 0 j"
			+ " 0 J []0 d  19.17 8.42 m 0.61 16.25 l 3.93 8.42 l 0.61 0.59 l 19.17 8.42 l h S ";

		private const string starIcon = " 0 i 0.59 w 4 M 1 j 0 J []0 d  9.96 18.61 m 12.93 12.60 l 19.56 11.64 l 14.76 6.96 l 15.89 "
			+ "0.36 l 9.96 3.47 l 4.04 0.36 l 5.17 6.96 l 0.37 11.64 l 7.00 12.60 l 9.96 18.61 l h B ";

		private const string upArrowIcon = " 0 i 0.59 w 4 M 1 j 0 J []0 d  0.42 7.29 m 9.38 19.64 l 18.59 7.29 l 12.75 7.84 l 12.75 0."
			+ "36 l 6.13 0.36 l 6.13 7.84 l 0.42 7.29 l h B ";

		private const string upLeftArrowIcon = " 0 i 0.59 w 4 M 1 j 0 J []0 d 2.93 1.36 m 0.41 16.55 l 15.78 14.20 l 11.25 10.47 l 16.61 5.1"
			+ "1 l 11.93 0.43 l 6.57 5.79 l 2.93 1.36 l h B";

		/// <summary>
		/// Rebuilds the whole normal appearance from the current dictionary state and replaces any
		/// previous AP entry. Callers must update Name, C and /XFPDF:OC before calling it. The
		/// order of writes into InternalStream is: optional graphics-state prefix, outline color,
		/// optional interior color, then the icon drawing. The stream is compressed only after all
		/// text is in it.
		/// </summary>
		internal override void CreateAppearanceStream()
		{
			PdfCosStream appearanceStream = new PdfCosStream();

			appearanceStream[PdfNames.Type] = (PdfCosObject)PdfNames.XObject;
			appearanceStream[PdfNames.Subtype] = (PdfCosObject)PdfNames.Form;
			appearanceStream[PdfNames.FormType] = new PdfCosNumber(1);

			PdfCosArray procSets = new PdfCosArray();
			procSets.Add(PdfNames.PDF);

			PdfCosDictionary appearanceResources = new PdfCosDictionary();
			appearanceResources[PdfNames.ProcSet] = (PdfCosObject)procSets;

			string prefix = "";

			// Only opacities in the range 0 up to but not including 1 add a graphics state. For
			// example, Opacity 0.5 gives CA and ca both 0.5. Opacity 1.0 or a negative value adds
			// no ExtGState and leaves the prefix empty.
			if (this.Opacity < 1.0 && this.Opacity >= 0)
			{
				PdfCosDictionaryContainer gState = new PdfCosDictionaryContainer();
				gState[PdfNames.Type] = (PdfCosObject)PdfNames.ExtGState;
				gState[PdfNames.CA] = new PdfCosNumber(this.Opacity);
				gState[PdfNames.ca] = new PdfCosNumber(this.Opacity);

				PdfCosDictionary extGTable = new PdfCosDictionary();
				// The key given here must match the name used in the prefix written below, or the
				// gs operator would refer to a missing resource.
				extGTable["/Opacity"] = gState;
				appearanceResources[PdfNames.ExtGState] = extGTable;

				// This prefix is written first, so the opacity applies to every color and shape
				// that follows.
				prefix = "/Opacity gs\r\n";
			}

			appearanceStream[PdfNames.Resources] = (PdfCosObject)appearanceResources;
            // The BBox matches the default 20 by 20 Rect and the size Location always sets, so the
            // icon maps onto the annotation rectangle at its natural scale.
            appearanceStream[PdfNames.BBox] = new PdfCosArray(new double[] { 0, 0, 20, 20 });

			appearanceStream.InternalStream = new PdfBlockStream();

			PdfTokenWriter.WriteText(appearanceStream.InternalStream, prefix);

			// WriteComponents fills doubleBuffer from offset 0 and returns a count. That count and
			// the same offset are passed to WriteColor, so it reads exactly the components just
			// written.
			int i = this.OutlineColor.WriteComponents(doubleBuffer, 0);

			PdfTokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, i, true);

			// When C is missing, InteriorColor is null and no interior color is written, so the
			// icon draws with whatever fill color is in effect.
			if (this.InteriorColor != null)
			{
				i = this.InteriorColor.WriteComponents(doubleBuffer, 0);
				PdfTokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, i, false);
			}

			// A name matching none of the branches writes no icon drawing. The stream then holds
			// only the prefix and the color operators, and the annotation has an empty-looking
			// appearance.
			string name = this.IconName;

			if (name == "Check")
			{
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, checkIcon);
			}
			else if (name == "Circle")
			{
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, circleIcon);
			}
			else if (name == "Comment")
			{
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, commentIcon);
			}
			else if (name == "Cross")
			{
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, crossIcon);
			}
			else if (name == "Help")
			{
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, helpIcon);
			}
			else if (name == "Insert")
			{
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, insertIcon);
			}
			else if (name == "Key")
			{
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, keyIcon);
			}
			else if (name == "NewParagraph")
			{
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, newParagraphIcon);
			}
			else if (name == "Note")
			{
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, noteIcon);
			}
			else if (name == "Paragraph")
			{
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, paragraphIcon);
			}
			else if (name == "RightArrow")
			{
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, rightArrowIcon);
			}
			else if (name == "RightPointer")
			{
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, rightPointerIcon);
			}
			else if (name == "Star")
			{
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, starIcon);
			}
			else if (name == "UpArrow")
			{
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, upArrowIcon);
			}
			else if (name == "UpLeftArrow")
			{
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, upLeftArrowIcon);
			}

			// The stream is replaced by the result of FlateEncode and then marked FlateDecode. Keep
			// these two steps together and in this order.
			appearanceStream.InternalStream = StreamFilters.FlateEncode(appearanceStream.InternalStream);
			appearanceStream[PdfNames.Filter] = (PdfCosObject)PdfNames.FlateDecode;

			// A new AP dictionary is created on each call, so any other appearance entries held in
			// the old AP are dropped. Storing the same stream in this.appearance lets the
			// NormalAppearance getter return what was just built.
			PdfCosDictionary appearances = new PdfCosDictionary();
			appearances[PdfNames.N] = (PdfCosObject)appearanceStream;
			this.AnnotationDictionary[PdfNames.AP] = (PdfCosObject)appearances;
			this.appearance = new PdfAnnotationAppearance(appearanceStream);
		}

		/// <summary>
		/// Maps the State and StateModel entries to PdfTextAnnotationState. The setter derives
		/// StateModel from the chosen state, and the getter falls back on StateModel when State is
		/// absent or not recognized.
		/// </summary>
		public PdfTextAnnotationState State
		{
			set
			{
				// The value is compared with the getter's reading, so setting the state it already
				// reports writes nothing.
				if (value != this.State)
				{
					if (value == PdfTextAnnotationState.NoState)
					{
						// NoState is stored as the absence of both entries, not as a string value.
						this.AnnotationDictionary[PdfNames.State] = null;
						this.AnnotationDictionary[PdfNames.StateModel] = null;
					}
					else
					{
						this.AnnotationDictionary[PdfNames.State] = new PdfCosString(value.ToString());

						// Marked and Unmarked belong to the Marked model; every other state is
						// written with the Review model. For example, Accepted writes State
						// "Accepted" and StateModel "Review".
						if (value == PdfTextAnnotationState.Marked || value == PdfTextAnnotationState.Unmarked)
						{
							this.AnnotationDictionary[PdfNames.StateModel] = new PdfCosString("Marked");
						}
						else
						{
							this.AnnotationDictionary[PdfNames.StateModel] = new PdfCosString("Review");
						}
					}
				}
			}
			get
			{
				// The default comes from StateModel alone. With StateModel "Review" and no State,
				// the result is None; with StateModel "Marked" and no State, it is Unmarked. With
				// neither entry, it is NoState.
				PdfTextAnnotationState state = PdfTextAnnotationState.NoState;
				string stateValue = this.AnnotationDictionary.GetStringValue("/StateModel", "");

				if (stateValue == "Review")
				{
					state = PdfTextAnnotationState.None;
				}
				else if (stateValue == "Marked")
				{
					state = PdfTextAnnotationState.Unmarked;
				}

				// A recognized State value overrides the StateModel default. An unrecognized State
				// keeps that default.
				stateValue = this.AnnotationDictionary.GetStringValue("/State", "");

				if (stateValue == "NoState")
				{
					state = PdfTextAnnotationState.NoState;
				}
				else if (stateValue == "Marked")
				{
					state = PdfTextAnnotationState.Marked;
				}
				else if (stateValue == "Unmarked")
				{
					state = PdfTextAnnotationState.Unmarked;
				}
				else if (stateValue == "Accepted")
				{
					state = PdfTextAnnotationState.Accepted;
				}
				else if (stateValue == "Rejected")
				{
					state = PdfTextAnnotationState.Rejected;
				}
				else if (stateValue == "Cancelled")
				{
					state = PdfTextAnnotationState.Cancelled;
				}
				else if (stateValue == "Completed")
				{
					state = PdfTextAnnotationState.Completed;
				}
				else if (stateValue == "None")
				{
					state = PdfTextAnnotationState.None;
				}

				return state;
			}
		}

		/// <summary>
		/// The name is stored as a PDF name object with a leading slash. The getter strips the
		/// slash and unescapes, so non-standard names round-trip through EscapeName and
		/// UnescapeName.
		/// </summary>
		public string IconName
		{
			set
			{
				// An empty string is rejected like null, so the Name entry can never be set to a
				// bare slash through this setter.
				if (value == null || value == "")
				{
					throw new ArgumentNullException("Name");
				}

				// Assigning the current name does nothing, so the appearance is not rebuilt
				// needlessly.
				if (value != this.IconName)
				{
					// Only names accepted by PdfTextAnnotationName.IsStandardName cause the appearance to
					// be redrawn. Other names are stored after passing through
					// PdfSyntaxHelper.EscapeName, and the existing appearance is kept.
					if (PdfTextAnnotationName.IsStandardName(value))
					{
						this.AnnotationDictionary[PdfNames.Name] = new PdfCosName("/" + value);

						this.CreateAppearanceStream();
					}
					else
					{
						this.AnnotationDictionary[PdfNames.Name] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(value));
					}
				}
			}
			get
			{
				// The default "/" makes a missing Name entry come back as an empty string after
				// Substring(1), rather than throwing. A stored "/Star" returns "Star".
				string iconName = this.AnnotationDictionary.GetStringValue("/Name", "/").Substring(1);
				return PdfSyntaxHelper.UnescapeName(iconName);
			}
		}

		/// <summary>
		/// Stored in the C entry, which the appearance writes as the second color after the
		/// outline. Arrays of any length other than 1, 3 or 4 give null.
		/// </summary>
		public PdfColor InteriorColor
		{
			get
			{
				PdfColor color = null;
				PdfCosArray stack = this.AnnotationDictionary[PdfNames.C] as PdfCosArray;

				if (stack != null)
				{
					double[] components = stack.ToDoubleArray();

					if (components.Length == 1)
					{
						color = new PdfGrayColor(components[0]);
					}
					else if (components.Length == 3)
					{
						// Each component is scaled to 0–255 and rounded by adding 0.5 before the
						// byte cast truncates. For example, 0.5 gives 128.0, which becomes 128,
						// and 1 gives 255.5, which becomes 255.
						color = new PdfRgbColor((Byte)(255 * components[0] + 0.5), (Byte)(255 * components[1] + 0.5), (Byte)(255 * components[2] + 0.5));
					}
					else if (components.Length == 4)
					{
						color = new PdfCmykColor(components[0], components[1], components[2], components[3]);
					}
				}

				return color;
			}
			set
			{
				// Only Gray, RGB and CMYK are accepted, because the getter rebuilds a color from
				// the component count alone.
				if (value != null)
				{
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
						value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
					}

					double[] components = value.Components;
					this.AnnotationDictionary[PdfNames.C] = new PdfCosArray(components);
				}
				else
				{
					// Null stores null for C, after which the getter returns null and no interior
					// color is written.
					this.AnnotationDictionary[PdfNames.C] = null;
				}

				// The rebuild runs even when the value is unchanged, and it replaces any
				// appearance assigned through NormalAppearance.
				this.CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Kept under a private /XFPDF:OC key rather than a standard entry. With no entry, or an
		/// array of any other length, the getter falls back to black RGB 0, 0, 0, so it never
		/// returns null.
		/// </summary>
		public PdfColor OutlineColor
		{
			get
			{
				PdfColor color = new PdfRgbColor(0, 0, 0);
				// The decoding here mirrors InteriorColor, so the same 1, 3 or 4 component rules
				// and rounding apply.
				PdfCosArray stack = this.AnnotationDictionary["/XFPDF:OC"] as PdfCosArray;

				if (stack != null)
				{
					double[] components = stack.ToDoubleArray();

					if (components.Length == 1)
					{
						color = new PdfGrayColor(components[0]);
					}
					else if (components.Length == 3)
					{
						color = new PdfRgbColor((Byte)(255 * components[0] + 0.5), (Byte)(255 * components[1] + 0.5), (Byte)(255 * components[2] + 0.5));
					}
					else if (components.Length == 4)
					{
						color = new PdfCmykColor(components[0], components[1], components[2], components[3]);
					}
				}

				return color;
			}
			set
			{
				// Null is rejected here, unlike InteriorColor, because CreateAppearanceStream
				// always writes an outline color.
				if (value == null)
				{
					throw new ArgumentNullException("OutlineColor");
				}

				if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
					value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
				{
					throw new ArgumentOutOfRangeException("OutlineColor", "OutlineColor must be Gray, RGB or CMYK.");
				}

				double[] components = value.Components;
				this.AnnotationDictionary["/XFPDF:OC"] = new PdfCosArray(components);

				this.CreateAppearanceStream();
			}
		}

		public bool Open
		{
			get
			{
				// A missing Open entry reads as false.
				return this.AnnotationDictionary.GetBoolValue("/Open", false);
			}
			set
			{
				this.AnnotationDictionary[PdfNames.Open] = new PdfCosBoolean(value);
			}
		}

		/// <summary>
		/// The getter returns the field set by CreateAppearanceStream or by this setter. Neither
		/// path reads AP back from the dictionary.
		/// </summary>
		public override PdfAnnotationAppearance NormalAppearance
		{
			get
			{
				return this.appearance;
			}
			set
			{
				// Reassigning the same appearance object is a no-op, so Rect and AP are not
				// rewritten.
				if (this.appearance != value)
				{
					this.appearance = value;

					if (this.appearance != null)
					{
						PdfCosDictionary normal = new PdfCosDictionary();
						normal[PdfNames.N] = (PdfCosObject)this.appearance.ContentStreamContainer;
						this.AnnotationDictionary[PdfNames.AP] = (PdfCosObject)normal;

						// Marks the appearance as custom for code that checks this flag.
						this.isStandardAppearance = false;

						// The visual rectangle is resized to the appearance's own width and
						// height, keeping its position. The page-space Rect is rewritten only when
						// a page is attached.
						PdfVisualRectangle rect = this.VisualRectangle;

						if (rect != null)
						{
							rect.Width = this.appearance.Width;
							rect.Height = this.appearance.Height;

							if (page != null)
							{
								PdfStandardRectangle pageRect = PageGeometry.ToStandardRectangle(rect, page);

								// Without a page, Rect keeps its old size even though the
								// appearance size changed.
								this.AnnotationDictionary[PdfNames.Rect] = pageRect.CosArray;
							}
						}
					}
					else
					{
						// Null removes AP entirely, so the annotation has no normal appearance
						// until CreateAppearanceStream runs again.
						this.AnnotationDictionary[PdfNames.AP] = null;
					}
				}
			}
		}

		/// <summary>
		/// 记录的标记的左上角
		/// </summary>
		public PdfPoint Location
		{
			// Returns the top-left corner of the visual rectangle, or null when the annotation has
			// no visual rectangle.
			get
			{
				PdfVisualRectangle visualRext = this.VisualRectangle;

				if (visualRext != null)
				{
					return new PdfPoint(this.VisualRectangle.Left, this.VisualRectangle.Top);
				}
				else
				{
					return null;
				}
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Location");
				}

				// Goes through base.VisualRectangle because this class's setter throws. The size
				// is always 20 by 20, matching the appearance BBox, so any earlier size is
				// discarded.
				base.VisualRectangle = new PdfVisualRectangle(value.X, value.Y, 20, 20);
			}
		}

		public override PdfVisualRectangle VisualRectangle
		{
			set
			{
				// Every assignment throws, so placement goes only through Location, which fixes
				// the size. Reading still returns the base value.
				throw new InvalidOperationException("VisualRectangle property cannot be set for text annotations, use the Location property instead.");
			}
			get
			{
				return base.VisualRectangle;
			}
		}
	}
}
