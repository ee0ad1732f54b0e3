/*
 * Represents an ARGB color that is either a literal value or a reference to a color node under
 * General\Templates\Colors, handled through the reference base class. A literal color keeps its
 * four components in the private fields. A system color stores the node path in ObjectName and
 * fills the components in Init or ObjectValueChanged from the referenced host. Binary
 * serialization writes A, R, G, B, IsEmpty and SystemColor, and the deserializing constructor also
 * accepts a layout with name, knownColor, state and value entries. ColorConverter turns the text
 * that ToString produces back into a Color so property grids can edit it.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using MelviLix.Helpers;
using MelviLix.Data;
using System.Text;
using System.ComponentModel;

namespace MelviLix.Drawing
{
    [Serializable]
    [TypeConverter(typeof(ColorConverter))]
    [Editor("NORSAVANConfig.Helpers.CMColorEditor, NORSAVANConfig", typeof(System.Drawing.Design.UITypeEditor))]
    public class Color : References.ReferenceBase, ISerializable, System.ICloneable
    {
        #region Private Fields

        /// <summary>
        /// The components are plain ints with no range check; ToWindowsColor needs each one to be
        /// within 0–255.
        /// </summary>
        int mA;
        int mR;
        int mG;
        int mB;
        /// <summary>
        /// Starts true, so an instance stays empty until a constructor or setter clears it.
        /// </summary>
        bool mIsEmpty = true;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Creates an unresolved reference to the named node. The components stay zero until Init
        /// copies them, but IsEmpty is already false, so ToString shows the name.
        /// </summary>
        public Color(string systemName)
        {
            ObjectName = "General\\Templates\\Colors\\" + systemName;
            SystemColor = true;
            mIsEmpty = false;
        }

        /// <summary>
        /// Copies the components, the flags and the node path, so a copy of a system color refers
        /// to the same node.
        /// </summary>
        public Color(Color color)
        {
            mA = color.A;
            mR = color.R;
            mG = color.G;
            mB = color.B;
            mIsEmpty = color.IsEmpty;
            SystemColor = color.SystemColor;
            ObjectName = color.ObjectName;
        }

        public Color()
        {
            mA = 0;
            mR = 0;
            mG = 0;
            mB = 0;
            mIsEmpty = true;
            SystemColor = false;
            ObjectName = "";
        }

        /// <summary>
        /// The base constructor runs first to restore the reference data, then the color is reset
        /// to empty. Every exception is swallowed, so a missing or mistyped entry leaves whatever
        /// was read before it.
        /// </summary>
        public Color(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            mA = 0;
            mR = 0;
            mG = 0;
            mB = 0;
            mIsEmpty = true;
            try
            {
                // Without an A entry the color is rebuilt from state; any state other than 1, 2 or
                // 8 leaves it empty, and SystemColor stays false.
                if (!SerCheck.HasValue(info, "A", typeof(int)))
                {
                    var name = (string)info.GetValue("name", typeof(string));
                    var knownColor = (int)info.GetValue("knownColor", typeof(int));
                    var state = (int)info.GetValue("state", typeof(int));
                    if (state == 0)
                    {
                        mA = 0;
                        mR = 0;
                        mG = 0;
                        mB = 0;
                        mIsEmpty = true;
                    }
                    else if (state == 1)
                    {
                        // State 1 means the color is looked up as a KnownColor enum value.
                        var col = System.Drawing.Color.FromKnownColor((KnownColor)knownColor);
                        mA = col.A;
                        mR = col.R;
                        mG = col.G;
                        mB = col.B;
                        mIsEmpty = false;
                    }
                    else if (state == 2)
                    {
                        var val = (long)info.GetValue("value", typeof(long));
                        // State 2 means a packed long. BitConverter gives bytes in machine order,
                        // so on a little-endian machine 0xFF102030 yields bytes 30 20 10 FF, which
                        // makes B=0x30, G=0x20, R=0x10 and A=0xFF.
                        var cols = System.BitConverter.GetBytes(val);
                        mA = cols[3];
                        mR = cols[2];
                        mG = cols[1];
                        mB = cols[0];
                        mIsEmpty = false;
                    }
                    else if (state == 8)
                    {
                        // State 8 means the color is resolved by its name.
                        var col = System.Drawing.Color.FromName(name);
                        mA = col.A;
                        mR = col.R;
                        mG = col.G;
                        mB = col.B;
                        mIsEmpty = false;
                    }
                    return;
                }
                mA = (int)info.GetValue("A", typeof(int));
                mR = (int)info.GetValue("R", typeof(int));
                mG = (int)info.GetValue("G", typeof(int));
                mB = (int)info.GetValue("B", typeof(int));
                mIsEmpty = (bool)info.GetValue("IsEmpty", typeof(bool));
                // An empty color drops any node path that the base constructor restored.
                if (mIsEmpty)
                {
                    ObjectName = "";
                }
                // SystemColor is optional, so data written without it reads back as a literal
                // color.
                if (SerCheck.HasValue(info, "SystemColor", typeof(bool)))
                {
                    SystemColor = (bool)info.GetValue("SystemColor", typeof(bool));
                }
            }
            catch (Exception) { }
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Base entries are written first. The presence of A is what makes the constructor take the
        /// A/R/G/B path when the data is read back.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("A", mA);
            info.AddValue("R", mR);
            info.AddValue("G", mG);
            info.AddValue("B", mB);
            info.AddValue("IsEmpty", mIsEmpty);
            info.AddValue("SystemColor", SystemColor);
        }

        /// <summary>
        /// Only the Color property is handled, and data must be a Color or the cast throws.
        /// SystemColor and ObjectName are left unchanged.
        /// </summary>
        public override void ObjectValueChanged(string path, string objectProperty, object data)
        {
            if (objectProperty == "Color")
            {
                var color = (Color)data;
                mA = color.A;
                mB = color.B;
                mR = color.R;
                mG = color.G;
                mIsEmpty = color.IsEmpty;
            }
        }

        /// <summary>
        /// The three-argument form is fully opaque, with A set to 255.
        /// </summary>
        public static Color FromArgb(int r, int g, int b)
        {
            return new Color { A = 255, R = r, G = g, B = b, IsEmpty = false };
        }

        public static Color FromArgb(int a, int r, int g, int b)
        {
            return new Color { A = a, R = r, G = g, B = b, IsEmpty = false };
        }

        /// <summary>
        /// A literal color renders as "A; R; G; B", for example "255; 10; 20; 30", which is the
        /// form ColorConverter parses. A system color renders as its node name without the prefix,
        /// with an "[Error]" tag when no host is resolved. A resolved host whose path lacks the
        /// prefix gives an empty string, and so does any empty color.
        /// </summary>
        public override string ToString()
        {
            if (!IsEmpty)
            {
                if (!SystemColor)
                {
                    return A + "; " + R + "; " + G + "; " + B;
                }
                if (ReferencedHost != null)
                {
                    if (ObjectName.Contains("General\\Templates\\Colors\\"))
                    {
                        return ObjectName.Replace("General\\Templates\\Colors\\", "");
                    }
                }
                else
                {
                    if (ObjectName.Contains("General\\Templates\\Colors\\"))
                    {
                        return "[Error] " + ObjectName.Replace("General\\Templates\\Colors\\", "");
                    }
                    return "[Error]";
                }
            }
            return "";
        }

        /// <summary>
        /// Stamps the host's last-change time. If the host lies inside the templates tree, every
        /// host that uses it also re-applies its changes, so an edit to a template color reaches
        /// the nodes that use it.
        /// </summary>
        public override void ApplyChanges()
        {
            Host.LastSettingChange = DateTime.Now;
            if (Host.Path.Contains(Host.TemplatesHost.Path))
            {
                foreach (var host in Host.Usages)
                {
                    host.ApplyChanges();
                }
            }
        }

        /// <summary>
        /// Compares only A, R, G and B; IsEmpty, SystemColor and ObjectName are ignored. Two nulls
        /// are equal and one null is unequal, and an exception yields false.
        /// </summary>
        public static bool operator !=(Color left, Color right)
        {
            try
            {
                if (ReferenceEquals(left, null) && ReferenceEquals(right, null))
                {
                    return false;
                }
                if (ReferenceEquals(left, null) && !ReferenceEquals(right, null))
                {
                    return true;
                }
                if (ReferenceEquals(right, null) && !ReferenceEquals(left, null))
                {
                    return true;
                }
                if (left.A != right.A ||
                    left.R != right.R ||
                    left.G != right.G ||
                    left.B != right.B)
                {
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Same rules as the != operator, so Empty equals a literal transparent black, for example
        /// Empty == FromArgb(0, 0, 0, 0) is true.
        /// </summary>
        public static bool operator ==(Color left, Color right)
        {
            try
            {
                if (ReferenceEquals(left, null) && ReferenceEquals(right, null))
                {
                    return true;
                }
                if (ReferenceEquals(left, null) && !ReferenceEquals(right, null))
                {
                    return false;
                }
                if (ReferenceEquals(right, null) && !ReferenceEquals(left, null))
                {
                    return false;
                }
                if (left.A == right.A &&
                    left.R == right.R &&
                    left.G == right.G &&
                    left.B == right.B)
                {
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        #endregion Public Methods

        #region Public Properties

        public int A
        {
            get { return mA; }
            set { mA = value; }
        }

        public int R
        {
            get { return mR; }
            set { mR = value; }
        }

        public int G
        {
            get { return mG; }
            set { mG = value; }
        }

        public int B
        {
            get { return mB; }
            set { mB = value; }
        }

        public bool IsEmpty
        {
            get { return mIsEmpty; }
            set { mIsEmpty = value; }
        }

        /// <summary>
        /// JavaScriptSerializer leaves out this property and ObjectName, so the JSON for a color
        /// carries only its components and IsEmpty.
        /// </summary>
        [ScriptIgnore]
        public bool SystemColor { get; set; }

        [ScriptIgnore]
        public new string ObjectName
        {
            get
            {
                return base.ObjectName;
            }

            set
            {
                base.ObjectName = value;
            }
        }

        /// <summary>
        /// Each static color is built new on every get, so callers may change the result without
        /// affecting others. Transparent is white with zero alpha.
        /// </summary>
        public static Color Transparent
        {
            get { return FromArgb(0, 255, 255, 255); }
        }

        public static Color Black
        {
            get { return FromArgb(255, 0, 0, 0); }
        }

        public static Color Empty
        {
            get
            {
                // Has the same components as FromArgb(0, 0, 0, 0) but is flagged empty.
                var c = FromArgb(0, 0, 0, 0);
                c.IsEmpty = true;
                return c;
            }
        }

        public static Color White
        {
            get { return FromArgb(255, 255, 255, 255); }
        }

        #endregion Public Properties

        /// <summary>
        /// System.Drawing.Color.FromArgb throws ArgumentException if any component lies outside
        /// 0–255. IsEmpty and the node reference are lost in the result.
        /// </summary>
        public System.Drawing.Color ToWindowsColor()
        {
            return System.Drawing.Color.FromArgb(A, R, G, B);
        }

        public override event References.CMObjectPropertyChangedDelagate PropertyChanged;

        /// <summary>
        /// After the base has resolved the reference, a system color copies its current components
        /// from the host and takes the host's path as its name. Without a host, nothing changes.
        /// </summary>
        public override void Init(NodeHost host)
        {
            base.Init(host);
            if (SystemColor && ReferencedHost != null)
            {
                var col = ReferencedHost.GetColor();
                mA = col.A;
                mB = col.B;
                mR = col.R;
                mG = col.G;
                mIsEmpty = col.IsEmpty;
                ObjectName = ReferencedHost.Path;
                SystemColor = true;
            }
        }

        /// <summary>
        /// A missing node or a value that is not a Color yields a new Empty color, never null.
        /// </summary>
        public static Color GetSystemColor(NodeHost host, string color)
        {
            var cHost = host.ColorsHost.GetNode(color);
            if (cHost != null)
            {
                var col = cHost.GetColor();
                if (col is Color)
                {
                    return (Color)col;
                }
            }
            return Empty;
        }
    }

    /// <summary>
    /// ConvertTo only defers to the base TypeConverter.
    /// </summary>
    public class ColorConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext iTypeDescriptorContext, Type type)
        {
            if (type == typeof(string))
            {
                return true;
            }
            if (type == typeof(Color))
            {
                return true;
            }
            return base.CanConvertFrom(iTypeDescriptorContext, type);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo cultureInfo, object value)
        {
            if (value is string)
            {
                var stringData = (string)value;
                // Null or empty text becomes an empty literal color.
                if (string.IsNullOrEmpty(stringData))
                {
                    return new Color { IsEmpty = true, SystemColor = false };
                }
                // Spaces are removed and the first four parts are parsed as A, R, G and B, so
                // "255; 10; 20; 30" becomes A=255, R=10, G=20 and B=30. A part that is not a
                // number makes int.Parse throw.
                if (stringData.Contains(";"))
                {
                    stringData = stringData.Replace(" ", "");
                    var cols = stringData.Split(';');
                    var c = Color.FromArgb(int.Parse(cols[0]), int.Parse(cols[1]), int.Parse(cols[2]), int.Parse(cols[3]));
                    c.SystemColor = false;
                    return c;
                }
                // Any other text is taken as a node name and becomes an unresolved system color.
                return new Color(stringData);
            }
            if (value is Color)
            {
                // An input Color is returned as the same instance.
                return value;
            }
            return base.ConvertFrom(context, cultureInfo, value);
        }
        public override object ConvertTo(ITypeDescriptorContext iTypeDescriptorContext, System.Globalization.CultureInfo cultureInfo, object value, Type destinationType)
        {
            return base.ConvertTo(iTypeDescriptorContext, cultureInfo, value, destinationType);
        }
    }


}
