/*
 * Turns tokens from a PDF byte stream into COS objects: arrays, dictionaries, single bare values,
 * and whole indirect objects of the form "n g obj … endobj", with optional stream data. Every
 * method reads through one lexer over the parser's stream and a scratch buffer supplied by the
 * caller. Each ReadToken call overwrites that buffer with the token's bytes, so each value is
 * taken out before the next token is read. ParseObject reads the header and hands off to
 * ParseArray or ParseDictionary, which call each other for nesting, then reads raw stream bytes
 * through ReadStreamData. Strings and stream data pass through the security handler, keyed on
 * object and generation numbers. Malformed or truncated input gives null, and that null is passed
 * up through every level.
 */
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
	internal class PdfObjectParser
	{
		/// <summary>
		/// The lexer is built over this stream in the constructor; ParseObject and ReadStreamData
		/// also read from it directly after the stream keyword.
		/// </summary>
		private Mivoza.Pdf.Core.PdfStream stream;

		/// <summary>
		/// The token source for every parse method. ReadToken writes the token's bytes into the
		/// caller's buffer and returns their count; a negative count is treated as failure
		/// everywhere.
		/// </summary>
		private PdfLexer decryptor;

		/// <summary>
		/// Decrypts string and stream data per object. It starts as NullSecurityHandler and must be
		/// replaced through SecurityHandler before encrypted objects are parsed, or their data is
		/// handed to the default handler.
		/// </summary>
		private Mivoza.Pdf.Core.Security.PdfSecurityHandler securityHandler;

		internal PdfObjectParser(Mivoza.Pdf.Core.PdfStream stream)
		{
			this.stream = stream;
			decryptor = new PdfLexer(stream);
			securityHandler = new NullSecurityHandler();
		}

		internal Mivoza.Pdf.Core.PdfStream Stream
		{
			get
			{
				return stream;
			}
		}

		internal PdfLexer Tokenizer
		{
			get
			{
				return decryptor;
			}
		}

		internal Mivoza.Pdf.Core.Security.PdfSecurityHandler SecurityHandler
		{
			get
			{
				return securityHandler;
			}
			set
			{
				securityHandler = value;
			}
		}

		/// <summary>
		/// Parses array elements after the opening bracket has been read, up to and including the
		/// closing bracket. Because "a b R" is a reference, up to two integers are held back in num
		/// and num2, with num3 counting them, until the next token shows whether they are numbers
		/// or a reference. Any read failure, unexpected token or failed nested parse returns null.
		/// </summary>
		internal Mivoza.Pdf.Core.Cos.PdfCosArray ParseArray(byte[] parsingBuffer, long objectNumber, int generationNumber)
		{
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			PdfTokenType token;
			Mivoza.Pdf.Core.Cos.PdfCosArray pdfCosArray = new Mivoza.Pdf.Core.Cos.PdfCosArray();
			while (true)
			{
				int num4 = decryptor.ReadToken(parsingBuffer, out token);
				if (num4 < 0)
				{
					return null;
				}
				// Any token other than an integer or R first flushes the held integers as numbers,
				// so [1 2 /X] gives 1, 2, /X.
				switch (token)
				{
				case PdfTokenType.Integer:
				case PdfTokenType.Reference:
					break;
				default:
					if (num3 > 0)
					{
						pdfCosArray.Add(new Mivoza.Pdf.Core.Cos.PdfCosNumber((double)num));
					}
					if (num3 > 1)
					{
						pdfCosArray.Add(new Mivoza.Pdf.Core.Cos.PdfCosNumber((double)num2));
					}
					num3 = 0;
					break;
				}
				// A third integer means the oldest held one cannot be part of a reference, so it
				// is emitted and the window shifts. For [1 2 3 R]: 1 and 2 are held, 3 emits 1 and
				// shifts so 2 and 3 are held, and R yields the reference 2 3 R.
				if (token == PdfTokenType.Integer && num3 == 2)
				{
					pdfCosArray.Add(new Mivoza.Pdf.Core.Cos.PdfCosNumber((double)num));
					num = num2;
					num3--;
				}
				switch (token)
				{
				case PdfTokenType.ArrayEnd:
					// Any held integers were already flushed by the first switch, because ArrayEnd
					// is neither an integer nor R.
					pdfCosArray.IsModified = false;
					return pdfCosArray;
				case PdfTokenType.Integer:
					if (num3 == 0)
					{
						num = (int)PdfStrings.ParseNumber(parsingBuffer, 0, num4);
					}
					if (num3 == 1)
					{
						num2 = (int)PdfStrings.ParseNumber(parsingBuffer, 0, num4);
					}
					num3++;
					continue;
				case PdfTokenType.Reference:
					// R needs exactly two held integers; "[5 R]" makes the whole array fail.
					if (num3 != 2)
					{
						return null;
					}
					pdfCosArray.Add(new PdfCosIndirectReference(num, num2));
					num3 = 0;
					continue;
				case PdfTokenType.ArrayStart:
				{
					Mivoza.Pdf.Core.Cos.PdfCosArray pdfCosArray2 = ParseArray(parsingBuffer, objectNumber, generationNumber);
					if (pdfCosArray2 == null)
					{
						return null;
					}
					pdfCosArray.Add(pdfCosArray2);
					continue;
				}
				case PdfTokenType.DictionaryStart:
				{
					Mivoza.Pdf.Core.Cos.PdfCosDictionary pdfCosDictionary = ParseDictionary(parsingBuffer, objectNumber, generationNumber);
					if (pdfCosDictionary == null)
					{
						return null;
					}
					pdfCosArray.Add(pdfCosDictionary);
					continue;
				}
				case PdfTokenType.Name:
					// The token bytes are prefixed with a slash to form the name.
					pdfCosArray.Add(Mivoza.Pdf.Core.PdfNames.GetMatchingName("/" + WinAnsiEncoding.Instance.GetString(parsingBuffer, 0, num4)));
					continue;
				case PdfTokenType.Real:
					pdfCosArray.Add(new Mivoza.Pdf.Core.Cos.PdfCosNumber(PdfStrings.ParseNumber(parsingBuffer, 0, num4)));
					continue;
				case PdfTokenType.String:
				{
					// The bytes are copied out because the next ReadToken overwrites
					// parsingBuffer. A null from the handler becomes an empty string. BinaryValue
					// keeps the decrypted bytes alongside the decoded text.
					byte[] array = new byte[num4];
					Array.Copy(parsingBuffer, array, num4);
					array = securityHandler.DecryptObjectData(array, (int)objectNumber, generationNumber);
					if (array == null)
					{
						array = new byte[0];
					}
					Mivoza.Pdf.Core.Cos.PdfCosString pdfCosString = new Mivoza.Pdf.Core.Cos.PdfCosString(PdfStrings.DecodeTextString(array, 0, array.Length));
					pdfCosString.BinaryValue = array;
					pdfCosArray.Add(pdfCosString);
					continue;
				}
				case PdfTokenType.True:
					pdfCosArray.Add(new Mivoza.Pdf.Core.Cos.PdfCosBoolean(true));
					continue;
				case PdfTokenType.False:
					pdfCosArray.Add(new Mivoza.Pdf.Core.Cos.PdfCosBoolean(false));
					continue;
				case PdfTokenType.Null:
					pdfCosArray.Add(Mivoza.Pdf.Core.Cos.PdfCosNull.Instance);
					continue;
				// Keywords that cannot appear inside an array end parsing with null.
				case PdfTokenType.Trailer:
				case PdfTokenType.Obj:
				case PdfTokenType.EndObj:
				case PdfTokenType.DictionaryEnd:
				case PdfTokenType.ProcedureStart:
				case PdfTokenType.ProcedureEnd:
				default:
					return null;
				}
			}
		}

		/// <summary>
		/// Wraps the entries from ParseDictionaryHelper in a PdfCosDictionary; it is called after
		/// the opening &lt;&lt; has been read.
		/// </summary>
		internal Mivoza.Pdf.Core.Cos.PdfCosDictionary ParseDictionary(byte[] parsingBuffer, long objectNumber, int generationNumber)
		{
			// The helper returns null on malformed input; that null is passed on to the caller.
			Dictionary<Mivoza.Pdf.Core.Cos.PdfCosName, Mivoza.Pdf.Core.Cos.PdfCosObject> result = ParseDictionaryHelper(parsingBuffer, objectNumber, generationNumber);
			if (result == null)
			{
				return null;
			}
			return new Mivoza.Pdf.Core.Cos.PdfCosDictionary(result);
		}

		/// <summary>
		/// Reads key/value pairs until &gt;&gt; or a two-byte OtherKeyword with the bytes checked
		/// below; either one ends the dictionary. Every key must be a name, and anything else gives
		/// null. A repeated key keeps its last value, because entries are stored through the
		/// indexer.
		/// </summary>
		internal Dictionary<Mivoza.Pdf.Core.Cos.PdfCosName, Mivoza.Pdf.Core.Cos.PdfCosObject> ParseDictionaryHelper(byte[] parsingBuffer, long objectNumber, int generationNumber)
		{
			PdfTokenType token;
			string text = null;
			bool flag = true;
			Dictionary<Mivoza.Pdf.Core.Cos.PdfCosName, Mivoza.Pdf.Core.Cos.PdfCosObject> dictionary = new Dictionary<Mivoza.Pdf.Core.Cos.PdfCosName, Mivoza.Pdf.Core.Cos.PdfCosObject>();
			Mivoza.Pdf.Core.Cos.PdfCosObject pdfCosObject;
			int num;
			long num2;
			long num3;
			while (true)
			{
				num = decryptor.ReadToken(parsingBuffer, out token);
				if (num < 0)
				{
					return null;
				}
				// The flag re-runs the loop body on a token that has already been read. After an
				// integer value, the lookahead token is the next key or the end, and another
				// ReadToken would lose it.
				flag = true;
				while (flag)
				{
					flag = false;
					if (token == PdfTokenType.DictionaryEnd)
					{
						return dictionary;
					}
					if (token == PdfTokenType.OtherKeyword && num == 2 && parsingBuffer[0] == 73 && parsingBuffer[1] == 68)
					{
						return dictionary;
					}
					if (token != PdfTokenType.Name)
					{
						return null;
					}
					// The key text is kept without the slash; the slash is added when the key is
					// stored.
					text = WinAnsiEncoding.Instance.GetString(parsingBuffer, 0, num);
					num = decryptor.ReadToken(parsingBuffer, out token);
					if (num < 0)
					{
						return null;
					}
					byte[] array;
					switch (token)
					{
					case PdfTokenType.ArrayStart:
						pdfCosObject = ParseArray(parsingBuffer, objectNumber, generationNumber);
						if (pdfCosObject == null)
						{
							return null;
						}
						break;
					case PdfTokenType.DictionaryStart:
						pdfCosObject = ParseDictionary(parsingBuffer, objectNumber, generationNumber);
						if (pdfCosObject == null)
						{
							return null;
						}
						break;
					case PdfTokenType.Name:
						pdfCosObject = Mivoza.Pdf.Core.PdfNames.GetMatchingName("/" + WinAnsiEncoding.Instance.GetString(parsingBuffer, 0, num));
						break;
					case PdfTokenType.Real:
						pdfCosObject = new Mivoza.Pdf.Core.Cos.PdfCosNumber(PdfStrings.ParseNumber(parsingBuffer, 0, num));
						break;
					case PdfTokenType.String:
						array = new byte[num];
						Array.Copy(parsingBuffer, array, num);
						array = securityHandler.DecryptObjectData(array, (int)objectNumber, generationNumber);
						// Unlike ParseArray, a null from the handler here gives a PdfCosString
						// built with no value and no BinaryValue.
						if (array != null)
						{
							pdfCosObject = new Mivoza.Pdf.Core.Cos.PdfCosString(PdfStrings.DecodeTextString(array, 0, array.Length));
							(pdfCosObject as Mivoza.Pdf.Core.Cos.PdfCosString).BinaryValue = array;
						}
						else
						{
							pdfCosObject = new Mivoza.Pdf.Core.Cos.PdfCosString();
						}
						break;
					case PdfTokenType.True:
						pdfCosObject = new Mivoza.Pdf.Core.Cos.PdfCosBoolean(true);
						break;
					case PdfTokenType.False:
						pdfCosObject = new Mivoza.Pdf.Core.Cos.PdfCosBoolean(false);
						break;
					case PdfTokenType.Null:
						pdfCosObject = Mivoza.Pdf.Core.Cos.PdfCosNull.Instance;
						break;
					// An integer value needs lookahead. If a name, >> or the ending keyword
					// follows, it is a number; if another integer and then R follow, it is a
					// reference. "/Size 12 /Root 1 0 R" stores 12, then re-runs the loop with
					// /Root as the key. Any other follower, as in "/A 1 2 3", makes the dictionary
					// fail.
					case PdfTokenType.Integer:
						num2 = (long)PdfStrings.ParseNumber(parsingBuffer, 0, num);
						num = decryptor.ReadToken(parsingBuffer, out token);
						if (num < 0)
						{
							return null;
						}
						if (token == PdfTokenType.DictionaryEnd || token == PdfTokenType.Name || (token == PdfTokenType.OtherKeyword && num == 2 && parsingBuffer[0] == 73 && parsingBuffer[1] == 68))
						{
							Mivoza.Pdf.Core.Cos.PdfCosName key = Mivoza.Pdf.Core.PdfNames.GetMatchingName("/" + text);
							dictionary[key] = new Mivoza.Pdf.Core.Cos.PdfCosNumber((double)num2);
							// continue restarts the inner while, where the pending token is
							// handled as the next key or as the end.
							flag = true;
							continue;
						}
						if (token == PdfTokenType.Integer)
						{
							num3 = (long)PdfStrings.ParseNumber(parsingBuffer, 0, num);
							num = decryptor.ReadToken(parsingBuffer, out token);
							if (num < 0)
							{
								return null;
							}
							if (token == PdfTokenType.Reference)
							{
								pdfCosObject = new PdfCosIndirectReference((int)num2, (int)num3);
								break;
							}
						}
						return null;
					default:
						return null;
					}
					// A key with empty text has its value parsed but not stored.
					if (text != null && text.Length > 0)
					{
						Mivoza.Pdf.Core.Cos.PdfCosName key2 = Mivoza.Pdf.Core.PdfNames.GetMatchingName("/" + text);
						dictionary[key2] = pdfCosObject;
					}
					text = null;
					pdfCosObject = null;
				}
			}
		}

		/// <summary>
		/// Parses one bare value with no object header. Nested strings are decrypted as object 0,
		/// generation 0; a top-level string is not passed to the handler at all. Integers always
		/// become plain numbers, since there is no lookahead for R. A dictionary container receives
		/// generationNumber as both its file and its original object number.
		/// </summary>
		internal Mivoza.Pdf.Core.Cos.PdfCosObject ParseValue(byte[] parsingBuffer, int generationNumber)
		{
			PdfTokenType token;
			Mivoza.Pdf.Core.Cos.PdfCosObject result = null;
			int num = decryptor.ReadToken(parsingBuffer, out token);
			if (num < 0)
			{
				return null;
			}
			switch (token)
			{
			case PdfTokenType.ArrayStart:
				result = ParseArray(parsingBuffer, 0L, 0);
				if (result == null)
				{
					return null;
				}
				break;
			case PdfTokenType.DictionaryStart:
			{
				Dictionary<Mivoza.Pdf.Core.Cos.PdfCosName, Mivoza.Pdf.Core.Cos.PdfCosObject> dictionary = ParseDictionaryHelper(parsingBuffer, 0L, 0);
				if (dictionary == null)
				{
					return null;
				}
				result = new Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer(dictionary);
				(result as Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer).FileObjectNumber = generationNumber;
				(result as Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer).OriginalObjectNumber = generationNumber;
				break;
			}
			case PdfTokenType.Name:
				result = Mivoza.Pdf.Core.PdfNames.GetMatchingName("/" + WinAnsiEncoding.Instance.GetString(parsingBuffer, 0, num));
				break;
			case PdfTokenType.Integer:
			case PdfTokenType.Real:
				result = new Mivoza.Pdf.Core.Cos.PdfCosNumber(PdfStrings.ParseNumber(parsingBuffer, 0, num));
				break;
			case PdfTokenType.String:
				result = new Mivoza.Pdf.Core.Cos.PdfCosString(PdfStrings.DecodeTextString(parsingBuffer, 0, num));
				break;
			case PdfTokenType.True:
				result = new Mivoza.Pdf.Core.Cos.PdfCosBoolean(true);
				break;
			case PdfTokenType.False:
				result = new Mivoza.Pdf.Core.Cos.PdfCosBoolean(false);
				break;
			case PdfTokenType.Null:
				result = new Mivoza.Pdf.Core.Cos.PdfCosNull();
				break;
			default:
				return null;
			}
			return result;
		}

		/// <summary>
		/// Parses "n g obj", then a value, then endobj or a stream. The object and generation
		/// numbers key the decryption of strings and stream data, and they are stored on a
		/// resulting dictionary container or stream.
		/// </summary>
		internal Mivoza.Pdf.Core.Cos.PdfCosObject ParseObject(byte[] parsingBuffer)
		{
			Mivoza.Pdf.Core.Cos.PdfCosObject pdfCosObject = null;
			long num = 0L;
			int num2 = 0;
			long num3 = 0L;
			PdfTokenType token;
			Mivoza.Pdf.Core.PdfBlockStream blockStream = null;
			int num4 = decryptor.ReadToken(parsingBuffer, out token);
			if (num4 < 0)
			{
				return null;
			}
			if (token != PdfTokenType.Integer)
			{
				return null;
			}
			num = (int)PdfStrings.ParseNumber(parsingBuffer, 0, num4);
			num4 = decryptor.ReadToken(parsingBuffer, out token);
			if (num4 < 0)
			{
				return null;
			}
			if (token != PdfTokenType.Integer)
			{
				return null;
			}
			num2 = (int)PdfStrings.ParseNumber(parsingBuffer, 0, num4);
			num4 = decryptor.ReadToken(parsingBuffer, out token);
			if (num4 < 0)
			{
				return null;
			}
			if (token != PdfTokenType.Obj)
			{
				return null;
			}
			num4 = decryptor.ReadToken(parsingBuffer, out token);
			if (num4 < 0)
			{
				return null;
			}
			// Set when the token after the value (stream or endobj) was already read during
			// integer lookahead, so it is not read again below.
			bool flag = false;
			byte[] array;
			int num5;
			Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer pdfCosDictionaryContainer;
			switch (token)
			{
			case PdfTokenType.ArrayStart:
				pdfCosObject = ParseArray(parsingBuffer, num, num2);
				if (pdfCosObject == null)
				{
					return null;
				}
				break;
			case PdfTokenType.DictionaryStart:
				pdfCosObject = ParseDictionary(parsingBuffer, num, num2);
				if (pdfCosObject == null)
				{
					return null;
				}
				break;
			case PdfTokenType.Name:
				pdfCosObject = Mivoza.Pdf.Core.PdfNames.GetMatchingName("/" + WinAnsiEncoding.Instance.GetString(parsingBuffer, 0, num4));
				break;
			case PdfTokenType.Real:
				pdfCosObject = new Mivoza.Pdf.Core.Cos.PdfCosNumber(PdfStrings.ParseNumber(parsingBuffer, 0, num4));
				break;
			case PdfTokenType.String:
				array = new byte[num4];
				Array.Copy(parsingBuffer, array, num4);
				// Here a null from the handler turns the whole object into null, not into an empty
				// string.
				array = securityHandler.DecryptObjectData(array, (int)num, num2);
				if (array != null)
				{
					pdfCosObject = new Mivoza.Pdf.Core.Cos.PdfCosString(PdfStrings.DecodeTextString(array, 0, array.Length));
				}
				else
				{
					pdfCosObject = Mivoza.Pdf.Core.Cos.PdfCosNull.Instance;
				}
				break;
			case PdfTokenType.True:
				pdfCosObject = new Mivoza.Pdf.Core.Cos.PdfCosBoolean(true);
				break;
			case PdfTokenType.False:
				pdfCosObject = new Mivoza.Pdf.Core.Cos.PdfCosBoolean(false);
				break;
			case PdfTokenType.Null:
				pdfCosObject = Mivoza.Pdf.Core.Cos.PdfCosNull.Instance;
				break;
			// "5 0 obj 42 endobj" gives the number 42, and "5 0 obj 7 0 R endobj" gives a
			// reference. Anything else after the integer fails.
			case PdfTokenType.Integer:
				num5 = (int)PdfStrings.ParseNumber(parsingBuffer, 0, num4);
				num4 = decryptor.ReadToken(parsingBuffer, out token);
				if (num4 < 0)
				{
					return null;
				}
				if (token == PdfTokenType.Stream || token == PdfTokenType.EndObj)
				{
					pdfCosObject = new Mivoza.Pdf.Core.Cos.PdfCosNumber((double)num5);
					flag = true;
				}
				else
				{
					if (token == PdfTokenType.Integer)
					{
						int num6 = (int)PdfStrings.ParseNumber(parsingBuffer, 0, num4);
						num4 = decryptor.ReadToken(parsingBuffer, out token);
						if (num4 < 0)
						{
							return null;
						}
						if (token == PdfTokenType.Reference)
						{
							pdfCosObject = new PdfCosIndirectReference(num5, num6);
							break;
						}
					}
					return null;
				}
				break;
			// An empty object body, as in "obj endobj", yields null.
			case PdfTokenType.EndObj:
				pdfCosObject = Mivoza.Pdf.Core.Cos.PdfCosNull.Instance;
				flag = true;
				break;
			default:
				return null;
			}
			if (!flag)
			{
				num4 = decryptor.ReadToken(parsingBuffer, out token);
				if (num4 < 0)
				{
					return null;
				}
			}
			// Any token other than stream, including one that is not endobj, leaves the object
			// without stream data.
			if (token == PdfTokenType.Stream)
			{
				// Consumes bytes equal to 32, then the byte after them. When that byte is 13, a
				// following 10 is taken too, so a two-byte line end is skipped whole.
				int num7 = stream.ReadByte();
				while (num7 == 32)
				{
					num7 = stream.ReadByte();
				}
				if (num7 == 13)
				{
					num7 = stream.Peek();
					if (num7 == 10)
					{
						num7 = stream.ReadByte();
					}
				}
				// The start of the stream data in the file; a positive value later turns the
				// dictionary into a stream.
				num3 = stream.Position;
				// When /Length yields the -1 default, no data is read. InternalStream then stays
				// null, while DataOffset is still recorded.
				num5 = (pdfCosObject as Mivoza.Pdf.Core.Cos.PdfCosDictionary).GetIntValue("/Length", -1);
				if (num5 >= 0)
				{
					blockStream = ReadStreamData(num5, (int)num, num2, securityHandler, parsingBuffer);
				}
			}
			else if (token == PdfTokenType.EndObj)
			{
				num3 = 0L;
			}
			else
			{
				num3 = 0L;
			}
			// Whether the result is a stream or a plain container depends on num3, which is zero
			// unless the stream keyword followed the value.
			if (pdfCosObject.Type == Mivoza.Pdf.Core.Cos.PdfCosObjectType.Dictionary)
			{
				pdfCosDictionaryContainer = null;
				if (num3 > 0)
				{
					pdfCosDictionaryContainer = (pdfCosObject as Mivoza.Pdf.Core.Cos.PdfCosDictionary).ToStream();
					(pdfCosDictionaryContainer as Mivoza.Pdf.Core.Cos.PdfCosStream).InternalStream = blockStream;
					(pdfCosDictionaryContainer as Mivoza.Pdf.Core.Cos.PdfCosStream).DataOffset = num3;
				}
				else
				{
					pdfCosDictionaryContainer = (pdfCosObject as Mivoza.Pdf.Core.Cos.PdfCosDictionary).ToDictionaryContainer();
				}
				pdfCosDictionaryContainer.FileObjectNumber = num;
				pdfCosDictionaryContainer.OriginalObjectNumber = num;
				pdfCosDictionaryContainer.GenerationNumber = num2;
				pdfCosObject = pdfCosDictionaryContainer;
			}
			return pdfCosObject;
		}

		/// <summary>
		/// Copies length bytes from the current stream position into a new block stream, in chunks
		/// no larger than parsingBuffer, whose contents are overwritten. A short read stops the
		/// loop early, so truncated data yields fewer bytes. For length 10000 and a 4096-byte
		/// buffer, the reads are 4096, 4096 and 1808. The result is passed to the handler given as
		/// a parameter, not the field, and is null if that handler returns anything other than a
		/// PdfBlockStream.
		/// </summary>
		internal Mivoza.Pdf.Core.PdfBlockStream ReadStreamData(int length, int objectNumber, int generationNumber, Mivoza.Pdf.Core.Security.PdfSecurityHandler securityHandler, byte[] parsingBuffer)
		{
			int num = 0;
			int num2 = 0;
			Mivoza.Pdf.Core.PdfBlockStream pdfBlockStream = new Mivoza.Pdf.Core.PdfBlockStream();
			do
			{
				num = ((parsingBuffer.Length >= length) ? length : parsingBuffer.Length);
				num2 = stream.Read(parsingBuffer, 0, num);
				pdfBlockStream.Write(parsingBuffer, 0, num2);
				length -= num2;
			}
			while (length > 0 && num == num2);
			// The block stream is rewound so the handler reads from the first byte.
			pdfBlockStream.Position = 0L;
			return securityHandler.DecryptObjectData(pdfBlockStream, objectNumber, generationNumber) as Mivoza.Pdf.Core.PdfBlockStream;
		}
	}
}
