/*
 * Models a check-style form widget on top of its PDF annotation dictionary, keeping the widget's
 * on-state name, the /AS entry and the field's /V value consistent. The loading constructor finds
 * the first non-/Off key under /AP /N and uses it as the export value. If the parent field has an
 * /Opt array and that key is a usable integer index into it, the export value comes from the array
 * instead. Checked and ExportValue edit state across every widget of the field. The appearance
 * properties store streams under /AP /N, /R or /D, keyed by the checked state name or /Off.
 * CreateAppearanceStream draws the default normal appearances from the /MK /CA style code.
 */
using System;
using System.Globalization;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents a check field widget that is the visible part of the check field.
	/// </summary>
	public class PdfCheckWidget : PdfFieldWidget
	{
		/// <summary>
		/// Index into the parent's /Opt array that names this widget's on state, or -1 when the
		/// state name is the export value itself.
		/// </summary>
		int _option = -1;

		/// <summary>
		/// The parent field's /Opt array, set only when the widget is loaded from a dictionary
		/// whose parent has one; it is read only when _option is not -1.
		/// </summary>
		PdfCosArray _options;

		/// <summary>
		/// Export value used when the dictionary gives no on-state name; ExportValue's setter
		/// rejects null and empty strings.
		/// </summary>
		protected string exportValue;

		PdfAnnotationAppearance _uncheckedAppearance;
		PdfAnnotationAppearance _uncheckedRolloverAppearance;
		PdfAnnotationAppearance _uncheckedDownAppearance;

		PdfAnnotationAppearance _checkedRolloverAppearance;
		PdfAnnotationAppearance _checkedDownAppearance;

		/// <summary>
		/// Initializes new instance of PdfCheckWidget class.
		/// </summary>
		public PdfCheckWidget() : base()
		{
			exportValue = "Yes";
		}

		/// <summary>
		/// Initializes new instance of PdfCheckWidget class.
		/// </summary>
		/// <param name="dictionary"></param>
		internal PdfCheckWidget(PdfCosDictionary dictionary) : base(dictionary)
		{
			// The default stays only when /AP /N is missing or holds no key other than /Off.
			exportValue = "Yes";

			PdfCosDictionary appearanceDictionary = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
			if (appearanceDictionary != null)
			{
				PdfCosDictionary normalDictionary = appearanceDictionary[PdfNames.N] as PdfCosDictionary;
				if (normalDictionary != null)
				{
					string[] keys = normalDictionary.Keys;
					foreach (string key in keys)
					{
						// The first key other than /Off is taken as the on state, and the later
						// break stops the scan there.
						if (key != "/Off")
						{
							// Key strings carry a leading slash, which is stripped before the name
							// is unescaped.
							exportValue = PdfSyntaxHelper.UnescapeName(key.Substring(1));

							PdfCosDictionary fieldDictionary = AnnotationDictionary[PdfNames.Parent] as PdfCosDictionary;
							if (fieldDictionary != null)
							{
								_options = fieldDictionary[PdfNames.Opt] as PdfCosArray;
								if (_options != null)
								{
									int index = -1;
									// Example: keys /Off and /1 with /Opt holding two strings give
									// index 1, so exportValue becomes the second option and
									// _option becomes 1. A key that does not parse as an integer,
									// or an index past the end, keeps the unescaped key as the
									// export value.
									if (!int.TryParse(exportValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) || index >= _options.Length)
									{
										break;
									}

									exportValue = _options.GetElementAsString(index);
									_option = index;
								}
							}

							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Name of the on state used as the /AS value and as the key in the appearance
		/// dictionaries. Example: ExportValue "Yes" with no option gives "/Yes", and _option 1
		/// gives "/1".
		/// </summary>
		internal string CheckedStateName
		{
			get
			{
				string value = "";

				if (_option == -1)
				{
					value = "/" + PdfSyntaxHelper.EscapeName(ExportValue);
				}
				else
				{
					value = "/" + _option;
				}

				return value;
			}
		}

		internal string AppearanceState
		{
			get
			{
				// A missing /AS reads as "/Off", so a widget without one counts as unchecked.
				return AnnotationDictionary.GetStringValue("/AS", "/Off");
			}
			set
			{
				// Nothing is written when the state is unchanged.
				if (value != AppearanceState)
				{
					AnnotationDictionary[PdfNames.AS] = new PdfCosName(value);

					// /V is mirrored only when this annotation dictionary already carries a
					// non-empty /V; otherwise the value stays on the field.
					if (AnnotationDictionary.GetStringValue("/V", "") != "")
					{
						AnnotationDictionary[PdfNames.V] = new PdfCosName(value);
					}
				}
			}
		}
		/// <summary>
		/// Gets or sets check style of the check widget. Returns PdfCheckStyle.Unknown is style could not be recognized.
		/// </summary>
		public PdfCheckStyle CheckStyle
		{
			// Maps the /MK /CA code to a style. Cross accepts three codes, and a missing /MK, a
			// missing /CA or any other code gives Unknown.
			get
			{
				PdfCheckStyle checkStyle = PdfCheckStyle.Unknown;

				PdfCosDictionary appearanceCharacteristicsDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
				if (appearanceCharacteristicsDictionary != null)
				{
					string value = appearanceCharacteristicsDictionary.GetStringValue("/CA", "");

					if (value == "4")
					{
						checkStyle = PdfCheckStyle.Check;
					}
					else if (value == "l")
					{
						checkStyle = PdfCheckStyle.Circle;
					}
					else if (value == "8" || value == "6" || value == "7")
					{
						checkStyle = PdfCheckStyle.Cross;
					}
					else if (value == "u")
					{
						checkStyle = PdfCheckStyle.Diamond;
					}
					else if (value == "n")
					{
						checkStyle = PdfCheckStyle.Square;
					}
					else if (value == "H")
					{
						checkStyle = PdfCheckStyle.Star;
					}
				}

				return checkStyle;
			}
			set
			{
				// Unknown removes /CA and drops /MK once it is empty; any other style writes its
				// code and creates /MK if needed.
				if (value != PdfCheckStyle.Unknown)
				{
					PdfCosDictionary appearanceCharacteristicsDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
					if (appearanceCharacteristicsDictionary == null)
					{
						appearanceCharacteristicsDictionary = new PdfCosDictionary();
						AnnotationDictionary[PdfNames.MK] = appearanceCharacteristicsDictionary;
					}

					// Starts as the Check code, so a style without its own branch is written as
					// Check. Cross is always written as "8", though "6" and "7" are also read as
					// Cross.
					string caString = "4";

					if (value == PdfCheckStyle.Check)
					{
						caString = "4";
					}
					else if (value == PdfCheckStyle.Circle)
					{
						caString = "l";
					}
					else if (value == PdfCheckStyle.Cross)
					{
						caString = "8";
					}
					else if (value == PdfCheckStyle.Diamond)
					{
						caString = "u";
					}
					else if (value == PdfCheckStyle.Square)
					{
						caString = "n";
					}
					else if (value == PdfCheckStyle.Star)
					{
						caString = "H";
					}

					appearanceCharacteristicsDictionary[PdfNames.CA] = new PdfCosString(caString);
				}
				else
				{
					PdfCosDictionary appearanceCharacteristicsDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
					if (appearanceCharacteristicsDictionary != null)
					{
						appearanceCharacteristicsDictionary[PdfNames.CA] = null;
						if (appearanceCharacteristicsDictionary.Count == 0)
						{
							AnnotationDictionary[PdfNames.MK] = null;
						}
					}
				}
				
				// Every assignment regenerates the default normal appearances, so any custom
				// normal appearance set earlier is replaced.
				CreateAppearanceStream();
			}
		}
		/// <summary>
		/// Gets or sets check export value. Value must be typed in default encoding.
		/// </summary>
		public string ExportValue
		{
			get
			{
				return exportValue;
			}
			set
			{
				// Null and empty values are rejected with ArgumentException before anything is
				// changed.
				if (value == null || value.Length == 0)
				{
					throw new ArgumentException("ExportValue cannot be null or an empty string for a check widget.");
				}

				if (_option == -1)
				{
					// The old key is built from the previous export value before the field is
					// overwritten, so the /N entry can be moved from the old name to the new one.
					string selectedOption = "/" + PdfSyntaxHelper.EscapeName(exportValue);
					exportValue = value;

					PdfCosDictionary appearanceDictionary = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
					if (appearanceDictionary != null)
					{
						PdfCosDictionary normalDictionary = appearanceDictionary[PdfNames.N] as PdfCosDictionary;
						if (normalDictionary != null)
						{
							// The stream under the old name is moved to the new escaped name; /R
							// and /D entries are left under their old keys.
							PdfCosObject appearanceObject = normalDictionary[selectedOption];
							normalDictionary.RemoveKey(selectedOption);
							normalDictionary["/" + PdfSyntaxHelper.EscapeName(exportValue)] = appearanceObject;
						}
					}

				}
				else
				{
					// In option mode the state name stays the index, so only the /Opt entry is
					// rewritten.
					exportValue = value;
					_options[_option] = new PdfCosString(value);
				}
			}
		}
		/// <summary>
		/// Gets or sets whether this widget is checked.
		/// </summary>
		public bool Checked
		{
			get
			{
				// In name mode the state is compared with the raw export value; in option mode it
				// is compared with "/" plus the index.
				if (_option == -1)
				{
					return AppearanceState == "/" + ExportValue;
				}
				else
				{
					return AppearanceState == "/" + _option;
				}
			}
			set
			{
				// A widget dictionary without /T is taken to be a kid, so /V is written on its
				// /Parent.
				PdfCosDictionary fieldDictionary = Field.CosDictionary;
				if (fieldDictionary.GetStringValue("/T", "") == "")
				{
					fieldDictionary = fieldDictionary[PdfNames.Parent] as PdfCosDictionary;
				}

				if (value == true)
				{
					// /V is reset first so it stays /Off if no widget matches.
					fieldDictionary[PdfNames.V] = PdfNames.Off;

					for (int i = 0; i < Field.Widgets.Count; i++)
					{
						PdfCheckWidget tmp = Field.Widgets[i] as PdfCheckWidget;
						// Every widget of the field with the same export value is switched on, and
						// all the others are switched off. /V ends up holding the state of the
						// last widget that matched.
						if (tmp.ExportValue == ExportValue)
						{
							tmp.AppearanceState = PdfSyntaxHelper.UnescapeName(tmp.CheckedStateName);
							fieldDictionary[PdfNames.V] = new PdfCosName(tmp.AppearanceState);
						}
						else
						{
							tmp.AppearanceState = "/Off";
						}
					}
				}
				else
				{
					for (int i = 0; i < Field.Widgets.Count; i++)
					{
						PdfCheckWidget tmp = Field.Widgets[i] as PdfCheckWidget;
						if (tmp.ExportValue == ExportValue)
						{
							// /V is cleared only while it still points at this widget's state, so
							// a /V held by another widget survives.
							if (fieldDictionary.GetStringValue("/V", "") == tmp.AppearanceState)
							{
								fieldDictionary[PdfNames.V] = PdfNames.Off;
							}
							
							// Unchecking touches only widgets that share this export value;
							// widgets with other values keep their state.
							tmp.AppearanceState = "/Off";
						}
					}
				}
			}
		}
		/// <summary>
		/// Gets or sets normal appearance of the check widget when check widget is checked.
		/// </summary>
		public PdfAnnotationAppearance CheckedStateNormalAppearance
		{
			get
			{
				// The checked normal appearance is kept in the inherited appearance field, which
				// LoadAppearance and CreateAppearanceStream also use.
				return appearance;
			}
			set
			{
				// Assigning the same instance again does not rewrite /AP. Assigning null removes
				// the entry under the checked state name.
				if (appearance != value)
				{
					appearance = value;
					UpdateAppearance("/N", CheckedStateName, appearance);
				}
			}
		}
		/// <summary>
		/// Gets or sets normal appearance of the check widget when check widget is not checked.
		/// </summary>
		public PdfAnnotationAppearance UncheckedStateNormalAppearance
		{
			get
			{
				return _uncheckedAppearance;
			}
			set
			{
				if (_uncheckedAppearance != value)
				{
					_uncheckedAppearance = value;
					// The unchecked states always use the fixed /Off name, so they are unaffected
					// by changes to the export value or option.
					UpdateAppearance("/N", "/Off", _uncheckedAppearance);
				}
			}
		}
		/// <summary>
		/// Gets or sets rollover appearance of the check widget when check widget is checked.
		/// </summary>
		public PdfAnnotationAppearance CheckedStateRolloverAppearance
		{
			get
			{
				return _checkedRolloverAppearance;
			}
			set
			{
				if (_checkedRolloverAppearance != value)
				{
					_checkedRolloverAppearance = value;
					UpdateAppearance("/R", CheckedStateName, _checkedRolloverAppearance);
				}
			}
		}
		/// <summary>
		/// Gets or sets rollover appearance of the check widget when check widget is not checked.
		/// </summary>
		public PdfAnnotationAppearance UncheckedStateRolloverAppearance
		{
			get
			{
				return _uncheckedRolloverAppearance;
			}
			set
			{
				if (_uncheckedRolloverAppearance != value)
				{
					_uncheckedRolloverAppearance = value;
					UpdateAppearance("/R", "/Off", _uncheckedRolloverAppearance);
				}
			}
		}
		/// <summary>
		/// Gets or sets down appearance of the check widget when check widget is checked.
		/// </summary>
		public PdfAnnotationAppearance CheckedStateDownAppearance
		{
			get
			{
				return _checkedDownAppearance;
			}
			set
			{
				if (_checkedDownAppearance != value)
				{
					_checkedDownAppearance = value;
					UpdateAppearance("/D", CheckedStateName, _checkedDownAppearance);
				}
			}
		}
		/// <summary>
		/// Gets or sets down appearance of the check widget when check widget is not checked.
		/// </summary>
		public PdfAnnotationAppearance UncheckedStateDownAppearance
		{
			get
			{
				return _uncheckedDownAppearance;
			}
			set
			{
				if (_uncheckedDownAppearance != value)
				{
					_uncheckedDownAppearance = value;
					UpdateAppearance("/D", "/Off", _uncheckedDownAppearance);
				}
			}
		}

		/// <summary>
		/// Writes an appearance stream into /AP under the given key and state name, or removes that
		/// entry when the appearance is null.
		/// </summary>
		private void UpdateAppearance(string key, string stateName, PdfAnnotationAppearance appearanceGenerator)
		{
			// The state name is decoded and then encoded the same way as CheckedStateName, so a name
			// that CheckedStateName has already encoded ends up encoded only once.
			stateName = stateName.Substring(1);
			stateName = PdfSyntaxHelper.EscapeName(PdfSyntaxHelper.UnescapeName(stateName));
			stateName = "/" + stateName;

			// /AP and the per-key dictionary are created only when needed.
			if (appearanceGenerator != null)
			{
				PdfCosDictionary appearanceDictionary = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
				if (appearanceDictionary == null)
				{
					appearanceDictionary = new PdfCosDictionary();
					AnnotationDictionary[PdfNames.AP] = appearanceDictionary;
				}

				PdfCosDictionary appearanceStatesDictionary = appearanceDictionary[key] as PdfCosDictionary;
				if (appearanceStatesDictionary == null)
				{
					appearanceStatesDictionary = new PdfCosDictionary();
					appearanceDictionary[key] = appearanceStatesDictionary;
				}

				// The dictionary stores the appearance's stream container, not the appearance
				// object, so later drawing into that appearance reaches the document.
				appearanceStatesDictionary[stateName] = appearanceGenerator.ContentStreamContainer;
			}
			else
			{
				PdfCosDictionary appearanceDictionary = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
				if (appearanceDictionary != null)
				{
					PdfCosDictionary appearanceStatesDictionary = appearanceDictionary[key] as PdfCosDictionary;
					if (appearanceStatesDictionary != null)
					{
						// A key dictionary left empty is removed, but /AP itself is kept even when
						// nothing remains in it.
						appearanceStatesDictionary.RemoveKey(stateName);
						if (appearanceStatesDictionary.Count == 0)
						{
							appearanceDictionary.RemoveKey(key);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Finds appearances in the annotation dictionary.
		/// </summary>
		internal override void LoadAppearance()
		{
			// Loads appearances for the /N, /R and /D dictionaries in turn. /Off fills the
			// unchecked slot, and any other key fills the checked slot, the last such key winning.
			// Entries that are not streams are skipped.
			PdfCosDictionary appearanceDictionary = AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
			if (appearanceDictionary != null)
			{
				PdfCosDictionary normalDictionary = appearanceDictionary[PdfNames.N] as PdfCosDictionary;
				if (normalDictionary != null)
				{
					string[] keys = normalDictionary.Keys;
					foreach (string key in keys)
					{
						if (key == "/Off")
						{
							PdfCosStream appearanceStream = normalDictionary[key] as PdfCosStream;
							if (appearanceStream != null)
							{
								_uncheckedAppearance = new PdfAnnotationAppearance(appearanceStream);
								// Clears the modified flag on the loaded container, so loading
								// alone does not mark it as changed.
								_uncheckedAppearance.ContentStreamContainer.IsModified = false;
							}
						}
						else
						{
							PdfCosStream appearanceStream = normalDictionary[key] as PdfCosStream;
							if (appearanceStream != null)
							{
								appearance = new PdfAnnotationAppearance(appearanceStream);
								appearance.ContentStreamContainer.IsModified = false;
							}
						}
					}
				}

				PdfCosDictionary rolloverDictionary = appearanceDictionary[PdfNames.R] as PdfCosDictionary;
				if (rolloverDictionary != null)
				{
					string[] keys = rolloverDictionary.Keys;
					foreach (string key in keys)
					{
						if (key == "/Off")
						{
							PdfCosStream appearanceStream = rolloverDictionary[key] as PdfCosStream;
							if (appearanceStream != null)
							{
								_uncheckedRolloverAppearance = new PdfAnnotationAppearance(appearanceStream);
								_uncheckedRolloverAppearance.ContentStreamContainer.IsModified = false;
							}
						}
						else
						{
							PdfCosStream appearanceStream = rolloverDictionary[key] as PdfCosStream;
							if (appearanceStream != null)
							{
								_checkedRolloverAppearance = new PdfAnnotationAppearance(appearanceStream);
								_checkedRolloverAppearance.ContentStreamContainer.IsModified = false;
							}
						}
					}
				}

				PdfCosDictionary downDictionary = appearanceDictionary[PdfNames.D] as PdfCosDictionary;
				if (downDictionary != null)
				{
					string[] keys = downDictionary.Keys;
					foreach (string key in keys)
					{
						if (key == "/Off")
						{
							PdfCosStream appearanceStream = downDictionary[key] as PdfCosStream;
							if (appearanceStream != null)
							{
								_uncheckedDownAppearance = new PdfAnnotationAppearance(appearanceStream);
								_uncheckedDownAppearance.ContentStreamContainer.IsModified = false;
							}
						}
						else
						{
							PdfCosStream appearanceStream = downDictionary[key] as PdfCosStream;
							if (appearanceStream != null)
							{
								_checkedDownAppearance = new PdfAnnotationAppearance(appearanceStream);
								_checkedDownAppearance.ContentStreamContainer.IsModified = false;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Creates the default checked and unchecked normal appearances of the widget.
		/// </summary>
		internal override void CreateAppearanceStream()
		{
			// Nothing is drawn when the widget rectangle reports the IsEmpty condition.
			if (StandardRectangle.IsEmpty)
			{
				return;
			}

			PdfStandardRectangle widgetRectangle = StandardRectangle;
			int rotation = Rotation;

			double width = widgetRectangle.Width;
			double height = widgetRectangle.Height;

			// Sideways rotations swap the form's size. Example: a 20 by 10 rectangle rotated 90
			// gives a form 10 wide and 20 high.
			if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
			{
				double tmp = width;
				width = height;
				height = tmp;
			}

			// Assigning the property registers the new stream under /AP /N with the checked state
			// name before anything is drawn into it.
			CheckedStateNormalAppearance = new PdfAnnotationAppearance(width, height);
			CheckedStateNormalAppearance.Graphics.Clear();
			// The same matrix array is shared by both normal appearances.
			PdfCosArray matrix = GetFlipTransformMatrix();
			this.appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
			// The checked appearance is drawn with the style glyph; the unchecked one gets only
			// background and border.
			UpdateAppearance(this.appearance, "/N", true);

			UncheckedStateNormalAppearance = new PdfAnnotationAppearance(width, height);
			UncheckedStateNormalAppearance.Graphics.Clear();
			this._uncheckedAppearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
			UpdateAppearance(this._uncheckedAppearance, "/N", false);
		}

		/// <summary>
		/// Draws background and border, then the style glyph when checkSettings is true, and
		/// finalizes the content. The border is drawn pressed only for key /D;
		/// CreateAppearanceStream always passes /N.
		/// </summary>
		private void UpdateAppearance(PdfAnnotationAppearance appearance, string key, bool checkSettings)
		{
			DrawBackground(appearance);
			// DrawBorder returns four insets, which UpdateImage uses to keep the glyph inside the
			// border.
			double[] widgetRect = DrawBorder(appearance, key == "/D");
			if (checkSettings)
			{
				UpdateImage(appearance, widgetRect);
			}

			// Runs last, after all drawing into the stream is done.
			appearance.Graphics.CompressAndClose();
		}

		private void UpdateImage(PdfAnnotationAppearance appearance, double[] widgetRect)
		{
			// The glyph box is inset by the border insets plus 2 units on every side. Example: a
			// 20 by 20 form with insets {1,1,1,1} gives the values 3, 3, 17, 17.
			PdfStandardRectangle checkRect = new PdfStandardRectangle(widgetRect[0] + 2, widgetRect[1] + 2, appearance.Width - widgetRect[2] - 2, appearance.Height - widgetRect[3] - 2);

			PdfColor tickColor = TextColor;
			// With no text color nothing is drawn, so the checked state looks the same as the
			// unchecked one.
			if (tickColor != null)
			{
				// The color components are written into the shared buffer. The returned count
				// tells the fill and stroke operators how many of them to use.
				int stateCount = tickColor.WriteComponents(doubleBuffer, 0);
				ContentStreamWriter.SetFillColorSpace(appearance.Graphics.ContentStream.InternalStream, tickColor.ColorSpace.Name);
				ContentStreamWriter.SetFillColor(appearance.Graphics.ContentStream.InternalStream, tickColor.ColorSpace, doubleBuffer, 0, stateCount);
				ContentStreamWriter.SetStrokeColorSpace(appearance.Graphics.ContentStream.InternalStream, tickColor.ColorSpace.Name);
				ContentStreamWriter.SetStrokeColor(appearance.Graphics.ContentStream.InternalStream, tickColor.ColorSpace, doubleBuffer, 0, stateCount);

				// An Unknown style sets the colors but draws no shape.
				switch (CheckStyle)
				{
					case PdfCheckStyle.Check:
						// Moves the origin to the top-left of the glyph box and scales it by the
						// box size over fixed divisors. The offset from the path data is then
						// applied and y is flipped, because the fixed path below is written in a
						// y-down space.
						ContentStreamWriter.ConcatenateMatrix(appearance.Graphics.ContentStream.InternalStream, 1, 0, 0, 1, checkRect.LLX, checkRect.URY);
						ContentStreamWriter.ConcatenateMatrix(appearance.Graphics.ContentStream.InternalStream, checkRect.Width / 11.83, 0, 0, checkRect.Height / 11.426, 0, 0);
						ContentStreamWriter.ConcatenateMatrix(appearance.Graphics.ContentStream.InternalStream, 1, 0, 0, 1, -1.3007813, 1.4000387);
						ContentStreamWriter.ConcatenateMatrix(appearance.Graphics.ContentStream.InternalStream, 1, 0, 0, -1, 0, 0);

						string checkSequence = "12.867188 1.4000387 m 13.130859 1.85707 l 11.414063 3.0699606 9.8232422 4.6051168 8.3583984 6.4625387 c 6.8935547 8.3199606 5.8359375 10.139297 5.1855469 11.920547 c 4.7988281 12.175429 l 4.4648438 12.392226 4.1777344 12.609023 3.9375 12.82582 c 3.8964844 12.614882 3.7822266 12.275039 3.5947266 11.806289 c 3.3925781 11.305312 l 2.953125 10.221328 2.5825195 9.4640036 2.2807617 9.0333395 c 1.9790039 8.6026754 1.6523438 8.3697653 1.3007813 8.334609 c 1.7753906 7.9010153 2.1884766 7.6842184 2.5400391 7.6842184 c 3.0263672 7.6842184 3.5595703 8.3375387 4.1396484 9.6441793 c 4.4560547 10.347304 l 5.4931641 8.4898825 6.7456055 6.778945 8.2133789 5.2144918 c 9.6811523 3.6500387 11.232422 2.3785543 12.867188 1.4000387 c f ";
						PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, checkSequence);

						break;
					case PdfCheckStyle.Circle:
						ContentStreamWriter.DrawEllipse(appearance.Graphics.ContentStream.InternalStream, checkRect.LLX, checkRect.LLY, checkRect.Width, checkRect.Height, 0);
						ContentStreamWriter.FillPath(appearance.Graphics.ContentStream.InternalStream);

						break;
					case PdfCheckStyle.Cross:
						// Cross is the only style that strokes: two diagonals, corner to corner,
						// with a width of 1.
						ContentStreamWriter.SetLineWidth(appearance.Graphics.ContentStream.InternalStream, 1);
						ContentStreamWriter.DrawLine(appearance.Graphics.ContentStream.InternalStream, checkRect.LLX, checkRect.LLY, checkRect.URX, checkRect.URY);
						ContentStreamWriter.DrawLine(appearance.Graphics.ContentStream.InternalStream, checkRect.LLX, checkRect.URY, checkRect.URX, checkRect.LLY);
						ContentStreamWriter.StrokePath(appearance.Graphics.ContentStream.InternalStream);

						break;
					case PdfCheckStyle.Diamond:
						// Starts at the middle of the left edge and runs through the top, right
						// and bottom midpoints before filling.
						ContentStreamWriter.MoveTo(appearance.Graphics.ContentStream.InternalStream, checkRect.LLX, checkRect.LLY + checkRect.Height / 2);
						ContentStreamWriter.LineTo(appearance.Graphics.ContentStream.InternalStream, checkRect.LLX + checkRect.Width / 2, checkRect.URY);
						ContentStreamWriter.LineTo(appearance.Graphics.ContentStream.InternalStream, checkRect.URX, checkRect.LLY + checkRect.Height / 2);
						ContentStreamWriter.LineTo(appearance.Graphics.ContentStream.InternalStream, checkRect.LLX + checkRect.Width / 2, checkRect.LLY);
						ContentStreamWriter.FillPath(appearance.Graphics.ContentStream.InternalStream);

						break;
					case PdfCheckStyle.Square:
						ContentStreamWriter.DrawRectangle(appearance.Graphics.ContentStream.InternalStream, checkRect.LLX, checkRect.LLY, checkRect.Width, checkRect.Height, 0);
						ContentStreamWriter.FillPath(appearance.Graphics.ContentStream.InternalStream);
						
						break;
					case PdfCheckStyle.Star:
						// Same transform sequence as Check, with the divisors and offset of the
						// star path.
						ContentStreamWriter.ConcatenateMatrix(appearance.Graphics.ContentStream.InternalStream, 1, 0, 0, 1, checkRect.LLX, checkRect.URY);
						ContentStreamWriter.ConcatenateMatrix(appearance.Graphics.ContentStream.InternalStream, checkRect.Width / 11.9, 0, 0, checkRect.Height / 11.324, 0, 0);
						ContentStreamWriter.ConcatenateMatrix(appearance.Graphics.ContentStream.InternalStream, 1, 0, 0, 1, -1.7688802, 3.052578);
						ContentStreamWriter.ConcatenateMatrix(appearance.Graphics.ContentStream.InternalStream, 1, 0, 0, -1, 0, 0);

						string starSequence = "7.71875 3.052578 m 9.1236982 7.3774481 l 13.66862 7.3774481 l 9.9954424 10.051928 l 11.400391 14.376797 l 7.71875 11.702318 l 4.0371094 14.376797 l 5.4420571 10.051928 l 1.7688802 7.3774481 l 6.3138022 7.3774481 l f";
						PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, starSequence);
						
						break;
				}
			}
		}
		/// <summary>
		/// Returns string suitable for a stream content.
		/// </summary>
		/// <param name="currentFont"></param>
		/// <param name="currentColor"></param>
		/// <returns></returns>
		internal override string BuildDefaultAppearance(PdfFont currentFont, PdfColor currentColor)
		{
			// When no font is given, the base string gets a font operator with size 0, which in a
			// PDF default appearance means auto size.
			string setParameters = base.BuildDefaultAppearance(currentFont, currentColor);
			if (currentFont == null)
			{
				setParameters = "/ZapfDingbats 0 Tf " + setParameters;
			}

			return setParameters;
		}
	}
}
