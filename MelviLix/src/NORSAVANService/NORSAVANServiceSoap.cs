namespace MelviLix.NORSAVANService
{
	using System;
	using System.CodeDom.Compiler;
	using System.ServiceModel;
	using System.ComponentModel;
	using NameSpace;
	using Cloud;
	using System.Xml.Serialization;
    using Drivers;
    using Data;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(ConfigurationName = "NORSAVANService.NORSAVANServiceSoap")]
	public interface NORSAVANServiceSoap
	{
		// SW UPDATE
		[OperationContract(Action = "http://tempuri.org/GetNORSAVANUpdates", ReplyAction="*")]
		[XmlSerializerFormat(SupportFaults=true)]
		InstallerData GetNORSAVANUpdates(
			bool mono
		);

		[OperationContract(Action = "http://tempuri.org/RegisterController", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]       
        Data.License RegisterController(Data.License license);

		[OperationContract(Action = "http://tempuri.org/RegisterController2", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		License2 RegisterController2(License2 license);

		[OperationContract(Action = "http://tempuri.org/GetControllers", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		Controllers2[] GetControllers(
			string userName,
			string password);

		[OperationContract(Action = "http://tempuri.org/GetControllersJson", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		void GetControllersJson(
			string userName,
			string password);

		[OperationContract(Action = "http://tempuri.org/GetController", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		Controllers2 GetController(
			string accessID);

		[OperationContract(Action = "http://tempuri.org/GetControllerJson", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		void GetControllerJson(
			string accessID);

		[OperationContract(Action = "http://tempuri.org/GetPublicAddress", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		string GetPublicAddress(
			string accessID);

		[OperationContract(Action = "http://tempuri.org/GetPublicAddressJson", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		void GetPublicAddressJson(
			string accessID);

		[OperationContract(Action = "http://tempuri.org/GetServerAddresses", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		ServerAddresses GetServerAddresses(
			string accessID);

		[OperationContract(Action = "http://tempuri.org/GetServerAddressesJson", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		void GetServerAddressesJson(
			string accessID);

		// CLOUD MESSAGES
		[OperationContract(Action = "http://tempuri.org/SendEmail", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		SendMessageResult SendEmail(
			int controllerID,
			string hardwareID,
			string to,
			string subject,
			string messsage);

		[OperationContract(Action = "http://tempuri.org/SendNotificationAndroid", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		SendMessageResult SendNotificationAndroid(
			int controllerID,
			string hardwareID,
			string gcmToken,
			string messsage);

		[OperationContract(Action = "http://tempuri.org/SendNotificationiOS", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		SendMessageResult SendNotificationiOS(
			int controllerID,
			string hardwareID,
			string gcmToken,
			string messsage);
	}
}
