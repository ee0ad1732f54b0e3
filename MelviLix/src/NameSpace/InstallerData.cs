/*
 * A record of name, version, description, status and an update flag, written to XML with its
 * elements in a fixed order; ToString renders it as "Name (Version) Status".
 */
using System;
using System.Xml.Serialization;

namespace MelviLix.NameSpace
{
	#region Converter Class

	[Serializable()]
	[XmlType(Namespace = "http://tempuri.org/")]
	public class InstallerData
	{
		[XmlElement(Order = 0)]
		public string Name { get; set; }
		[XmlElement(Order = 1)]
		public string Version { get; set; }
		[XmlElement(Order = 2)]
		public string Description { get; set; }
		[XmlElement(Order = 3)]
		public string Status { get; set; }
		[XmlElement(Order = 4)]
		public bool Update { get; set; }

		public override string ToString()
		{
			return Name + " (" + Version + ") " + Status;
		}
	}
	#endregion
}
