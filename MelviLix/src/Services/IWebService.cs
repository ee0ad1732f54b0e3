/*
 * Declares the HTTP surface of a WCF web service: each operation maps one URL template and HTTP
 * verb to a method, and an implementing class supplies the body. GET operations take their inputs
 * from the URL, where query-string and path variables bind to parameters by name. POST operations
 * receive a request body that is either deserialized into a parameter object or, where the
 * parameter is a Stream, handed over unread. Most results are a raw Stream, so the implementation
 * controls the bytes sent back; others are objects, strings, booleans or numbers that WCF
 * serializes.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.IO;
using MelviLix.Services.Params;
using MelviLix.Services.Result;
using MelviLix.Data;
using MelviLix.Helpers;

namespace MelviLix.Services
{
    /// <summary>
    /// The contract namespace is the literal WebService. Changing it changes the namespace used for
    /// the contract's metadata and message elements, so clients built against it would have to
    /// follow.
    /// </summary>
    [ServiceContract(Namespace = "WebService")]
    public interface IWebService
    {
        // Control Manager API

        [OperationContract]
        [WebGet(UriTemplate = "")]
        Stream Default();

        /// <summary>
        /// Both credentials arrive as query-string values. If either key is absent from the URL,
        /// WCF binds null to that parameter rather than rejecting the request.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "Demo?user={user}&pass={pass}")]
        Stream Demo(string user, string pass);

        /// <summary>
        /// Because path is a query value, it can carry slashes once URL-encoded, unlike the
        /// path-segment variables of Styles and Scripts.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "Images?assem={assem}&path={path}")]
        Stream Images(string assem, string path);

        [OperationContract]
        [WebGet(UriTemplate = "Help?path={path}")]
        Stream Help(string path);

        /// <summary>
        /// Each path variable matches exactly one URL segment. Styles/Core/site.css binds assem to
        /// Core and path to site.css, while Styles/Core/css/site.css does not match this template.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "Styles/{assem}/{path}")]
        Stream Styles(string assem, string path);

        /// <summary>
        /// Binds like Styles, one segment per variable, so a nested script path does not fit the
        /// template.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "Scripts/{assem}/{path}")]
        Stream Scripts(string assem, string path);

        /// <summary>
        /// The template is a fixed literal, so nothing is bound, and the URL ends in .js the way a
        /// browser requests a script file.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "Worker.js")]
        Stream Worker();

        [OperationContract]
        [WebGet(UriTemplate = "ScriptBundle")]
        Stream ScriptBundle();

        [OperationContract]
        [WebGet(UriTemplate = "Install/{path}")]
        Stream Install(string path);

        /// <summary>
        /// The query key is source but the bound parameter is path. UriTemplate pairs them only
        /// through the {path} placeholder, so renaming the parameter without renaming the
        /// placeholder breaks the binding.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "Media?source={path}")]
        Stream Media(string path);

        /// <summary>
        /// Both values come from the query string, and either binds as null when its key is
        /// missing.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "InternalImage?path={path}&name={name}")]
        Stream InternalImage(string path, string name);

        /// <summary>
        /// A fixed file-like name with no variables, so the method takes no arguments.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "sample.mov")]
        Stream Sample();

        /// <summary>
        /// Request and response are JSON. With the default bare body style, the JSON object maps
        /// directly onto LoginParams and the LoginResult is written as the top-level response
        /// object.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Login", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        LoginResult Login(LoginParams data);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "LoginConfig", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        LoginResult LoginConfig(LoginParams data);

        /// <summary>
        /// The string result is serialized as a JSON string, so clients receive it quoted rather
        /// than as raw text.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ChangeLoginCredentials", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        string ChangeLoginCredentials(ChangeLoginCredentialsParams param);

        /// <summary>
        /// A void GET answers with an empty response body, so the caller learns only the HTTP
        /// status.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "Logout")]
        void Logout();

        [OperationContract]
        [WebGet(UriTemplate = "GetTranslations")]
        Stream GetTranslations();

        [OperationContract]
        [WebGet(UriTemplate = "GetTheme")]
        Stream GetTheme();

        /// <summary>
        /// Only the request format is set. The Stream result skips serialization, so the
        /// implementation decides the response content.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetPanel", RequestFormat = WebMessageFormat.Json)]
        Stream GetPanel(NodePathParams path);

        [OperationContract]
        [WebGet(UriTemplate = "GetMessages")]
        Stream GetMessages();

        [OperationContract]
        [WebGet(UriTemplate = "GetClientData")]
        Stream GetClientData();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetConfigData", RequestFormat = WebMessageFormat.Json)]
        Stream GetConfigData(GetConfigDataParams param);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetNodeData", RequestFormat = WebMessageFormat.Json)]
        Stream GetNodeData(NodePathParams name);
        
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetNode", RequestFormat = WebMessageFormat.Json)]
        Stream GetNode(NodePathParams name);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetValue", RequestFormat = WebMessageFormat.Json)]
        Stream GetValue(GetValueParams data);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetValueConfig", RequestFormat = WebMessageFormat.Json)]
        Stream GetValueConfig(GetValueParams data);

        /// <summary>
        /// Bare is stated explicitly but matches the default, so the JSON body is the
        /// SetValueParams object itself, not wrapped in a member named data.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SetValue", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        WebResult SetValue(SetValueParams data);

        /// <summary>
        /// ResponseFormat is unset, unlike SetValue, so the WebResult is written in the endpoint's
        /// default response format, which need not be JSON.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SetSettingConfig", RequestFormat = WebMessageFormat.Json)]
        WebResult SetSettingConfig(SetValueParams par);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SetValueConfig", RequestFormat = WebMessageFormat.Json)]
        WebResult SetValueConfig(SetValueParams par);

        /// <summary>
        /// Returns nothing, so the response body is empty whatever the outcome.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SetValueSetting", RequestFormat = WebMessageFormat.Json)]
        void SetValueSetting(SetValueSettingsParams par);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SetValueUnits", RequestFormat = WebMessageFormat.Json)]
        void SetValueUnits(SetValueUnitsParams par);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetValueData", RequestFormat = WebMessageFormat.Json)]
        Stream GetValueData(GetValueSettingsParams par);


        /// <summary>
        /// Same binding as SetValue: a bare JSON body in and a JSON WebResult out.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "CallFunction", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        WebResult CallFunction(CallFunctionParams data);

        /// <summary>
        /// Format settings match CallFunction; only the route differs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "CallFunctionConfig", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        WebResult CallFunctionConfig(CallFunctionParams par);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "AddSubnode", RequestFormat = WebMessageFormat.Json)]
        Stream AddSubnode(AddSubnodeParams param);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "AddSubnodeCopy", RequestFormat = WebMessageFormat.Json)]
        Stream AddSubnodeCopy(AddSubnodeCopyParams par);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ImportNode", RequestFormat = WebMessageFormat.Json)]
        Stream ImportNode(InsertNodeParam par);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ReplaceNode", RequestFormat = WebMessageFormat.Json)]
        Stream ReplaceNode(InsertNodeParam par);

        /// <summary>
        /// The bool is the whole response, so no detail travels back beyond true or false.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RemoveNode", RequestFormat = WebMessageFormat.Json)]
        bool RemoveNode(RemoveNodeParams path);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "MoveNode", RequestFormat = WebMessageFormat.Json)]
        bool MoveNode(MoveNodeParams param);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RenameNode", RequestFormat = WebMessageFormat.Json)]
        bool RenameNode(RenameNodeParams param);

        /// <summary>
        /// All four variables are required single path segments. ChartCSV/a/b/c lacks name and does
        /// not match, and any value containing a slash must be encoded to fit its segment.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "ChartCSV/{path}/{time}/{viewType}/{name}")]
        Stream ChartCSV(string path, string time, string viewType, string name);

        /// <summary>
        /// Three required path segments, bound the same way as ChartCSV.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "DataFiles/{path}/{name}/{display}")]
        Stream DataFiles(string path, string name, string display);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDeviceForm", RequestFormat = WebMessageFormat.Json)]
        Stream GetDeviceForm(GetDeviceFormParams data);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetControl", RequestFormat = WebMessageFormat.Json)]
        Stream GetControl(GetControlParams data);

        [OperationContract]
        [WebGet(UriTemplate = "GetNameSpace")]
        Stream GetNameSpace();

        [OperationContract]
        [WebGet(UriTemplate = "GetConfiguration")]
        Stream GetConfiguration();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ExportConfiguration", RequestFormat = WebMessageFormat.Json)]
        Stream ExportConfiguration(NodePathParams path);

        /// <summary>
        /// A Stream parameter receives the raw request body unparsed, so reading and interpreting
        /// it is left entirely to the implementation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ImportConfiguration")]
        void ImportConfiguration(Stream str);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetNodeCopy", RequestFormat = WebMessageFormat.Json)]
        Stream GetNodeCopy(NodePathParams name);

        [OperationContract]
        [WebGet(UriTemplate = "RestartConfiguration")]
        void RestartConfiguration();

        [OperationContract]
        [WebGet(UriTemplate = "NewConfiguration")]
        void NewConfiguration();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetNodeObject", RequestFormat = WebMessageFormat.Json)]
        Stream GetNodeObject(NodePathParams name);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDataFile", RequestFormat = WebMessageFormat.Json)]
        Stream GetDataFile(GetDataFileParam param);

        /// <summary>
        /// The raw body arrives as a Stream, as in ImportConfiguration.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SetDataFileJS")]
        void SetDataFileJS(Stream mems);

        /// <summary>
        /// Also takes the unparsed request body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SetDataFile")]
        void SetDataFile(Stream mems);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetMediaFile", RequestFormat = WebMessageFormat.Json)]
        Stream GetMediaFile(NodePathParams name);

        /// <summary>
        /// Also takes the unparsed request body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SetMediaFile")]
        void SetMediaFile(Stream mems);

        /// <summary>
        /// Returns a list that WCF serializes rather than a Stream, so NodeFile must be
        /// serializable in the response format.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "DownloadNodeFiles", RequestFormat = WebMessageFormat.Json)]
        List<NodeFile> DownloadNodeFiles(NodePathParams name);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UploadNodeFiles")]
        void UploadNodeFiles(UploadNodeFilesParams data);

        [OperationContract]
        [WebGet(UriTemplate = "Undo")]
        void Undo();

        [OperationContract]
        [WebGet(UriTemplate = "Redo")]
        void Redo();

        /// <summary>
        /// installer is a single path segment, so it cannot contain a slash.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetInstallerVersion/{installer}")]
        string GetInstallerVersion(string installer);

        [OperationContract]
        [WebGet(UriTemplate = "GetPluginList")]
        Stream GetPluginList();

        /// <summary>
        /// The plugin path comes from the query string and can carry encoded slashes.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetPlugin?pluginPath={pluginPath}")]
        Stream GetPlugin(string pluginPath);

        // Mobile App API

        [OperationContract]
        [WebGet(UriTemplate = "GetAccessID")]
        Stream GetAccessID();

        /// <summary>
        /// The push token arrives in a JSON body, and the response body is empty.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateAndroidPushToken", RequestFormat = WebMessageFormat.Json)]
        void UpdateAndroidPushToken(UpdateDeviceTokenParams param);

        // WebDashboard API

        [OperationContract]
        [WebGet(UriTemplate = "GetCMConfigInstallerVersion")]
        string GetCMConfigInstallerVersion();

        [OperationContract]
        [WebGet(UriTemplate = "GetCMConfigInstaller")]
        Stream GetCMConfigInstaller();

        [OperationContract]
        [WebGet(UriTemplate = "GetCMClientInstallerVersion")]
        string GetCMClientInstallerVersion();

        [OperationContract]
        [WebGet(UriTemplate = "GetCMClientInstaller")]
        Stream GetCMClientInstaller();

        [OperationContract]
        [WebGet(UriTemplate = "CreateBackup")]
        void CreateBackup();
        
        /// <summary>
        /// The long is serialized directly as the response body.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetBackupStatus")]
        long GetBackupStatus();

        /// <summary>
        /// The offset arrives as text from the query string, and is null when the key is missing.
        /// Parsing it and handling non-numeric input fall to the implementation.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetBackupBytes?offset={offsetStr}", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Stream GetBackupBytes(string offsetStr);

        /// <summary>
        /// Wrapped style means the body must be an object with a member named data that holds the
        /// UploadDataParams, e.g. {"data": {...}}. The string result is likewise wrapped, in a
        /// member named UploadBackupBytesResult.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UploadBackupBytes", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string UploadBackupBytes(UploadDataParams data);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "FindExternalUsages", RequestFormat = WebMessageFormat.Json)]
        Stream FindExternalUsages(NodePathParams name);

        // Dashboard API

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetChangedValues", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Stream GetChangedValues(ChangedValuesRequest request);

        /// <summary>
        /// Takes its notes in a JSON body and sends back an empty body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SetNodeNotes", RequestFormat = WebMessageFormat.Json)]
        void SetNodeNotes(SetNodeNotesParams par);

    }
}
