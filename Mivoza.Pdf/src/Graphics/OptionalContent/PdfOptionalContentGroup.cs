/*
 * Wraps an optional content group dictionary and exposes its name and usage settings as
 * properties. A new group gets a fresh dictionary typed as an OCG and a unique resource name,
 * while the internal constructor wraps a dictionary read from a document. Name, VisibilityState,
 * PrintState and ExportState read and write that dictionary directly. The three state properties
 * share one Usage dictionary, each owning one sub-dictionary (View, Print or Export) that holds an
 * ON or OFF name. DefaultState and Locked live only in fields, and nothing in this class writes
 * them into the dictionary.
 */
using System;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics.Operators;
#region Mivoza.Pdf.Portable file referencies
//Mivoza.Pdf.Core.PdfNames
#endregion
namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// Represents an optional content group.
	/// </summary>
	public class PdfOptionalContentGroup
	{
		/// <summary>
		/// The underlying dictionary; every property except DefaultState, Locked and ResourceName
		/// reads from or writes to it.
		/// </summary>
		PdfCosDictionary ocg;
		string contextName;
		PdfOptionalContentGroupDefaultState  defaultState;
        bool locked;
		/// <summary>
		/// Initializes an instance of the PdfOptionalContentGroup class. 
		/// </summary>
		public PdfOptionalContentGroup ()
		{
			// Produces a name such as "/OCG_" followed by 32 hexadecimal digits, since the N
			// format drops the hyphens, so each new group gets a distinct resource name.
			contextName = "/OCG_" + Guid.NewGuid().ToString("N");
			ocg = new PdfCosDictionaryContainer();
            ocg[PdfNames.Type] = PdfNames.OCG;
            defaultState = PdfOptionalContentGroupDefaultState.On;
            locked = false;
        }
		/// <summary>
		/// Wraps an existing dictionary without changing it; the resource name stays null, Locked
		/// stays false, and DefaultState is None rather than the On used for new groups.
		/// </summary>
		internal PdfOptionalContentGroup(PdfCosDictionary ocg)
		{
			this.ocg = ocg;
            defaultState = PdfOptionalContentGroupDefaultState.None;
        }
        internal PdfCosDictionary CosDictionary
        {
			get
			{
				return ocg;
			}
			set
			{
				ocg = value;
			}
		}
        internal string ResourceName
        {
			get
			{
				return contextName;
			}
			set
			{
				contextName = value;
			}
        }
		/// <summary>
		/// Gets or sets the optional content group name.
		/// </summary>
		public string Name
        {
			get
			{
                // Returns null when the dictionary has no Name entry.
                return ocg.GetStringValue("/Name", null);
            }
			set
			{
                // Empty names are rejected as well as null, both with ArgumentNullException.
                if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException ("Name");
				}
                ocg[PdfNames.Name] = new PdfCosString(value);
            }
		}
        /// <summary>
        /// Gets or sets initial state of the optional content group.
        /// </summary>
        public PdfOptionalContentGroupDefaultState DefaultState
        {
            get
            {
                return defaultState;
            }
            set
            {
                defaultState = value;
            }
        }
        /// <summary>
        /// Gets or sets, whether the optional content group is locked. A locked group cannot be refreshed by a conforming 
        /// reader.
        /// </summary>
        public bool Locked
        {
            get
            {
                return locked;
            }
            set
            {
                locked = value;
            }
        }
		/// <summary>
		/// Gets or sets optional content group visibility state.
		/// </summary>
		public PdfOptionalContentGroupVisibilityState VisibilityState
		{
			get
			{
				// A missing Usage or View entry, or a ViewState other than /ON or /OFF, leaves the
				// result at VisibleWhenOn.
				PdfOptionalContentGroupVisibilityState state = PdfOptionalContentGroupVisibilityState.VisibleWhenOn;
                PdfCosDictionary usage = ocg[PdfNames.Usage] as PdfCosDictionary;
				if (usage != null)
				{
                    PdfCosDictionary view = usage[PdfNames.View] as PdfCosDictionary;
					if (view != null)
					{
                        string viewState = view.GetStringValue("/ViewState", "");
						if (viewState == "/ON")
						{
							state = PdfOptionalContentGroupVisibilityState.AlwaysVisible;
						}
						else if (viewState == "/OFF")
						{
							state = PdfOptionalContentGroupVisibilityState.NeverVisible;
						}
					}
				}
				return state;
			}
			set
			{
				// Assigning the current value does nothing, so reading a state and writing it back
				// never adds a Usage dictionary.
				if (value != VisibilityState)
				{
                    PdfCosDictionary usage = ocg[PdfNames.Usage] as PdfCosDictionary;
					if (usage == null)
					{
						// Usage is created only for the two explicit states; VisibleWhenOn needs
						// no entry because the getter returns it when Usage is absent.
						if (value == PdfOptionalContentGroupVisibilityState.AlwaysVisible || value == PdfOptionalContentGroupVisibilityState.NeverVisible)
						{
                            usage = new PdfCosDictionary();
							ocg[PdfNames.Usage] = usage;
						}
					}
					// Going back to VisibleWhenOn assigns null to the View entry instead of
					// writing a ViewState; the Usage dictionary itself is kept.
					if (value == PdfOptionalContentGroupVisibilityState.VisibleWhenOn)
					{
						usage[PdfNames.View] = null;
					}
					else
					{
                        PdfCosDictionary view = usage[PdfNames.View] as PdfCosDictionary;
						if (view == null)
						{
							view = new PdfCosDictionary();
							usage[PdfNames.View] = view;
						}
						// AlwaysVisible writes the ON name and NeverVisible the OFF name; a reused
						// View dictionary keeps its other entries.
						view[PdfNames.ViewState] = value == PdfOptionalContentGroupVisibilityState.AlwaysVisible ? PdfNames.ON : PdfNames.OFF;
					}
				}
			}
		}
		/// <summary>
		/// Gets or sets optional content group print state.
		/// </summary>
		public PdfOptionalContentGroupPrintState PrintState
		{
			get
			{
				// Follows the same scheme as VisibilityState, using the Print sub-dictionary of
				// Usage and its PrintState entry, with PrintWhenVisible when nothing is set.
				PdfOptionalContentGroupPrintState state = PdfOptionalContentGroupPrintState.PrintWhenVisible;
                PdfCosDictionary usage = ocg[PdfNames.Usage] as PdfCosDictionary;
				if (usage != null)
				{
                    PdfCosDictionary print = usage[PdfNames.Print] as PdfCosDictionary;
					if (print != null)
					{
                        string printState = print.GetStringValue("/PrintState", "");
                        if(printState == "/ON")
						{
							state = PdfOptionalContentGroupPrintState.AlwaysPrint;
						}
                        else if(printState == "/OFF")
						{
							state = PdfOptionalContentGroupPrintState.NeverPrint;
						}
					}
				}
				return state;
			}
			set
			{
				// As with visibility, nothing happens when the value is unchanged, and Usage is
				// created only for AlwaysPrint or NeverPrint.
				if (value != PrintState)
				{
                    PdfCosDictionary usage = ocg[PdfNames.Usage] as PdfCosDictionary;
					if (usage == null)
					{
						if (value == PdfOptionalContentGroupPrintState.AlwaysPrint || value == PdfOptionalContentGroupPrintState.NeverPrint)
						{
                            usage = new PdfCosDictionary();
							ocg[PdfNames.Usage] = usage;
						}
					}
					if (value == PdfOptionalContentGroupPrintState.PrintWhenVisible)
					{
						// PrintWhenVisible assigns null to the Print entry; View and Export
						// entries in the same Usage dictionary are left alone.
						usage[PdfNames.Print] = null;
					}
					else
					{
                        PdfCosDictionary print = usage[PdfNames.Print] as PdfCosDictionary;
						if (print == null)
						{
							print = new PdfCosDictionary();
							usage[PdfNames.Print] = print;
						}
						print[PdfNames.PrintState] = value == PdfOptionalContentGroupPrintState.AlwaysPrint ? PdfNames.ON : PdfNames.OFF;
					}
				}
			}
		}
		/// <summary>
		/// Gets or sets optional content group export state.
		/// </summary>
		public PdfOptionalContentGroupExportState ExportState
		{
			get
			{
                // Uses the Export sub-dictionary and its ExportState entry; without them the
                // result is ExportWhenVisible.
                PdfOptionalContentGroupExportState state = PdfOptionalContentGroupExportState.ExportWhenVisible;
                PdfCosDictionary usage = ocg[PdfNames.Usage] as PdfCosDictionary;
				if (usage != null)
				{
                    PdfCosDictionary export = usage[PdfNames.Export] as PdfCosDictionary;
					if (export != null)
					{
                        string exportState = export.GetStringValue("/ExportState", "");
                        if (exportState == "/ON")
						{
							state = PdfOptionalContentGroupExportState.AlwaysExport;
						}
                        else if (exportState == "/OFF")
						{
							state = PdfOptionalContentGroupExportState.NeverExport;
						}
					}
				}
				return state;
			}
			set
			{
				// Changing the export state touches only the Export entry of Usage, so visibility
				// and print settings made earlier survive.
				if (value != ExportState)
				{
                    PdfCosDictionary usage = ocg[PdfNames.Usage] as PdfCosDictionary;
					if (usage == null)
					{
                        if (value == PdfOptionalContentGroupExportState.AlwaysExport || value == PdfOptionalContentGroupExportState.NeverExport)
						{
                            usage = new PdfCosDictionary();
							ocg[PdfNames.Usage] = usage;
						}
					}
                    if (value == PdfOptionalContentGroupExportState.ExportWhenVisible)
					{
						usage[PdfNames.Export] = null;
					}
					else
					{
                        PdfCosDictionary export = usage[PdfNames.Export] as PdfCosDictionary;
						if (export == null)
						{
							export = new PdfCosDictionary();
							usage[PdfNames.Export] = export;
						}
                        // AlwaysExport becomes ON and NeverExport becomes OFF in ExportState.
                        export[PdfNames.ExportState] = value == PdfOptionalContentGroupExportState.AlwaysExport ? PdfNames.ON : PdfNames.OFF;
					}
				}
			}
		}
	}
}
