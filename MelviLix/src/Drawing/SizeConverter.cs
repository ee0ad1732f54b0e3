/*
 * Lets the ComponentModel type-conversion system build a Size from text such as "640; 480", while
 * a Size passes through unchanged.
 */
using System;

namespace MelviLix.Drawing
{
	public class SizeConverter : System.ComponentModel.TypeConverter
	{
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext iTypeDescriptorContext, Type type)
		{
			if(type == typeof(string))
				return true;
			if(type == typeof(Size))
				return true;
			return base.CanConvertFrom(iTypeDescriptorContext, type);
		}

		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext iTypeDescriptorContext, System.Globalization.CultureInfo cultureInfo, object value)
		{
			if(value is string)
			{
				// Spaces are removed before splitting on ';', so "640 ; 480" gives width 640 and
				// height 480. Extra parts are ignored, and a part that is not an integer makes
				// int.Parse throw.
				string[] size = ((string)value).Replace(" ","").Split(';');
				return new Size(int.Parse(size[0]), int.Parse(size[1]));
			}
			else if(value is Size)
				return value;
			return base.ConvertFrom(iTypeDescriptorContext, cultureInfo, value);
		}

		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext iTypeDescriptorContext, System.Globalization.CultureInfo cultureInfo, object value, Type destinationType)
		{
			// Conversion back to text or to any other type is left to the base converter.
			return base.ConvertTo(iTypeDescriptorContext, cultureInfo, value, destinationType);
		}
	}
}
