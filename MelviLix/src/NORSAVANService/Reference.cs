namespace MelviLix.NORSAVANService {
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class Controllers2 : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int idField;
        
        private string userAccountField;
        
        private string usernameField;
        
        private string serverNameField;
        
        private string accessIDField;
        
        private string machineIDField;
        
        private string publicKeyField;
        
        private string serverVersionField;
        
        private int nodeCountField;
        
        private int userCountField;
        
        private int licensedUsersField;
        
        private string licensedMachineIDField;
        
        private bool freeLicenseField;
        
        private MelviLix.Data.License2Status licenseStatusField;
        
        private int hardwareChangesField;
        
        private string localAddressField;
        
        private string publicAddressField;
        
        private bool dynamicIPField;
        
        private string gatewayAddressField;
        
        private string gatewayServerField;
        
        private int remotePortField;
        
        private string installerAccountField;
        
        private string installerNameField;
        
        private bool supportActiveField;
        
        private byte[] signatureField;
        
        private string rebrandingField;
        
        private string distributorField;
        
        private string controllerTypeField;
        
        private string controllerSerialField;
        
        private string oSSerialField;
        
        private System.DateTime lastTimeField;
        
        private int addUsersField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("ID");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string UserAccount {
            get {
                return this.userAccountField;
            }
            set {
                this.userAccountField = value;
                this.RaisePropertyChanged("UserAccount");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Username {
            get {
                return this.usernameField;
            }
            set {
                this.usernameField = value;
                this.RaisePropertyChanged("Username");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string ServerName {
            get {
                return this.serverNameField;
            }
            set {
                this.serverNameField = value;
                this.RaisePropertyChanged("ServerName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string AccessID {
            get {
                return this.accessIDField;
            }
            set {
                this.accessIDField = value;
                this.RaisePropertyChanged("AccessID");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string MachineID {
            get {
                return this.machineIDField;
            }
            set {
                this.machineIDField = value;
                this.RaisePropertyChanged("MachineID");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string PublicKey {
            get {
                return this.publicKeyField;
            }
            set {
                this.publicKeyField = value;
                this.RaisePropertyChanged("PublicKey");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string ServerVersion {
            get {
                return this.serverVersionField;
            }
            set {
                this.serverVersionField = value;
                this.RaisePropertyChanged("ServerVersion");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public int NodeCount {
            get {
                return this.nodeCountField;
            }
            set {
                this.nodeCountField = value;
                this.RaisePropertyChanged("NodeCount");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public int UserCount {
            get {
                return this.userCountField;
            }
            set {
                this.userCountField = value;
                this.RaisePropertyChanged("UserCount");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public int LicensedUsers {
            get {
                return this.licensedUsersField;
            }
            set {
                this.licensedUsersField = value;
                this.RaisePropertyChanged("LicensedUsers");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public string LicensedMachineID {
            get {
                return this.licensedMachineIDField;
            }
            set {
                this.licensedMachineIDField = value;
                this.RaisePropertyChanged("LicensedMachineID");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public bool FreeLicense {
            get {
                return this.freeLicenseField;
            }
            set {
                this.freeLicenseField = value;
                this.RaisePropertyChanged("FreeLicense");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public MelviLix.Data.License2Status LicenseStatus {
            get {
                return this.licenseStatusField;
            }
            set {
                this.licenseStatusField = value;
                this.RaisePropertyChanged("LicenseStatus");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public int HardwareChanges {
            get {
                return this.hardwareChangesField;
            }
            set {
                this.hardwareChangesField = value;
                this.RaisePropertyChanged("HardwareChanges");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string LocalAddress {
            get {
                return this.localAddressField;
            }
            set {
                this.localAddressField = value;
                this.RaisePropertyChanged("LocalAddress");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string PublicAddress {
            get {
                return this.publicAddressField;
            }
            set {
                this.publicAddressField = value;
                this.RaisePropertyChanged("PublicAddress");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public bool DynamicIP {
            get {
                return this.dynamicIPField;
            }
            set {
                this.dynamicIPField = value;
                this.RaisePropertyChanged("DynamicIP");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public string GatewayAddress {
            get {
                return this.gatewayAddressField;
            }
            set {
                this.gatewayAddressField = value;
                this.RaisePropertyChanged("GatewayAddress");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public string GatewayServer {
            get {
                return this.gatewayServerField;
            }
            set {
                this.gatewayServerField = value;
                this.RaisePropertyChanged("GatewayServer");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public int RemotePort {
            get {
                return this.remotePortField;
            }
            set {
                this.remotePortField = value;
                this.RaisePropertyChanged("RemotePort");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public string InstallerAccount {
            get {
                return this.installerAccountField;
            }
            set {
                this.installerAccountField = value;
                this.RaisePropertyChanged("InstallerAccount");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public string InstallerName {
            get {
                return this.installerNameField;
            }
            set {
                this.installerNameField = value;
                this.RaisePropertyChanged("InstallerName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public bool SupportActive {
            get {
                return this.supportActiveField;
            }
            set {
                this.supportActiveField = value;
                this.RaisePropertyChanged("SupportActive");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=24)]
        public byte[] Signature {
            get {
                return this.signatureField;
            }
            set {
                this.signatureField = value;
                this.RaisePropertyChanged("Signature");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public string Rebranding {
            get {
                return this.rebrandingField;
            }
            set {
                this.rebrandingField = value;
                this.RaisePropertyChanged("Rebranding");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public string Distributor {
            get {
                return this.distributorField;
            }
            set {
                this.distributorField = value;
                this.RaisePropertyChanged("Distributor");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public string ControllerType {
            get {
                return this.controllerTypeField;
            }
            set {
                this.controllerTypeField = value;
                this.RaisePropertyChanged("ControllerType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public string ControllerSerial {
            get {
                return this.controllerSerialField;
            }
            set {
                this.controllerSerialField = value;
                this.RaisePropertyChanged("ControllerSerial");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=29)]
        public string OSSerial {
            get {
                return this.oSSerialField;
            }
            set {
                this.oSSerialField = value;
                this.RaisePropertyChanged("OSSerial");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=30)]
        public System.DateTime LastTime {
            get {
                return this.lastTimeField;
            }
            set {
                this.lastTimeField = value;
                this.RaisePropertyChanged("LastTime");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public int AddUsers {
            get {
                return this.addUsersField;
            }
            set {
                this.addUsersField = value;
                this.RaisePropertyChanged("AddUsers");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class NORSAVANServiceSoapClient : System.ServiceModel.ClientBase<NORSAVANServiceSoap>, NORSAVANServiceSoap {
        
        public NORSAVANServiceSoapClient() {
        }
        
        public NORSAVANServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public NORSAVANServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NORSAVANServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NORSAVANServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public MelviLix.NameSpace.InstallerData GetNORSAVANUpdates(bool mono) {
            return base.Channel.GetNORSAVANUpdates(mono);
        }
        
        public MelviLix.Data.License RegisterController(MelviLix.Data.License license) {
            return base.Channel.RegisterController(license);
        }
        
        public MelviLix.Data.License2 RegisterController2(MelviLix.Data.License2 license) {
            return base.Channel.RegisterController2(license);
        }
        
        public Controllers2[] GetControllers(string userName, string password) {
            return base.Channel.GetControllers(userName, password);
        }
        
        public void GetControllersJson(string userName, string password) {
            base.Channel.GetControllersJson(userName, password);
        }
        
        public Controllers2 GetController(string accessID) {
            return base.Channel.GetController(accessID);
        }
        
        public void GetControllerJson(string accessID) {
            base.Channel.GetControllerJson(accessID);
        }
        
        public string GetPublicAddress(string accessID) {
            return base.Channel.GetPublicAddress(accessID);
        }
        
        public void GetPublicAddressJson(string accessID) {
            base.Channel.GetPublicAddressJson(accessID);
        }
        
        public MelviLix.Data.ServerAddresses GetServerAddresses(string accessID) {
            return base.Channel.GetServerAddresses(accessID);
        }
        
        public void GetServerAddressesJson(string accessID) {
            base.Channel.GetServerAddressesJson(accessID);
        }
        
        public MelviLix.Cloud.SendMessageResult SendEmail(int controllerID, string hardwareID, string to, string subject, string messsage) {
            return base.Channel.SendEmail(controllerID, hardwareID, to, subject, messsage);
        }
        
        public MelviLix.Cloud.SendMessageResult SendNotificationAndroid(int controllerID, string hardwareID, string gcmToken, string messsage) {
            return base.Channel.SendNotificationAndroid(controllerID, hardwareID, gcmToken, messsage);
        }
        
        public MelviLix.Cloud.SendMessageResult SendNotificationiOS(int controllerID, string hardwareID, string gcmToken, string messsage) {
            return base.Channel.SendNotificationiOS(controllerID, hardwareID, gcmToken, messsage);
        }
    }
}
