using System;
using System.ComponentModel;

namespace MelviLix.ValueTypes
{
    [Serializable]
    public class EnumItem
    {
        public EnumItem()
        {
            Value = 0;
            Text = "";
        }

        public EnumItem(int value, string text)
        {
            Value = value;
            Text = text;
        }

        /// <summary>
        /// Copy constructor; x must not be null.
        /// </summary>
        public EnumItem(EnumItem x)
        {
            Value = x.Value;
            Text = x.Text;
        }

        public int Value { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Uses the Value in invariant culture when Text is empty, so {0} in InfoString is never
        /// empty.
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrEmpty(Text))
                return (Text);
            else
                return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public string InfoString
        {
            get { return string.Format("{0} ({1})", ToString(), Value); }
        }
    }

    public class NORSAVANEnumTypeConverter : Int32Converter
    {
        /// <summary>
        /// Expects a boxed int; any other non-null type throws InvalidCastException.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context,
           System.Globalization.CultureInfo culture, object value)
        {
            var retval = new NORSAVANEnum();
            if (value != null)
            {
                retval.Mode = (int)value;
            }
            return retval;
        }

        public override object ConvertTo(ITypeDescriptorContext context,
           System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return(((NORSAVANEnum)value).ToString());
            }
            
            if (destinationType == typeof(Int32))
            {
                return (((NORSAVANEnum)value).Mode);
            }
            // StatusValues is assigned by reference, not copied.
            if (destinationType == typeof(NORSAVANEnum))
            {
                var retval = new NORSAVANEnum();
                if (value != null)
                {
                    retval.Mode = ((NORSAVANEnum)value).Mode;
                    retval.StatusValues = ((NORSAVANEnum)value).StatusValues;
                }
                return retval;
            }
            return value;
        }

        // Overrides the CanConvertFrom method of TypeConverter.
        // The ITypeDescriptorContext interface provides the context for the
        // conversion. Typically, this interface is used at design time to 
        // provide information about the design-time container.
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return true;
        }

        // Override the CanConvertTo method of TypeConverter.
        // The ITypeDescriptorContext interface provides the context for the
        // conversion. Typically, this interface is used at design time to 
        // provide information about the design-time container.
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return true;
        }
    }
}
