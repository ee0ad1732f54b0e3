/*
 * Describes one value of a node for display and editing: the current Value plus presentation
 * settings such as control template, image, true/false texts, unit, range, decimal places and enum
 * descriptions. Values enter either from storage through the ISerializable constructor, which
 * accepts two stored layouts, or from a node through the NodeValueInfo constructor and Init, which
 * read the node's property and fill gaps with defaults. SetDescription condenses the settings into
 * UnitDescription, SetTemplateToControl pushes them onto a theme control, and UpdateValue writes
 * edits back through Host and reloads the stored settings. ValueDataConverter shows a subset of
 * these settings in a property grid, chosen by the Controls string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelviLix.Helpers;
using MelviLix.ValueTypes;
using MelviLix.NameSpace;
using MelviLix.References;
using MelviLix.Plugin;
using MelviLix.Interfaces;
using System.ComponentModel;
using System.Globalization;
using System.Web.Script.Serialization;

namespace MelviLix.Data
{
    /// <summary>
    /// Property Classen für Property Control Template
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ValueDataConverter))        ]
    public class ValueData : NodeValueInfo, ISerializable
    {
        #region Constructor

        /// <summary>
        /// Node instance read by GetValue and written by SetValue. Neither this nor Host is
        /// serialized, so after loading from storage both stay null until Init supplies them.
        /// </summary>
        [NonSerialized()]
        [ScriptIgnore]
        private NodeBase mObject;
        /// <summary>
        /// Required by UpdateValue, which both writes through it and rereads the stored settings
        /// from it.
        /// </summary>
        [NonSerialized()]
        [ScriptIgnore]
        public NodeHost Host;

        /// <summary>
        /// The initializer runs in every constructor, the deserialization one included, so the list
        /// is not null after construction; GetObjectData does not write it.
        /// </summary>
        public List<MelviLix.References.ReferenceInfoUsagesWrapper> References = new List<MelviLix.References.ReferenceInfoUsagesWrapper>();
        /// <summary>
        /// Default Konstruktor
        /// </summary>
        public ValueData()
        {
            Initialize();
        }

/// <summary>
/// mTemplateTransfer is set only when stored data holds the template as a plain string; Init later
/// hands that string to Template.Init for the Boolean, Double and Integer controls.
/// </summary>
string mTemplateTransfer, mImageTransfer;

/// <summary>
/// Gives every setting a non-null default. DecimalPlaces starts at 1, which SetDescription treats
/// as unset, and MinValue and MaxValue of 0 mean no range.
/// </summary>
void Initialize()
{
Template = new ValueTemplateReference();
Image = new ImageReference();
TextTrue = "";
TextFalse = "";
Unit = "";
MinValue = 0;
MaxValue = 0;
DecimalPlaces = 1;
Descriptions = new List<EnumItem>();
}

        #region Serialization

        /// <summary>
        /// Deserialisierung
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public ValueData(SerializationInfo info, StreamingContext context)
        {
            // A throw from any read is caught, leaving the defaults from Initialize in every
            // setting not yet assigned.
            try
            {
                Initialize();

                // These four key strings must match GetObjectData exactly; a missing key makes
                // GetValue throw, which ends the read with defaults for the rest.
                Name = (string)info.GetValue("NodeValueInfo+<Name>k__BackingField", typeof(string));
                Type = (string)info.GetValue("NodeValueInfo+<ValueType>k__BackingField", typeof(string));
                Value = info.GetValue("<Value>k__BackingField", typeof(object));
                LastChange = (DateTime)info.GetValue("<LastChange>k__BackingField", typeof(DateTime));
                // Two stored layouts are accepted: this branch reads Template and Icon as
                // reference objects, the next one reads both as strings.
                if (SerCheck.HasValue(info, "Template", typeof(ValueTemplateReference)))
                {
                    Template = (ValueTemplateReference)info.GetValue("Template", typeof(ValueTemplateReference));
                    Image = (ImageReference)info.GetValue("Icon", typeof(ImageReference));
                    TextTrue = (string)info.GetValue("TextTrue", typeof(string));
                    TextFalse = (string)info.GetValue("TextFalse", typeof(string));
                    Unit = (string)info.GetValue("Unit", typeof(string));
                    MinValue = (double)info.GetValue("MinValue", typeof(double));
                    MaxValue = (double)info.GetValue("MaxValue", typeof(double));
                    DecimalPlaces = (int)info.GetValue("DecimalPlaces", typeof(int));
                }
                else if (SerCheck.HasValue(info, "Template", typeof(string)))
                {
                    // The template string is only kept here; Init resolves it later against the
                    // owning value.
                    mTemplateTransfer = (string)info.GetValue("Template", typeof(string));
                string icon = (string)info.GetValue("Icon", typeof(string));

                    // A file name becomes a path under the images folder, e.g. icon "lamp.png"
                    // gives ObjectName General\Files\Images\lamp.png; an empty name keeps the
                    // blank ImageReference from Initialize.
                    if (!string.IsNullOrEmpty(icon)) {
                        Image = new ImageReference();
                      Image.ObjectName = @"General\Files\Images\" + icon;
                      }
                TextTrue = (string)info.GetValue("TextTrue", typeof(string));
                    TextFalse = (string)info.GetValue("TextFalse", typeof(string));
                    Unit = (string)info.GetValue("Unit", typeof(string));
                    MinValue = (double)info.GetValue("MinValue", typeof(double));
                    MaxValue = (double)info.GetValue("MaxValue", typeof(double));
                    DecimalPlaces = (int)info.GetValue("DecimalPlaces", typeof(int));
            
                }


                // Each of the following keys is optional and read only when present, so their
                // absence leaves the defaults.
                if (SerCheck.HasValue(info, "Controls", typeof(string)))
                {
                    Controls = (string)info.GetValue("Controls", typeof(string));
                }

                if (SerCheck.HasValue(info, "UnitDescription", typeof(string)))
                {
                    UnitDescription = (string)info.GetValue("UnitDescription", typeof(string));
                }

                if (SerCheck.HasValue(info, "IsSettable", typeof(bool)))
                {
                    IsSettable = (bool)info.GetValue("IsSettable", typeof(bool));
                }

                if (SerCheck.HasValue(info, "Descriptions", typeof(List<string>)))
                {
                    // A plain string list becomes EnumItems numbered by position, e.g.
                    // ["Off","On"] gives items (0,"Off") and (1,"On").
                    List<string> list = (List<string>)info.GetValue("Descriptions", typeof(List<string>));
                    Descriptions = new List<EnumItem>();
                    int i = 0;
                    foreach (string s in list)
                    {
                        Descriptions.Add(new EnumItem(i, s));
                        i++;
                    }
                }

                // When SerCheck.HasValue reports the list under the EnumItem type, it is taken as
                // stored and replaces any list built above.
                if (SerCheck.HasValue(info, "Descriptions", typeof(List<EnumItem>)))
                {
               
                    Descriptions = (List<EnumItem>)info.GetValue("Descriptions", typeof(List<EnumItem>));
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Serialisierung
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the object layout only: Template and Image go out as reference objects, Image
            // under the key "Icon", so a reload takes the first branch of the reader.
            info.AddValue("NodeValueInfo+<Name>k__BackingField", Name);
            info.AddValue("NodeValueInfo+<ValueType>k__BackingField", Type);
            info.AddValue("<Value>k__BackingField", Value);
            info.AddValue("<LastChange>k__BackingField", LastChange);

            {
                info.AddValue("Template", Template);
                info.AddValue("Icon", Image);
                info.AddValue("TextTrue", TextTrue);
                info.AddValue("TextFalse", TextFalse);
                info.AddValue("Unit", Unit);
                info.AddValue("MinValue", MinValue);
                info.AddValue("MaxValue", MaxValue);
                info.AddValue("DecimalPlaces", DecimalPlaces);
            }
            info.AddValue("Controls", Controls);
            info.AddValue("UnitDescription", UnitDescription);
            info.AddValue("IsSettable", IsSettable);
            info.AddValue("Descriptions", Descriptions);
        }

        #endregion

        /// <summary>
        /// Builds the value from a node's metadata and instance. It does not call Initialize, so
        /// settings such as Template and Image are whatever Init(nsi) leaves. Value comes from
        /// DefaultValue when one is set, otherwise from the node through getterFunc.
        /// </summary>
        public ValueData(NodeValueInfo nsi, NodeBase nodeObject)
        {
            Init(nsi);
            mObject = nodeObject;
            References = new List<ReferenceInfoUsagesWrapper>();
            try
            {
                mObject = nodeObject;

                if (this.DefaultValue != null)
                {
                    Value = this.DefaultValue;
                }
                else if (nodeObject != null)
                {
                    Value = getterFunc(nodeObject);
                    if (Value == null)
                    {
                        // A null read is replaced by a usable value: "" for strings, the "en"
                        // culture for CultureInfo, otherwise a new instance of any non-abstract
                        // type. A type without a parameterless constructor throws, and the catch
                        // leaves Value null.
                        if (PropertyInfo.PropertyType == typeof(string))
                        {
                            Value = "";
                        }
                        else if (PropertyInfo.PropertyType == typeof(System.Globalization.CultureInfo))
                        {
                            Value = new CultureInfo("en");
                        }
                        else if (PropertyInfo.PropertyType.IsAbstract == false)
                        {
                            Value = Activator.CreateInstance(PropertyInfo.PropertyType);
                        }
                    }
                }
                // LastChange is stamped with the local time only if nothing set it yet.
                if (LastChange == DateTime.MinValue)
                {
                    LastChange = DateTime.Now;
                }
            }
            catch (Exception ex)
            {                   
            }
        }

        /// <summary>
        /// Attaches the value to its host and node, refilling all settings from source when Value
        /// is still null. For Boolean, Double and Integer controls the template is bound from the
        /// stored string if one was loaded, otherwise from source.ControlTemplate.
        /// </summary>
        public void Init(NodeValueInfo source, NodeHost host, NodeBase nodeObject)
        {
            Init(source);
            mObject = nodeObject;
            Host = host;

            if (Value == null)
            {
                SetDefaultSettings(source);
            }

            if ((Controls == "NORSAVANTheme.Controls.Boolean, NORSAVANTheme")
                || (Controls == "NORSAVANTheme.Controls.Double, NORSAVANTheme")
                || (Controls == "NORSAVANTheme.Controls.Integer, NORSAVANTheme"))
            {
                if (!string.IsNullOrEmpty(mTemplateTransfer))
                {
                    Template.Init(this, mTemplateTransfer);
                }
                else
                {
                    // Covers the case where no template exists yet, such as after the node
                    // constructor, which skips Initialize.
                    if (Template == null)
                    {
                        Template = new ValueTemplateReference();
                    }
                    Template.Init(this, source.ControlTemplate);
                }
            }
            else if (Controls == "NORSAVANTheme.Controls.Mode, NORSAVANTheme")
            {
                // Mode controls take their enum texts from the current NORSAVANEnum value, which
                // replaces any Descriptions that were loaded.
                NORSAVANEnum be;
                if ((be = Value as NORSAVANEnum) != null)
                {
                    Descriptions = be.StatusValues;
                }
            }
            // Runs after the template is bound because it reads Template.ReferencedHost; the
            // ObjectName step that follows makes later string checks see "" rather than null.
            SetDescription();
            if (Image != null && Image.ObjectName == null)
            {
                Image.ObjectName = "";
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Computed by SetDescription and stored under its own key, e.g. "kW [0,100] (.2)".
        /// </summary>
        public string UnitDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Overwritten from the template control's ButtonSettable whenever SetDescription finds a
        /// bound template host.
        /// </summary>
        public bool IsSettable
        {
            get;
            set;
        }
        /// <summary>
        /// Wert
        /// </summary>
        [Browsable(false)]
        [ScriptIgnore]
        public object Value
        {
            get;
            set;
        }

        /// <summary>
        /// Vorlage
        /// </summary>
        [Browsable(false)]
        public ValueTemplateReference Template
        {
            get;
            set;
        }

        /// <summary>
        /// Bild
        /// </summary>
        [Browsable(false)]
        public ImageReference Image
        {
            get;
            set;
        }

        /// <summary>
        /// Text für true
        /// </summary>
        [Browsable(true)]
        public string TextTrue
        {
            get;
            set;
        }

        /// <summary>
        /// Text für false
        /// </summary>
        [Browsable(true)]
        public string TextFalse
        {
            get;
            set;
        }

        /// <summary>
        /// Einheit
        /// </summary>
        [Browsable(true)]
        public string Unit
        {
            get;
            set;
        }

        /// <summary>
        /// Maximaler Wert
        /// </summary>
        [Browsable(true)]
        public double MaxValue
        {
            get;
            set;
        }

        /// <summary>
        /// Minimaler Wert
        /// </summary>
        [Browsable(true)]
        public double MinValue
        {
            get;
            set;
        }

        /// <summary>
        /// Angezeigte Anzahl der Nachkommastellen
        /// </summary>
        [Browsable(true)]
        public int DecimalPlaces
        {
            get;
            set;
        }

        /// <summary>
        /// Beschreibungen der Aufzählungswerte
        /// </summary>
        [Browsable(true)]
        public List<EnumItem> Descriptions
        {
            get;
            set;
        }

        /// <summary>
        /// Letzte Änderung
        /// </summary>
        public DateTime LastChange
        {
            get;
            set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Display as a string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Examples: true with TextTrue "On" gives "On"; true with no TextTrue gives "True";
            // 21.5 with Unit "kW" gives "21.5 kW"; a null Value gives "unknown".
            if (Value != null)
            {
                if (Value is bool)
                {
                    bool v = (bool)Value;
                    if (v && !string.IsNullOrEmpty(TextTrue))
                    {
                        return TextTrue;
                    }
                    else if (!v && !string.IsNullOrEmpty(TextFalse))
                    {
                        return TextFalse;
                    }
                    else
                    {
                        return v.ToString();
                    }
                }
                if (string.IsNullOrEmpty(Unit))
                {
                    return Value.ToString();
                }
                return Value.ToString() + " " + Unit;
            }
            return "unknown";
        }

        /// <summary>
        /// Writes to the node only when a node is attached and the value's runtime type is exactly
        /// the property type, so a boxed int is ignored for a long property. value must not be
        /// null, because its GetType is called.
        /// </summary>
        public void SetValue(object value)
        {
            if (mObject != null && PropertyInfo.PropertyType == value.GetType())
            {
                if (setterFunc != null) setterFunc(mObject, value);
            }
        }

        /// <summary>
        /// Refreshes Value from the node and, when the result is null, falls back by the type named
        /// in the Type string. If that name cannot be resolved, the resulting exception is caught
        /// and Value stays null.
        /// </summary>
        public void GetValue()
        {
            try
            {
                if (mObject != null)
                {
                    Value = getterFunc(mObject);
                }
                if (Value == null)
                {
                    Type t = System.Type.GetType(Type);
                    if (t == typeof(string))
                    {
                        Value = "";
                    }
                    else if (t == typeof(System.Globalization.CultureInfo))
                    {
                        Value = new CultureInfo("en");
                    }
                    else if (t.IsAbstract == false)
                    {
                        Value = Activator.CreateInstance(t);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Copies every presentation setting from info, using "" for missing texts and a fresh
        /// reference when no template or image is given, then recomputes UnitDescription. Template
        /// is replaced in every case, dropping any earlier one.
        /// </summary>
        public void SetDefaultSettings(NodeValueInfo info)
        {
            if (info.ControlTemplate != null)
            {
                Template = new ValueTemplateReference();                
                Template.Init(this, info.ControlTemplate);
            }
            else
            {
                Template = new ValueTemplateReference();
            }
            if (info.Image != null)
            {
                Image = new ImageReference(info.Image);
            }
            else
            {
                Image = new ImageReference();
            }
            if (info.TextTrue != null)
            {
                TextTrue = info.TextTrue;
            }
            else
            {
                TextTrue = "";
            }
            if (info.TextFalse != null)
            {
                TextFalse = info.TextFalse;
            }
            else
            {
                TextFalse = "";
            }
            if (info.Unit != null)
            {
                Unit = info.Unit;
            }
            else
            {
                Unit = "";
            }
            DecimalPlaces = info.DecimalPlaces;
            MaxValue = info.MaxValue;
            MinValue = info.MinValue;
            SetDescription();
        }

        /// <summary>
        /// Setzt eine Beschreibung für die Eigenschaften.
        /// </summary>
        public void SetDescription()
        {
            // With a bound template, the template's control supplies defaults; the casts to
            // IValueDataImage and IValueSettable throw if the control lacks either interface.
            if (Template != null && Template.ReferencedHost != null)
            {
                IValueDataImage value = (IValueDataImage)Template.ReferencedHost.GetControl();
                IsSettable = ((IValueSettable)value).ButtonSettable;
                // The control's image is used only when this value has none of its own.
                if (Image == null || string.IsNullOrEmpty(Image.ObjectName))
                {
                    Image = value.Image;
                }

                // Own settings win over the control's: unit if non-empty, range if either bound is
                // non-zero, decimals if not 1. E.g. own Unit "", control Unit "kW", own range
                // 0..100 and own DecimalPlaces 2 give "kW [0,100] (.2)". Numbers are joined using
                // the current culture's formatting.
                if (value is IValueDataDouble)
                {
                    IValueDataDouble vd = (IValueDataDouble)value;
                    string u = "";
                    if (vd.Unit != null && vd.Unit != "")
                    {
                        u = vd.Unit;
                    }
                    if (Unit != null && Unit != "")
                    {
                        u = Unit;
                    }

                    string v = "";
                    if (MinValue != 0 || MaxValue != 0)
                    {
                        v = " [" + MinValue + "," + MaxValue + "]";
                    }
                    else if (vd.MinValue != 0 || vd.MaxValue != 0)
                    {
                        v = " [" + vd.MinValue + "," + vd.MaxValue + "]";
                    }


                    string d = "";
                    if (DecimalPlaces != 1)
                    {
                        d = " (." + DecimalPlaces + ")";
                    }
                    else if (vd.DecimalPlaces != 1)
                    {
                        d = " (." + vd.DecimalPlaces + ")";
                    }
                    UnitDescription = u + v + d;
                }
                // The type checks are independent, so a control implementing more than one data
                // interface gets UnitDescription from the last match.
                if (value is IValueDataInteger)
                {
                    IValueDataInteger vd = (IValueDataInteger)value;
                    string u = "";
                    if (vd.Unit != null && vd.Unit != "")
                    {
                        u = vd.Unit;
                    }
                    if (Unit != null && Unit != "")
                    {
                        u = Unit;
                    }

                    string v = "";
                    if (MinValue != 0 || MaxValue != 0)
                    {
                        v = " [" + MinValue + "," + MaxValue + "]";
                    }
                    else if (vd.MinValue != 0 || vd.MaxValue != 0)
                    {
                        v = " [" + vd.MinValue + "," + vd.MaxValue + "]";
                    }
                    UnitDescription = u + v;
                }
                if (value is IValueDataBoolean)
                {
                    IValueDataBoolean vd = (IValueDataBoolean)value;

                    // The order is false then true, e.g. TextFalse "Off" and TextTrue "On" give
                    // "[Off,On]". Own texts replace the control's as a pair, not one by one.
                    if (!string.IsNullOrEmpty(TextTrue) || !string.IsNullOrEmpty(TextFalse))
                    {
                        UnitDescription = "[" + TextFalse + "," + TextTrue + "]";
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(vd.TextTrue) || !string.IsNullOrEmpty(vd.TextFalse))
                        {
                            UnitDescription = "[" + vd.TextFalse + "," + vd.TextTrue + "]";
                        }
                    }
                }
               
            }
            else
            {
                // Without a template only the Mode control gets a description; other controls keep
                // their previous UnitDescription.
                if (Controls == "NORSAVANTheme.Controls.Mode, NORSAVANTheme")
                {
                    if(Descriptions.Count > 0)
                    {
                        string text = "[";
                        foreach (EnumItem s in Descriptions)
                        {
                            text += s + ",";
                        }
                        // Cuts the trailing comma, e.g. items A and B build "[A,B," which becomes
                        // "[A,B]"; each item is rendered by its own ToString.
                        text = text.Substring(0, text.LastIndexOf(','));
                        text += "]";
                        UnitDescription = text;
                    }
                    else
                    {
                        UnitDescription = "";
                    }
                }
            }
        }

        /// <summary>
        /// Setzt den Wert der Geschwisterknoten in der Hierarchie
        /// </summary>
        /// <param name="name"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void UpdateValue(string key, string name, object value)
        {
            // Requires Host. A "Value" edit is written under the given name, and any other key as
            // a setting of this value's Name. Afterwards every presentation setting is reloaded
            // from the host's stored copy and the image and template references are re-initialised
            // against Host, while Value itself is not copied back.
            if (key == "Value")
            {
                Host.SetValue(name, value);
            }
            else
            {
                Host.SetValueSetting(Name, key, value);
            }
            ValueData stored = Host.GetValueData(name);
            Image = stored.Image;
            Template = stored.Template;
            Image.Init(Host);
            Template.Init(Host);
            TextTrue = stored.TextTrue;
            TextFalse = stored.TextFalse;
            Unit = stored.Unit;
            MinValue = stored.MinValue;
            MaxValue = stored.MaxValue;
            DecimalPlaces = stored.DecimalPlaces;
            Descriptions = stored.Descriptions;
        }

        /// <summary>
        /// True only for the eleven built-in numeric types when boxed; null, char, bool and strings
        /// give false.
        /// </summary>
        public static bool IsNumber(object value)
        {
            return value is sbyte
                    || value is byte
                    || value is short
                    || value is ushort
                    || value is int
                    || value is uint
                    || value is long
                    || value is ulong
                    || value is float
                    || value is double
                    || value is decimal;
        }

        /// <summary>
        /// Stores new enum texts and, when the value is a NORSAVANEnum, pushes them to the node.
        /// Descriptions is assigned again afterwards because SetValue may replace the list.
        /// </summary>
        public void SetEnum(List<EnumItem> value)
        {
            Descriptions = value;
            NORSAVANEnum be;
            if ((be = Value as NORSAVANEnum) != null)
            {
                be.Mode = be.Mode;
                be.StatusValues = Descriptions;
                // SetValue takes effect only if the node's property type equals the enum object's
                // runtime type.
                SetValue(be);
                Descriptions = value;
            }
        }

        /// <summary>
        /// Applies these settings to a theme control. The template is applied when it has a
        /// ShortName or when image is requested, and only if both the template's control and ui are
        /// IValueDataControl.
        /// </summary>
        public void SetTemplateToControl(IThemeControl ui, bool image)
        {
            if (Template == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(Template.ShortName) | image)
            {
                IThemeControl temp = Template.GetControl(ui.Host);
                if (temp is IValueDataControl && ui is IValueDataControl)
                {
                    ((IValueDataControl)ui).SetTemplate(temp, image);
                }
            }
            // Only settings that are set are pushed, so the control keeps its own unit and range
            // when these are empty or 0..0; DecimalPlaces is always pushed, the default 1
            // included.
            if (ui is IValueDataDouble)
            {
                IValueDataDouble vd = (IValueDataDouble)ui;
                if (!string.IsNullOrEmpty(Unit))
                {
                    vd.Unit = Unit;
                }
                vd.DecimalPlaces = DecimalPlaces;
                if (MinValue != 0 || MaxValue != 0)
                {
                    vd.MinValue = MinValue;
                    vd.MaxValue = MaxValue;
                }
            }
            if (ui is IValueDataInteger)
            {
                IValueDataInteger vd = (IValueDataInteger)ui;
                if (!string.IsNullOrEmpty(Unit))
                {
                    vd.Unit = Unit;
                }
                if (MinValue != 0 || MaxValue != 0)
                {
                    // The range is truncated toward zero for integer controls, e.g. 9.7 becomes 9.
                    vd.MinValue = (int)MinValue;
                    vd.MaxValue = (int)MaxValue;
                }
            }
            if (ui is IValueDataBoolean)
            {
                IValueDataBoolean vd = (IValueDataBoolean)ui;
                if (!string.IsNullOrEmpty(TextTrue))
                {
                    vd.TextTrue = TextTrue;
                }
                if (!string.IsNullOrEmpty(TextFalse))
                {
                    vd.TextFalse = TextFalse;
                }
            }
            // The image replaces the control's only when requested and this value names an image.
            if(image && ui is IValueDataImage && !string.IsNullOrEmpty(this.Image.ObjectName))
            {
                ((IValueDataImage)ui).Image = this.Image;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Value-Editor soll ausgeblendet werden (und gefüllt), Gilt für Units
        /// </summary>
        public bool UnitEdit
        {
            // When true, ValueDataConverter hides Value, Template and Image and shows only the
            // settings for the control type.
            get;
            set;
        }
        #endregion

    }




    /// <summary>
    /// Anpassen des Property-Eigenschaften ValueData
    /// Das Interface ExpandableObjectConverter erlaubt es man an dem PropertyGrid (ValueEditor)
    /// andere Eigenschaften zu präsentieren.
    /// </summary>
    class ValueDataConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Builds the grid entries for one ValueData from its Controls string. Value is shown
        /// unless UnitEdit is set, and Template and Image for Boolean, Integer and Double controls.
        /// The settings of that control type follow, and Mode shows only Descriptions. Each
        /// descriptor captures the current value when it is created.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
            ValueData nvi = (ValueData)value;

            if(!nvi.UnitEdit)
            {
                // The last argument sets how many tab characters prefix the display name; the
                // counts fall from 11 for Value down to 0.
                properties.Add(new ValueDataPropertyDescriptor(nvi, nvi.Value, "Value", 11));
                if ((nvi.Controls == "NORSAVANTheme.Controls.Boolean, NORSAVANTheme") || (nvi.Controls == "NORSAVANTheme.Controls.Integer, NORSAVANTheme") || (nvi.Controls == "NORSAVANTheme.Controls.Double, NORSAVANTheme"))
                {
                        properties.Add(new ValueDataPropertyDescriptor(nvi, nvi.Template, "Template", 10));
                        properties.Add(new ValueDataPropertyDescriptor(nvi, nvi.Image, "Image", 9));
                }
            }
            if (nvi.Controls == "NORSAVANTheme.Controls.Boolean, NORSAVANTheme")
            {
                properties.Add(new ValueDataPropertyDescriptor(nvi, nvi.TextTrue, "TextTrue", 8));
                properties.Add(new ValueDataPropertyDescriptor(nvi, nvi.TextFalse, "TextFalse", 7));
            }
            if (nvi.Controls == "NORSAVANTheme.Controls.Integer, NORSAVANTheme")
            {
                properties.Add(new ValueDataPropertyDescriptor(nvi, nvi.Unit, "Unit", 6));
                properties.Add(new ValueDataPropertyDescriptor(nvi, nvi.MaxValue, "MaxValue", 5));
                properties.Add(new ValueDataPropertyDescriptor(nvi, nvi.MinValue, "MinValue", 4));
            }
            if (nvi.Controls == "NORSAVANTheme.Controls.Double, NORSAVANTheme")
            {
                properties.Add(new ValueDataPropertyDescriptor(nvi, nvi.Unit, "Unit", 3));
                properties.Add(new ValueDataPropertyDescriptor(nvi, nvi.MaxValue, "MaxValue", 2));
                properties.Add(new ValueDataPropertyDescriptor(nvi, nvi.MinValue, "MinValue", 1));
                properties.Add(new ValueDataPropertyDescriptor(nvi, nvi.DecimalPlaces, "DecimalPlaces", 0));
            }
            if (nvi.Controls == "NORSAVANTheme.Controls.Mode, NORSAVANTheme")
            {
                properties.Add(new ValueDataPropertyDescriptor(nvi, nvi.Descriptions, "Descriptions", 0));
            }

            return new PropertyDescriptorCollection(properties.ToArray());
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Produces the grid's collapsed row text from ValueData.ToString, e.g. "21.5 kW".
            if (destinationType == typeof(string))
            {
                return value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Setzt für eine Eigenschaft der Settings einen Namen, den UI-Editor und die Möglichkeit
        /// den Wert zu ändern.
        /// </summary>
        class ValueDataPropertyDescriptor : PropertyDescriptor
        {
            /// <summary>
            /// mValue is a snapshot from when the descriptor was built. GetValue returns it and
            /// SetValue replaces it, so changes made to the ValueData elsewhere are not seen until
            /// the descriptors are rebuilt.
            /// </summary>
            object mValue;
            ValueData mValueData;
            string mKey;
            int mTab;

            internal ValueDataPropertyDescriptor(ValueData nvi, object value, string key, int tab)
                : base(key, null)
            {
                mValueData = nvi;
                mValue = value;
                mKey = key;
                mTab = tab;
            }

            /// <summary>
            /// Derived from the snapshot's runtime type, so a null snapshot is presented as object.
            /// </summary>
            public override Type PropertyType
            {
                get
                {
                    if (mValue != null)
                    {
                        return mValue.GetType();
                    }
                    return typeof(object);
                }
            }

            /// <summary>
            /// Updates the snapshot first, then routes the edit through UpdateValue, which writes
            /// via the host and reloads the settings.
            /// </summary>
            public override void SetValue(object component, object value)
            {
                mValue = value;
                mValueData.UpdateValue(mKey, mValueData.Name, value);
            }

            public override object GetValue(object component)
            {
                return mValue;
            }

            public override string DisplayName
            {
                get
                {
                    string tab = "";
                    // One tab per count, e.g. a count of 2 gives "\t\tMaxValue".
                    for (int i = 0; i < mTab; i++)
                    {
                        tab += "\t";
                    }
                    return tab + mKey;
                }
            }

            public override string Description
            {
                get
                {
                    return mValueData.Description;
                }
            }

            public override bool IsReadOnly
            {
                get
                {
                    // Only the Value entry follows ReadOnly; settings stay editable.
                    if (mKey == "Value" && mValueData.ReadOnly)
                    {
                        return true;
                    }
                    return false;
                }
            }


            public override Type ComponentType
            {
                get
                {
                    return null;
                }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override void ResetValue(object component)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return true;
            }

            /// <summary>
            /// Editor types are loaded by assembly-qualified name at runtime, so those assemblies
            /// must be resolvable; if Type.GetType returns null, Activator.CreateInstance throws
            /// ArgumentNullException.
            /// </summary>
            public override object GetEditor(Type editorBaseType)
            {
                if (mKey == "Template")
                {
                    return Activator.CreateInstance(System.Type.GetType("NORSAVANTheme.TypeEditors.ValueTemplateTypeEditor, NORSAVANTheme"));
                }
                if (mKey == "Image")
                {
                    return Activator.CreateInstance(System.Type.GetType("NORSAVANConfig.TypeEditors.ImagePathTypeEditor, NORSAVANConfig"));
                }
                if (mKey == "Descriptions")
                {
                    return Activator.CreateInstance(System.Type.GetType("DorroFen.TypeEditors.NORSAVANEnumEditor, DorroFen"));
                }
                return base.GetEditor(editorBaseType);
            }
        }

    }
}
