namespace Mivoza.Pdf.Render.Pcl
{
    using System;
    using System.Collections.Generic;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Core.Exceptions;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Rendering;
    using Mivoza.Pdf.Rendering.Core;
    using Mivoza.Pdf.Rendering.Core.Fonts;

    internal partial class RenderingContentParser
    {
        /// <summary>
        /// Shows a Tj or TJ operand with the current text state. A string operand is shown
        /// directly. An array operand mixes strings and numeric adjustments. The glyphs collected
        /// are passed to textHandler in a single call.
        /// </summary>
        private void ShowText(PdfCosObject operand)
        {
            PdfRenderingGraphicsState state = graphicsState.Peek() as PdfRenderingGraphicsState;
            // With no font set by Tf, nothing can be decoded, so the operator is dropped.
            if (state.Font == null)
            {
                return;
            }

            // Each show operation starts a new glyph list. ShowGlyph checks for an empty list
            // to know it is placing the first glyph of this run.
            state.GlyphDisplayContexts = new List<GlyphDisplayContext>();
            // When IsHorizontal is false, the origin is shifted left by half the font size and down by
            // 0.88 of it before any glyph is placed. For example, font size 10 gives (-5, -8.8).
            if (!state.Font.IsHorizontal)
            {
                double canAscent = 0.5 * state.FontSize;
                double canDescent = 0.88 * state.FontSize;
                state.CurrentFontSizeMatrix.Translate(-canAscent, -canDescent);
            }

            // Array items that are neither strings nor numbers are skipped without error.
            if (operand.Type == PdfCosObjectType.Array)
            {
                PdfCosArray array = operand as PdfCosArray;

                for (int i = 0; i < array.Length; i++)
                {
                    if (array[i].Type == PdfCosObjectType.String)
                    {
                        ShowString(state, (PdfCosString)array[i]);
                    }
                    else if (array[i].Type == PdfCosObjectType.Number)
                    {
                        // TJ numbers are in thousandths of text space and move against the
                        // advance. For example, 250 at font size 12 gives -3, which moves the pen
                        // back 3 units.
                        MovePen(state, -((PdfCosNumber)array[i]).Value * state.FontSize * 0.001);
                    }
                }
            }
            else if (operand.Type == PdfCosObjectType.String)
            {
                PdfCosString cmd = operand as PdfCosString;
                ShowString(state, cmd);
            }

            textHandler.Invoke(state);
        }

        /// <summary>
        /// Walks the string bytes with the font's decoder. Each step consumes bytesDecoded bytes,
        /// so single-byte and multi-byte encodings advance correctly.
        /// </summary>
        private void ShowString(PdfRenderingGraphicsState state, PdfCosString text)
        {
            byte[] bytes = text.BinaryValue;

            int offset = 0;
            int charCode = 0;
            int bytesDecoded = 0;
            int glyphIndex = -1;
            while (offset < bytes.Length)
            {
                charCode = state.Font.EncodingCMap.ReadCode(bytes, offset, out bytesDecoded);
                glyphIndex = state.Font.EncodingCMap.Lookup(charCode);
                // Codes that map to a negative glyph index are not drawn. Word spacing below still
                // applies to them.
                if (glyphIndex >= 0)
                {
                    ShowGlyph(state, glyphIndex);
                }

                // Word spacing applies only to a single-byte code 0x20. A two-byte code whose
                // value is 0x20 gets no extra spacing.
                if (charCode == 0x20 && bytesDecoded == 1)
                {
                    MovePen(state, state.WordSpacing);
                }

                offset += bytesDecoded;
            }
        }

        /// <summary>
        /// Moves the pen by an offset in text space. In horizontal mode the offset is scaled by
        /// horizontal scaling and moves along x. Otherwise it moves down along y, without scaling.
        /// </summary>
        private void MovePen(PdfRenderingGraphicsState state, double offset)
        {

            if (state.Font.IsHorizontal)
            {
                state.CurrentFontSizeMatrix.Translate(offset * state.HorizontalScaling, 0);
                return;
            }

            state.CurrentFontSizeMatrix.Translate(0, -offset);
        }

        /// <summary>
        /// Places one glyph at the current pen position and then advances the pen by the glyph
        /// width plus character spacing.
        /// </summary>
        private void ShowGlyph(PdfRenderingGraphicsState state, int code)
        {
            // Text rendering matrix before the pen position is applied. Font size is scaled
            // horizontally by Tz, and the rise is put in the vertical translation.
            PdfMatrix trm = new PdfMatrix(state.FontSize * state.HorizontalScaling,
                                                        0,
                                                        0,
                                                        state.FontSize,
                                                        0,
                                                        state.TextRise);

            int glyphIndex = state.Font.GetGlyphIndex(code);

            // The copy keeps CurrentFontSizeMatrix unchanged by the multiply, so the pen advances from its
            // own position.
            PdfMatrix curTrm = new PdfMatrix(state.CurrentFontSizeMatrix);
            curTrm.Multiply(trm);

            // Only the first glyph of a run records the matrix. Its translation is cleared so that
            // only scale, rotation and skew are kept for the whole run.
            if (state.GlyphDisplayContexts.Count == 0)
            {
                state.PreviousFontSizeMatrix = new PdfMatrix(curTrm);
                state.PreviousFontSizeMatrix.TX = 0;
                state.PreviousFontSizeMatrix.TY = 0;
            }

            GlyphDisplayContext contextInformation = new GlyphDisplayContext();
            contextInformation.GlyphIndex = glyphIndex;
            contextInformation.X = curTrm.TX;
            contextInformation.Y = curTrm.TY;

            state.GlyphDisplayContexts.Add(contextInformation);

            if (state.Font.Font.Program.FontFormat != FontProgramFormat.Type3)
            {
                // A space in WinAnsiEncoding that maps to glyph 0 gets no vector outline. Its
                // position is still recorded.
                bool inf = code == 0x20 &&
                           glyphIndex == 0 &&
                           state.Font.EncodingCMap.Name == "/WinAnsiEncoding";

                if (!inf)
                {
                    GlyphDefinition gd = state.Font.Font.Program.GetGlyph(glyphIndex, state.Font);
                    contextInformation.VectorGlyph = gd;
                }
            }

            // GetWidthRange fills glyphMetrics with this code's metrics. Index 2 holds the width in
            // thousandths of text space.
            state.Font.GetWidthRange(code, glyphMetrics);

            double dx = glyphMetrics[2] * 0.001; // character width times 1000.
            if (state.Font.IsHorizontal)
            {
                // For example, width 500, font size 10, Tc 1 and Tz 100% give (0.5*10+1)*1 = 6.
                double horWidth = (dx * state.FontSize + state.CharacterSpacing) * state.HorizontalScaling;
                state.CurrentFontSizeMatrix.Translate(horWidth, 0);
                return;
            }

            // In vertical mode, character spacing is subtracted from the advance and the pen moves
            // down.
            double verWidth = (dx * state.FontSize - state.CharacterSpacing);
            state.CurrentFontSizeMatrix.Translate(0, -verWidth);
        }
    }
}
