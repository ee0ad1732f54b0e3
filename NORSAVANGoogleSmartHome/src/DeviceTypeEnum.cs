namespace NORSAVANGoogleSmartHome
{
	/// <summary>
	/// Device kinds that can be reported to the service.
	/// </summary>
	public enum DeviceTypeEnum
	{
		// Air conditioning unit.
		AirConditioningUnit,
		// Air purifier.
		AirPurifier,
		// Coffee maker.
		CoffeeMaker,
		// Dishwasher.
		Dishwasher,
		// Dryer.
		Dryer,
		// Fan.
		Fan,
		// Kettle.
		Kettle,
		// Light.
		Light,
		// Outlet.
		Outlet,
		// Oven.
		Oven,
		// Refrigerator.
		Refrigerator,
		// Scene.
		Scene,
		// Sprinkler.
		Sprinkler,
		// Switch.
		Switch,
		// Thermostat.
		Thermostat,
		// Vacuum cleaner.
		Vacuum,
		// Washer.
		Washer
	}
}
