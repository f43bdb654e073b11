/*
 * Stamps, reads and removes Bates numbers on a fixed document's pages. Writing draws each page's
 * number inside an /Artifact marked-content sequence whose properties carry Type Pagination,
 * Subtype BatesN and the number. It also records a PieceInfo entry marked Private /BatesN that
 * holds the provider's XML settings. Reading parses a page's content streams with a
 * BatesNumberParser and returns the last number found. Removal first rewrites the content streams
 * through the same parser with filtering on. It then deletes every PieceInfo entry marked /BatesN
 * on the page and, recursively, in its form XObjects.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace  Mivoza.Pdf.Content
{
    using Mivoza.Pdf.Annotations;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Pcl;

    /// <summary>
    /// Provides methods for working with BatesNumbers.
    /// </summary>
    public class PdfBatesNumber
    {
        internal PdfBatesNumber()
        {
        }

        /// <summary>
        /// Writes BatesNumber to all pages of the Document and AdobePDF reader can recognize the marked contents.
        /// </summary>
        /// <param name="document"><see cref="PdfFixedDocument"/> object to set BatesNumber
        /// its pages. Must not be null.</param>
        /// <param name="batesNumberProvider">A <see cref="PdfBatesNumberProvider"/> object.
        /// Must not be null.</param>
        /// <param name="batesNumberAppearance">A <see cref="PdfBatesNumberAppearance"/> object.
        /// Must not be null.</param>
        public static void WriteBatesNumber(PdfFixedDocument document, PdfBatesNumberProvider batesNumberProvider,
            PdfBatesNumberAppearance batesNumberAppearance)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }
            if (batesNumberProvider == null)
            {
                throw new ArgumentNullException("batesNumberProvider");
            }
            if (batesNumberAppearance == null)
            {
                throw new ArgumentNullException("batesNumberAppearance");
            }

            // One property dictionary serves every page; only its /Contents entry changes from
            // page to page.
            PdfCosDictionary markedContextDictionary = new PdfCosDictionary();
            markedContextDictionary[PdfNames.Type] = PdfNames.Pagination;
            markedContextDictionary[PdfNames.Subtype] = PdfNames.BatesN;

            // The settings XML is built once and stored in every page's record.
            string docSettings = batesNumberProvider.ToXml();

            for (int pageIndex = 0; pageIndex < document.Pages.Count; pageIndex++)
            {
                // Page indexes are zero-based, so the first page asks the provider to format
                // number 0.
                string batesNumber = batesNumberProvider.FormatNumber(pageIndex);
                PdfStringAppearanceOptions stringAppearanceOptions =
                    new PdfStringAppearanceOptions(batesNumberAppearance.Font, null, batesNumberAppearance.Brush);

                PdfStringLayoutOptions stringLayoutOptions = new PdfStringLayoutOptions();
                // Location, alignment, font and brush come from the one appearance object, so
                // every page places its number the same way.
                stringLayoutOptions.X = batesNumberAppearance.Location.X;
                stringLayoutOptions.Y = batesNumberAppearance.Location.Y;
                stringLayoutOptions.HorizontalAlign = batesNumberAppearance.HorizontalAlign;
                stringLayoutOptions.VerticalAlign = batesNumberAppearance.VerticalAlign;

                markedContextDictionary[PdfNames.Contents] = new PdfCosString(batesNumber);

                // The number is drawn between begin and end, so it falls inside the /Artifact
                // sequence carrying the BatesN properties with this page's number.
                document.Pages[pageIndex].Graphics.BeginMarkedContent("/Artifact", markedContextDictionary);
                document.Pages[pageIndex].Graphics.DrawString(batesNumber, stringAppearanceOptions, stringLayoutOptions);
                document.Pages[pageIndex].Graphics.EndMarkedContent();

                // add info to page piece
                PdfCosDictionary pictureDictionary = document.Pages[pageIndex].CosDictionary[PdfNames.PieceInfo] as PdfCosDictionary;
                // A page without a PieceInfo dictionary gets a new one stored on the page.
                if (pictureDictionary == null)
                {
                    pictureDictionary = new PdfCosDictionary();
                    document.Pages[pageIndex].CosDictionary[PdfNames.PieceInfo] = pictureDictionary;
                }

                PdfCosDictionary mivozaInfoDictionary = new PdfCosDictionary();
                // A fresh entry replaces any earlier one under this key, so writing again keeps
                // one record per page.
                pictureDictionary["/MIVOZAPDF:BatesNumber"] = mivozaInfoDictionary;

                mivozaInfoDictionary["/LastModified"] =
                    new PdfCosString(PdfStrings.FormatDate(System.DateTime.Now));
                // RemoveBatesNumberInternal finds these entries by this Private value, not by the
                // key.
                mivozaInfoDictionary["/Private"] =
                    new PdfCosName("/BatesN");
                mivozaInfoDictionary["/DocSettings"] =
                    new PdfCosString(docSettings);

            }

        }

        /// <summary>
        /// Reads BatesNumber from a page if the page has marked BatesNumber.
        /// </summary>
        /// <param name="page"><see cref="PdfPage"/> object to read the BatesNumber from. Must not be null.</param>
        /// <returns>Returns the last BatesNumber found on the page, an empty string if no BatesNumber found.</returns>
        public static string ReadBatesNumber(PdfPage page)
        {

            // Stays empty when /Contents in the container is not an array or no number is found. A
            // page whose Contents is a single stream therefore returns an empty string.
            string quote = String.Empty;
            var origin = page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (origin != null)
            {
                // One parser reads all streams in array order, so its results accumulate across
                // them.
                var hyperlinkvisited = new BatesNumberParser();
                hyperlinkvisited.Context = page.ContentStreamContainer;
                for (int i = 0; i < origin.Length; ++i)
                {
                    var stream = origin[i] as PdfCosStream;
                    if (stream != null)
                    {
                        // The InternalStream position from before the parse is restored
                        // afterwards.
                        var pos = stream.InternalStream.Position;
                        hyperlinkvisited.ParseContent(stream.DecodedStream, false, false);
                        stream.InternalStream.Position = pos;
                    }
                }
                // End-of-parse handling runs once, after the last stream, not once per stream.
                hyperlinkvisited.HandleEndParsing();
                if (hyperlinkvisited.BatesNumbers.Count > 0)
                {
                    // With several numbers on the page, the last one found is returned.
                    quote = hyperlinkvisited.BatesNumbers[hyperlinkvisited.BatesNumbers.Count - 1];
                }
            }

            return quote;
        }

        /// <summary>
        /// Removes the BatesNumber from a page.
        /// </summary>
        /// <param name="page">instance implements <see cref="PdfPage"/>.</param>
        public static void RemoveBatesNumber(PdfPage page)
        {

            // Content is filtered first; the PieceInfo records are removed afterwards from the
            // same page dictionary.
            ProcessPdfContent(page);

            RemoveBatesNumberInternal(page.CosDictionary);
        }

        /// <summary>
        /// Rewrites a page's /Contents array with Bates content filtered out. Consecutive streams
        /// that are not generated content are concatenated and parsed as one sequence, matching
        /// PDF's rule that an array of content streams is read as their concatenation. That run is
        /// then replaced by one Flate-encoded stream. Each generated stream is filtered in place.
        /// </summary>
        static void ProcessPdfContent(PdfPage page)
        {
            var contents = page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contents != null)
            {
                var blocksT = new BatesNumberParser();
                blocksT.Context = page.ContentStreamContainer;
                blocksT.FilterBatesContent = true;
                var dl = new PdfBlockStream();
                int j = 0;
                // n is the array index where the current run of streams starts, or -1 when there
                // is no run; nsc counts the streams in that run.
                int n = -1;
                int nsc = 0;
                do
                {
                    var stream = contents[j] as PdfCosStream;
                    if (stream != null)
                    {
                        if (!stream.IsGeneratedContent)
                        {
                            if (n == -1)
                            {
                                n = j;
                            }
                            // Decoded bytes are appended to dl. The stream itself stays in the
                            // array until its whole run is replaced.
                            stream.DecodedStream.WriteTo(dl);
                            nsc += 1;
                        }
                        else if (dl.Position > 0)
                        {
                            // A generated stream ends a pending run. With [A, B, G] and only G
                            // generated, at j=2 the run A+B becomes M at index 0, giving [M, G]. j
                            // is then set to 0, the j++ below moves to 1, and G is visited again
                            // and filtered in place.
                            dl.Position = 0;
                            blocksT.OutputStream = new PdfBlockStream();
                            blocksT.ParseContent(dl, true, true);
                            blocksT.OutputStream.Position = 0;
                            stream = new PdfCosStream();
                            stream[PdfNames.Filter] = PdfNames.FlateDecode;
                            stream.InternalStream = StreamFilters.FlateEncode(blocksT.OutputStream);
                            for (; nsc > 0; nsc--)
                            {
                                // Removing at n each time deletes the run's streams one by one as
                                // later entries shift down, and leaves nsc at 0 for the next run.
                                contents.RemoveAt(n);
                            }
                            contents.Insert(n, stream);
                            j = n;
                            n = -1;
                            // Emptying dl lets the revisited generated stream take the in-place
                            // branch instead of merging again.
                            dl.SetLength(0);
                        }
                        else
                        {
                            // A generated stream with no pending run is filtered alone and keeps
                            // its own stream dictionary.
                            blocksT.OutputStream = new PdfBlockStream();
                            blocksT.ParseContent(stream.DecodedStream, true, true);
                            blocksT.OutputStream.Position = 0;

                            // A stream with a Filter entry gets Flate-encoded output; one without
                            // a Filter stores the raw output.
                            if (stream[PdfNames.Filter] != null)
                            {
                                stream.InternalStream = StreamFilters.FlateEncode(blocksT.OutputStream);
                            }
                            else
                            {
                                stream.InternalStream = blocksT.OutputStream;
                            }
                        }
                    }
                    j++;
                } while (j < contents.Length);
                // A run still pending when the array ends is merged the same way at its start
                // index. For example, [G, A, B] becomes [G, M].
                if (dl.Position > 0)
                {
                    dl.Position = 0;
                    blocksT.OutputStream = new PdfBlockStream();
                    blocksT.ParseContent(dl, true, true);
                    blocksT.OutputStream.Position = 0;
                    var merged = new PdfCosStream();
                    merged[PdfNames.Filter] = PdfNames.FlateDecode;
                    merged.InternalStream = StreamFilters.FlateEncode(blocksT.OutputStream);
                    for (; nsc > 0; nsc--)
                    {
                        contents.RemoveAt(n);
                    }
                    contents.Insert(n, merged);
                }
            }
        }

        /// <summary>
        /// Takes a page or form dictionary, so the same steps can recurse into nested forms.
        /// </summary>
        private static void RemoveBatesNumberInternal(PdfCosDictionary pageDictionary)
        {
            // delete PieceInfo
            PdfCosDictionary pieceInfo = pageDictionary[PdfNames.PieceInfo] as PdfCosDictionary;
            if (pieceInfo != null)
            {
                string[] keys = pieceInfo.Keys;
                foreach (string key in keys)
                {
                    PdfCosDictionary dict = pieceInfo[key] as PdfCosDictionary;
                    if (dict != null)
                    {
                        string pData = dict.GetStringValue("/Private", "");
                        // Entries are matched by their Private value, not their key, so any key
                        // marked /BatesN is removed.
                        if (pData == "/BatesN")
                        {
                            // remove this data
                            pieceInfo[key] = null;
                        }
                    }

                }
            }

            // form XObjects in the resources may hold the data as well
            PdfCosDictionary resources = pageDictionary[PdfNames.Resources] as PdfCosDictionary;
            if (resources != null)
            {
                PdfCosDictionary xObject = resources[PdfNames.XObject] as PdfCosDictionary;
                if (xObject != null)
                {
                    string[] keys = xObject.Keys;
                    foreach (string key in keys)
                    {
                        PdfCosDictionary resource = xObject[key] as PdfCosDictionary;
                        if (resource != null)
                        {
                            string pData = resource.GetStringValue("/Subtype", "");
                            // Each form XObject is handled as if it were a page: its PieceInfo is
                            // cleared and its own resources are searched.
                            if (pData == "/Form")
                            {
                                // remove this data from the form as well
                                RemoveBatesNumberInternal(resource);
                            }
                        }
                    }
                }
            }
        }
    }
}
