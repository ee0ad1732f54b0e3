using System;
using MelviLix.References;
using MelviLix.Interfaces;

namespace MelviLix.Data
{
	/// <summary>
	/// This section contains available value data information
	/// 
	/// Available value data types:
	/// - Boolean
	/// - Double
	/// - Integer
	/// </summary>
	public interface IValueDataControl
	{
		/// <summary>
		/// Shared contract for value display controls that can take a theme template.
		/// </summary>
		bool AutoStyle { get; }

		/// <summary>
		/// The image flag is passed through to the implementation.
		/// </summary>
		void SetTemplate(IThemeControl ctl, bool image);

		bool HasTemplate { get; }
	}

	/// <summary>
	///		Value data: Boolean
	/// </summary>
	public interface IValueDataBoolean : IValueDataControl
	{
		string TextTrue { get; set; }
		string TextFalse { get; set; }
	}

	/// <summary>
	///		Value data: Double
	/// </summary>
	public interface IValueDataDouble : IValueDataControl
	{
		string Unit { get; set; }
		int DecimalPlaces { get; set; }
		double MinValue { get; set; }
		double MaxValue { get; set; }
	}

	/// <summary>
	///		Value data: Integer
	/// </summary>
	public interface IValueDataInteger : IValueDataControl
	{
		string Unit { get; set; }
		int MinValue { get; set; }
		int MaxValue { get; set; }
	}

	public interface IValueDataImage
	{
        ImageReference Image { get; set; }
	}

	public interface IValueSettable
	{
		bool ButtonSettable { get; set; }
	}
}
