/*
 * Declares metadata attributes: assembly-level ones for a website, plugin web includes and a
 * plugin version, and property-level ValueInfo and SettingInfo describing how a value or setting
 * is shown and edited. ValueInfo and SettingInfo each have a protected copy constructor that
 * delegates to a public Init, which copies the source's properties one at a time, so subclasses
 * and callers can clone metadata through one path. ValueInfo normalises DisplayName on every set,
 * while SettingInfo stores it as given.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace MelviLix.Attributes
{
	using Helpers;

	/// <summary>
	/// Assembly website attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class AssemblyWebsite : Attribute
	{
		public string WebsiteName;
		public string WebsiteUrl;
		public string WebsiteUrlDebug;

		// constructors
		public AssemblyWebsite() : this("www.homecontrol.example", "https://www.homecontrol.example") { }
		/// <summary>
		/// Without a separate debug URL, the debug URL is the same string as the release URL.
		/// </summary>
		public AssemblyWebsite(string websiteName, string websiteUrl)
		{
			WebsiteName = websiteName;
			WebsiteUrl = websiteUrl;
			WebsiteUrlDebug = websiteUrl;
		}
		public AssemblyWebsite(string websiteName, string websiteUrl, string websiteUrlDebug)
		{
			WebsiteName = websiteName;
			WebsiteUrl = websiteUrl;
			WebsiteUrlDebug = websiteUrlDebug;
		}
	}

	/// <summary>
	/// ValueInfo attribute
	/// </summary>
	[Serializable]
	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public class ValueInfo : Attribute
	{
		/// <summary>
		/// Backing field for DisplayName; it only ever receives the capitalized text from the
		/// setter, or null from Init.
		/// </summary>
		private string mDisplayName;

		public ValueInfo() {}

		// copy constructor
		protected ValueInfo(ValueInfo source)
		{
			Init(source);
		}

		public void Init(ValueInfo source)
		{
			// The setter lowercases its argument, so a null value would throw; a null source name
			// is therefore written to the field directly instead.
			if (source.DisplayName != null) DisplayName = source.DisplayName; else mDisplayName = null;
			Description = source.Description;
			ReadOnly = source.ReadOnly;
			Hidden = source.Hidden;
			ValueTaskReadable = source.ValueTaskReadable;
			ValueTaskWritable = source.ValueTaskWritable;
			ValueTaskTrigger = source.ValueTaskTrigger;
			DefaultValue = source.DefaultValue;
			Controls = source.Controls;
			Template = source.Template;
			Image = source.Image;
			TextTrue = source.TextTrue;
			TextFalse = source.TextFalse;
			Unit = source.Unit;
			MinValue = source.MinValue;
			MaxValue = source.MaxValue;
			DecimalPlaces = source.DecimalPlaces;
			EnumDescriptions = source.EnumDescriptions;
			MainValue = source.MainValue;
		}

		/// <summary>
		/// Each set reformats the value, e.g. "  room   TEMPERATURE " becomes "Room Temperature";
		/// setting null throws, since CapitalizeDisplayName calls ToLower on it.
		/// </summary>
		public string DisplayName { get { return mDisplayName; } set { mDisplayName = CapitalizeDisplayName(value); } }
		public string Description { get; set; }
		public string Controls { get; set; }
		public bool ReadOnly { get; set; }
		public bool Hidden { get; set; }
		public bool ValueTaskReadable { get; set; }
		public bool ValueTaskWritable { get; set; }
		public bool ValueTaskTrigger { get; set; }
		public object DefaultValue { get; set; }
		public bool OnDemand { get; set; }
		public string Template { get; set; }
		public string Image { get; set; }
		public string TextTrue { get; set; }
		public string TextFalse { get; set; }
		public string Unit { get; set; }
		public double MinValue { get; set; }
		public double MaxValue { get; set; }
		public int DecimalPlaces { get; set; }
		public string EnumDescriptions { get; set; }
		public bool MainValue { get; set; }

		/// <summary>
		/// Lowercases and trims the text, splits it on single spaces, drops the empty pieces that
		/// runs of spaces leave, uppercases the first letter of each word and joins the words with
		/// one space.
		/// </summary>
		private string CapitalizeDisplayName(string dispayName)
		{
			string res = "";
			var data = dispayName.ToLower().Trim().Split(' ');
			bool first = true;
			foreach (var str in data)
			{
				if (!String.IsNullOrEmpty(str))
				{
					if (first)
					{
						// Only the first character is uppercased; the rest stays lowercase from
						// the earlier ToLower, so "TV" becomes "Tv".
						res += str.First().ToString().ToUpper() + str.Substring(1);
						first = false;
					}
					else
						res += " " + str.First().ToString().ToUpper() + str.Substring(1);
				}
			}
			// An empty or all-space name yields an empty string.
			return res;
		}
	}

	/// <summary>
	/// SettingInfo attribute
	/// </summary>
	[Serializable]
	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public class SettingInfo : Attribute
	{
		public SettingInfo()
		{
			// The default category is "General" preceded by ten tab characters; Init replaces it
			// with the source's category.
			Category = "\t\t\t\t\t\t\t\t\t\tGeneral";
		}

		// copy constructor
		protected SettingInfo(SettingInfo source) { Init(source); }
		/// <summary>
		/// Unlike ValueInfo.Init, DisplayName is copied unchanged here, so no capitalization
		/// happens.
		/// </summary>
		public void Init(SettingInfo source)
		{
			DisplayName = source.DisplayName;
			Description = source.Description;
			Category = source.Category;
			Validator = source.Validator;
			DefaultValue = source.DefaultValue;
			PasswordField = source.PasswordField;
			FilterPropertyName = source.FilterPropertyName;
			FilterPropertyValue = source.FilterPropertyValue;
			ObjectReferenceTypeFilter = source.ObjectReferenceTypeFilter;
			Editor = source.Editor;
			ConfigControl = source.ConfigControl;
			ObjectListTypeFilter = source.ObjectListTypeFilter;
			ObjectListShowFilter = source.ObjectListShowFilter;
			ReadOnly = source.ReadOnly;
			Hidden = source.Hidden;
			TemplateIgnore = source.TemplateIgnore;
			TemplateSettable = source.TemplateSettable;
			RequiresRestart = source.RequiresRestart;
			Translate = source.Translate;
		}

		public string DisplayName { get; set; }
		public string Description { get; set; }
		public string Category { get; set; }
		public object DefaultValue { get; set; }
		public string Validator { get; set; }
		public bool PasswordField { get; set; }
		public string Editor { get; set; }
		public string ConfigControl { get; set; }
		public string FilterPropertyName { get; set; }
		public object FilterPropertyValue { get; set; }
		public bool ReadOnly { get; set; }
		public bool Hidden { get; set; }
		public bool RequiresRestart { get; set; }
		public string ObjectListTypeFilter { get; set; }
		public ShowFilter ObjectListShowFilter { get; set; }
		public string ObjectReferenceTypeFilter { get; set; }
		public bool Translate { get; set; }
		public bool TemplateIgnore { get; set; }
		public bool TemplateSettable { get; set; }
	}

	/// <summary>
	/// Plugin web includes assembly attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true, Inherited = true)]
	public class PluginWebIncludes : Attribute
	{
		/// <summary>
		/// Initialized at declaration so both constructors append to an existing list. Because
		/// AllowMultiple is set, an assembly can carry several instances, each with its own list.
		/// </summary>
		public List<string> Includes = new List<string>();

		public PluginWebIncludes(string resource) { Includes.Add(resource); }

		/// <summary>
		/// Appends each argument in order; called with no arguments the list stays empty. A single
		/// string argument binds to the single-string constructor instead, with the same result.
		/// </summary>
		public PluginWebIncludes(params string[] resource)
		{
			foreach (var res in resource)
				Includes.Add(res);
		}
	}

	/// <summary>
	/// Assembly plugin version attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class PluginAssemblyAttribute : Attribute
	{
		public string pluginVersion;

		/// <summary>
		/// The parameterless form records version "1.0".
		/// </summary>
		public PluginAssemblyAttribute() : this("1.0") { }
		public PluginAssemblyAttribute(string pluginVersion)
		{
			this.pluginVersion = pluginVersion;
		}
	}
}
