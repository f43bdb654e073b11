/*
 * Presents a media rendition dictionary through typed properties that read and write its entries
 * directly, so the wrapped dictionary holds the current state. ShowControls and Duration live
 * under the P entry's BE dictionary. Their setters compare with the current value first and create
 * the P and BE dictionaries only when something changes. The parameterless constructor sets up a
 * new rendition; the other wraps an existing dictionary as it is.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    internal class MediaRendition
    {
        private PdfCosDictionaryContainer dictionary;
        private MediaClipData            mediaClip;

        internal MediaRendition()
            : this(new PdfCosDictionaryContainer())
        {
            this.dictionary[PdfNames.Type] = PdfNames.Rendition;
            this.dictionary[PdfNames.S]    = PdfNames.MR;
            this.MediaClip                       = new MediaClipData();
            // ShowControls already reads false on a fresh dictionary, so this assignment writes
            // nothing and no P entry is created.
            this.ShowControls                     = false;
        }

        /// <summary>
        /// Wrapped dictionaries keep whatever entries they have; MediaClip stays null even if a C
        /// entry exists.
        /// </summary>
        internal MediaRendition(PdfCosDictionaryContainer dictionary)
        {
            this.dictionary = dictionary;
        }

        internal PdfCosDictionaryContainer Dictionary
        {
            get
            {
                return this.dictionary;
            }
        }

        internal string Name
        {
            get
            {
                // A missing N entry reads as an empty string; setting null assigns null to the
                // entry.
                return this.dictionary.GetStringValue("/N", "");
            }
            set
            {
                if (value != null)
                {
                    this.dictionary[PdfNames.N] = new PdfCosString(value);
                }
                else
                {
                    this.dictionary[PdfNames.N] = null;
                }
            }
        }

        /// <summary>
        /// The getter returns only the field; the setter also points the C entry at the clip's
        /// dictionary, or assigns null to C.
        /// </summary>
        internal MediaClipData MediaClip
        {
            get
            {
                return this.mediaClip;
            }
            set
            {
                this.mediaClip = value;
                if (this.mediaClip != null)
                {
                    this.dictionary[PdfNames.C] = (PdfCosObject)this.mediaClip.Dictionary;
                }
                else
                {
                    this.dictionary[PdfNames.C] = null;
                }
            }
        }

        internal bool ShowControls
        {
            get
            {
                bool retval = false;

                // Any missing level (P, BE or the C flag) reads as false.
                PdfCosDictionary asset = this.dictionary[PdfNames.P] as PdfCosDictionary;
                if (asset != null)
                {
                    PdfCosDictionary be = asset[PdfNames.BE] as PdfCosDictionary;
                    if (be != null)
                    {
                        retval = be.GetBoolValue("/C", false);
                    }
                }

                return retval;
            }
            set
            {
                // Writing only on change keeps dictionaries from being added while the value stays
                // false.
                if (value != this.ShowControls)
                {
                    PdfCosDictionary asset = this.dictionary[PdfNames.P] as PdfCosDictionary;
                    if (asset == null)
                    {
                        asset = new PdfCosDictionary();
                        this.dictionary[PdfNames.P] = asset;
                    }

                    PdfCosDictionary be = asset[PdfNames.BE] as PdfCosDictionary;
                    if (be == null)
                    {
                        be = new PdfCosDictionary();
                        asset[PdfNames.BE] = be;
                    }

                    be[PdfNames.C] = new PdfCosBoolean(value);
                }
           }
        }

        internal double Duration
        {
            get
            {
                // -1 means no duration. That covers a missing D entry, a D whose S is neither /T
                // nor /F, and a /T with no T dictionary or no V. /F reads as 0, and /T returns T's
                // V.
                double retval = -1d;

                PdfCosDictionary asset = this.dictionary[PdfNames.P] as PdfCosDictionary;
                if (asset != null)
                {
                    PdfCosDictionary be = asset[PdfNames.BE] as PdfCosDictionary;
                    if (be != null)
                    {
                        PdfCosDictionary d = be[PdfNames.D] as PdfCosDictionary;
                        if (d != null)
                        {
                            string s = d.GetStringValue("/S", "");
                            if (s == "/T")
                            {
                                PdfCosDictionary t = d[PdfNames.T] as PdfCosDictionary;
                                if (t != null)
                                {
                                    retval = t.GetNumberValue("/V", -1d);
                                }
                            }
                            else if (s == "/F")
                            {
                                retval = 0;
                            }
                        }
                    }
                }

                return retval;
            }
            set
            {
                // Only -1 and values from 0 up are accepted; -1 clears the duration.
                if (value < 0 && value != -1)
                {
                    throw new System.ArgumentOutOfRangeException("Duration", "Duration cannot be less than 0.");
                }

                // Equal values write nothing. A getter that returns something other than -1 has
                // found a D entry, so when -1 gets past this check, D exists and is removed.
                if (value != this.Duration)
                {
                    PdfCosDictionary asset = this.dictionary[PdfNames.P] as PdfCosDictionary;
                    if (asset == null)
                    {
                        asset = new PdfCosDictionary();
                        this.dictionary[PdfNames.P] = asset;
                    }

                    PdfCosDictionary be = asset[PdfNames.BE] as PdfCosDictionary;
                    if (be == null)
                    {
                        be = new PdfCosDictionary();
                        asset[PdfNames.BE] = be;
                    }

                    PdfCosDictionary d = be[PdfNames.D] as PdfCosDictionary;
                    if (d == null)
                    {
                        if (value != -1)
                        {
                            d = new PdfCosDictionary();
                            be[PdfNames.D] = d;
                        }
                    }
                    else
                    {
                        if (value == -1)
                        {
                            d = null;
                            be.RemoveKey("/D");
                        }
                    }

                    // Example: setting 5 leaves D with S /T and a T dictionary whose S is /S and V
                    // is 5. Setting 0 afterwards switches S to /F and assigns null to T.
                    if (d != null)
                    {
                        if (value == 0)
                        {
                            d[PdfNames.S] = PdfNames.F;
                            d[PdfNames.T] = null;
                        }
                        else
                        {
                            d[PdfNames.S] = PdfNames.T;

                            // An existing T dictionary is reused, so only its V changes.
                            PdfCosDictionary t = d[PdfNames.T] as PdfCosDictionary;
                            if (t == null)
                            {
                                t = new PdfCosDictionary();
                                t[PdfNames.S] = PdfNames.S;
                                d[PdfNames.T] = t;
                            }

                            t[PdfNames.V] = new PdfCosNumber(value);
                        }
                    }
                }
            }
        }
    }
}
