/*
 * Represents one 3D view as a dictionary plus managed wrappers for its optional projection,
 * background, render mode and lighting scheme subdictionaries. Scalar properties read and write
 * the dictionary directly. Object properties keep the wrapper in a field and store its dictionary
 * under the matching key, so reassigning a wrapper replaces that entry. Cross sections and nodes
 * are collections built over the same dictionary. CameraToWorldMatrix and U3DPath both set the
 * shared matrix-source entry, so whichever is set last decides it.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	public class Pdf3DView
	{
		#region Constructors

		/// <summary>
		/// A new view carries only its Type entry; every other entry is added by the setters.
		/// </summary>
		public Pdf3DView()
		{
			cosDictionary = new PdfCosDictionaryContainer();
			cosDictionary[PdfNames.Type] = PdfNames._3DView;
			
			crossSections = new Pdf3DCrossSectionCollection(cosDictionary);
			nodes = new Pdf3DNodeCollection(cosDictionary);
		}

		/// <summary>
		/// Wraps the dictionary without copying it. Each optional subdictionary that is present as
		/// a dictionary gets a wrapper, and a missing one leaves its field null.
		/// </summary>
		internal Pdf3DView(PdfCosDictionary cosDictionary)
		{
			
			this.cosDictionary = cosDictionary;
			
			crossSections = new Pdf3DCrossSectionCollection(cosDictionary);
			nodes = new Pdf3DNodeCollection(cosDictionary);

			PdfCosDictionary p = cosDictionary[PdfNames.P] as PdfCosDictionary;

			if (p != null)
			{

				projection = new Pdf3DProjection(p );
			}

			PdfCosDictionary bg = cosDictionary[PdfNames.BG] as PdfCosDictionary;

			if (bg != null)
			{

				background = new Pdf3DBackground(bg);

			}


			PdfCosDictionary rm = cosDictionary[PdfNames.RM] as PdfCosDictionary;

			if (rm != null)
			{

				renderMode = new Pdf3DRendering(rm);

			}


			PdfCosDictionary ls = cosDictionary[PdfNames.LS] as PdfCosDictionary;

			if (ls != null)
			{

				lightingScheme = new Pdf3DLightingScheme(ls);

			}

		}

		#endregion

		#region Pdf
		
		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return cosDictionary;
			}
		}
		#endregion
		#region Private Fields

		private PdfCosDictionary cosDictionary;
		private Pdf3DProjection projection;
		private Pdf3DBackground background;
		private Pdf3DRendering renderMode;
		private Pdf3DLightingScheme lightingScheme;
		private Pdf3DCrossSectionCollection crossSections;
		private Pdf3DNodeCollection nodes;

		#endregion

		public string ExternalName
		{
			get
			{
				return cosDictionary.GetStringValue("/XN", null);

			}
			set
			{
				// A null or empty name is rejected with an exception rather than removing the
				// entry.
				if (String.IsNullOrEmpty(value))
					throw new ArgumentNullException("ExternalName", "ExternalName cannot be null or empty.");
				
				cosDictionary[PdfNames.XN] = new PdfCosString(value);
			}
		}

		public string InternalName
		{
			get
			{
				return cosDictionary.GetStringValue("/IN", null);
			}
			set
			{
				if (String.IsNullOrEmpty(value))
					throw new ArgumentNullException("InternalName", "InternalName cannot be null or empty.");

				cosDictionary[PdfNames.IN] = new PdfCosString(value);
			}
		}

		public double[] CameraToWorldMatrix
		{
			get
			{
				double[] d = null;
				// Returns null when the entry is missing or is not an array.
				PdfCosArray m = cosDictionary[PdfNames.C2W] as PdfCosArray;

				if (m != null)
				{
					d = m.ToDoubleArray();
				}

				return d;
			}
			set
			{
				if (value != null)
				{

					// Exactly 12 numbers are required, so an array of 9 throws. Null instead
					// removes both the matrix and the matrix-source entry.
					if (value.Length != 12)
					{
						throw new ArgumentOutOfRangeException("CameraToWorldMatrix", "CameraToWorldMatrix array must have 12 elements.");
					}

					PdfCosArray d = new PdfCosArray(value);

					cosDictionary[PdfNames.C2W] = d;
					// Marks the matrix as the view's source, overwriting any source set through
					// U3DPath.
					cosDictionary[PdfNames.MS] = PdfNames.M;

				}
				else
				{
					cosDictionary[PdfNames.C2W] = null;
					cosDictionary[PdfNames.MS] = null;
				}
			}
		}

		public string U3DPath
		{
			get
			{
				return cosDictionary.GetStringValue("/U3DPath", null);
			}
			set
			{
				// Null or empty clears both the path and the matrix-source entry, which also drops
				// a source set by CameraToWorldMatrix.
				if (String.IsNullOrEmpty(value))
				{
					cosDictionary[PdfNames.U3DPath] = null;
					cosDictionary[PdfNames.MS] = null; 
				}
				else
				{
					cosDictionary[PdfNames.U3DPath] = new PdfCosString(value);
					cosDictionary[PdfNames.MS] = PdfNames.U3D;
				}
			}
		}


		public double CenterOfOrbit
		{
			get
			{
				// Defaults to 0.0 when the entry is absent.
				return cosDictionary.GetNumberValue("/CO", 0.0);

			}
			set
			{
				cosDictionary[PdfNames.CO] = new PdfCosNumber(value);
			}
		}
		public Pdf3DProjection Projection
		{
			get
			{
				return projection;
			}
			set
			{
				projection = value;

				if (projection != null)
				{
					// The wrapper's dictionary is shared, not copied, so later changes made
					// through the Projection object show up in this view.
					cosDictionary[PdfNames.P] = projection.CosDictionary;
				}
				else
				{
					cosDictionary[PdfNames.P] = null;
				}
			}
		}

		public Pdf3DBackground Background
		{
			get
			{
				return background;
			}
			set
			{
				background = value;

				if (background != null)
				{
					cosDictionary[PdfNames.BG] = background.CosDictionary;
				}
				else
				{
					cosDictionary[PdfNames.BG] = null;
				}
			}
		}

		public Pdf3DRendering RenderMode
		{
			get
			{
				return renderMode;
			}
			set
			{
				renderMode = value;

				if (renderMode != null)
				{
					cosDictionary[PdfNames.RM] = renderMode.CosDictionary;
				}
				else
				{
					cosDictionary[PdfNames.RM] = null;
				}
			}
		}

		public Pdf3DLightingScheme LightingScheme
		{
			get
			{
				return lightingScheme;
			}
			set
			{
				lightingScheme = value;

				if (lightingScheme != null)
				{
					cosDictionary[PdfNames.LS] = lightingScheme.CosDictionary;
				}
				else
				{
					cosDictionary[PdfNames.LS] = null;
				}
			}
		}

		public Pdf3DCrossSectionCollection CrossSections
		{
			get
			{
				return crossSections;
			}
		}

		public Pdf3DNodeCollection Nodes
		{
			get
			{
				return nodes;
			}
		}

		public bool ResetNodes
		{
			get
			{
				// Defaults to false when the entry is absent.
				return cosDictionary.GetBoolValue("/NR", false);
			}
			set
			{
				cosDictionary[PdfNames.NR] = new PdfCosBoolean(value);
			}
		}

	}
}
