/*
 * Decodes PDF stream data through its chain of named filters, and also Flate-compresses streams.
 * Decode runs each filter from a source buffer into a target buffer and then swaps the two, so
 * every filter reads the previous one's output. The caller's input stream is replaced by a fresh
 * buffer before it could be emptied as a target. Flate output with a parameter dictionary passes
 * through RemovePredictor, which undoes TIFF or PNG row prediction, while DecodeInterlacedPng
 * separately reverses PNG filtering for each of the seven interlace passes and scatters the pixels
 * to their image positions.
 */
namespace Mivoza.Pdf.Pcl
{
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using System;
    using System.IO;

    /// <summary>
    /// PDF stream filters processor.
    /// </summary>
    internal class StreamFilters
    {
        /// <summary>
        /// Decodes data using the specified filters.
        /// </summary>
        /// <param name="input">Encoded data stream.</param>
        /// <param name="filters">Filter names.</param>
        /// <param name="decodeParms">Original filters parameters.</param>
        internal static PdfBlockStream Decode(Stream input, PdfCosArray filters, PdfCosArray decodeParms)
        {
            PdfBlockStream value = new PdfBlockStream();
            // The inline-image flag is false, so Flate data goes through FlateDecode and DCT
            // decoding gets IsInlineImage false; the returned stream is whatever the overload
            // below stores in value.
            Decode(input, filters, decodeParms, false, ref value);
            return value;
        }

        /// <summary>
        /// Decodes data using the specified filters.
        /// </summary>
        /// <param name="input">Original Pdf stream content.</param>
        /// <param name="filters">Original Pdf stream filters.</param>
        /// <param name="decodeParms">Original Pdf stream filters parameters.</param>
        /// <param name="isInlineImage">Flag passed to the flate and DCT decoders.</param>
        /// <param name="output">A result of stream filtering, e.g. decoding.</param>
        internal static void Decode(Stream input, PdfCosArray filters, PdfCosArray decodeParms, bool isInlineImage, ref PdfBlockStream output)
        {
            Stream result = input;
            if (filters != null && filters.Length > 0)
            {
                // When input is a PdfBlockStream the first filter reads it directly, and source
                // and input refer to the same object until the first swap.
                PdfBlockStream source = input as PdfBlockStream;
                PdfBlockStream target = new PdfBlockStream();
                PdfBlockStream swap = null;
                // filterKnown records whether the previous step ran a recognised filter and so
                // needs a swap; decoded records whether any filter ran at all.
                bool filterKnown = true;
                bool decoded = false;
                for (int index = 0; index < filters.Length; index++)
                {
                    if (index > 0)
                    {
                        if (filterKnown)
                        {
                            // The caller's input must never become the target, because the target
                            // is emptied right after the swap, so a fresh buffer takes its place.
                            if (object.ReferenceEquals(source, input))
                            {
                                source = new PdfBlockStream();
                            }
                            // After the swap, source holds the previous filter's output and target
                            // is the older buffer, emptied for reuse.
                            swap = source;
                            source = target;
                            target = swap;
                            target.SetLength(0L, false);
                        }
                    }
                    filterKnown = true;
                    string filterName = filters[index].ToString();
                    // Names are matched with their leading slash, in full or abbreviated form, so
                    // /AHx selects the same decoder as /ASCIIHexDecode.
                    if (filterName == "/ASCIIHexDecode" || filterName == "/AHx")
                    {
                        AsciiHexDecode(source, target);
                        decoded = true;
                    }
                    else if (filterName == "/ASCII85Decode" || filterName == "/A85")
                    {
                        Ascii85Decode(source, target);
                        decoded = true;
                    }
                    else if (filterName == "/RunLengthDecode" || filterName == "/RL")
                    {
                        RunLengthDecode(source, target);
                        decoded = true;
                    }
                    else if (filterName == "/FlateDecode" || filterName == "/Fl")
                    {
                        // In inline-image mode the Flate step stops once the codec reports bytes
                        // it did not consume and moves source back over them.
                        if (isInlineImage)
                        {
                            FlateDecodeToEnd(source, target);
                        }
                        else
                        {
                            FlateDecode(source, target);
                        }

                        // decodeParms is indexed in step with filters. A dictionary here sends the
                        // Flate output through one more swap, so RemovePredictor reads it as
                        // source and writes the unpredicted rows into the emptied target.
                        PdfCosDictionary flateParms = decodeParms[index] as PdfCosDictionary;
                        if (flateParms != null)
                        {
                            if (object.ReferenceEquals(source, input))
                            {
                                source = new PdfBlockStream();
                            }
                            swap = source;
                            source = target;
                            target = swap;

                            target.SetLength(0L, false);
                            RemovePredictor(source, flateParms, target);
                        }
                        decoded = true;
                    }
                    else if (filterName == "/CCITTFaxDecode" || filterName == "/CCF")
                    {
                        // A decodeParms entry that is not a dictionary reaches the decoder as
                        // null.
                        CcittFaxDecodeFilter ccdf = new CcittFaxDecodeFilter(decodeParms[index] as PdfCosDictionary);
                        ccdf.Decode(source, target);
                        decoded = true;
                    }
                    else if (filterName == "/JBIG2Decode" || filterName == "/JBIG2")
                    {
                        try
                        {
                            Jbig2Decoder jbig2decode = new Jbig2Decoder(decodeParms[index] as PdfCosDictionary);
                            jbig2decode.Decode(source, target);
                        }
                        catch
                        {
                            // A JBIG2 failure leaves an empty target while decoded is still set,
                            // so any later filter works on no data.
                            target.SetLength(0L, false);
                        }

                        decoded = true;
                    }
                    else if (filterName == "/DCTDecode" || filterName == "/DCT")
                    {
                        DctDecodeFilter dctdecode = new DctDecodeFilter(decodeParms[index] as PdfCosDictionary);
                        dctdecode.IsInlineImage = isInlineImage;
                        dctdecode.Decode(source, target, false);
                        decoded = true;
                    }
                    else if (filterName == "/JPXDecode" || filterName == "/JPX")
                    {
                        try
                        {
                            Jpeg2000Decoder jpxDecode = new Jpeg2000Decoder();
                            jpxDecode.Decode(source, target);
                        }
                        catch (Exception)
                        {
                            // Any JPEG 2000 exception likewise leaves an empty target.
                            target.SetLength(0L, false);
                        }

                        decoded = true;
                    }
                    else if (filterName == "/LZWDecode" || filterName == "/LZW")
                    {
                        LzwDecoder lzwdecode = new LzwDecoder(decodeParms[index] as PdfCosDictionary);
                        lzwdecode.Reset();
                        try
                        {
                            // LZW errors are swallowed, and whatever bytes were written before the
                            // failure stay in target.
                            lzwdecode.DecodeData(source, target);
                        }
                        catch
                        {
                            // we are not interested in these kind of exceptions.    
                        }

                        decoded = true;
                    }
                    else
                    {
                        // An unrecognised name writes nothing and blocks the next swap, so the
                        // following filter reads the same source and writes into the same, still
                        // empty, target.
                        filterKnown = false;
                    }
                }

                // With a PdfBlockStream input and no recognised filter, that input comes back
                // unchanged; otherwise the current target is the result.
                if (object.ReferenceEquals(source, input) && !decoded)
                {
                    result = source;
                }
                else
                {
                    result = target;
                }
            }
            else
            {
                // Without filters the input is returned only if it is a PdfBlockStream, otherwise
                // null, and its position is left where it was; only filtered results are rewound
                // below.
                result = input as PdfBlockStream;
            }

            if (result != null && filters != null && filters.Length > 0)
            {
                result.Position = 0L;
            }

            output = result as PdfBlockStream;
        }

        /// <summary>
        /// Decodes data encoded with a run length encoding scheme.
        /// </summary>
        /// <param name="input">Encoded data stream.</param>
        /// <param name="output">Decoded data stream.</param>
        internal static void RunLengthDecode(Stream input, PdfBlockStream output)
        {
            // A length byte of 0 to 127 is followed by that many plus one literal bytes, 129 to
            // 255 by one byte repeated 257 minus length times, and 128 marks the end. The buffer
            // fits the longest literal run of 128 bytes.
            byte[] buf = new byte[128];

            int length = 0;
            int data = 0;
            while (true)
            {
                length = input.ReadByte();
                if (length == 128 || length == -1)
                {
                    break;
                }
                else if (length < 128)
                {
                    data = input.Read(buf, 0, length + 1);
                    output.Write(buf, 0, data);
                    // A literal run cut short by the end of input is written as far as it goes and
                    // ends decoding.
                    if (data != length + 1)
                    {
                        break;
                    }
                }
                else
                {
                    data = input.ReadByte();
                    if (data == -1)
                    {
                        break;
                    }
                    // For example, a length byte of 254 repeats the following byte 257 − 254 = 3
                    // times.
                    for (int i = 0; i < 257 - length; i++)
                    {
                        output.WriteByte((byte)data);
                    }
                }
            }
            // The output is rewound so the next filter or the caller reads it from the start.
            output.Position = 0;
        }

        /// <summary>
        /// Decodes data encoded in an ASCII hexadecimal representation.
        /// </summary>
        /// <param name="input">Encoded data stream.</param>
        /// <param name="output">Decoded data stream.</param>
        internal static void AsciiHexDecode(Stream input, PdfBlockStream output)
        {
            int first = 0;
            int second = 0;

            int data = 0;
            // outerLoopBreak is true while a high nibble waits in first for its partner digit.
            bool outerLoopBreak = false;
            while (true)
            {
                data = input.ReadByte();
                if (data < 0)
                {
                    break;
                }

                if (PdfLexer.IsHexDigit(data))
                {
                    if (!outerLoopBreak)
                    {
                        first = PdfLexer.HexDigitValue(data);
                        outerLoopBreak = true;
                    }
                    else
                    {
                        second = PdfLexer.HexDigitValue(data);
                        // Two digits form one byte: '4' then 'F' gives (4 << 4) | 15 = 0x4F.
                        second = (first << 4) | second;
                        output.WriteByte((byte)second);
                        outerLoopBreak = false;
                    }
                }
                else if (data == 62)//'>'
                {
                    // An odd digit count before '>' is completed with a zero low nibble, so "A>"
                    // yields 0xA0.
                    if (outerLoopBreak)
                    {
                        second = first << 4;
                        output.WriteByte((byte)second);
                    }

                    break;
                }
                else if (!PdfSyntaxHelper.IsWhiteSpace(data))
                {
                    // Whitespace between digits is skipped; any other character ends decoding
                    // without error, as does the end of input.
                    break;
                }
            }
            
            output.Position = 0;
        }

        /// <summary>
        /// Decodes data encoded in an ASCII base-85 representation.
        /// </summary>
        /// <param name="input">Encoded data stream.</param>
        /// <param name="output">Decoded data stream.</param>
        internal static void Ascii85Decode(Stream input, PdfBlockStream output)
        {
            // count is the number of base-85 digits gathered in tuple for the current group of
            // five.
            int count = 0;
            int tuple = 0;

            while (true)
            {
                int data = input.ReadByte();
                if (data < 0)
                {
                    break;
                }

                // Characters '!' to 'u' are digits 0 to 84; the fifth digit of a group completes a
                // 32-bit value, written as four bytes with the most significant first.
                if (data >= '!' && data <= 'u')
                {
                    if (count == 4)
                    {
                        tuple = tuple * 85 + (data - '!');
                        output.WriteByte((byte)((tuple >> 24) & 0xff));
                        output.WriteByte((byte)((tuple >> 16) & 0xff));
                        output.WriteByte((byte)((tuple >> 8) & 0xff));
                        output.WriteByte((byte)((tuple) & 0xff));
                        tuple = 0;
                        count = 0;
                    }
                    else
                    {
                        tuple = tuple * 85 + (data - '!');
                        count++;
                    }
                }
                else if (data == 'z' && count == 0)
                {
                    // 'z' stands for four zero bytes only between groups; inside a group it
                    // reaches the last branch and stops decoding.
                    output.WriteByte((byte)0);
                    output.WriteByte((byte)0);
                    output.WriteByte((byte)0);
                    output.WriteByte((byte)0);
                }
                else if (data == '~')
                {
                    // The character after '~' is read but not checked.
                    data = input.ReadByte();

                    // A final partial group of count digits gives count − 1 bytes: each missing
                    // digit multiplies the value by 85, and 0xFFFFFF, 0xFFFF or 0xFF is added
                    // before the top bytes are taken. A lone digit, or a partial group left when
                    // input ends without '~', writes nothing.
                    switch (count)
                    {
                        case 2:
                            tuple = tuple * (85 * 85 * 85) + 0xffffff;
                            output.WriteByte((byte)((tuple >> 24) & 0xff));
                            break;
                        case 3:
                            tuple = tuple * (85 * 85) + 0xffff;
                            output.WriteByte((byte)((tuple >> 24) & 0xff));
                            output.WriteByte((byte)((tuple >> 16) & 0xff));
                            break;
                        case 4:
                            tuple = tuple * (85) + 0xff;
                            output.WriteByte((byte)((tuple >> 24) & 0xff));
                            output.WriteByte((byte)((tuple >> 16) & 0xff));
                            output.WriteByte((byte)((tuple >> 8) & 0xff));
                            break;
                    }

                    // end of encoded data.
                    break;
                }
                else if (!PdfSyntaxHelper.IsWhiteSpace(data))
                {
                    break;
                }
            }

            output.Position = 0L;
        }

        /// <summary>
        /// Streams input through ZlibCodec in 4096-byte chunks in the given direction, writing into
        /// output. Any exception is swallowed, which skips Finish and Close and keeps whatever
        /// reached output so far; output is rewound either way.
        /// </summary>
        private static void Flate(Stream input, PdfBlockStream output, FlateCodecMode mode)
        {
            int length = 4096;
            byte[] bytes = new byte[length];
            ZlibCodec encoderStream = new ZlibCodec(output, mode, FlateCompressionLevel.Level6);

            try
            {
                int readCount = input.Read(bytes, 0, length);
                while (readCount > 0)
                {
                    encoderStream.Write(bytes, 0, readCount);
                    readCount = input.Read(bytes, 0, length);
                }

                encoderStream.Finish();
                encoderStream.Close();
            }
            catch
            {
            }

            output.Position = 0L;
        }

        /// <summary>
        /// Reads input in 4096-byte chunks until Write returns a positive count, which the code
        /// treats as bytes of that chunk lying past the Flate data. Input is moved back by that
        /// count, so it must be seekable and is left at the first unconsumed byte. Unlike Flate,
        /// exceptions here reach the caller.
        /// </summary>
        private static void FlateDecodeToEnd(Stream input, PdfBlockStream output)
        {
            int length = 4096;
            int count = 0;
            byte[] bytes = new byte[length];
            ZlibCodec encoderStream = new ZlibCodec(output, FlateCodecMode.Decompress, FlateCompressionLevel.Level6);

            int readCount = input.Read(bytes, 0, length);
            while (readCount > 0)
            {
                count = encoderStream.Write(bytes, 0, readCount);
                if (count > 0)
                {
                    // For example, if 4096 bytes were read and Write returns 100, input steps back
                    // 100 bytes.
                    input.Position = input.Position - count;
                    break;
                }

                readCount = input.Read(bytes, 0, length);
            }
               

            encoderStream.Finish();
            encoderStream.Close();
            output.Position = 0L;
        }

        /// <summary>
        /// Decoding starts at input's current position, because input is not rewound here, unlike
        /// in FlateEncode.
        /// </summary>
        internal static PdfBlockStream FlateDecode(Stream input)
        {
            PdfBlockStream activeValue = new PdfBlockStream();
            Flate(input, activeValue, FlateCodecMode.Decompress);
            return activeValue;
        }

        internal static void FlateDecode(Stream input, PdfBlockStream output)
        {
            Flate(input, output, FlateCodecMode.Decompress);
        }

        internal static PdfBlockStream FlateEncode(Stream input)
        {
            // Encoding always starts from the beginning of input, whatever its current position,
            // so input must be seekable.
            input.Position = 0L;

            PdfBlockStream activeValue = new PdfBlockStream();
            Flate(input, activeValue, FlateCodecMode.Compress);
            return activeValue;
        }

        internal static void FlateEncode(Stream input, PdfBlockStream output)
        {
            input.Position = 0L;
            Flate(input, output, FlateCodecMode.Compress);
        }


        /// <summary>
        /// Reverses the predictor applied to the decoded data.
        /// </summary>
        /// <param name="source">Decoded data stream.</param>
        /// <param name="decodeParms">Filter parameters.</param>
        /// <param name="target">Output data stream.</param>
        internal static void RemovePredictor(Stream source, PdfCosDictionary decodeParms, PdfBlockStream target)
        {
            // A missing /Predictor reads as 0, which copies the data through WriteTo, while 1 is a
            // plain chunked copy.
            int predictor = decodeParms.GetIntValue("/Predictor", 0);

            // The defaults describe one 8-bit, single-colour sample per row.
            int bitsPerComponent = decodeParms.GetIntValue("/BitsPerComponent", 8);
            int colors = decodeParms.GetIntValue("/Colors", 1);
            int colums = decodeParms.GetIntValue("/Columns", 1);

            // parameters that do not describe a row leave the data as it is.
            if (predictor > 1 && (bitsPerComponent < 1 || colors < 1 || colums < 1 || (long)bitsPerComponent * colors * colums + 7 > int.MaxValue))
            {
                // For example, /Columns 0 with /Predictor 12 falls back to this plain copy instead
                // of building a zero-length row.
                predictor = 1;
            }

            // bytes per tuple.
            int bpt = (bitsPerComponent * colors * colums + 7) / 8;
            // Row and pixel sizes both round up to whole bytes: 8 bits × 3 colours × 100 columns
            // gives (2400 + 7) / 8 = 300 bytes per row and (24 + 7) / 8 = 3 per pixel, and 1 bit ×
            // 1 colour × 10 columns gives 2 per row. The pixel size is the PNG distance to the
            // left neighbour.
            int bptNonInterlaced = (bitsPerComponent * colors + 7) / 8;

            // Predictor values without a case here, such as 3 or 16, write nothing to target.
            switch (predictor)
            {
                case 0: // tiff or png None
                    {
                        (source as PdfBlockStream).WriteTo(target);
                    }

                    break;
                case 1: // no prediction
                    {
                        byte[] buffer = new byte[0x10000];
                        while (true)
                        {
                            // Copies from source's current position in 64 KiB chunks until Read
                            // returns nothing.
                            int count = source.Read(buffer, 0, buffer.Length);
                            if (count <= 0)
                            {
                                break;
                            }
                            target.Write(buffer, 0, count);
                        }
                    }

                    break;
                case 2: // tiff
                    {
                        RemoveTiffPredictor(source, bpt, colums, colors, bitsPerComponent, target);
                    }

                    break;
                case 10: // PNG None
                case 11: // PNG Sub
                case 12: // PNG Up
                case 13: // PNG Average
                case 14: // PNG Paeth
                case 15: // PNG Optimum
                    {
                        // Every PNG predictor value shares one routine, because each PNG row
                        // carries its own filter-type byte.
                        RemovePngPredictor(source, bpt, bptNonInterlaced, target);
                    }

                    break;
            }

            target.Position = 0L;
        }


        /// <summary>
        /// Reverses the TIFF predictor.
        /// </summary>
        /// <param name="source">Encoded data stream.</param>
        ///<param name="bytesPerRow">Bytes per row.</param>
        ///<param name="columns">Number of columns.</param>
        ///<param name="colors">Number of color components.</param>
        ///<param name="bitsPerComponent">Number of bits per color component.</param>
        /// <param name="target">Decoded data stream.</param>
        private static void RemoveTiffPredictor(Stream source, int bytesPerRow, int columns, int colors, int bitsPerComponent, PdfBlockStream target)
        {
            // bufLast receives each encoded row and bufCurrent builds the decoded one, while pix
            // keeps, per colour, the last decoded sample to the left.
            byte[] bufLast = new byte[bytesPerRow];
            byte[] bufCurrent = new byte[bytesPerRow];

            int off = 0;
            int[] pix = new int[Math.Max(colors, 16)]; // table of pixel value for previous row.

            int row;
            int col;
            for (col = 0; col < colors; col++)
            {
                pix[col] = 0;
            }

            while (true)
            {
                off = source.Read(bufLast, 0, bufLast.Length);
                // Only whole rows are decoded; a short final read ends the loop and its bytes are
                // dropped.
                if (off < bufLast.Length)
                {
                    break;
                }

                // row steps across the columns of one image row and col across the colours of a
                // pixel, so curOffset is the sample's index within the row.
                for (row = 0; row < columns; row++)
                {
                    col = 0;
                    for (; col < colors; col++)
                    {
                        int pixOffset = 0;
                        int curOffset = row * colors + col;
                        int bitOffset;
                        int pixOrig;
                        switch (bitsPerComponent)
                        {
                            case 1:
                                // Samples narrower than a byte are unpacked from the most
                                // significant bits first: with 1 bit per sample, curOffset 10 is
                                // bit 7 − 2 = 5 of byte 1.
                                pixOffset = (bufLast[curOffset / 8] >> (7 - (curOffset & 7)) & 1);
                                break;
                            case 2:
                                pixOffset = (bufLast[curOffset / 4] >> ((3 - (curOffset & 3)) << 1)) & 3;
                                break;
                            case 4:
                                pixOffset = (bufLast[curOffset / 2] >> ((1 - (curOffset & 1)) << 2)) & 15;
                                break;
                            case 8:
                                pixOffset = bufLast[curOffset];
                                break;
                            case 3:
                            case 5:
                            case 6:
                            case 7:
                                break;
                            default:
                                break;
                        }

                        pixOrig = pixOffset + pix[col];
                        // Each sample adds the decoded sample of the same colour one pixel to the
                        // left, modulo 2 to the power bitsPerComponent; with 8 bits, encoded 10,
                        // 5, 250 decode to 10, 15 and 265 % 256 = 9.
                        bitOffset = pixOrig % (1 << bitsPerComponent);

                        switch (bitsPerComponent)
                        {
                            case 1:
                                // Sub-byte samples are ORed into place, which relies on bufCurrent
                                // starting each row at zero.
                                bufCurrent[curOffset / 8] |= (byte)((bitOffset << (7 - (curOffset & 7))));
                                break;
                            case 2:
                                bufCurrent[curOffset / 4] |= (byte)(bitOffset << ((3 - (curOffset & 3)) << 1));
                                break;
                            case 4:
                                bufCurrent[curOffset / 2] |= (byte)(bitOffset << ((1 - (curOffset & 1)) << 2));
                                break;
                            case 8:
                                bufCurrent[curOffset] = (byte)bitOffset;
                                break;
                            case 3:
                            case 5:
                            case 6:
                            case 7:
                                break;
                            default:
                                break;
                        }

                        pix[col] = bitOffset;
                    }
                }
                target.Write(bufCurrent, 0, (int)bufCurrent.Length);
                // Clearing after each write keeps the OR packing from mixing rows and restarts the
                // left-neighbour sums at zero for the next row.
                Array.Clear(bufCurrent, 0, bufCurrent.Length);
                Array.Clear(pix, 0, pix.Length);
            }
        }

        /// <summary>
        /// Each row is a filter-type byte followed by bytesPerRow bytes. prev receives those
        /// filtered bytes, curr builds the row, and decoded keeps the previous decoded row, all
        /// zero before the first row, to supply the bytes above.
        /// </summary>
        private static void RemovePngPredictor(Stream source, int bytesPerRow, int bytesPerPixel, PdfBlockStream target)
        {
            byte[] prev = new byte[bytesPerRow];
            byte[] curr = new byte[bytesPerRow];
            byte[] decoded = new byte[bytesPerRow];

            // Reading restarts from the start of source, whatever position the caller left.
            source.Position = 0;

            int filterMethod = 0;

            bool doLoop = true;
            while (doLoop)
            {
                // Filter types 0 to 4 are handled; any other value, including −1 at the end of
                // input, stops the loop without writing a row.
                filterMethod = source.ReadByte();

                int readCount = source.Read(prev, 0, bytesPerRow);
                switch (filterMethod)
                {
                    case 0: // None
                        {
                            System.Buffer.BlockCopy(prev, 0, curr, 0, bytesPerRow);
                            System.Buffer.BlockCopy(curr, 0, decoded, 0, bytesPerRow);
                        }

                        break;
                    case 1: // Sub
                        {
                            // Sub: the first pixel's bytes have no left neighbour and stay as
                            // read, and later bytes add the decoded byte bytesPerPixel to the
                            // left, wrapping at 256, so 200 plus a left byte of 100 gives 44.
                            for (int index = 0; index < bytesPerPixel; index++)
                            {
                                curr[index] = prev[index];
                            }

                            for (int index = bytesPerPixel; index < bytesPerRow; index++)
                            {
                                curr[index] = (byte)(prev[index] + curr[index - bytesPerPixel]);
                            }

                            System.Array.Copy(curr, decoded, bytesPerRow);
                        }

                        break;
                    case 2: // Up
                        {
                            // Up adds the byte directly above, taken from the previous decoded
                            // row.
                            for (int index = 0; index < bytesPerRow; index++)
                            {
                                curr[index] = (byte)(prev[index] + decoded[index]);
                            }

                            System.Array.Copy(curr, decoded, bytesPerRow);
                        }

                        break;
                    case 3: // Average
                        {
                            for (int index = 0; index < bytesPerPixel; index++)
                            {
                                // Average adds the integer mean of left and above; the first pixel
                                // has no left neighbour, so only half the byte above is added.
                                curr[index] = (byte)(prev[index] + decoded[index] / 2);
                            }

                            for (int index = bytesPerPixel; index < bytesPerRow; index++)
                            {
                                curr[index] = (byte)(prev[index] + (curr[index - bytesPerPixel] + decoded[index]) / 2);
                            }

                            System.Array.Copy(curr, decoded, bytesPerRow);
                        }

                        break;
                    case 4: // Paeth
                        {
                            for (int index = 0; index < bytesPerPixel; index++)
                            {
                                // Paeth at the left edge uses zero for the left and upper-left
                                // bytes.
                                curr[index] = (byte)(prev[index] + PaethPredictor(0, decoded[index], 0));
                            }

                            for (int index = bytesPerPixel; index < bytesPerRow; index++)
                            {
                                curr[index] = (byte)(prev[index] + PaethPredictor(curr[index - bytesPerPixel], decoded[index], decoded[index - bytesPerPixel]));
                            }

                            System.Array.Copy(curr, decoded, bytesPerRow);
                        }

                        break;
                    default:
                        {
                            doLoop = false;
                        }

                        break;
                }

                if (doLoop)
                {
                    target.Write(decoded, 0, bytesPerRow);
                }
                // The loop also ends after the first short read, once that row has been handled.
                if (readCount < bytesPerRow)
                {
                    doLoop = false;
                }
            }
        }

        /// <summary>
        /// Decodes interlaced PNG predicted data.
        /// </summary>
        /// <param name="source">Original data stream.</param>
        /// <param name="imageWidth">Number of pixels per line.</param>
        /// <param name="imageHeight">Number of rows.</param>
        /// <param name="bytesPerPixel">Number of bytes per pixel.</param>
        /// <param name="target">Output data stream.</param>
        /// <returns>Decoded data.</returns>
        internal static PdfBlockStream DecodeInterlacedPng(Stream source, int imageWidth, int imageHeight, int bytesPerPixel, PdfBlockStream target)
        {
            // Sizes of the seven interlace passes, each counting the columns or rows at its pass's
            // start and step: for a width of 10, pass 0 (columns 0 and 8) gets (9 / 8) + 1 = 2,
            // pass 1 (column 4) gets 1, pass 2 gets 3 and pass 6 gets all 10.
            int[] width = new int[7];
            int[] height = new int[7];

            width[0] = ((imageWidth - 1) / 8) + 1;
            height[0] = ((imageHeight - 1) / 8) + 1;

            width[1] = ((imageWidth - 5) / 8) + 1;
            height[1] = ((imageHeight - 1) / 8) + 1;

            width[2] = ((imageWidth - 1) / 4) + 1;
            height[2] = ((imageHeight - 5) / 8) + 1;

            width[3] = ((imageWidth - 3) / 4) + 1;
            height[3] = ((imageHeight - 1) / 4) + 1;

            width[4] = ((imageWidth - 1) / 2) + 1;
            height[4] = ((imageHeight - 3) / 4) + 1;

            width[5] = ((imageWidth - 2) / 2) + 1;
            height[5] = ((imageHeight - 1) / 2) + 1;

            width[6] = imageWidth;
            height[6] = ((imageHeight - 2) / 2) + 1;

            PdfBlockStream decoded = new PdfBlockStream();
            for (int pass = 0; pass < 7; pass++)
            {
                // Each pass is filtered as its own small image, so the buffers are sized to that
                // pass's row and start at zero, giving its first row zero bytes above.
                int len = width[pass] * bytesPerPixel;
                byte[] prev = new byte[len];
                byte[] curr = new byte[len];
                byte[] buff = new byte[len];

                int i = 0;
                int filter = 0;
                while (i < height[pass])
                {
                    // Here prev receives the filtered bytes of the row, buff builds the decoded
                    // row and curr holds the pass's previous decoded row.
                    filter = (int)source.ReadByte();
                    source.Read(prev, 0, len);

                    i++;

                    // Types 1 to 4 follow the same Sub, Up, Average and Paeth rules as
                    // RemovePngPredictor.
                    switch (filter)
                    {
                        case 0:
                            System.Buffer.BlockCopy(prev, 0, buff, 0, len);
                            System.Buffer.BlockCopy(buff, 0, curr, 0, len);
                            break;
                        case 1:
                            for (int k = 0; k < bytesPerPixel; k++)
                            {
                                buff[k] = prev[k];
                            }
                            for (int k = bytesPerPixel; k < len; k++)
                            {
                                buff[k] = (byte)(prev[k] + (buff[k - bytesPerPixel]));
                            }

                            System.Array.Copy(buff, curr, len);
                            break;
                        case 2:
                            for (int k = 0; k < len; k++)
                            {
                                buff[k] = (byte)(prev[k] + curr[k]);
                            }

                            System.Array.Copy(buff, curr, len);
                            break;
                        case 3:
                            for (int k = 0; k < bytesPerPixel; k++)
                            {
                                buff[k] = (byte)(prev[k] + (curr[k] / 2));
                            }

                            for (int k = bytesPerPixel; k < len; k++)
                            {
                                buff[k] = (byte)(prev[k] + (buff[k - bytesPerPixel] + curr[k]) / 2);
                            }

                            System.Array.Copy(buff, curr, len);
                            break;
                        case 4:
                            for (int k = 0; k < bytesPerPixel; k++)
                            {
                                buff[k] = (byte)(prev[k] + PaethPredictor(0, curr[k], 0));
                            }

                            for (int k = bytesPerPixel; k < len; k++)
                            {
                                buff[k] = (byte)(prev[k] + PaethPredictor(buff[k - bytesPerPixel], curr[k], curr[k - bytesPerPixel]));
                            }

                            System.Array.Copy(buff, curr, len);
                            break;
                        default:
                            break;
                    }

                    // Decoded rows of all passes are stored back to back, pass by pass, to be
                    // scattered below.
                    decoded.Write(buff, 0, len);
                }
            }

            // decode
            decoded.Position = 0;
            // The target is sized to the full image, width × height × bytesPerPixel bytes, before
            // pixels are written at their own offsets.
            target.SetLength(imageWidth * imageHeight * bytesPerPixel);

            byte[] bit = new byte[bytesPerPixel];
            int xPos = 0;
            int yPos = 0;

            for (int pass = 0; pass < 7; pass++)
            {
                // column counts rows of the pass and row counts pixels within a pass row.
                for (int column = 0; column < height[pass]; column++)
                {
                    for (int row = 0; row < width[pass]; row++)
                    {
                        decoded.Read(bit, 0, bit.Length);
                        // Each pass has its own start and step in x and y: in pass 3, pixel 1 of
                        // pass row 0 lands at x = 4 × 1 + 2 = 6, y = 0.
                        switch (pass)
                        {
                            case 0:
                                xPos = 8 * row;
                                yPos = 8 * column;
                                break;
                            case 1:
                                xPos = 8 * row + 4;
                                yPos = 8 * column;
                                break;
                            case 2:
                                xPos = 4 * row;
                                yPos = 8 * column + 4;
                                break;
                            case 3:
                                xPos = 4 * row + 2;
                                yPos = 4 * column;
                                break;
                            case 4:
                                xPos = 2 * row;
                                yPos = 4 * column + 2;
                                break;
                            case 5:
                                xPos = 2 * row + 1;
                                yPos = 2 * column;
                                break;
                            case 6:
                                xPos = row;
                                yPos = 2 * column + 1;
                                break;
                            default:
                                break;
                        }

                        // The byte offset in the full image: with width 10 and 3 bytes per pixel,
                        // x 6 and y 0 give (0 × 10 + 6) × 3 = 18.
                        target.Position = ((yPos * imageWidth + xPos) * bytesPerPixel);
                        target.Write(bit, 0, bit.Length);
                    }
                }
            }

            // target's position is left after the last pixel written, not rewound.
            return target;
        }


        /// <summary>
        /// Paeth predictor: returns the neighboring value closest to left + above - upper left.
        /// </summary>
        /// <param name="left">Left value.</param>
        /// <param name="above">Above value.</param>
        /// <param name="upperLeft">Upper left value.</param>
        /// <returns>Determined value.</returns>
        private static int PaethPredictor(int left, int above, int upperLeft)
        {
            // The absolute values of p, pa and pb are the distances of left, above and upperLeft
            // from the estimate left + above − upperLeft.
            int p = (above - upperLeft);
            int pa = (left - upperLeft);
            int pb = p + pa;

            int lab = (p < 0 ? -p : p);
            int lab2 = (pa < 0 ? -pa : pa);
            int lab3 = (pb < 0 ? -pb : pb);
            // Ties go to left, then above: left wins unless another value is strictly closer. For
            // left 10, above 20 and upperLeft 15, the distances are 5, 5 and 0, so 15 is returned.
            if (lab > lab2 || lab > lab3)
            {
                if (lab2 > lab3)
                {
                    return upperLeft;
                }

                return above;
            }

            return left;
        }
    }
}
