/*
 * Wraps one form field's dictionary and exposes its name, value, flags, JavaScript actions and
 * widgets. Subclasses set Type first, then assign or fill the dictionary and call LoadWidgets,
 * which wraps either the field's own dictionary or each of its /Kids as a widget of the matching
 * class. Assigning CosDictionary rebuilds the dotted full name from /T up the parent chain and
 * reloads actions from /AA. Renaming also takes the field out of its Form and adds it back under
 * the new name. Flags, names and values are read from and written to the dictionary directly,
 * while actions are also cached in fields.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    public class PdfField
    {
        internal PdfField(string name)
        {
            this.name = name;
            widgets = new PdfFieldWidgetCollection(this);
            type = PdfFieldType.Unknown;
			// This is a placeholder dictionary until a subclass assigns one. It bypasses the
			// CosDictionary setter, so no name is derived and no actions are loaded here.
			fieldDictionary = new Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer();
        }

		internal virtual void ImportFdfField(FdfField fdfField)
        {
            // long.MaxValue marks an absent entry. A full FieldFlags value replaces all three
            // flags and returns, so SetFieldFlags and ClearFieldFlags are then ignored.
            if (fdfField.FieldFlags != long.MaxValue)
            {
                ReadOnly = (fdfField.FieldFlags & 1) == 1;
                Required = (fdfField.FieldFlags & 2) == 2;
                Export = (fdfField.FieldFlags & 4) == 4;
                return;
            }

            // SetFieldFlags assigns the three flags and ClearFieldFlags is applied on top, so a
            // bit named in both ends up cleared: a set mask of 1 with a clear mask of 1 leaves
            // ReadOnly false.
            if (fdfField.SetFieldFlags != long.MaxValue)
            {
                ReadOnly = (fdfField.SetFieldFlags & 1) == 1;
                Required = (fdfField.SetFieldFlags & 2) == 2;
                Export = (fdfField.SetFieldFlags & 4) == 4;
            }

            if (fdfField.ClearFieldFlags != long.MaxValue)
            {
                // A set bit here clears the flag, and a clear bit leaves it: a mask of 5 gives
                // ReadOnly false and Export true (bit 3 is NoExport) and keeps Required.
                ReadOnly = ReadOnly && !((fdfField.ClearFieldFlags & 1) == 1);
                Required = Required && !((fdfField.ClearFieldFlags & 2) == 2);
                Export = Export || (fdfField.ClearFieldFlags & 4) == 4;
            }
        }

        internal virtual void ImportXfdfValue(XfdfFieldValue xfdfValue)
        {
            Value = xfdfValue.Value;
        }

        internal virtual void ImportXmlValues(string[] value)
        {
            Value = value[0];
        }

		internal PdfCosDictionary CosDictionary { 
			get {
				return fieldDictionary;
			}
			set {
				fieldDictionary = value;
 
				// Walks from this dictionary up /Parent, prefixing each /T with a dot. The first
				// node is always taken even without /T, while an ancestor without /T stops the
				// walk. A widget without /T under parents "b" then "a" gives "a.b"; with /T "c" it
				// gives "a.b.c".
				string fieldName = "";
				PdfCosDictionary currentNode = fieldDictionary;
				bool fieldExist = true;
				while (true)
				{
					string currentName = currentNode.GetStringValue("/T", "");

					if (currentName == "" && fieldExist == false)
					{//not a field
						break;
					}
					else
					{
						if (fieldName != "")
						{
							fieldName = currentName + "." + fieldName;
						}
						else
						{
							fieldName = currentName;
						}
					}

					PdfCosDictionary parentNode = currentNode[PdfNames.Parent] as PdfCosDictionary;
					fieldExist = false;
					if (parentNode == null)
					{
						break;
					}
					else
					{						
						currentNode = parentNode;
					}										
				}
				
				this.name = fieldName;

				// Actions found under /AA are cached into the action fields; events absent from
				// /AA leave their cached action unchanged.
				LoadActions();

			} 
		}
		
        internal PdfCosDictionary RootDictionary
        {
            get { return rootDictionary; }
            set { rootDictionary = value; }
        }
		
        internal List<PdfCosDictionary> FieldPath
        {
            get
            {
				// Builds the chain root-first, ending with this dictionary. Each ancestor is
				// inserted before its own parent is checked, so the topmost one is included, while
				// a dictionary with a /Fields array ends the walk and is left out. A field under
				// P1 under the root P2 yields [P2, P1, field].
				List<PdfCosDictionary> path = new List<PdfCosDictionary>();
 
				path.Add(fieldDictionary);
 
				PdfCosDictionary top = fieldDictionary;
 
				while (true)
				{
					PdfCosDictionary parentNode = top[PdfNames.Parent] as PdfCosDictionary;
					if (parentNode == null)
					{//stop process if found top node
						break;
					}
 
					top = parentNode;
 
					PdfCosArray fields = top[PdfNames.Fields] as PdfCosArray;
					if (fields != null)
					{
						break;
					}
 
					path.Insert(0, top);
				}
				
                return path;
             }
        }
        #region Flags
        internal int Flags
        {
            // A missing /Ff reads as 0, so every flag starts off; the flag setters below read,
            // modify and write back the whole value.
            get { return fieldDictionary.GetIntValue("/Ff", 0); }
            set { fieldDictionary[PdfNames.Ff] = new PdfCosNumber(value); }
        }
        #endregion

        internal bool UpdateInProgress { get { return updateInProgress; } set { updateInProgress = value; } }
        
        public PdfForm Form { get { return form; } internal set { form = value; } }
        public PdfFieldWidgetCollection Widgets { get { return widgets; } }
        public PdfFieldType Type { get { return type; } internal set { type = value; } }

        public string Name
        {
            get { return name; }
            set
            {
                // Validation runs before any change, so a bad name leaves the form and the
                // dictionary as they were.
                ValidateName( value);
                if (Form != null)
                {
                    // When the form already has a field under the new name, this field is passed
                    // to RemoveWithoutSync on the form and on every page's field list before the rename
                    // goes on.
                    if (Form.Fields[value] != null)
                    {
                        Form.Fields.RemoveWithoutSync(this);
                        for (int i = 0; i < Form.Document.Pages.Count; i++)
                        {
                            Form.Document.Pages[i].Fields.RemoveWithoutSync(this);
                        }
                    }

                    // The form drops the field before /T changes and adds it again after the new
                    // /T is written.
                    Form.RemoveFieldDictionary(this);
                }
                CosDictionary[PdfNames.T] = new PdfCosString(value);
                // This runs only after /T holds the new value.
                rootDictionary=Mivoza.Pdf.Pcl.FormFieldHelper.BuildParentHierarchy(fieldDictionary);
                
				if (Form != null)
                {
                   // name is assigned only after this call, so Name still returns the old name
                   // during it, and the new one is passed explicitly.
                   Form.AddOrMergeField(this, value);
                }
                name = value;
            }
        }

        public object Value { get { return GetFieldValue(); } set { SetFieldValue(value); } }
        public object DefaultValue { get { return GetFieldDefaultValue(); } set { SetFieldDefaultValue(value); } }

        public virtual string AlternateName
        {
            get { return fieldDictionary.GetStringValue("/TU", null); }
            set
            {
                // Nothing is written when the text is unchanged; null assigns null to /TU.
                if (value != AlternateName)
                {
                    if (value != null)
                    {
                        fieldDictionary[PdfNames.TU] = new PdfCosString(value);
                    }
                    else
                    {
                        fieldDictionary[PdfNames.TU] = null;
                    }
                }
            }
        }

        public string MappingName
        {
            get { return fieldDictionary.GetStringValue("/TM", null); }
            set
            {
                if (value != MappingName)
                {
                    if (value != null)
                    {
                        fieldDictionary[PdfNames.TM] = new PdfCosString(value);
                    }
                    else
                    {
                        fieldDictionary[PdfNames.TM] = null;
                    }
                }
            }
        }

        public bool ReadOnly
        {
            get
            {
                int ff = Flags;
                return (ff & (int)PdfFieldFlags.ReadOnly) == (int)PdfFieldFlags.ReadOnly;
            }
            set
            {
                int ff = Flags;
                if (value)
                {
                    ff |= (int)PdfFieldFlags.ReadOnly;
                }
                else
                {
                    ff &= ~((int)PdfFieldFlags.ReadOnly);
                }
                Flags = ff;
            }
        }

        public bool Required
        {
            get
            {
                int ff = Flags;
                return (ff & (int)PdfFieldFlags.Required) == (int)PdfFieldFlags.Required;
            }
            set
            {
                int ff = Flags;
                if (value)
                {
                    ff |= (int)PdfFieldFlags.Required;
                }
                else
                {
                    ff &= ~((int)PdfFieldFlags.Required);
                }
                Flags = ff;
            }
        }

        public bool Export
        {
            get
            {
                int ff = Flags;
                // Export is the inverse of the NoExport bit: when the bit is set, Export is false.
                return !((ff & (int)PdfFieldFlags.NoExport) == (int)PdfFieldFlags.NoExport);
            }
            set
            {
                int ff = Flags;
                if (value)
                {
                    ff &= ~((int)PdfFieldFlags.NoExport);
                }
                else
                {
                    ff |= (int)PdfFieldFlags.NoExport;
                }
                Flags = ff;
            }
        }

        /// <summary>
        /// Each action setter caches the action and writes it into /AA under its event key through
        /// SetAdditionalAction.
        /// </summary>
        public PdfJavaScriptAction KeyPressAction { get { return keyPressAction; } set { keyPressAction = value; SetAdditionalAction( "/K", keyPressAction); } }
        public PdfJavaScriptAction FormatAction { get { return formatAction; } set { formatAction = value; SetAdditionalAction( "/F", formatAction); } }
        public PdfJavaScriptAction ValidateAction { get { return validateAction; } set { validateAction = value; SetAdditionalAction( "/V", validateAction); } }
        public PdfJavaScriptAction CalculateAction { get { return calculateAction; } set { calculateAction = value; SetAdditionalAction( "/C", calculateAction); } }

        protected virtual object GetFieldValue()
        {
            // The base value is /V read as a string, or "" when missing; the check-box subclass
            // replaces this with a widget-based value.
            return fieldDictionary.GetStringValue("/V", "");
        }

        protected virtual void SetFieldValue(object value)
        {
            if (value != Value)
            {
                // null is stored as an empty string, and any other value as its ToString text.
                string sv = (value != null) ? value.ToString() : "";
                fieldDictionary[PdfNames.V] = new PdfCosString(sv);
            }
        }

        protected virtual object GetFieldDefaultValue()
        {
            return fieldDictionary.GetStringValue("/DV", "");
        }

        protected virtual void SetFieldDefaultValue(object value)
        {
            // This compares against DefaultValue, so assigning the current default is a no-op.
            if (value != DefaultValue)
            {
                string sv = (value != null) ? value.ToString() : "";
                fieldDictionary[PdfNames.DV] = new PdfCosString(sv);
            }
        }

        protected internal virtual void CreateAppearance()
        {
        }

		internal void SeparateWidget()
        {
            // Only a dictionary that is itself a widget is split. The widget's position in its
            // page's annotation list is found first, because after the split the same slot in
            // /Annots must point at the new dictionary.
            if (fieldDictionary.GetStringValue("/Subtype", "") == "/Widget")
            {
                int fieldIndex = -1;

                if (widgets[0].Page != null && widgets[0].Page.Annotations != null)
                {
                    fieldIndex = widgets[0].Page.Annotations.IndexOf(widgets[0]);
                }

                PdfCosDictionary newField = Mivoza.Pdf.Pcl.FormFieldHelper.SeparateWidget(fieldDictionary);
                // A null result leaves both the widget and the page unchanged.
                if (newField != null)
                {
                    widgets[0].AnnotationDictionary = newField;
                    // fieldIndex stays -1 when the widget has no page or annotation list, so only
                    // the widget's dictionary is replaced.
                    if (fieldIndex != -1)
                    {
                        PdfCosArray annotations = widgets[0].Page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
                        annotations[fieldIndex] = newField;
                    }
                }
            }
        }

        internal void ValidateName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new System.ArgumentNullException("name", "Name cannot be null or empty.");
            }

            // Every dot-separated part must contain a non-whitespace character: "a.b" passes,
            // while "a..b", ".a" and "a. .b" throw.
            string[] nameParts = name.Split('.');
            foreach (string namePart in nameParts)
            {
                if (namePart.Trim() == "")
                {
                    throw new System.ArgumentException("Invalid field name \"" + name + "\". Empty string is not allowed between dots (.)", "name");
                }
            }
        }

		internal void LoadWidgets()
        {
            // A dictionary that is itself a widget yields one widget wrapping it; otherwise each
            // /Kids entry becomes one widget. Widgets are appended, and CreateWidget picks the
            // class from Type, so Type must already be set.
            string subtype =fieldDictionary.GetStringValue("/Subtype", "");
            if ( subtype== "/Widget")
            {
                PdfFieldWidget widget =CreateWidget(fieldDictionary);
                widgets.Add(widget);
            }
            else
            {
                PdfCosArray kids = fieldDictionary[PdfNames.Kids] as PdfCosArray;
                if (kids != null)
                {
                    for (int i = 0; i < kids.Length; i++)
                    {
                        PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                        PdfFieldWidget widget =CreateWidget(kid);
                        widgets.Add(widget);
                    }
                }
            }
        }


        private PdfFieldWidget CreateWidget(PdfCosDictionary widgetDictionary)
        {
            PdfFieldWidget widget = null;
            // A type with no case here yields null.
            switch (type)
            {
                case PdfFieldType.TextBox:
                    widget = new PdfTextBoxWidget(widgetDictionary);
                    break;
                case PdfFieldType.PushButton:
                    widget = new PdfPushButtonWidget(widgetDictionary);
                    break;
                case PdfFieldType.CheckBox:
                    widget = new PdfCheckBoxWidget(widgetDictionary);
                    break;
                case PdfFieldType.RadioButton:
                    widget = new PdfRadioButtonWidget(widgetDictionary);
                    break;
                case PdfFieldType.ComboBox:
                    widget = new PdfComboBoxWidget(widgetDictionary);
                    break;
                case PdfFieldType.ListBox:
                    widget = new PdfListBoxWidget(widgetDictionary);
                    break;
                case PdfFieldType.Signature:
                    widget = new PdfSignatureWidget(widgetDictionary);
                    break;
                case PdfFieldType.Unknown:
                    widget = new PdfFieldWidget(widgetDictionary);
                    break;
            }

            return widget;
        }

        private void LoadActions()
        {
            // Each of /C, /F, /V and /K that is present as a dictionary becomes a JavaScript
            // action in its matching field.
            PdfCosDictionary databaseUri = CosDictionary[PdfNames.AA] as PdfCosDictionary;
            if (databaseUri != null)
            {
                PdfCosDictionary calculateDictionary = databaseUri[PdfNames.C] as PdfCosDictionary;
                if (calculateDictionary != null)
                {
                    calculateAction = new PdfJavaScriptAction(calculateDictionary);
                }

                PdfCosDictionary formatDictionary = databaseUri[PdfNames.F] as PdfCosDictionary;
                if (formatDictionary != null)
                {
                    formatAction = new PdfJavaScriptAction(formatDictionary);
                }

                PdfCosDictionary validateDictionary = databaseUri[PdfNames.V] as PdfCosDictionary;
                if (validateDictionary != null)
                {
                    validateAction = new PdfJavaScriptAction(validateDictionary);
                }

                PdfCosDictionary keyPressDictionary = databaseUri[PdfNames.K] as PdfCosDictionary;
                if (keyPressDictionary != null)
                {
                    keyPressAction = new PdfJavaScriptAction(keyPressDictionary);
                }
            }
        }

        private void SetAdditionalAction(string event_type, PdfAction activity)
        {
            if (activity != null)
            {
                PdfCosDictionary activityDatabaseUri = CosDictionary[PdfNames.AA] as PdfCosDictionary;
                if (activityDatabaseUri == null)
                {
                    activityDatabaseUri = new PdfCosDictionary();
                    CosDictionary[PdfNames.AA] = activityDatabaseUri;
                }

                activityDatabaseUri[event_type] = activity.CosAction;
            }
            else
            {
                // With a null action the event key is cleared, and /AA itself is removed once it
                // has no entries left.
                PdfCosDictionary activityDatabaseUri = CosDictionary[PdfNames.AA] as PdfCosDictionary;
                if (activityDatabaseUri != null)
                {
                    activityDatabaseUri[event_type] = null;

                    if (activityDatabaseUri.Count == 0)
                    {
                        CosDictionary[PdfNames.AA] = null;
                    }
                }
            }
        }

        /// <summary>
        /// This is the field's own dictionary, which the name, flag, value and action members read
        /// and write.
        /// </summary>
        private PdfCosDictionary fieldDictionary;
        /// <summary>
        /// Constructors and renames set this from BuildParentHierarchy.
        /// </summary>
        private PdfCosDictionary rootDictionary;

        private PdfFieldWidgetCollection widgets;
        private PdfFieldType type;
        protected string name;
        protected object value;
        protected object defaultValue;

        private PdfJavaScriptAction keyPressAction;
        private PdfJavaScriptAction formatAction;
        private PdfJavaScriptAction validateAction;
        private PdfJavaScriptAction calculateAction;
		
		private PdfForm form;
		
		protected bool updateInProgress;
    }
}
