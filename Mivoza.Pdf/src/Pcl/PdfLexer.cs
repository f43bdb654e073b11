/*
 * Splits a PDF byte stream into tokens, one per call to ReadToken. ReadToken reads one byte,
 * classifies it, and hands off to a helper for names, numbers, literal strings, hex strings or
 * keywords. Each helper writes the token's bytes into the buffer the caller supplies and returns
 * how many it wrote; the token kind comes back through an out parameter. Every method shares the
 * one stream position: a byte read only to find where a token ends is pushed back with Seek(-1,
 * Current), so the next call starts on it. The caller's buffer size caps how many bytes any one
 * token can return.
 */
namespace Mivoza.Pdf.Pcl
{
    using Mivoza.Pdf.Core;

    /// <summary>
    /// Holds no state of its own besides the stream, so the current token boundary is simply the
    /// stream's current position.
    /// </summary>
    internal class PdfLexer
    {
        /// <summary>
        /// Read and repositioned by every method; the single-byte backward seeks need a stream that
        /// supports Seek relative to Current.
        /// </summary>
        private PdfStream stream;

        internal PdfLexer( PdfStream stream )
        {
            this.stream = stream;
        }

        /// <summary>
        /// Accepts 0-9, A-F and a-f as ASCII codes; -1 (end of stream) and every other value give
        /// false.
        /// </summary>
        internal static bool IsHexDigit( int value )
        {
            return ((value >= (byte)'0') && (value <= (byte)'9')) ||
                    ((value >= (byte)'A') && (value <= (byte)'F')) ||
                    ((value >= (byte)'a') && (value <= (byte)'f'));
        }


        /// <summary>
        /// Converts one ASCII hex digit to its value, for example 'c' (99) gives 99 - 97 + 10 = 12
        /// and '7' gives 7.
        /// </summary>
        internal static int HexDigitValue( int value )
        {
            if ((value >= (byte)'0') && (value <= (byte)'9'))
            {
                return (int)(value - (byte)'0');
            }
            if ((value >= (byte)'A') && (value <= (byte)'F'))
            {
                return (int)((value - (byte)'A') + 10);
            }
            if ((value >= (byte)'a') && (value <= (byte)'f'))
            {
                return (int)((value - (byte)'a') + 10);
            }
            // Any non-hex input maps to 0 rather than failing; ReadHexString only calls this on
            // bytes it has already matched as hex digits.
            return 0;
        }

        /// <summary>
        /// Classifies a bare word read by ReadName; only the first length bytes of the buffer are
        /// examined, and both the length and every byte must match exactly for a keyword to be
        /// recognised.
        /// </summary>
        internal static PdfTokenType GetKeywordKind( byte[] buffer, int length )
        {
            // A zero length skips the switch and falls through to OtherKeyword.
            if (length > 0)
            {
                // The first byte picks the candidate keywords, so at most two comparisons run per
                // word; "endobj" and "endstream" share 'e', and "stream" and "startxref" share
                // 's'.
                switch (buffer[0])
                {
                    case (byte)'R':
                    // Only the single byte "R" counts, so a word such as "Rx" is OtherKeyword.
                    if ((length == 1) && (buffer[0] == (byte)'R'))
                    {
                        return PdfTokenType.Reference;
                    }
                    break;

                    case (byte)'f':
                    if ((length == 5) && (buffer[0] == (byte)'f') && (buffer[1] == (byte)'a') && (buffer[2] == (byte)'l') && (buffer[3] == (byte)'s') && (buffer[4] == (byte)'e'))
                    {
                        return PdfTokenType.False;
                    }
                    break;

                    case (byte)'e':
                    if ((length == 6) && (buffer[0] == (byte)'e') && (buffer[1] == (byte)'n') && (buffer[2] == (byte)'d') && (buffer[3] == (byte)'o') && (buffer[4] == (byte)'b') && (buffer[5] == (byte)'j'))
                    {
                        return PdfTokenType.EndObj;
                    }
                    if ((length == 9) && (buffer[0] == (byte)'e') && (buffer[1] == (byte)'n') && (buffer[2] == (byte)'d') && (buffer[3] == (byte)'s') && (buffer[4] == (byte)'t') && (buffer[5] == (byte)'r') && (buffer[6] == (byte)'e') && (buffer[7] == (byte)'a') && (buffer[8] == (byte)'m'))
                    {
                        return PdfTokenType.EndStream;
                    }
                    break;

                    case (byte)'n':
                    if ((length == 4) && (buffer[0] == (byte)'n') && (buffer[1] == (byte)'u') && (buffer[2] == (byte)'l') && (buffer[3] == (byte)'l'))
                    {
                        return PdfTokenType.Null;
                    }
                    break;

                    case (byte)'o':
                    if ((length == 3) && (buffer[0] == (byte)'o') && (buffer[1] == (byte)'b') && (buffer[2] == (byte)'j'))
                    {
                        return PdfTokenType.Obj;
                    }
                    break;

                    case (byte)'s':
                    if ((length == 6) && (buffer[0] == (byte)'s') && (buffer[1] == (byte)'t') && (buffer[2] == (byte)'r') && (buffer[3] == (byte)'e') && (buffer[4] == (byte)'a') && (buffer[5] == (byte)'m'))
                    {
                        return PdfTokenType.Stream;
                    }
                    if ((length == 9) && (buffer[0] == (byte)'s') && (buffer[1] == (byte)'t') && (buffer[2] == (byte)'a') && (buffer[3] == (byte)'r') && (buffer[4] == (byte)'t') && (buffer[5] == (byte)'x') && (buffer[6] == (byte)'r') && (buffer[7] == (byte)'e') && (buffer[8] == (byte)'f'))
                    {
                        return PdfTokenType.StartXref;
                    }
                    break;

                    case (byte)'t':
                    if ((length == 4) && (buffer[0] == (byte)'t') && (buffer[1] == (byte)'r') && (buffer[2] == (byte)'u') && (buffer[3] == (byte)'e'))
                    {
                        return PdfTokenType.True;
                    }
                    if ((length == 7) && (buffer[0] == (byte)'t') && (buffer[1] == (byte)'r') && (buffer[2] == (byte)'a') && (buffer[3] == (byte)'i') && (buffer[4] == (byte)'l') && (buffer[5] == (byte)'e') && (buffer[6] == (byte)'r'))
                    {
                        return PdfTokenType.Trailer;
                    }
                    break;

                    case (byte)'x':
                    if ((length == 4) && (buffer[0] == (byte)'x') && (buffer[1] == (byte)'r') && (buffer[2] == (byte)'e') && (buffer[3] == (byte)'f'))
                    {
                        return PdfTokenType.Xref;
                    }
                    break;
                    }
            }
            // Words that match no listed keyword, including operators and misspellings, all land
            // here.
            return PdfTokenType.OtherKeyword;
        }

        /// <summary>
        /// Leaves the stream positioned on the first byte that PdfSyntaxHelper.IsWhiteSpace
        /// rejects, so the caller's next read sees it.
        /// </summary>
        internal void SkipWhitespace()
        {
            int wId;

            do {
                wId = stream.ReadByte();
            } while (PdfSyntaxHelper.IsWhiteSpace(wId));


            // At end of stream nothing was consumed beyond the end, so stepping back would land on
            // the last real byte instead.
            if (wId != -1)
                stream.Seek(-1, System.IO.SeekOrigin.Current);
        }

        /// <summary>
        /// Consumes the rest of a comment line, including the terminating '\n' or '\r'.
        /// </summary>
        internal void SkipComment()
        {
            int wId;

            // For a "\r\n" ending the loop stops at '\r', leaving '\n' to be skipped as whitespace
            // by the next ReadToken pass.
            do {
                wId = stream.ReadByte();
            } while ((wId != (byte)'\n') && (wId != (byte)'\r') && (wId != - 1));
        }
   
        /// <summary>
        /// Reads an integer or real in PDF notation and returns its character count, not its value;
        /// tokenType is Integer unless a '.' is seen. Example: "-12.5 " stores "-12.5", returns 5
        /// with Real, and leaves the stream on the space.
        /// </summary>
        internal int ReadNumber( byte[] buffer, out PdfTokenType tokenType )
        {
            int wIndex = 0;
            tokenType = PdfTokenType.Integer;
            bool wBreak = false;
            bool wIsNumberString= false;

            // The first byte decides the path: a leading '.' goes straight to fraction digits, a
            // sign or digit goes to the integer-part loop first.
            int wValue= this.stream.ReadByte();
            switch (wValue)
            {
                case -1:
                    break;
                // A number like ".5" starts here; wBreak tells the later fraction loop to run.
                case '.':
                    buffer[wIndex++]= (byte) wValue;
                    tokenType = PdfTokenType.Real;
                    wBreak= true;
                    break;
                // A sign is accepted only as the first byte; later signs end the number in the
                // loops below.
                case '+':
                case '-':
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
                    buffer[wIndex++]= (byte) wValue;
                    wIsNumberString= true;
                    break;
                default:
                    // Not the start of a number: the byte is put back and 0 is returned with
                    // tokenType left as Integer.
                    this.stream.Seek(-1, System.IO.SeekOrigin.Current);
                    break;
            }

            // Integer part: collects digits until a '.', a non-digit, end of stream or a full
            // buffer.
            if (wIsNumberString)
            {
                bool wBreak2= false;

                while ((wIndex < buffer.Length) && (!wBreak2))
                {
                    wValue= this.stream.ReadByte();
                    switch (wValue)
                    {
                        case -1:
                            wBreak2= true;
                            break;
                        // The decimal point ends the integer loop and switches to the fraction
                        // loop, so a second '.' later is treated as a terminator and pushed back.
                        case '.':
                            buffer[wIndex++]= (byte) wValue;
                            tokenType = PdfTokenType.Real;
                            wBreak= true;
                            wBreak2= true;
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
                            buffer[wIndex++]= (byte) wValue;
                            break;
                        default:
                            this.stream.Seek(-1, System.IO.SeekOrigin.Current);
                            wBreak2= true; // raw number (easiest case)
                            break;
                    }
                }
            }
            // Fraction part: runs after a leading or embedded '.', and accepts digits only.
            if (wBreak)
            {
                bool wBreak2= false;

                while ((wIndex < buffer.Length) && (!wBreak2))
                {
                    wValue= this.stream.ReadByte();
                    switch (wValue)
                    {
                        case -1:
                            wBreak2= true;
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
                            buffer[wIndex++]= (byte) wValue;
                            break;
                        default:
                            this.stream.Seek(-1, System.IO.SeekOrigin.Current);
                            wBreak2= true;
                            break;
                    }
                }
            }

            // Digits beyond the buffer's capacity are left unread in the stream and will start the
            // next token.
            return wIndex;
        }

        /// <summary>
        /// Reads a name's bytes (ReadToken has already consumed the '/') or a bare keyword, and
        /// returns the count written. Whitespace and delimiters end it and are pushed back; "#xx"
        /// escapes decode to one byte.
        /// </summary>
        internal int ReadName( byte[] buffer )
        {
            int wIndex = 0;
            bool wBreak = false;

            // The buffer length bounds the name; a longer name is split, with the remainder read
            // as the next token.
            while (wIndex < buffer.Length)
            {
                int wValue = this.stream.ReadByte();
                switch (wValue)
                {
                    // End of stream ends the name with whatever has been collected so far.
                    case -1:
                        wBreak = true; // prevent infinite loop
                        break;
                    case 0:
                    case 9: // HTAB
                    case 10: // Line Feed ('\n') 
                    case 12: // Form Feed ('\f') 
                    case 13: // Carriage Return ('\r')
                    case 32: // white space
                    case '%': // PERCENT SIGN
                    case '(': // LEFT PARENTHESIS
                    case ')': // RIGHT PARENTHESIS
                    case '<':
                    case '>':
                    case '/':
                    case '[': // LEFT SQUARE BRACKET
                    case ']': // RIGHT SQUARE BRACKET
                    case '{': // LEFT CURLY BRACKET
                    case '}': // RIGHT CURLY BRACKET
                        // The delimiter belongs to the next token, so it is returned to the stream
                        // rather than consumed.
                        this.stream.Seek(-1, System.IO.SeekOrigin.Current);
                        wBreak = true;
                        break;
                    // Two hex digits after '#' give one byte, for example "#20" gives (2 << 4) + 0
                    // = 32, a space.
                    case '#':
                        int wHexValue = 0;
                        // First digit after '#': its value is shifted into the high nibble.
                        wValue = this.stream.ReadByte();
                        switch (wValue)
                        {
                            case -1:
                                wBreak = true;
                                break;
                            case 0: // terminating character
                            case 9: // HTAB
                            case 10: // Line Feed ('\n') 
                            case 12: // Form Feed ('\f') 
                            case 13: // Carriage Return ('\r')
                            case 32: // white space
                            case '%': // PERCENT SIGN
                            case '(': // LEFT PARENTHESIS
                            case ')': // RIGHT PARENTHESIS
                            case '>':
                            case '<':
                            case '[': // LEFT SQUARE BRACKET
                            case ']': // RIGHT SQUARE BRACKET
                            case '{': // LEFT CURLY BRACKET
                            case '}': // RIGHT CURLY BRACKET
                            case '/':
                                wBreak = true;
                                this.stream.Seek(-1, System.IO.SeekOrigin.Current);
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
                                // Example: '4' gives (52 - 48) << 4 = 64.
                                wHexValue = (wValue - '0') << 4;
                                break;
                            case 'a':
                            case 'b':
                            case 'c':
                            case 'd':
                            case 'e':
                            case 'f':
                                wHexValue = ((wValue - 'a') + 10) << 4;
                                break;
                            case 'A':
                            case 'B':
                            case 'C':
                            case 'D':
                            case 'E':
                            case 'F':
                                wHexValue = ((wValue - 'A') + 10) << 4;
                                break;
                            default:
                                // The byte after '#' is pushed back but the '#' itself is already
                                // consumed and is not written.
                                wBreak = true; // wrong values are not allowed after #
                                this.stream.Seek(-1, System.IO.SeekOrigin.Current);
                                break;
                        }
                        // Only when the first digit was valid is the second digit read.
                        if (!wBreak)
                        {
                            wValue = this.stream.ReadByte();
                            switch (wValue)
                            {
                                // With the stream ending after one hex digit, the high nibble
                                // alone is written, for example "#4" then end gives 64.
                                case -1:
                                    buffer[wIndex++] = (byte)wHexValue;
                                    wBreak = true;
                                    break;
                                case 0: // terminating character
                                case 9: // HTAB
                                case 10: // Line Feed ('\n') 
                                case 12: // Form Feed ('\f') 
                                case 13: // Carriage Return ('\r')
                                case 32: // white space
                                case '%': // PERCENT SIGN
                                case '(': // LEFT PARENTHESIS
                                case ')': // RIGHT PARENTHESIS
                                case '>':
                                case '<':
                                case '[': // LEFT SQUARE BRACKET
                                case ']': // RIGHT SQUARE BRACKET
                                case '{': // LEFT CURLY BRACKET
                                case '}': // RIGHT CURLY BRACKET
                                case '/':
                                    // A delimiter after one hex digit ends the name; the '#' and
                                    // that digit are not written.
                                    wBreak = true;
                                    this.stream.Seek(-1, System.IO.SeekOrigin.Current);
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
                                    wValue = wValue - (byte)'0';
                                    break;
                                case 'a':
                                case 'b':
                                case 'c':
                                case 'd':
                                case 'e':
                                case 'f':
                                    wValue = wValue - (byte)'a' + 10;
                                    break;
                                case 'A':
                                case 'B':
                                case 'C':
                                case 'D':
                                case 'E':
                                case 'F':
                                    wValue = wValue - 'A' + 10;
                                    break;
                                default:
                                    wBreak = true;
                                    this.stream.Seek(-1, System.IO.SeekOrigin.Current);
                                    break;
                            }
                            if (!wBreak)
                            {
                                // Combines both nibbles, for example "#4F" gives 64 + 15 = 79.
                                buffer[wIndex++] = (byte)(wHexValue + wValue);
                            }
                        }
                        break;
                    default:
                        // Any other byte, including bytes above 127, is copied as is.
                        buffer[wIndex++] = (byte)wValue;
                        break;
                }
                if (wBreak)
                    break;
            }
            return wIndex;
        }

        /// <summary>
        /// Reads a literal string after its opening '(' (already consumed by ReadToken), decoding
        /// backslash escapes, and returns the decoded byte count. Example: "a(b)c)" yields "a(b)c"
        /// and 5, and the stream ends just past the final ')'.
        /// </summary>
        internal int ReadLiteralString( byte[] buffer )
        {
            int wIndex = 0;
            int wResult = buffer.Length;
            // Starts at 1 for the already-consumed opening parenthesis; the string ends when the
            // count returns to 0.
            int wBraceCount = 1;
            int wOctalValue;
            int wValue = 0;

            while (wIndex < buffer.Length)
            {
                wValue = this.stream.ReadByte();
                switch (wValue)
                {
                    // End of stream returns what was collected; setting wIndex to the buffer
                    // length is how every exit leaves the loop.
                    case -1:
                        wResult = wIndex;
                        wIndex = buffer.Length;
                        break;
                    // Unescaped inner parentheses are kept in the output and nest.
                    case '(':
                        wBraceCount++;
                        buffer[wIndex++] = (byte)wValue;
                        break;
                    // Only the ')' that balances the opening one is dropped; inner ones are
                    // written.
                    case ')':
                        wBraceCount--;
                        if (wBraceCount == 0)
                        {
                            wResult = wIndex;
                            wIndex = buffer.Length;
                        }
                        else
                            buffer[wIndex++] = (byte)wValue;
                        break;
                    // The escape's following byte decides what is written; unknown escapes fall to
                    // the default and keep only that byte, dropping the backslash.
                    case '\\':
                        wValue = this.stream.ReadByte();
                        switch (wValue)
                        {
                            case -1:
                                wResult = wIndex;
                                wIndex = buffer.Length;
                                break;
                            // Backslash followed by a line end is a line continuation and writes
                            // nothing.
                            case (byte)'\n':
                                break;
                            case (byte)'b':
                                buffer[wIndex++] = (byte)'\b';
                                break;
                            case (byte)'(':
                                buffer[wIndex++] = (byte)'(';
                                break;
                            case (byte)')':
                                buffer[wIndex++] = (byte)')';
                                break;
                            case (byte)'n':
                                buffer[wIndex++] = (byte)'\n';
                                break;
                            case (byte)'r':
                                buffer[wIndex++] = (byte)'\r';
                                break;
                            case (byte)'t':
                                buffer[wIndex++] = (byte)'\t';
                                break;
                            case (byte)'f':
                                buffer[wIndex++] = (byte)'\f';
                                break;
                            case (byte)'\\':
                                buffer[wIndex++] = (byte)'\\';
                                break;
                            // Up to three digits are read and combined in base 8, for example
                            // "\101" gives (1 * 8 + 0) * 8 + 1 = 65, 'A'; a non-digit after one or
                            // two digits is pushed back.
                            case (byte)'0':
                            case (byte)'1':
                            case (byte)'2':
                            case (byte)'3':
                            case (byte)'4':
                            case (byte)'5':
                            case (byte)'6':
                            case (byte)'7':
                            case (byte)'8':
                            case (byte)'9':
                                wOctalValue = (wValue - 48);

                                wValue = this.stream.ReadByte();

                                if ((wValue >= (byte)'0') && (wValue <= (byte)'9'))
                                {
                                    wOctalValue = wOctalValue * 8 + (wValue - 48);

                                    wValue = this.stream.ReadByte();

                                    if ((wValue >= (byte)'0') && (wValue <= (byte)'9'))
                                    {
                                        wOctalValue = wOctalValue * 8 + (wValue - 48);
                                    } else if (wValue != -1)
                                        this.stream.Seek(-1, System.IO.SeekOrigin.Current);
                                } else if (wValue != -1)
                                    this.stream.Seek(-1, System.IO.SeekOrigin.Current);

                                // The cast keeps only the low 8 bits, so "\777" (511) is stored as
                                // 255.
                                buffer[wIndex++] = (byte)wOctalValue;
                                break;
                            // Backslash with "\r" or "\r\n" is also a line continuation; a byte
                            // other than '\n' after the '\r' is pushed back.
                            case (byte)'\r':
                                wValue = this.stream.ReadByte();
                                if ((wValue == (byte)'\n') || (wValue == -1)) 
                                {
                                    break;
                                }
                                else
                                {
                                    this.stream.Seek(-1, System.IO.SeekOrigin.Current);
                                }
                                break;
                            default:
                                // The default branch writes the escaped byte itself without the
                                // backslash.
                                buffer[wIndex++] = (byte)wValue;
                                break;
                        }
                        break;
                    default:
                        buffer[wIndex++] = (byte)wValue;
                        break;
                }
            }

            // Equals the buffer length if the buffer filled before the closing ')', in which case
            // the rest of the string stays in the stream.
            return wResult;
        }

        /// <summary>
        /// Reads a hex string after its '&lt;' and returns the decoded byte count, stopping at
        /// '&gt;'. Example: "4A 6b&gt;" gives bytes 0x4A and 0x6B and returns 2.
        /// </summary>
        internal int ReadHexString( byte[] buffer )
        {
            int wIndex = 0;
            int wResult = buffer.Length;
            bool wDigit = false;
            // Holds the high digit until its partner arrives; wDigit says whether one is waiting.
            int wStoredValue = 0;
            int wValue;

            while (wIndex < buffer.Length)
            {
                wValue = this.stream.ReadByte();
                switch (wValue)
                {
                    case -1: // special case
                        wResult = wIndex;
                        wIndex = buffer.Length;
                        break;
                    case (byte)'0':
                    case (byte)'1':
                    case (byte)'2':
                    case (byte)'3':
                    case (byte)'4':
                    case (byte)'5':
                    case (byte)'6':
                    case (byte)'7':
                    case (byte)'8':
                    case (byte)'9':
                    case (byte)'A':
                    case (byte)'B':
                    case (byte)'C':
                    case (byte)'D':
                    case (byte)'E':
                    case (byte)'F':
                    case (byte)'a':
                    case (byte)'b':
                    case (byte)'c':
                    case (byte)'d':
                    case (byte)'e':
                    case (byte)'f':
                        // Hex digits pair up across any ignored bytes, so whitespace inside the
                        // string does not affect the decoding.
                        if (wDigit)
                        {
                            // Example: stored 4 and 'A' give 4 * 16 + 10 = 74.
                            buffer[wIndex] = (byte)(wStoredValue * 16 + HexDigitValue(wValue));
                            wIndex++;
                        }
                        else
                            wStoredValue = HexDigitValue(wValue);
                        // Toggling after each digit alternates between storing a high digit and
                        // writing a byte.
                        wDigit = !wDigit;
                        break;
                    // The '>' is consumed; a lone trailing digit still waiting in wStoredValue is
                    // not written.
                    case (byte)'>':
                        wResult = wIndex;
                        wIndex = buffer.Length;
                        break;
                    // Whitespace and any other non-hex byte are skipped.
                    default: // ignore it
                        break;
                }
            }
            // Returns the buffer length if it filled before the '>', leaving the rest in the
            // stream.
            return wResult;
        }

        /// <summary>
        /// Reads the next token from the stream, writing its bytes into buffer and returning their
        /// count; delimiter tokens return 0 with only tokenType set. Returns -1 with Invalid for an
        /// unexpected ')' or a single '&gt;'.
        /// </summary>
        internal int ReadToken( byte[] buffer, out PdfTokenType tokenType )
        {
            int wLength = 0;
            int wValue = 0;
            // The loop only repeats after whitespace or a comment; every other branch returns or
            // clears wBreak.
            bool wBreak = true;

            while (wBreak)
            {
                // Reads the token's first byte; most branches push it back before calling a helper
                // that needs it.
                wValue = this.stream.ReadByte();
                switch (wValue)
                {
                    // The length returned here is always 0, since end of stream is only seen
                    // before any token byte.
                    case -1: // special case
                        tokenType = PdfTokenType.EndOfFile;
                        return wLength;
                    // The first whitespace byte is already consumed; SkipWhitespace swallows any
                    // that follow.
                    case 0: // null character.
                    case 9: // HTAB (ht) 
                    case 10: // Line Feed ('\n') 
                    case 12: // Form Feed ('\f') 
                    case 13: // Carriage Return ('\r') 
                    case 32: // White space
                        SkipWhitespace();
                        continue;
                    // Comments are skipped like whitespace and scanning resumes on the next line.
                    case '%': // PERCENT SIGN
                        SkipComment();
                        continue;
                    // The '(' is consumed here, which is why ReadLiteralString starts its nesting
                    // count at 1.
                    case '(':
                        wLength = ReadLiteralString(buffer);
                        tokenType = PdfTokenType.String;
                        return wLength;
                    // A closing parenthesis outside a literal string has no matching opener.
                    case ')':
                        tokenType = PdfTokenType.Invalid;
                        wBreak = false;
                        break;
                    // One byte of lookahead tells "<<" from the start of a hex string.
                    case '<':
                        wValue = this.stream.ReadByte();
                        // Both '<' bytes are consumed and the length is 0.
                        if (wValue == '<')
                        {
                            tokenType = PdfTokenType.DictionaryStart;
                        } else {
                            // Returns the byte after '<' so ReadHexString sees the first hex
                            // digit.
                            this.stream.Seek(-1, System.IO.SeekOrigin.Current);
                            wLength = ReadHexString(buffer);
                            tokenType = PdfTokenType.String;
                        }
                        return wLength;
                    // A lone '>' followed by another byte is Invalid, and that following byte is
                    // not pushed back.
                    case '>':
                        wValue = this.stream.ReadByte();
                        if (wValue == '>')
                        {
                            tokenType = PdfTokenType.DictionaryEnd;
                            return wLength;
                        }
                        // Clearing wBreak ends the loop, so control reaches the Invalid return
                        // below.
                        tokenType = PdfTokenType.Invalid;
                        wBreak = false;
                        break;
                    case '[': // LEFT SQUARE BRACKET
                        tokenType = PdfTokenType.ArrayStart;
                        return wLength;
                    case ']': // RIGHT SQUARE BRACKET
                        tokenType = PdfTokenType.ArrayEnd;
                        return wLength;
                    case '{': // LEFT CURLY BRACKET
                        tokenType = PdfTokenType.ProcedureStart;
                        return wLength;
                    case '}': // RIGHT CURLY BRACKET
                        tokenType = PdfTokenType.ProcedureEnd;
                        return wLength;
                    // The '/' is consumed and not stored, so the buffer holds only the name's own
                    // bytes.
                    case '/':
                        wLength = ReadName(buffer);
                        tokenType = PdfTokenType.Name;
                        return wLength;
                    // The first byte is pushed back so ReadNumber sees the sign, point or leading
                    // digit.
                    case '+':
                    case '-':
                    case '.':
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
                        // ReadNumber re-reads this byte to choose between integer and real
                        // parsing.
                        this.stream.Seek(-1, System.IO.SeekOrigin.Current);
                        wLength = ReadNumber(buffer, out tokenType);
                        return wLength;
                    // Any other byte starts a bare word such as "obj" or "R"; ReadName collects it
                    // up to the next delimiter and GetKeywordKind classifies it.
                    default:
                        this.stream.Seek(-1, System.IO.SeekOrigin.Current);
                        wLength = ReadName(buffer);
                        tokenType = GetKeywordKind(buffer, wLength);
                        return wLength;
                }
            }
            // Reached only from the ')' and '>' branches.
            tokenType = PdfTokenType.Invalid;
            return -1;
        }
    }
}
