/*
 * Wraps a 3D stream whose dictionary carries the compressed model data, a view array, a
 * default-view entry, an animation and an instantiate script. Both constructors make sure a view
 * array exists and hand it to the view collection, which then mirrors adds and removals into that
 * array. Setters write straight into the dictionary and also keep the managed object in a field
 * for the getters to return.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
	public class Pdf3DStream
	{
		#region Constructors

		/// <summary>
		/// Starts an empty stream tagged as U3D with an empty view array already attached, so Views
		/// can be used immediately.
		/// </summary>
		public Pdf3DStream()
		{
			streamDictionary = new PdfCosStream();
			
			streamDictionary[PdfNames.Type] = PdfNames._3D;
			
			streamDictionary[PdfNames.Subtype] = PdfNames.U3D;

			PdfCosArray vA = new PdfCosArray();
			streamDictionary[PdfNames.VA] = vA;
			
			views = new Pdf3DViewCollection(vA);


		}

		internal Pdf3DStream(PdfCosDictionary streamDictionary)
		{
			
			this.streamDictionary = streamDictionary;

			PdfCosArray vA = streamDictionary[PdfNames.VA] as PdfCosArray;
			
			// A stream with no view array gets an empty one added, so merely wrapping a stream can
			// modify its dictionary.
			if (vA == null)
			{
				vA = new PdfCosArray();
				streamDictionary[PdfNames.VA] = vA;
			}
				
			views = new Pdf3DViewCollection(vA);

			// An animation object is created only when the entry is a dictionary; otherwise
			// Animation stays null.
			PdfCosDictionary an = streamDictionary[PdfNames.AN] as PdfCosDictionary;

			if (an != null)
			{

				animation = new Pdf3DAnimation(an);
			
			}

		}


		#endregion

		#region Pdf

		internal PdfCosDictionary StreamDictionary
		{
			get
			{
				return streamDictionary;
			}
			set
			{
				streamDictionary = value;
			}
		}
		#endregion

		#region Private Fields

		private PdfCosDictionary streamDictionary;
		private PdfJavaScriptBlock onInstantiateScript;
		private Pdf3DViewCollection views;
		private Pdf3DView defaultView;
		private Pdf3DAnimation animation;


		#endregion
		#region Public Methods


		public byte[] Content
		{
			get
			{
				// Returns the decoded bytes rather than the stored compressed form.
				return ((streamDictionary as PdfCosStream).DecodedStream as PdfBlockStream).ToArray();
			}
			set
			{
				// The bytes are compressed with FlateEncode and replace the existing stream data.
				if(value == null) throw new ArgumentNullException("Content", "Content canot be null.");

				(streamDictionary as PdfCosStream).InternalStream = StreamFilters.FlateEncode(new MemoryStream(value));
				// The filter is declared FlateDecode, which must agree with how FlateEncode encodes
				// the data.
				streamDictionary[PdfNames.Filter] = PdfNames.FlateDecode;
			}
		}


		public PdfJavaScriptBlock OnInstantiate
		{
			get
			{
				return onInstantiateScript;
			}
			set
			{
				onInstantiateScript = value;

				if (onInstantiateScript != null)
				{
					// Only the script action's JS entry, read as a dictionary, is stored under
					// OnInstantiate. The managed script object itself is kept in the field.
					PdfCosDictionary onInstantiate = onInstantiateScript.CosAction[PdfNames.JS] as PdfCosDictionary;
					streamDictionary[PdfNames.OnInstantiate] = onInstantiate;
				}
				else
				{
					streamDictionary[PdfNames.OnInstantiate] = null;
				}

			}
		}
				
		public Pdf3DViewCollection Views
		{
			get
			{
				return views;
			}
		}


		public Pdf3DView DefaultView
		{
			get
			{
				return defaultView;
			}
			set
			{
				defaultView = value;

				if (defaultView != null)
				{
					// DefaultView, DefaultViewIndex and DefaultViewName all write the same /DV
					// key, so the last setter called wins. For example, setting an index after a
					// view replaces the view dictionary with a number.
					streamDictionary[PdfNames.DV] = defaultView.CosDictionary;
				}
				else
				{
					streamDictionary[PdfNames.DV] = null;
				}
			}
		}

		public int DefaultViewIndex
		{
			get
			{
				// Returns -1 when /DV is absent.
				return streamDictionary.GetIntValue("/DV", -1);
			}
			set
			{
				streamDictionary[PdfNames.DV] = new PdfCosNumber(value);
			}
		}

		public string DefaultViewName
		{
			get
			{
				// Returns null when /DV is absent.
				return streamDictionary.GetStringValue("/DV", null);
			}
			set
			{
				if (value != null)
				{
					streamDictionary[PdfNames.DV] = new PdfCosString(value);
				}
				else
				{
					streamDictionary[PdfNames.DV] = null;
				}
			}
		}

		public Pdf3DAnimation Animation
		{
			get
			{
				return animation;
			}
			set
			{
				animation = value;

				if (animation != null)
				{
					streamDictionary[PdfNames.AN] = animation.CosDictionary;
				}
				else
				{
					streamDictionary[PdfNames.AN] = null;
				}
			}
		}
		#endregion

	}
}
