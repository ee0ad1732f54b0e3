/*
 * Carries an Execute payload in which every value, tagged with the reference it targets, is
 * applied to every listed device id.
 */
using System.Collections.Generic;

namespace NORSAVANGoogleSmartHome.Common
{
	public class ExecuteDetails
	{
		public List<string> Ids { get; set; }

		public List<ExecuteDetailsValue> Values { get; set; }

		public ExecuteDetails()
		{
			// Both lists start empty, so an empty request changes nothing.
			Ids = new System.Collections.Generic.List<string>();
			Values = new System.Collections.Generic.List<ExecuteDetailsValue>();
		}
	}

	public class ExecuteDetailsValue
	{
		public References Reference { get; set; }

		public object Value { get; set; }
	}
}
