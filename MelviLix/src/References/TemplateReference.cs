/*
 * Pairs a template name with its ID in a serializable object whose text form is just the name.
 */
using System;

namespace MelviLix.References
{
	[Serializable()]
	public class TemplateReference
	{
		/// <summary>
		/// Both properties start as empty strings rather than null.
		/// </summary>
		public TemplateReference()
		{
			TemplateName = "";
			ID = "";
		}

		public TemplateReference(string templateName, string templateId)
		{
			TemplateName = templateName;
			ID = templateId;
		}

		/// <summary>
		/// Returns only the name, so references with equal names but different IDs print the same.
		/// </summary>
		public override string ToString()
		{
			return TemplateName;
		}

		public string TemplateName { get; set; }

		public string ID { get; set; }
	}
}
