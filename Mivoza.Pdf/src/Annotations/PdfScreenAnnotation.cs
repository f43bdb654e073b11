/*
 * Wraps a screen annotation whose media is reached through a rendition action stored under /A. The
 * public constructor builds the whole chain of rendition, media clip, file specification and
 * embedded file entry, while the dictionary constructor wraps an existing action if there is one.
 * The media properties read through that chain with null checks at each level; their setters check
 * only renditionAction before writing into it. A placeholder form lives under MK/I, and setting it
 * switches to a generated appearance that stretches the placeholder over the annotation rectangle.
 * An appearance loaded from the file counts as non-standard and only has its Matrix updated.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Screen Annotation.
	/// </summary>
	public class PdfScreenAnnotation : PdfAnnotation
	{
		/// <summary>
		/// Creates new screen annotation.
		/// </summary>
		public PdfScreenAnnotation()
		{
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Screen;
			annotationType = PdfAnnotationType.Screen;

			// Every level of the media chain is created up front, so the property setters can
			// assign into it directly.
			renditionAction = new PdfRenditionAction();
			renditionAction.ScreenAnnotation = this;
			renditionAction.Rendition = new MediaRendition();
			renditionAction.Rendition.MediaClip = new MediaClipData();
			renditionAction.Rendition.MediaClip.DataSource = new FileSpecification();
			renditionAction.Rendition.MediaClip.DataSource.EmbeddedFilesEntry = new EmbeddedFilesWrapper();
			renditionAction.Rendition.MediaClip.DataSource.EmbeddedFilesEntry.FileEntry = new EmbeddedFileStreamWrapper();

			AnnotationDictionary[PdfNames.A] = renditionAction.CosAction;
		}


		/// <summary>
		/// Creates PDF Screen annotation.
		/// </summary>
		/// <param name="annotationDictionary"> PDF dictionary describing annotation.</param>
		internal PdfScreenAnnotation(PdfCosDictionary annotationDictionary) :
			base(annotationDictionary)
		{

			// A missing or non-dictionary /A leaves renditionAction null. In that case the media
			// setters do nothing and the getters return their defaults.
			PdfCosDictionary actionDict = annotationDictionary[PdfNames.A] as PdfCosDictionary;
			if (actionDict != null)
			{
				renditionAction = new PdfRenditionAction(actionDict);
				renditionAction.ScreenAnnotation = this;
			}
			PdfCosDictionary mk = annotationDictionary[PdfNames.MK] as PdfCosDictionary;
			if (mk != null)
			{
				// An existing MK/I stream becomes the placeholder form.
				PdfCosStream iStream = mk[PdfNames.I] as PdfCosStream;
				if (iStream != null)
				{
					placeholder = new PdfFormXObject(iStream);
				}
			}
			// An appearance already present is marked non-standard, so CreateAppearanceStream only
			// sets its Matrix rather than redrawing it.
			if (appearance != null)
			{
				isStandardAppearance = false;
			}
		}

		/// <summary>
		///  Title of the annotation.
		/// </summary>
		public string Title
		{
			get
			{
				// A missing /T reads as an empty string.
				return AnnotationDictionary.GetStringValue("/T", "");
			}
			set
			{
				if (value != null)
				{
					AnnotationDictionary[PdfNames.T] = new PdfCosString(value);
				}
				else
				{
					// Setting null removes /T.
					AnnotationDictionary[PdfNames.T] = null;
				}
			}
		}

		/// <summary>
		/// The movie playload.
		/// </summary>
		public byte[] MoviePayload
		{
			get
			{
				byte[] m_MoviePayload = null;
				if (renditionAction != null && renditionAction.Rendition != null
					&& renditionAction.Rendition.MediaClip != null
					&& renditionAction.Rendition.MediaClip.DataSource != null
					&& renditionAction.Rendition.MediaClip.DataSource.EmbeddedFilesEntry != null
					&& renditionAction.Rendition.MediaClip.DataSource.EmbeddedFilesEntry.FileEntry != null)
				{
					m_MoviePayload = renditionAction.Rendition.MediaClip.DataSource.EmbeddedFilesEntry.FileEntry.FileData;
				}
				return m_MoviePayload;
			}
			set
			{
				// Null is rejected; any other value is dropped without error when no action
				// exists.
				if (value == null)
				{
					throw new System.ArgumentNullException("MoviePayload", "MoviePayload cannot be null.");
				}
				else if (renditionAction != null)
				{
					renditionAction.Rendition.MediaClip.DataSource.EmbeddedFilesEntry.FileEntry.FileData = value;
				}
			}
		}

		/// <summary>
		/// The movie mime type.
		/// </summary>
		public string MimeType
		{
			get
			{
				string mimeType = null;
				if (renditionAction != null && renditionAction.Rendition != null
					&& renditionAction.Rendition.MediaClip != null
					&& renditionAction.Rendition.MediaClip.DataSource != null
					&& renditionAction.Rendition.MediaClip.DataSource.EmbeddedFilesEntry != null
					&& renditionAction.Rendition.MediaClip.DataSource.EmbeddedFilesEntry.FileEntry != null)
				{
					mimeType = renditionAction.Rendition.MediaClip.DataSource.EmbeddedFilesEntry.FileEntry.Subtype;
				}
				return mimeType;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new System.ArgumentNullException("MimeType", "MimeType cannot be null or empty.");
				}
				else if (renditionAction != null)
				{
					// The MIME type goes to both the clip's content type and the embedded file's
					// Subtype, and the getter reads it back from the Subtype.
					renditionAction.Rendition.MediaClip.ContentType = value;
					renditionAction.Rendition.MediaClip.DataSource.EmbeddedFilesEntry.FileEntry.Subtype = value;
				}
			}
		}

		/// <summary>
		/// The annotation placeholder.
		/// </summary>
		public PdfFormXObject Placeholder
		{
			get
			{
				return placeholder;
			}
			set
			{
				// Assigning the same instance does nothing.
				if (placeholder != value)
				{
					placeholder = value;
					if (placeholder != null)
					{
						PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
						if (mk == null)
						{
							mk = new PdfCosDictionary();
							AnnotationDictionary[PdfNames.MK] = mk;
						}
						mk[PdfNames.I] = placeholder.ContentStreamContainer;
					}
					else
					{
						PdfCosDictionary mk = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
						if (mk != null)
						{
							mk[PdfNames.I] = null;
							if (mk.Count == 0)
							{
								AnnotationDictionary[PdfNames.MK] = null;
							}
						}
					}
					// Any placeholder change, including clearing it, switches to the generated
					// appearance in place of one loaded from the file.
					isStandardAppearance = true;
					CreateAppearanceStream();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether show movie player user interface.
		/// </summary>
		public bool ShowMoviePlayerUserInterface
		{
			get
			{
				bool showUserInterface = false;
				if (renditionAction != null && renditionAction.Rendition != null)
				{
					showUserInterface = renditionAction.Rendition.ShowControls;
				}

				return showUserInterface;
			}
			set
			{
				if (renditionAction != null)
				{
					renditionAction.Rendition.ShowControls = value;
				}
			}
		}

		/// <summary>
		/// The movie playback duration.
		/// </summary>
		public double Duration
		{
			get
			{
				// The duration is -1 when there is no rendition.
				double duration = -1.0;
				if (renditionAction != null && renditionAction.Rendition != null)
				{
					duration = renditionAction.Rendition.Duration;
				}

				return duration;
			}
			set
			{
				if (renditionAction != null)
				{
					renditionAction.Rendition.Duration = value;
				}
			}
		}

		override internal void CreateAppearanceStream()
		{
			if (isStandardAppearance)
			{
				if (placeholder != null)
				{
					double width = 0.0;
					double height = 0.0;
					// The size comes from StandardRectangle, else VisualRectangle, else 0 by 0.
					if (StandardRectangle != null)
					{
						width = StandardRectangle.Width;
						height = StandardRectangle.Height;
					}
					else if (VisualRectangle != null)
					{
						width = VisualRectangle.Width;
						height = VisualRectangle.Height;
					}

					PdfAnnotationAppearance aa = new PdfAnnotationAppearance(width, height);
					aa.Graphics.DrawFormXObject(placeholder, 0.0, 0.0, aa.Width, aa.Height);

					NormalAppearance = aa;
				}
				else
				{
					// With no placeholder, the standard appearance is cleared.
					NormalAppearance = null;
				}
			}
			else
			{
				// A non-standard appearance keeps its content and only gets its Matrix from
				// GetFlipTransformMatrix.
				PdfCosArray matrix = GetFlipTransformMatrix();
				appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
			}
		}

		/// <summary>
		/// The source file.
		/// </summary>
		public string MovieFile
		{
			get
			{
				// The file name is an empty string when the chain down to the data source is
				// missing.
				string url = "";
				if (renditionAction != null && renditionAction.Rendition != null
					&& renditionAction.Rendition.MediaClip != null
					&& renditionAction.Rendition.MediaClip.DataSource != null)
				{
					url = renditionAction.Rendition.MediaClip.DataSource.FileSpecString;
				}

				return url;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new System.ArgumentNullException("MovieFile", "MovieFile cannot be null or empty.");
				}
				else if (renditionAction != null)
				{
					// The same string becomes the file specification, the rendition name and the
					// clip name.
					string u = value;
					renditionAction.Rendition.MediaClip.DataSource.FileSpecString = u;
					renditionAction.Rendition.Name = u;
					renditionAction.Rendition.MediaClip.Name = u;
				}
			}
		}

		/// <summary>
		/// This is null only when the loaded dictionary had no dictionary under /A.
		/// </summary>
		private PdfRenditionAction renditionAction;
		/// <summary>
		/// This form mirrors the MK/I stream of the annotation.
		/// </summary>
		private PdfFormXObject placeholder;
	}
}
