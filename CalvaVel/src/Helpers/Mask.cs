namespace CalvaVel.Helpers
{
				/// <summary>
				/// Input masks for edit fields. None leaves the input unmasked.
				/// </summary>
				public enum Mask
				{
								// Represents not Masked Edit
								None,
								// Represents masked for DateTime with only date
								DateOnly,
								// Represents masked for phone number with area code
								PhoneWithArea,
								// Represents masked for IP address
								IpAddress,
								// Represents masked for SSN
								SSN,
								// Represents masked for decimal with upto twp places
								Decimal,
								// Represents masked for digit only
								Digit
				}
}
