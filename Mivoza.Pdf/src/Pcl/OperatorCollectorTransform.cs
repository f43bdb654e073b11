using System.Collections.Generic;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Represents page transform that collects all content stream operators of the page.
	/// </summary>
	internal class OperatorCollectorTransform : Mivoza.Pdf.Transforms.PdfPageTransform
	{
		/// <summary>
		/// Collects every operator in the order the parser delivers it across all content streams.
		/// </summary>
		private PdfContentStreamOperatorCollection collectedOperators;

		/// <summary>
		/// Initializes new instance of OperatorCollectorTransform class.
		/// </summary>
		internal OperatorCollectorTransform() : base()
		{
			this.collectedOperators = new PdfContentStreamOperatorCollection();
		}

		/// <summary>
		/// Gets list of all content stream operator in transform input.
		/// </summary>
		internal PdfContentStreamOperatorCollection Operators
		{
			get { return this.collectedOperators; }
		}

		/// <summary>
		/// Apply transform to the page.
		/// </summary>
		internal override void TransformPage()
		{
			// TransformPage is overridden so each stream in the Contents array is parsed with one
			// parser, giving a single combined sequence.
			this.transformedStreams.Push(new PdfBlockStream());
			this.outputOperators = new List<PdfContentStreamOperator>();

			this.Setup();

			// Both an array of content streams and a single stream are processed; a missing Contents
			// entry produces no operators.
			object contentsEntry = this.context.ContentStreamContainer[PdfNames.Contents];
			PdfCosArray contents = contentsEntry as PdfCosArray;
			PdfCosStream singleStream = contentsEntry as PdfCosStream;

			if (contents != null || singleStream != null)
			{
				PageTransformParser parser = new PageTransformParser(this);

				parser.Context = this.context;

				if (singleStream != null)
				{
					parser.ParseContent(singleStream.DecodedStream, false, false);
				}

				for (int i = 0; contents != null && i < contents.Length; i++)
				{
					PdfCosStream contentStream = contents[i] as PdfCosStream;
					if (contentStream != null)
					{
						parser.ParseContent(contentStream.DecodedStream, false, false);
					}
				}

				parser.HandleEndParsing();
			}

			this.CleanUp();
		}

		/// <summary>
		/// Process input operator and adds new operators to output if required.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="output"></param>
		protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
		{
			this.collectedOperators.Add(input);

			PdfDisplayFormXObjectOperator op = input as PdfDisplayFormXObjectOperator;

			// Form XObject operators are the only ones added to output.
			if (op != null)
			{
				output.Add(op);
			}
		}
	}
}
