/*
 * Finds Bates-number marked content in a page content stream, either collecting the numbers or
 * writing a copy of the stream without them. The parser base calls HandleOperator for each
 * operator, and FilterBatesContent, set before parsing, picks the mode. Collecting reads /Contents
 * from each BDC whose property dictionary has /Subtype /BatesN, including inside form XObjects,
 * which a nested parser handles. Stripping copies each operator's raw bytes to OutputStream,
 * leaving out each /BatesN section.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Represents bookmark stream.
	/// </summary>
	/// 
	internal class BatesNumberParser : PdfContentParser
	{
		private bool m_isSelPath;
		private byte[] m_buffer;
		private PdfBlockStream m_outStream;
		/// <summary>
		/// Nesting depth of marked content inside the current /BatesN section; zero when outside
		/// one.
		/// </summary>
		private int m_repDepth;
		/// <summary>
		/// Stream offset of the BDC that opened the current /BatesN section, or -1; when set, it
		/// marks the EMC that brings the depth back to zero as that section's end, which must not
		/// be copied.
		/// </summary>
		private long m_bookmarkTerm;
		private List<String> m_results;

		/// <summary>
		/// Initializes a new instance of the BatesNumberParser class.
		/// </summary>
		/// 
		internal BatesNumberParser()
			: base()
		{
			m_results = new List<String>();
			m_outStream = new PdfBlockStream();
			// 16384-byte buffer for copying operator bytes in chunks.
			m_buffer = new byte[4 << 12];
			m_repDepth = 0;
			m_bookmarkTerm = -1;
		}



		#region Internal properties
		/// <summary>
		/// Gets or sets a value indicating whether Bates number content is filtered out.
		/// </summary>
		/// 
		internal bool FilterBatesContent
		{
			get
			{
				return m_isSelPath;
			}
			set
			{
				m_isSelPath = value;
			}
		}

		/// <summary>
		/// Gets or sets output stream.
		/// </summary>
		/// 
		internal PdfBlockStream OutputStream
		{
			get
			{
				return m_outStream;
			}
			set
			{
				m_outStream = value;
			}
		}


		/// <summary>
		/// Gets collected Bates numbers.
		/// </summary>
		/// 
		internal List<String> BatesNumbers
		{
			get
			{
				return m_results;
			}
		}



		#endregion


		/// <summary>
		/// Routes each operator either to stripping mode, which copies everything except
		/// Bates-marked content to OutputStream, or to collecting mode, which gathers Bates values
		/// into BatesNumbers.
		/// </summary>
		public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			if (m_isSelPath == true)
			{
				FilterOperator(op, doubleOperands, objectOperands);
			}
			else
			{
				HandleOperation(op, doubleOperands, objectOperands);
			}
		}


		internal void HandleOperation(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			if (op == PdfContentStreamOperatorType.DisplayXObject)
			{
				PdfCosName xobjectName = objectOperands[0] as PdfCosName;
				PdfCosStream xobjectStream = FindXObjectInResources(context as PdfCosDictionary, xobjectName);
				if (xobjectStream != null)
				{
					String subtype = xobjectStream.GetStringValue("/Subtype", "");

					if (subtype == "/Form")
					{
						BatesNumberParser formParser = new BatesNumberParser();

						// The form is linked to the current context only for the nested parse, and
						// the link is cleared afterwards.
						xobjectStream[PdfNames.Parent] = context as PdfCosDictionary;
						formParser.Context = xobjectStream;
						formParser.FilterBatesContent = m_isSelPath;
						formParser.ParseContent(xobjectStream.DecodedStream, false, true);
						xobjectStream[PdfNames.Parent] = null;

						for (int i = 0; i < formParser.BatesNumbers.Count; i++)
						{
							m_results.Add(formParser.BatesNumbers[i]);
						}
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginImage)
			{
				// Inline image data is not operator syntax, so after its dictionary the bytes are
				// skipped up to the EI that ends them.
				this.objectParser.ParseDictionary(workBuffer, 0, 0);

				int b = this.objectParser.Stream.ReadByte();
				if (b == 13 && this.objectParser.Stream.Peek() == 10)
				{
					// ignore leading EOL
					b = this.objectParser.Stream.ReadByte();
				}

				int prevB = 0;
				while (b != -1)
				{
					// 69 and 73 are ASCII 'E' and 'I'; EI ends the data only when white space
					// follows it and white space, '>' or '~' comes before it.
					if (b == 69)
					{
						b = this.objectParser.Stream.ReadByte();
						if (b == 73 && PdfSyntaxHelper.IsWhiteSpace(this.objectParser.Stream.Peek()))
						{
							if (PdfSyntaxHelper.IsWhiteSpace(prevB) || prevB == 62) // EI found or '>'
							{
								break;
							}
							else if (prevB == 126) // '~' end of stream.
							{
								break;
							}
						}
					}

					prevB = b;
					b = this.objectParser.Stream.ReadByte();
				}	
			}
			else if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
			{
				// The property dictionary is the second BDC operand, after the tag; empty
				// /Contents values are not collected.
				if (objectOperands.Count > 1)
				{
					PdfCosDictionary d = objectOperands[1] as PdfCosDictionary;
					if (d != null)
					{
						String p = d.GetStringValue("/Subtype", "");
						if (p == "/BatesN")
						{
							String val = d.GetStringValue("/Contents", "");
							if (val != "")
							{
								m_results.Add(val);
							}
						}
					}
				}
			}
		}


		internal void FilterOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			long length = operatorEndIndex - operatorStartIndex;
			if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
			{
				// Inside a section every BDC or BMC deepens and every EMC closes one level, so
				// nested marked content does not end the section early.
				if (m_repDepth > 0)
				{
					m_repDepth++;
				}
				else if (objectOperands.Count > 1)
				{
					PdfCosDictionary d = objectOperands[1] as PdfCosDictionary;
					if (d != null)
					{
						String p = d.GetStringValue("/Subtype", "");
						if (p == "/BatesN")
						{
							// Example: a /BatesN BDC sets depth 1 and is not copied; inner
							// operators are skipped; the closing EMC returns depth to 0 but is
							// dropped because m_bookmarkTerm is set, and then m_bookmarkTerm
							// resets to -1.
							m_repDepth++;
							m_bookmarkTerm = operatorStartIndex;
						}
					}
				}
			}
			else if (op == PdfContentStreamOperatorType.BeginMarkedContent)
			{
				if (m_repDepth > 0)
				{
					m_repDepth++;
				}
			}
			else if (op == PdfContentStreamOperatorType.EndMarkedContent)
			{
				if (m_repDepth > 0)
				{
					m_repDepth--;
				}
			}

			if (m_repDepth == 0)
			{
				// An EMC closing ordinary marked content outside a section is copied like any
				// other operator.
				if (op != PdfContentStreamOperatorType.EndMarkedContent ||
					(op == PdfContentStreamOperatorType.EndMarkedContent && m_bookmarkTerm < 0))
				{
					base.HandleOperator(op, doubleOperands, objectOperands);

					// copy unmodified data to output stream.
					this.objectParser.Stream.Position = operatorStartIndex;
					while (length > 0)
					{
						// Reading length bytes from operatorStartIndex writes the operator with
						// its operands exactly as in the source.
						int n = (int)Math.Min(length, m_buffer.Length);
						n = this.objectParser.Stream.Read(m_buffer, 0, n);
						m_outStream.Write(m_buffer, 0, n);
						length -= n;
					}
				}

				if (op == PdfContentStreamOperatorType.EndMarkedContent && m_bookmarkTerm >= 0)
				{
					m_bookmarkTerm = -1;
				}
			}
		}
	}
}
