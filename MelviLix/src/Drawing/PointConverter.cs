/*
 * Lets the ComponentModel type-conversion system build a Point from text such as "3; 4", while a
 * Point passes through unchanged.
 */
using System;

namespace MelviLix.Drawing
{
	public class PointConverter : System.ComponentModel.TypeConverter
	{
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext iTypeDescriptorContext, Type type)
		{
			if(type == typeof(string))
				return true;
			if(type == typeof(Point))
				return true;
			return base.CanConvertFrom(iTypeDescriptorContext, type);
		}

		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext iTypeDescriptorContext, System.Globalization.CultureInfo cultureInfo, object value)
		{
			if(value is string)
			{
				// Spaces are removed before splitting on ';', so "3 ; 4" gives "3" and "4". Parts
				// after the second are ignored, and text with no ';' has no second part, so
				// reading it throws.
				string[] point = ((string)value).Replace(" ","").Split(';');
				return new Point(int.Parse(point[0]), int.Parse(point[1]));
			}
			else
				if(value is Point)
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
