/*
 * Splits a PdfStream into PDF-style tokens one byte at a time. NextToken looks at the first byte
 * and hands the rest of the token to ReadName, ReadNumber, ReadLiteralString or ReadHexString,
 * which copy the decoded payload into the caller's buffer and return its length. All readers share
 * the stream's position as their only state. Each one that reads a byte it does not own steps back
 * with Seek(-1, Current), so the next call starts on that byte. Bare words are read as names and
 * then classified by GetKeyword, and the buffer's length caps every token, leaving the rest of a
 * longer token in the stream.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class RenderStreamLexer
    {
        /// <summary>
        /// The read position of this stream is the lexer's cursor; every method advances it, and
        /// several rewind it by one byte to give back a byte they do not consume.
        /// </summary>
        private PdfStream stream;

        internal RenderStreamLexer(PdfStream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Accepts the ASCII codes for 0-9 (48-57), A-F (65-70) and a-f (97-102).
        /// </summary>
        internal static bool IsHexDigit(int value)
        {
            return value >= 48 && value <= 57 || value >= 65 && value <= 70 || value >= 97 && value <= 102;
        }

        /// <summary>
        /// Maps '0'-'9' to 0-9 and 'A'-'F' or 'a'-'f' to 10-15, e.g. 'c' (99) gives 99 - 97 + 10 =
        /// 12. Any other byte gives 0, so a caller must check for a hex digit first, as
        /// ReadHexString does through its case list.
        /// </summary>
        internal static int HexDigitValue(int value) // convert character to digit
        {
            if (value >= 48 && value <= 57)
            {
                return value - 48;
            }

            if (value >= 65 && value <= 70)
            {
                return value - 65 + 10;
            }

            if (value >= 97 && value <= 102)
            {
                return value - 97 + 10;
            }

            return 0;
        }

        /// <summary>
        /// Compares whole tokens, so length must match too: "nulls" or "ob" are not keywords. Empty
        /// or unknown input gives OtherKeyword.
        /// </summary>
        internal static RenderStreamTokenType GetKeyword(byte[] buffer, int length) // scan for known tokens and return its identifier
        {
            // Switching on the first byte narrows the candidates to at most two keywords. Each
            // branch checks the exact length before comparing bytes, so no index at or beyond
            // length is read.
            if (length > 0)
            {
                switch ((char)buffer[0])
                {
                    case 'R': // R
                        if (length == 1 && buffer[0] == 'R') return RenderStreamTokenType.Reference;
                        break;

                    case 'f': // false
                        if (length == 5 && buffer[0] == 'f' && buffer[1] == 'a' && buffer[2] == 'l' && buffer[3] == 's' && buffer[4] == 'e') return RenderStreamTokenType.False;
                        break;

                    case 'e': // endobj, endstream
                        if (length == 6 && buffer[0] == 'e' && buffer[1] == 'n' && buffer[2] == 'd' && buffer[3] == 'o' && buffer[4] == 'b' && buffer[5] == 'j') return RenderStreamTokenType.EndObj;
                        if (length == 9 && buffer[0] == 'e' && buffer[1] == 'n' && buffer[2] == 'd' && buffer[3] == 's' && buffer[4] == 't' && buffer[5] == 'r' && buffer[6] == 'e' && buffer[7] == 'a' && buffer[8] == 'm') return RenderStreamTokenType.EndStream;
                        break;

                    case 'n':
                        if (length == 4 && buffer[0] == 'n' && buffer[1] == 'u' && buffer[2] == 'l' && buffer[3] == 'l') return RenderStreamTokenType.Null;
                        break;

                    case 'o':
                        if (length == 3 && buffer[0] == 'o' && buffer[1] == 'b' && buffer[2] == 'j') return RenderStreamTokenType.Obj;
                        break;

                    case 's': // stream, startxref
                        if (length == 6 && buffer[0] == 's' && buffer[1] == 't' && buffer[2] == 'r' && buffer[3] == 'e' && buffer[4] == 'a' && buffer[5] == 'm') return RenderStreamTokenType.Stream;
                        if (length == 9 && buffer[0] == 's' && buffer[1] == 't' && buffer[2] == 'a' && buffer[3] == 'r' && buffer[4] == 't' && buffer[5] == 'x' && buffer[6] == 'r' && buffer[7] == 'e' && buffer[8] == 'f') return RenderStreamTokenType.StartXref;
                        break;

                    case 't': // true, trailer
                        if (length == 4 && buffer[0] == 't' && buffer[1] == 'r' && buffer[2] == 'u' && buffer[3] == 'e') return RenderStreamTokenType.True;
                        if (length == 7 && buffer[0] == 't' && buffer[1] == 'r' && buffer[2] == 'a' && buffer[3] == 'i' && buffer[4] == 'l' && buffer[5] == 'e' && buffer[6] == 'r') return RenderStreamTokenType.Trailer;
                        break;

                    case 'x':
                        if (length == 4 && buffer[0] == 'x' && buffer[1] == 'r' && buffer[2] == 'e' && buffer[3] == 'f') return RenderStreamTokenType.Xref;
                        break;
                }
            }

            return RenderStreamTokenType.OtherKeyword;
        }

        internal void SkipWhitespace() // skip whitespace
        {
            int c;
            do
            {
                c = stream.ReadByte();
            } while (BytePatternSearch.IsWhitespace(c));

            // The loop always reads one byte past the whitespace run. Unless that read hit end of
            // stream, step back so the caller's next ReadByte sees the first non-whitespace byte;
            // at end of stream nothing extra was consumed, so no seek is needed.
            if (c != -1)
            {
                stream.Seek(-1, SeekOrigin.Current);
            }
        }

        /// <summary>
        /// Consumes bytes up to and including the first LF or CR, or up to end of stream. For a CR
        /// LF pair only the CR is taken here, and NextToken then skips the remaining LF as
        /// whitespace.
        /// </summary>
        internal void SkipComment() // skip everything until EOL
        {
            int c;
            do
            {
                c = stream.ReadByte();
                if (c == 10)
                {
                    break;
                }
            } while (c != 13 && c != -1);
        }

        /// <summary>
        /// Reads an optional sign, digits, and an optional fraction, e.g. "-12.5" gives 5 bytes
        /// typed Real, and "7" gives 1 byte left as Integer.
        /// </summary>
        internal int ReadNumber(byte[] buffer, out RenderStreamTokenType tokenType)
        {
            // tokenType starts as Integer and becomes Real only when a '.' is stored; isNumber
            // gates the integer-part loop and isFloatingPoint gates the fraction loop.
            int tokenSize = 0;
            tokenType = RenderStreamTokenType.Integer;
            bool isFloatingPoint = false;
            bool isNumber = false;

            // The first byte decides the path. End of stream gives 0 bytes, '.' goes straight to
            // the fraction, and a sign or digit starts the integer part. Any other byte is pushed
            // back and 0 is returned with type Integer.
            int c = stream.ReadByte();
            switch (c)
            {
                case -1:
                    break;
                case '.':
                    buffer[tokenSize++] = (byte)c;
                    tokenType = RenderStreamTokenType.Real;
                    isFloatingPoint = true;
                    break;
                case '-':
                case '+':
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    buffer[tokenSize++] = (byte)c;
                    isNumber = true;
                    break;
                default:
                    stream.Seek(-1, SeekOrigin.Current);
                    break;
            }

            // Integer part: digits are stored until a '.' hands over to the fraction loop or a
            // non-digit ends the token. A lone sign such as "-" followed by a space yields 1 byte
            // typed Integer.
            if (isNumber)
            {
                bool terminate = false;
                // When the buffer fills, this loop stops without pushing anything back, so the
                // remaining digits are read as the next token.
                while (tokenSize < buffer.Length)
                {
                    c = stream.ReadByte();
                    switch (c)
                    {
                        case -1:
                            terminate = true;
                            break;
                        // The dot is stored and this loop ends; the fraction loop below reads the
                        // digits after it.
                        case '.':
                            buffer[tokenSize++] = (byte)c;
                            tokenType = RenderStreamTokenType.Real;
                            isFloatingPoint = true;
                            terminate = true;
                            break;
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                        case '8':
                        case '9':
                            buffer[tokenSize++] = (byte)c;
                            break;
                        // '/' gets no handling of its own and is pushed back like any other byte,
                        // e.g. "5/Name" gives "5" and leaves "/Name".
                        case '/':
                        default:
                            stream.Seek(-1, SeekOrigin.Current);
                            terminate = true;
                            break;
                    }

                    if (terminate)
                    {
                        break;
                    }
                }
            }

            // Fraction part: only digits are taken, so a second dot ends the token, e.g. "1.2.3"
            // gives "1.2" and leaves ".3" for the next call. ".5]" enters here directly from the
            // first byte, gives 2 bytes typed Real and leaves ']'.
            if (isFloatingPoint)
            {
                bool terminate = false;
                while (tokenSize < buffer.Length)
                {
                    c = stream.ReadByte();
                    switch (c)
                    {
                        case -1:
                            terminate = true;
                            break;
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                        case '8':
                        case '9':
                            buffer[tokenSize++] = (byte)c;
                            break;
                        default:
                            stream.Seek(-1, SeekOrigin.Current);
                            terminate = true;
                            break;
                    }

                    if (terminate)
                    {
                        break;
                    }
                }
            }

            return tokenSize;
        }

        /// <summary>
        /// Reads name bytes until a whitespace or delimiter byte, decoding #xx escapes. NextToken
        /// calls it after consuming '/', and also for bare keywords with their first byte pushed
        /// back. The count may be 0, e.g. for "/ ".
        /// </summary>
        internal int ReadName(byte[] buffer)
        {
            int tokenSize = 0;
            bool done = false;

            // A full buffer ends the name without pushing back, leaving the remaining bytes for
            // the next call.
            while (tokenSize < buffer.Length)
            {
                int c = stream.ReadByte();

                switch (c)
                {
                    case -1:
                        done = true;
                        break;
                    // Whitespace (NUL, TAB, LF, FF, CR, space) and the delimiters % ( ) / < > [ ]
                    // { } end the name. The byte is pushed back so NextToken reads it next.
                    case 0:
                    case 9:
                    case 10:
                    case 12:
                    case 13:
                    case 32:
                    case 37:
                    case 40:
                    case 41:
                    case 47:
                    case 60:
                    case 62:
                    case 91:
                    case 93:
                    case 123:
                    case 125:
                        stream.Seek(-1, SeekOrigin.Current);
                        done = true;
                        break;
                    // '#' followed by two hex digits stores one byte, e.g. "#2F" gives (2 << 4) +
                    // 15 = 47. The '#' itself is never stored.
                    case 35: // convert hex code to character
                        int k = 0;
                        c = stream.ReadByte();
                        switch (c)
                        {
                            // A '#' right at end of stream ends the name and stores nothing for
                            // it.
                            case -1:
                                done = true;
                                break;
                            case '0':
                            case '1':
                            case '2':
                            case '3':
                            case '4':
                            case '5':
                            case '6':
                            case '7':
                            case '8':
                            case '9':
                                k = (c - 48) << 4;
                                break;
                            case 'A':
                            case 'B':
                            case 'C':
                            case 'D':
                            case 'E':
                            case 'F':
                                k = (c - 65 + 10) << 4;
                                break;
                            case 'a':
                            case 'b':
                            case 'c':
                            case 'd':
                            case 'e':
                            case 'f':
                                k = (c - 97 + 10) << 4;
                                break;
                            // A non-hex byte after '#' is pushed back and ends the name, dropping
                            // the '#'; e.g. "/A#G" gives "A" and leaves "G" for the next token.
                            default:
                                stream.Seek(-1, SeekOrigin.Current);
                                done = true;
                                break;
                        }

                        if (!done)
                        {
                            c = stream.ReadByte();
                            switch (c)
                            {
                                // If the stream ends after one digit, the high nibble alone is
                                // stored, so a trailing "#4" gives 0x40.
                                case -1:
                                    buffer[tokenSize++] = (byte)k;
                                    done = true;
                                    break;
                                case '0':
                                case '1':
                                case '2':
                                case '3':
                                case '4':
                                case '5':
                                case '6':
                                case '7':
                                case '8':
                                case '9':
                                    c -= 48;
                                    break;
                                case 'A':
                                case 'B':
                                case 'C':
                                case 'D':
                                case 'E':
                                case 'F':
                                    // Subtracting 55 equals c - 65 + 10, and subtracting 87 equals
                                    // c - 97 + 10, the same mapping used for the first digit.
                                    c -= 55;
                                    break;
                                case 'a':
                                case 'b':
                                case 'c':
                                case 'd':
                                case 'e':
                                case 'f':
                                    c -= 87;
                                    break;
                                // A non-hex second digit is pushed back, and the name ends without
                                // storing the half-built byte.
                                default:
                                    stream.Seek(-1, SeekOrigin.Current);
                                    done = true;
                                    break;
                            }

                            if (done)
                            {
                                break;
                            }

                            buffer[tokenSize++] = (byte)(k + c);
                        }

                        break;
                    // Every other byte, including bytes above 127, is copied as it is.
                    default:
                        buffer[tokenSize++] = (byte)c;
                        break;
                }

                if (done)
                {
                    break;
                }
            }

            return tokenSize;
        }

        /// <summary>
        /// Reads the body of a '(' string after NextToken has consumed the opening parenthesis,
        /// which is why parensCount starts at 1. Balanced inner parentheses are stored, and the ')'
        /// that brings the count to 0 ends the string and is not stored; e.g. "a(b)c)" stores
        /// "a(b)c", 5 bytes.
        /// </summary>
        internal int ReadLiteralString(byte[] buffer)
        {
            int tokenSize = 0;
            // stringEndPosition is the value returned. It is assigned only at the closing
            // parenthesis or at end of stream, where tokenSize is also set to buffer.Length to
            // force the loop to exit.
            int stringEndPosition = 0;
            int parensCount = 1;
            int returnValue = 0;

            int c = 0;

            while (tokenSize < buffer.Length)
            {
                c = stream.ReadByte();
                switch (c)
                {
                    // End of stream before the closing parenthesis still returns what was read so
                    // far.
                    case -1:
                        stringEndPosition = tokenSize;
                        tokenSize = buffer.Length;
                        continue;
                    case '(':
                        parensCount++;
                        buffer[tokenSize++] = (byte)c;
                        continue;
                    case ')':
                        parensCount--;
                        if (parensCount == 0)
                        {
                            stringEndPosition = tokenSize;
                            tokenSize = buffer.Length;
                            continue;
                        }

                        buffer[tokenSize++] = (byte)c;
                        continue;
                    // Backslash escapes: each continue here goes to the outer while loop, so it
                    // skips the plain store at the end of the loop.
                    case '\\':
                        c = stream.ReadByte();
                        switch (c)
                        {
                            case -1:
                                stringEndPosition = tokenSize;
                                tokenSize = buffer.Length;
                                continue;
                            case '(':
                                buffer[tokenSize++] = 40;
                                continue;
                            case ')':
                                buffer[tokenSize++] = 41;
                                continue;
                            case '\\':
                                buffer[tokenSize++] = 92;
                                continue;
                            // Octal escape of one to three digits, each step multiplying by 8,
                            // e.g. "\101" gives 65. These checks accept any decimal digit, and the
                            // (byte) cast keeps the low 8 bits, so "\777" (511) stores 255. A byte
                            // that ends the escape early is pushed back, e.g. "\12x" stores 10 and
                            // leaves 'x'.
                            case '0':
                            case '1':
                            case '2':
                            case '3':
                            case '4':
                            case '5':
                            case '6':
                            case '7':
                            case '8':
                            case '9':
                                returnValue = c - 48;
                                c = stream.ReadByte();
                                if (c >= 48 && c <= 57)
                                {
                                    returnValue = returnValue * 8 + (c - 48);
                                    c = stream.ReadByte();
                                    if (c >= 48 && c <= 57)
                                    {
                                        returnValue = returnValue * 8 + (c - 48);
                                    }
                                    else if (c != -1)
                                    {
                                        stream.Seek(-1, SeekOrigin.Current);
                                    }
                                }
                                else if (c != -1)
                                {
                                    stream.Seek(-1, SeekOrigin.Current);
                                }

                                buffer[tokenSize++] = (byte)returnValue;
                                continue;
                            case 'n':
                                buffer[tokenSize++] = 10;
                                continue;
                            case 'r':
                                buffer[tokenSize++] = 13;
                                continue;
                            case 't':
                                buffer[tokenSize++] = 9;
                                continue;
                            case 'b':
                                buffer[tokenSize++] = 8;
                                continue;
                            case 'f':
                                buffer[tokenSize++] = 12;
                                continue;
                            // A backslash before an end of line continues the string: the CR, an
                            // LF after it, or a lone LF store nothing. The byte after a lone CR is
                            // pushed back.
                            case '\r':
                                c = stream.ReadByte();

                                if (c == 10 || c == -1)
                                {
                                    continue;
                                }

                                stream.Seek(-1, SeekOrigin.Current);
                                continue;
                            case 10:
                                continue;
                        }

                        // An escape not listed above drops the backslash and stores the byte, e.g.
                        // "\q" gives 'q'.
                        buffer[tokenSize++] = (byte)c;
                        continue;
                }

                // Unescaped bytes, line ends included, are stored exactly as they appear.
                buffer[tokenSize++] = (byte)c;
            }

            return stringEndPosition;
        }

        /// <summary>
        /// Decodes a hex string after NextToken has consumed '&lt;' and pushed back the byte after
        /// it. Pairs of hex digits form bytes, e.g. "&lt;48 69&gt;" gives 0x48 0x69, and any byte
        /// that is neither a hex digit nor '&gt;' matches no case and is skipped.
        /// </summary>
        internal int ReadHexString(byte[] buffer)
        {
            int tokenSize = 0;
            // hexValue holds the result length, assigned at '>' or at end of stream. first tracks
            // whether a high nibble in lastHex is waiting for its pair.
            int hexValue = 0;
            bool first = false;
            int lastHex = 0;

            while (tokenSize < buffer.Length)
            {
                int c = stream.ReadByte();
                switch (c)
                {
                    case -1:
                        hexValue = tokenSize;
                        tokenSize = buffer.Length;
                        continue;
                    // These whitespace cases only make the skip explicit; a byte with no case here
                    // is ignored in the same way.
                    case 0:
                    case 9:
                    case 10:
                    case 12:
                    case 13:
                        continue;
                    // The closing '>' is consumed. An odd final digit stays in lastHex and is
                    // never stored, so "<ABC>" gives only 0xAB.
                    case 62:
                        hexValue = tokenSize;
                        tokenSize = buffer.Length;
                        continue;
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                    case 97:
                    case 98:
                    case 99:
                    case 100:
                    case 101:
                    case 102:
                    case 65:
                    case 66:
                    case 67:
                    case 68:
                    case 69:
                    case 70:
                        // On the second digit of a pair, the byte is the high nibble times 16 plus
                        // the low nibble, e.g. "7F" gives 7 * 16 + 15 = 127.
                        if (first)
                        {
                            buffer[tokenSize] = (byte)(lastHex * 16 + HexDigitValue(c));
                            ++tokenSize;
                        }
                        else
                        {
                            lastHex = HexDigitValue(c);
                        }

                        first = !first;
                        continue;
                }
            }

            return hexValue;
        }

        /// <summary>
        /// Returns the payload size and sets tokenType. Delimiters give 0, and a ')' or a single
        /// '&gt;' gives -1 with Invalid.
        /// </summary>
        internal int NextToken(byte[] buffer, out RenderStreamTokenType tokenType)
        {
            // valueSize stays 0 for delimiter tokens, which carry no payload.
            int valueSize = 0;
            int c = 0;
            bool done = false;

            // The loop repeats only after whitespace or a comment; every other byte returns or
            // sets done.
            while (done == false)
            {
                c = stream.ReadByte();
                switch (c)
                {
                    case -1:
                        tokenType = RenderStreamTokenType.EndOfStream;
                        return valueSize;
                    case 0:
                    case 9:
                    case 10:
                    case 12:
                    case 13:
                    case 32:
                        // The first whitespace byte is already consumed; SkipWhitespace takes the
                        // rest of the run.
                        SkipWhitespace();
                        continue;
                    case 37: // %-comments
                        SkipComment();
                        continue;
                    case 47: // name
                        valueSize = ReadName(buffer);
                        tokenType = RenderStreamTokenType.Name;
                        return valueSize;
                    case 40: // parenthesized string
                        valueSize = ReadLiteralString(buffer);
                        tokenType = RenderStreamTokenType.String;
                        return valueSize;
                    // Setting done leaves the loop, so the code after it returns -1 with Invalid.
                    case 41:
                        tokenType = RenderStreamTokenType.Invalid;
                        done = true;
                        continue;
                    // One byte of lookahead tells '<<' from a hex string. For a hex string that
                    // byte is pushed back, because it may be the first digit or the closing '>'.
                    case 60:
                        c = stream.ReadByte();
                        if (c == 60)
                        {
                            tokenType = RenderStreamTokenType.DictionaryStart;
                        }
                        else
                        {
                            stream.Seek(-1, SeekOrigin.Current);
                            valueSize = ReadHexString(buffer);
                            tokenType = RenderStreamTokenType.String;
                        }

                        return valueSize;
                    // For a lone '>', the byte read after it is not pushed back before Invalid is
                    // returned.
                    case 62:
                        c = stream.ReadByte();
                        if (c == 62)
                        {
                            tokenType = RenderStreamTokenType.DictionaryEnd;
                            return valueSize;
                        }
                        tokenType = RenderStreamTokenType.Invalid;
                        done = true;
                        continue;
                    case 91:
                        tokenType = RenderStreamTokenType.ArrayStart;
                        return valueSize;
                    case 93:
                        tokenType = RenderStreamTokenType.ArrayEnd;
                        return valueSize;
                    case 123:
                        tokenType = RenderStreamTokenType.ProcedureStart;
                        return valueSize;
                    case 125: 
                        tokenType = RenderStreamTokenType.ProcedureEnd;
                        return valueSize;
                    // Sign, dot or digit: the byte is pushed back so ReadNumber sees the whole
                    // number, and ReadNumber sets the type to Integer or Real.
                    case 43:
                    case 45:
                    case 46:
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                        stream.Seek(-1, SeekOrigin.Current);
                        valueSize = ReadNumber(buffer, out tokenType);
                        return valueSize;
                }

                // Any other byte starts a bare word. Every byte ReadName stops on has a case
                // above, so with a non-empty buffer ReadName consumes at least this byte and the
                // lexer advances. GetKeyword then maps the word, e.g. "true]" gives True and
                // leaves ']' for the next call.
                stream.Seek(-1, SeekOrigin.Current);

                valueSize = ReadName(buffer);
                tokenType = GetKeyword(buffer, valueSize);
                return valueSize;
            }

            // Reached only through done, after a ')' or a lone '>'.
            tokenType = RenderStreamTokenType.Invalid;
            return -1;
        }
    }
}
