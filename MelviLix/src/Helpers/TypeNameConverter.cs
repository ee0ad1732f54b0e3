/*
 * Resolves the type names stored in a serialized stream to types that can be loaded now, acting as
 * the binder a .NET formatter calls once for each type name it meets. BindToType first drops the
 * version and culture part of an assembly name whose public key token is null. It sends names that
 * contain System.Drawing.Color, Size or Point to MelviLix.Drawing types, and otherwise asks
 * Type.GetType for the name as written. If that yields nothing, it walks a long table of old-name
 * and new-name pairs, each tried through ChangeNameSpace, which matches either the exact old name
 * or a generic List of it and loads the new name from a given assembly. The first non-null result
 * wins; a name no step resolves is added to ErrorReport, written to the console and bound to
 * object.
 */
using System;
using System.Collections.Generic;
using MelviLix.Data;


namespace MelviLix.Helpers
{
    /// <summary>
    /// Derives from SerializationBinder, so a formatter whose Binder is set to an instance asks
    /// BindToType for each type name it reads. One instance keeps one ErrorReport for every call
    /// made on it.
    /// </summary>
    public class TypeNameConverter : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// Holds every type name BindToType could not resolve, one per line under a single header
        /// line; an empty string means no failure so far. It is only ever appended to, so read it
        /// after deserializing, and use a new binder for each stream if a report for one stream is
        /// wanted.
        /// </summary>
        public string ErrorReport { get; set; }

        /// <summary>
        /// Starts the report as the empty string, which BindToType relies on: it writes the header
        /// only while the report still equals "".
        /// </summary>
        public TypeNameConverter()
        {
            ErrorReport = "";
        }

        /// <summary>
        /// Returns a loadable type for one stored name, never null, by trying a fixed sequence of
        /// lookups and keeping the first hit. Both arguments must be non-null, because Contains is
        /// called on each straight away. Names are compared with ordinal, case-sensitive string
        /// operations, so a stored name that differs only in case from a table entry does not match
        /// it.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Only assembly names with a null public key token are shortened; names with a real
            // token keep their full identity and must match an assembly of exactly that identity
            // in the Type.GetType call below.
            if (assemblyName.Contains(", PublicKeyToken=null"))
            {
                // Keeps the text before the first comma. Example: "MelviLix, Version=…,
                // Culture=neutral, PublicKeyToken=null" becomes "MelviLix", so Type.GetType below
                // accepts whichever MelviLix assembly is present instead of demanding the recorded
                // version.
                assemblyName = assemblyName.Substring(0, assemblyName.IndexOf(","));
            }
            // Stays null until some step resolves the name; every later step is guarded by a null
            // test, so the first step that finds a type decides the result and the rest are
            // skipped.
            Type type = null;
            // Contains, not equality, so names that only wrap a Color, such as a List of it, also
            // enter this branch. The three tests are checked in order and are exclusive: a name
            // holding both Color and Point enters only the Color branch. ChangeNameSpace resolves
            // just the exact name or a List of it; for any other name it returns null, and the
            // table below gets the name instead.
            if (typeName.Contains("System.Drawing.Color"))
            {
                // Color, and Size and Point below, are loaded from the MelviLix assembly, so
                // stored System.Drawing values come back as MelviLix.Drawing types with the same
                // short names.
                type = this.ChangeNameSpace("System.Drawing.Color", typeName, "MelviLix.Drawing.Color", "MelviLix");
            }
            else if (typeName.Contains("System.Drawing.Size"))
            {
                type = this.ChangeNameSpace("System.Drawing.Size", typeName, "MelviLix.Drawing.Size", "MelviLix");
            }
            else if (typeName.Contains("System.Drawing.Point"))
            {
                // System.Drawing.PointF also contains this text, but ChangeNameSpace finds neither
                // an exact match nor the pattern "List`1[[System.Drawing.Point," in it, so it
                // returns null and the name goes on down the table.
                type = this.ChangeNameSpace("System.Drawing.Point", typeName, "MelviLix.Drawing.Point", "MelviLix");
            }
            else
            {
                // All other names are tried as they stand, joined with the possibly shortened
                // assembly name. This overload of Type.GetType returns null rather than throwing
                // when the type cannot be found, and that null is what hands the name to the table
                // below.
                type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
            }
            // From here on, each step pairs one old full type name with its present name and
            // assembly. typeName is never reassigned, so every step compares against the name as
            // stored in the stream. A target name that appears again as a filter further down is
            // not followed a second time: each lookup is a single hop.
            if (type == null)
                type = this.ChangeNameSpace("CMCommon.CMObjectHost", typeName, "MelviLix.Data.NodeHost", "MelviLix");
            if (type == null)
            {
                // CMCommon.Objects.Building maps to MelviLix.Main.Building here. A later step
                // sends the same old name to DorroFen.Building, and that one is reached only when
                // this load returns null.
                type = this.ChangeNameSpace("CMCommon.Objects.Building", typeName, "MelviLix.Main.Building", "MelviLix");
            }
            if (type == null)
            {
                // UserFolder, DeviceFolder and TaskFolder map to Users, Devices and Tasks in
                // MelviLix.Main; the stored data is read into those types.
                type = this.ChangeNameSpace("CMCommon.Objects.UserFolder", typeName, "MelviLix.Main.Users", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Objects.DeviceFolder", typeName, "MelviLix.Main.Devices", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Objects.TaskFolder", typeName, "MelviLix.Main.Tasks", "MelviLix");
            }
            if (type == null)
            {
                // ThemeFolder binds to the Themes type in MelviLix.Main. The same pairing appears
                // again lower in the table; it produces the same result, because the same name is
                // loaded from the same assembly.
                type = this.ChangeNameSpace("CMTheme.Common.ThemeFolder", typeName, "MelviLix.Main.Themes", "MelviLix");
            }
            if (type == null)
            {
                // The object reference type moves from CMCommon into MelviLix.References and drops
                // the CM prefix from its short name.
                type = this.ChangeNameSpace("CMCommon.CMObjectReference", typeName, "MelviLix.References.ObjectReference", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Helpers.ThemeTemplate", typeName, "MelviLix.Templates.ThemeTemplate", "MelviLix");
            }
            if (type == null)
            {
                // User and ClientUserType move from CMCommon.Users into MelviLix.Main.
                // ClientUserType has a second target, MelviLix.Data.UserType, which is tried near
                // the end only when this load returns null.
                type = this.ChangeNameSpace("CMCommon.Users.User", typeName, "MelviLix.Main.User", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Users.ClientUserType", typeName, "MelviLix.Main.ClientUserType", "MelviLix");
            }
            if (type == null)
            {
                // Here the old name already lies in a RenriLia namespace; only its place changes,
                // into a Nodes sub-namespace of the RenriLia.DSC assembly. The assembly recorded
                // in the stream is never consulted by any table step; the assembly named as the
                // last argument is always used.
                type = this.ChangeNameSpace("RenriLia.DSC.DSCSerial", typeName, "RenriLia.DSC.Nodes.DSCSerial", "RenriLia.DSC");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.DSC.DSCHardwareInterfacesEnum", typeName, "RenriLia.DSC.Common.DSCHardwareInterfacesEnum", "RenriLia.DSC");
            }
            if (type == null)
            {
                // Features stored under CMServer.Common each move to a RenriLia assembly named
                // after the feature: SunriseSunset, Weather and RSS here, and IPCamera and
                // Computer further down.
                type = this.ChangeNameSpace("CMServer.Common.SunriseSunset", typeName, "RenriLia.SunriseSunset.SunriseSunset", "RenriLia.SunriseSunset");
            }
            if (type == null)
            {
                // The variable container and, further down, its Integer, Double, Boolean, String
                // and DateAndTime nodes all load from the RenriLia.Variables assembly. The node
                // types sit in a Nodes sub-namespace.
                type = this.ChangeNameSpace("CMCommon.Variables.Variables", typeName, "RenriLia.Variables.Variables", "RenriLia.Variables");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Common.Weather", typeName, "RenriLia.Weather.Weather", "RenriLia.Weather");
            }
            if (type == null)
            {
                // CMCommon.Helpers.Unit joins the weather assembly as RenriLia.Weather.Unit. A
                // separate step maps CMTheme.General.Unit to RenriLia.Weather.Controls.Unit, a
                // different type in the same assembly.
                type = this.ChangeNameSpace("CMCommon.Helpers.Unit", typeName, "RenriLia.Weather.Unit", "RenriLia.Weather");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Common.RSS", typeName, "RenriLia.RSS.RSS", "RenriLia.RSS");
            }
            if (type == null)
            {
                // The theme node types and their enums go from the CMTheme root into
                // NORSAVANTheme.Nodes. Later steps map CMTheme.Nodes.* names to the same targets,
                // so streams that used either old layout resolve to one set of types.
                type = this.ChangeNameSpace("CMTheme.MainNode", typeName, "NORSAVANTheme.Nodes.MainNode", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.HistoryButtonsModeEnum", typeName, "NORSAVANTheme.Nodes.HistoryButtonsModeEnum", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.PositioningTypes", typeName, "NORSAVANTheme.Nodes.PositioningTypes", "NORSAVANTheme");
            }
            if (type == null)
            {
                // GC100 driver settings and connection type move from a Helpers namespace under
                // CMConfig to a Common namespace in the RenriLia.GC100 assembly.
                type = this.ChangeNameSpace("CMConfig.GC100.Helpers.IRLDriverSettings", typeName, "RenriLia.GC100.Common.IRLDriverSettings", "RenriLia.GC100");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMConfig.GC100.Helpers.IRDriverConnectionType", typeName, "RenriLia.GC100.Common.IRDriverConnectionType", "RenriLia.GC100");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.CMObjectHost", typeName, "MelviLix.Data.NodeHost", "MelviLix");
            }
            if (type == null)
            {
                // CMPanelTemplateReference binds to MelviLix.References.ThemePanelReference.
                // CMCommon.CMThemePanelReference, further down, binds to the same type, so two old
                // names share one target.
                type = this.ChangeNameSpace("CMTheme.Common.CMPanelTemplateReference", typeName, "MelviLix.References.ThemePanelReference", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Helpers.ControlTemplates", typeName, "MelviLix.Templates.ControlTemplates", "MelviLix");
            }
            if (type == null)
            {
                // The old settings interface binds to the interface
                // MelviLix.Interfaces.IThemeControl. The formatter therefore receives an interface
                // type for this name, not a class.
                type = this.ChangeNameSpace("CMCommon.ICMUISettings", typeName, "MelviLix.Interfaces.IThemeControl", "MelviLix");
            }
            if (type == null)
            {
                // Client device types (Windows here, Android and iOS further down) each move into
                // MelviLix.Main.ClientDevices and keep their short names.
                type = this.ChangeNameSpace("CMCommon.Users.WindowsClient", typeName, "MelviLix.Main.ClientDevices.WindowsClient", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Variables.Integer", typeName, "RenriLia.Variables.Nodes.Integer", "RenriLia.Variables");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Common.IPCamera", typeName, "RenriLia.IPCamera.IPCamera", "RenriLia.IPCamera");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Variables.Double", typeName, "RenriLia.Variables.Nodes.Double", "RenriLia.Variables");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Common.Computer", typeName, "RenriLia.Computer.Computer", "RenriLia.Computer");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Common.PowerPropertyMode", typeName, "RenriLia.Computer.PowerPropertyMode", "RenriLia.Computer");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.MenuNode", typeName, "NORSAVANTheme.Nodes.MenuNode", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.PanelNode", typeName, "NORSAVANTheme.Nodes.PanelNode", "NORSAVANTheme");
            }
            if (type == null)
            {
                // Schedule and task-command types from CMCommon.Tasks land under
                // RenriLia.Tasks.Common, keeping their Schedule or Scene sub-namespace.
                type = this.ChangeNameSpace("CMCommon.Tasks.Schedule.IScheduleCommand", typeName, "RenriLia.Tasks.Common.Schedule.IScheduleCommand", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Tasks.Schedule.ScheduleParameters", typeName, "RenriLia.Tasks.Common.Schedule.ScheduleParameters", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Helpers.ControlTemplate", typeName, "MelviLix.Templates.ControlTemplate", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Tasks.ITaskCommand", typeName, "RenriLia.Tasks.Common.ITaskCommand", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Tasks.Schedule.ScheduleTimeEvent", typeName, "RenriLia.Tasks.Common.Schedule.ScheduleTimeEvent", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Variables.Boolean", typeName, "RenriLia.Variables.Nodes.Boolean", "RenriLia.Variables");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Tasks.Schedule.SetValue", typeName, "RenriLia.Tasks.Common.Schedule.SetValue", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Tasks.ThermostateMode", typeName, "RenriLia.Tasks.Common.ThermostateMode", "RenriLia.Tasks");
            }
            if (type == null)
            {
                // Control types under CMTheme.Property map to NORSAVANTheme.Controls with the same
                // short name. Property.Integer and Property.Double land on NORSAVANTheme.Controls
                // types, while CMCommon.Variables.Integer and CMCommon.Variables.Double go to
                // RenriLia.Variables.Nodes, so the namespace decides which of the same-named types
                // is used.
                type = this.ChangeNameSpace("CMTheme.Property.Integer", typeName, "NORSAVANTheme.Controls.Integer", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Property.IntControlType", typeName, "NORSAVANTheme.Controls.IntControlType", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Property.PercentBarType", typeName, "NORSAVANTheme.Controls.PercentBarType", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Property.ColorPicker", typeName, "NORSAVANTheme.Controls.ColorPicker", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Property.Boolean", typeName, "NORSAVANTheme.Controls.Boolean", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Property.BoolControlType", typeName, "NORSAVANTheme.Controls.BoolControlType", "NORSAVANTheme");
            }
            if (type == null)
            {
                // CMTheme.Tasks.Schedule becomes a control type, RenriLia.Tasks.Controls.Schedule,
                // and CMServer.Tasks.Schedule further down becomes RenriLia.Tasks.Schedule. Both
                // live in the same assembly but are different types.
                type = this.ChangeNameSpace("CMTheme.Tasks.Schedule", typeName, "RenriLia.Tasks.Controls.Schedule", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Property.DoubleControlType", typeName, "NORSAVANTheme.Controls.DoubleControlType", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Property.Double", typeName, "NORSAVANTheme.Controls.Double", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.General.DateTime", typeName, "NORSAVANTheme.Controls.DateTime", "NORSAVANTheme");
            }
            if (type == null)
            {
                // The order of WeatherDisplayType and Weather makes no difference. The exact
                // compare, and the comma that ends the List pattern in ChangeNameSpace, stop the
                // filter CMTheme.General.Weather from matching CMTheme.General.WeatherDisplayType.
                type = this.ChangeNameSpace("CMTheme.General.WeatherDisplayType", typeName, "RenriLia.Weather.Controls.WeatherDisplayType", "RenriLia.Weather");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.General.Weather", typeName, "RenriLia.Weather.Controls.Weather", "RenriLia.Weather");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.General.Unit", typeName, "RenriLia.Weather.Controls.Unit", "RenriLia.Weather");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.General.PanelLink", typeName, "NORSAVANTheme.Controls.PanelLink", "NORSAVANTheme");
            }
            if (type == null)
            {
                // DSC control types (AlarmPartitionLabel here, AlarmPartition further down) go to
                // RenriLia.DSC.Controls. The device-side AlarmPartition from CMServer.DSC.Devices
                // goes to RenriLia.DSC.Devices instead.
                type = this.ChangeNameSpace("CMTheme.DSC.AlarmPartitionLabel", typeName, "RenriLia.DSC.Controls.AlarmPartitionLabel", "RenriLia.DSC");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Tasks.Scene.SceneParameters", typeName, "RenriLia.Tasks.Common.Scene.SceneParameters", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.General.Frame", typeName, "NORSAVANTheme.Controls.Frame", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Tasks.Schedule.RepeatType", typeName, "RenriLia.Tasks.Common.Schedule.RepeatType", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Tasks.Schedule.RunFunction", typeName, "RenriLia.Tasks.Common.Schedule.RunFunction", "RenriLia.Tasks");
            }
            if (type == null)
            {
                // The short name changes as well as the namespace: CMObjectPropertyReference
                // becomes ThemeValueReference, and further down CMObjectNameReference becomes
                // ThemeObjectReference and CMObjectFunctionReference becomes
                // ThemeFunctionReference, all in NORSAVANTheme.References.
                type = this.ChangeNameSpace("CMTheme.Common.CMObjectPropertyReference", typeName, "NORSAVANTheme.References.ThemeValueReference", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Common.ValueTextClass", typeName, "NORSAVANTheme.Helpers.ValueTextClass", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Common.CMObjectNameReference", typeName, "NORSAVANTheme.References.ThemeObjectReference", "NORSAVANTheme");
            }
            if (type == null)
            {
                // Second old name for MelviLix.References.ThemePanelReference, alongside
                // CMTheme.Common.CMPanelTemplateReference above.
                type = this.ChangeNameSpace("CMCommon.CMThemePanelReference", typeName, "MelviLix.References.ThemePanelReference", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.General.StartProgram", typeName, "NORSAVANTheme.Controls.StartProgram", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.General.AndroidProgStartEnable", typeName, "NORSAVANTheme.Controls.AndroidProgStartEnable", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.General.Spacer", typeName, "NORSAVANTheme.Controls.Spacer", "NORSAVANTheme");
            }
            if (type == null)
            {
                // The RSS reader control loads from RenriLia.RSS. A later step maps
                // CMServer.RSS.Controls.RssReader to the same target.
                type = this.ChangeNameSpace("CMTheme.General.RssReader", typeName, "RenriLia.RSS.Controls.RssReader", "RenriLia.RSS");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.General.TextLabel", typeName, "NORSAVANTheme.Controls.TextLabel", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.General.WebBrowser", typeName, "NORSAVANTheme.Controls.WebBrowser", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Function.RunFunction", typeName, "NORSAVANTheme.Controls.RunFunction", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Property.TextValue", typeName, "NORSAVANTheme.Controls.TextValue", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.DSC.AlarmPartition", typeName, "RenriLia.DSC.Controls.AlarmPartition", "RenriLia.DSC");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.GC100.DeviceState", typeName, "RenriLia.GC100.Controls.DeviceState", "RenriLia.GC100");
            }
            if (type == null)
            {
                // ADSRecorder keeps its own control type. The five names that follow it
                // (ACTiCamera, IPCamera, JpgCamera, MjpgCamera and VLCPlayer) all bind to the
                // single RenriLia.IPCamera.Controls.IPCamera, so data saved for any of them is
                // read into that one type.
                type = this.ChangeNameSpace("CMTheme.IPCamera.ADSRecorder", typeName, "RenriLia.IPCamera.Controls.ADSRecorder", "RenriLia.IPCamera");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.IPCamera.ACTiCamera", typeName, "RenriLia.IPCamera.Controls.IPCamera", "RenriLia.IPCamera");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.IPCamera.IPCamera", typeName, "RenriLia.IPCamera.Controls.IPCamera", "RenriLia.IPCamera");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.IPCamera.JpgCamera", typeName, "RenriLia.IPCamera.Controls.IPCamera", "RenriLia.IPCamera");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.IPCamera.MjpgCamera", typeName, "RenriLia.IPCamera.Controls.IPCamera", "RenriLia.IPCamera");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.IPCamera.VLCPlayer", typeName, "RenriLia.IPCamera.Controls.IPCamera", "RenriLia.IPCamera");
            }
            if (type == null)
            {
                // Data logger types split between RenriLia.Tasks.Controls for the control and its
                // control-type enum, and RenriLia.Tasks.Common.DataLogger for ZoomLevel.
                type = this.ChangeNameSpace("CMTheme.Tasks.DataLoggerControlType", typeName, "RenriLia.Tasks.Controls.DataLoggerControlType", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Tasks.DataLogger", typeName, "RenriLia.Tasks.Controls.DataLogger", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Tasks.DataLogger", typeName, "RenriLia.Tasks.Controls.DataLogger", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Tasks.DataLogger.ZoomLevel", typeName, "RenriLia.Tasks.Common.DataLogger.ZoomLevel", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Tasks.DataLogger.ZoomLevel", typeName, "RenriLia.Tasks.Common.DataLogger.ZoomLevel", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Tasks.Scene", typeName, "RenriLia.Tasks.Controls.Scene", "RenriLia.Tasks");
            }
            if (type == null)
            {
                // Player control types move from CMTheme.XBMC to RenriLia.XBMC.Controls in the
                // RenriLia.XBMC assembly. The remote device type, CMServer.XBMC.XBMCRemote, is
                // mapped further down.
                type = this.ChangeNameSpace("CMTheme.XBMC.Playlist", typeName, "RenriLia.XBMC.Controls.Playlist", "RenriLia.XBMC");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.XBMC.Library", typeName, "RenriLia.XBMC.Controls.Library", "RenriLia.XBMC");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.XBMC.Remote", typeName, "RenriLia.XBMC.Controls.Remote", "RenriLia.XBMC");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.XBMC.NowPlaying", typeName, "RenriLia.XBMC.Controls.NowPlaying", "RenriLia.XBMC");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Tasks.Scene.SceneValue", typeName, "RenriLia.Tasks.Common.Scene.SceneValue", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Common.CMObjectFunctionReference", typeName, "NORSAVANTheme.References.ThemeFunctionReference", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.DSC.PartitionState", typeName, "RenriLia.DSC.Common.PartitionState", "RenriLia.DSC");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Tasks.Schedule.CustomValue", typeName, "RenriLia.Tasks.Common.Schedule.CustomValue", "RenriLia.Tasks");
            }
            if (type == null)
            {
                // CMString leaves CMCommon for MelviLix.ValueTypes and keeps its short name.
                type = this.ChangeNameSpace("CMCommon.CMString", typeName, "MelviLix.ValueTypes.CMString", "MelviLix");
            }
            if (type == null)
            {
                // Plot data types for the data logger control keep their PlotData sub-namespace
                // under RenriLia.Tasks.Controls.
                type = this.ChangeNameSpace("CMTheme.Tasks.PlotData.CounterPlotDataUI", typeName, "RenriLia.Tasks.Controls.PlotData.CounterPlotDataUI", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Tasks.PlotData.AnalogPlotDataUI", typeName, "RenriLia.Tasks.Controls.PlotData.AnalogPlotDataUI", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Users.AndroidClient", typeName, "MelviLix.Main.ClientDevices.AndroidClient", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Users.iOSClient", typeName, "MelviLix.Main.ClientDevices.iOSClient", "MelviLix");
            }
            if (type == null)
            {
                // Device types from CMServer.* move to RenriLia.* assemblies named after their
                // device family, for example Zwave here and DSC, EnOcean, GC100, SMA, UPS and
                // Modbus below. Most keep their Devices or Subdevices sub-namespace, while the
                // Zwave ones go into a Nodes sub-namespace.
                type = this.ChangeNameSpace("CMServer.Zwave.Devices.DigitalOutput", typeName, "RenriLia.Zwave.Nodes.DigitalOutput", "RenriLia.Zwave");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Zwave.Devices.Dimmer", typeName, "RenriLia.Zwave.Nodes.Dimmer", "RenriLia.Zwave");
            }
            if (type == null)
            {
                // LicenseStatus and LicenseProfile are tried before License. Because each match is
                // exact or ends at a comma, putting License first would give the same results.
                type = this.ChangeNameSpace("CMCommon.Helpers.LicenseStatus", typeName, "MelviLix.Data.LicenseStatus", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Helpers.LicenseProfile", typeName, "MelviLix.Data.LicenseProfile", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Helpers.License", typeName, "MelviLix.Data.License", "MelviLix");
            }
            if (type == null)
            {
                // Location and its latitude and longitude enums move from CMCommon.Helpers to
                // MelviLix.Helpers.
                type = this.ChangeNameSpace("CMCommon.Helpers.LatitudeTypeEnum", typeName, "MelviLix.Helpers.LatitudeTypeEnum", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Helpers.Location", typeName, "MelviLix.Helpers.Location", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Helpers.LongitudeTypeEnum", typeName, "MelviLix.Helpers.LongitudeTypeEnum", "MelviLix");
            }
            if (type == null)
            {
                // CMServer.DSC.DSCSerial maps to RenriLia.DSC.DSCSerial, which is itself a filter
                // mapped to RenriLia.DSC.Nodes.DSCSerial earlier. Lookups are one hop, so that
                // second rename applies only to streams that stored the RenriLia name.
                type = this.ChangeNameSpace("CMServer.DSC.DSCSerial", typeName, "RenriLia.DSC.DSCSerial", "RenriLia.DSC");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EnOcean.EnOceanBBIPGateway", typeName, "RenriLia.EnOcean.EnOceanBBIPGateway", "RenriLia.EnOcean");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.GC100.GC100", typeName, "RenriLia.GC100.GC100", "RenriLia.GC100");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.SMSAndEmail.SMSEmail", typeName, "RenriLia.SMSAndEmail.SMSEmail", "RenriLia.SMSAndEmail");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.SMA.SMAWebBox", typeName, "RenriLia.SMA.SMAWebBox", "RenriLia.SMA");
            }
            if (type == null)
            {
                // The plus sign is the CLR separator for a nested type: DataFormatType declared
                // inside GenericModbus. Both the exact compare and Type.GetType use this form, so
                // only the outer namespace and the assembly change.
                type = this.ChangeNameSpace("CMServer.Modbus.Common.GenericModbus+DataFormatType", typeName, "RenriLia.Modbus.Common.GenericModbus+DataFormatType", "RenriLia.Modbus");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.SMSAndEmail.Helpers.Person", typeName, "RenriLia.SMSAndEmail.Helpers.Person", "RenriLia.SMSAndEmail");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.DSC.Devices.AlarmPartition", typeName, "RenriLia.DSC.Devices.AlarmPartition", "RenriLia.DSC");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EnOcean.Devices.FourValueSensor", typeName, "RenriLia.EnOcean.Devices.FourValueSensor", "RenriLia.EnOcean");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.UPSGeneric.UPSGeneric", typeName, "RenriLia.UPSGeneric.UPSGeneric", "RenriLia.UPSGeneric");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.UPS.UPS", typeName, "RenriLia.UPS.UPS", "RenriLia.UPS");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.XBMC.XBMCRemote", typeName, "RenriLia.XBMC.XBMCRemote", "RenriLia.XBMC");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Modbus.ModbusTCP", typeName, "RenriLia.Modbus.ModbusTCP", "RenriLia.Modbus");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Modbus.ModbusRTU", typeName, "RenriLia.Modbus.ModbusRTU", "RenriLia.Modbus");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.IRTrans.IRTrans", typeName, "RenriLia.IRTrans.IRTrans", "RenriLia.IRTrans");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.DSC.Folder", typeName, "RenriLia.DSC.Folder", "RenriLia.DSC");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.GC100.Devices.IRDevice", typeName, "RenriLia.GC100.Devices.IRDevice", "RenriLia.GC100");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.GC100.Devices.RelayOutput", typeName, "RenriLia.GC100.Devices.RelayOutput", "RenriLia.GC100");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.GC100.Devices.DigitalInput", typeName, "RenriLia.GC100.Devices.DigitalInput", "RenriLia.GC100");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Modbus.ModbusFolder", typeName, "RenriLia.Modbus.ModbusFolder", "RenriLia.Modbus");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.SMA.Subdevices.SMASunnyIsland", typeName, "RenriLia.SMA.Subdevices.SMASunnyIsland", "RenriLia.SMA");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.SMA.Subdevices.SMASunnyBoy", typeName, "RenriLia.SMA.Subdevices.SMASunnyBoy", "RenriLia.SMA");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.IRTrans.Devices.IRDevice", typeName, "RenriLia.IRTrans.Devices.IRDevice", "RenriLia.IRTrans");
            }
            if (type == null)
            {
                // Task types from CMServer.Tasks map name for name into RenriLia.Tasks, one step
                // per type.
                type = this.ChangeNameSpace("CMServer.Tasks.Program", typeName, "RenriLia.Tasks.Program", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.Timer", typeName, "RenriLia.Tasks.Timer", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.MovementDetector", typeName, "RenriLia.Tasks.MovementDetector", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.Calculation", typeName, "RenriLia.Tasks.Calculation", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.OperatingTime", typeName, "RenriLia.Tasks.OperatingTime", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.CounterLog", typeName, "RenriLia.Tasks.CounterLog", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.Schedule", typeName, "RenriLia.Tasks.Schedule", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.RGBMixer", typeName, "RenriLia.Tasks.RGBMixer", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.AnalogLog", typeName, "RenriLia.Tasks.AnalogLog", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.WriteTypeEnum", typeName, "RenriLia.Tasks.WriteTypeEnum", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.WriteTypeEnum", typeName, "RenriLia.Tasks.WriteTypeEnum", "RenriLia.Tasks");
            }
            if (type == null)
            {
                // If+ConditionTypes is safe beside the If filter that follows.
                // "CMServer.Tasks.TaskCommands.If" is neither equal to the longer name nor
                // followed by a comma inside it, so it never matches the nested enum.
                type = this.ChangeNameSpace("CMServer.Tasks.TaskCommands.If+ConditionTypes", typeName, "RenriLia.Tasks.TaskCommands.If+ConditionTypes", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.TaskCommands.If", typeName, "RenriLia.Tasks.TaskCommands.If", "RenriLia.Tasks");
            }
            if (type == null)
            {
                // Triggers is mapped here and again a few steps down with identical arguments;
                // whichever of the two runs first gives the same answer.
                type = this.ChangeNameSpace("CMServer.Tasks.Common.Triggers", typeName, "RenriLia.Tasks.Common.Triggers", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.MathCommands.MathOperation", typeName, "RenriLia.Tasks.MathCommands.MathOperation", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.Common.Triggers", typeName, "RenriLia.Tasks.Common.Triggers", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.MathCommands.Constant", typeName, "RenriLia.Tasks.MathCommands.Constant", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.TaskTriggers.ITaskTrigger", typeName, "RenriLia.Tasks.TaskTriggers.ITaskTrigger", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.DSC.Devices.AlarmZone", typeName, "RenriLia.DSC.Devices.AlarmZone", "RenriLia.DSC");
            }
            if (type == null)
            {
                // KNX connection types from CMServer.EIB, the Common ones and those at the EIB
                // root, load from the RenriLia.EIB assembly with their layout kept.
                type = this.ChangeNameSpace("CMServer.EIB.Common.KNXnetIP", typeName, "RenriLia.EIB.Common.KNXnetIP", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.Common.KNXUSB", typeName, "RenriLia.EIB.Common.KNXUSB", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.Common.KNXnetIPRouting", typeName, "RenriLia.EIB.Common.KNXnetIPRouting", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.Common.EIBLibIP", typeName, "RenriLia.EIB.Common.EIBLibIP", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.KNXSerialFT12", typeName, "RenriLia.EIB.KNXSerialFT12", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.KNXFolder", typeName, "RenriLia.EIB.KNXFolder", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.KNXFalcon", typeName, "RenriLia.EIB.KNXFalcon", "RenriLia.EIB");
            }
            if (type == null)
            {
                // EIB datapoint types keep their DPT sub-namespace and short names, moving only
                // from CMServer.EIB to RenriLia.EIB.
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPT1BitControlled", typeName, "RenriLia.EIB.DPT.DPT1BitControlled", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPT2OctetFloatValue", typeName, "RenriLia.EIB.DPT.DPT2OctetFloatValue", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPT2OctetSignedValue", typeName, "RenriLia.EIB.DPT.DPT2OctetSignedValue", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPT2OctetUnsignedValue", typeName, "RenriLia.EIB.DPT.DPT2OctetUnsignedValue", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPT3BitControlled", typeName, "RenriLia.EIB.DPT.DPT3BitControlled", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPT3BitControlledValue", typeName, "RenriLia.EIB.DPT.DPT3BitControlledValue", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPT4OctetFloatValue", typeName, "RenriLia.EIB.DPT.DPT4OctetFloatValue", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPT4OctetSignedValue", typeName, "RenriLia.EIB.DPT.DPT4OctetSignedValue", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPT4OctetUnsignedValue", typeName, "RenriLia.EIB.DPT.DPT4OctetUnsignedValue", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPT8BitUnsignedValue", typeName, "RenriLia.EIB.DPT.DPT8BitUnsignedValue", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPT8BitUnsignedValueType", typeName, "RenriLia.EIB.DPT.DPT8BitUnsignedValueType", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPT8BitSignedValue", typeName, "RenriLia.EIB.DPT.DPT8BitSignedValue", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPTBoolean", typeName, "RenriLia.EIB.DPT.DPTBoolean", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPTCharacterSet", typeName, "RenriLia.EIB.DPT.DPTCharacterSet", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPTDate", typeName, "RenriLia.EIB.DPT.DPTDate", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPTString", typeName, "RenriLia.EIB.DPT.DPTString", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPTStringEncoding", typeName, "RenriLia.EIB.DPT.DPTStringEncoding", "RenriLia.EIB");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EIB.DPT.DPTTime", typeName, "RenriLia.EIB.DPT.DPTTime", "RenriLia.EIB");
            }
            if (type == null)
            {
                // GC100 command and state types keep their Commands sub-namespace; IRTrans has
                // types with the same short names mapped further down, and the namespace keeps
                // them apart.
                type = this.ChangeNameSpace("CMServer.GC100.Commands.IRDeviceCommand", typeName, "RenriLia.GC100.Commands.IRDeviceCommand", "RenriLia.GC100");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.GC100.Commands.IRDeviceBooleanState", typeName, "RenriLia.GC100.Commands.IRDeviceBooleanState", "RenriLia.GC100");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.GC100.Commands.IRDeviceListState", typeName, "RenriLia.GC100.Commands.IRDeviceListState", "RenriLia.GC100");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.GC100.Commands.IRDeviceMenuState", typeName, "RenriLia.GC100.Commands.IRDeviceMenuState", "RenriLia.GC100");
            }
            if (type == null)
            {
                // Modbus DPT types and their table and format enums move one to one into
                // RenriLia.Modbus.DPT.
                type = this.ChangeNameSpace("CMServer.Modbus.DPT.DPTInteger", typeName, "RenriLia.Modbus.DPT.DPTInteger", "RenriLia.Modbus");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Modbus.DPT.IntegerTableEnum", typeName, "RenriLia.Modbus.DPT.IntegerTableEnum", "RenriLia.Modbus");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Modbus.DPT.IntegerDataFormatEnum", typeName, "RenriLia.Modbus.DPT.IntegerDataFormatEnum", "RenriLia.Modbus");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Modbus.DPT.DPTDouble", typeName, "RenriLia.Modbus.DPT.DPTDouble", "RenriLia.Modbus");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Modbus.DPT.DoubleTableEnum", typeName, "RenriLia.Modbus.DPT.DoubleTableEnum", "RenriLia.Modbus");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Modbus.DPT.DoubleDataFormatEnum", typeName, "RenriLia.Modbus.DPT.DoubleDataFormatEnum", "RenriLia.Modbus");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Modbus.DPT.DPTBoolean", typeName, "RenriLia.Modbus.DPT.DPTBoolean", "RenriLia.Modbus");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Modbus.DPT.BooleanTableEnum", typeName, "RenriLia.Modbus.DPT.BooleanTableEnum", "RenriLia.Modbus");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Modbus.DPT.BooleanDataFormatEnum", typeName, "RenriLia.Modbus.DPT.BooleanDataFormatEnum", "RenriLia.Modbus");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.IRTrans.Commands.IRDeviceBooleanState", typeName, "RenriLia.IRTrans.Commands.IRDeviceBooleanState", "RenriLia.IRTrans");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.IRTrans.Commands.IRDeviceCommand", typeName, "RenriLia.IRTrans.Commands.IRDeviceCommand", "RenriLia.IRTrans");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.IRTrans.Commands.IRDeviceMenuState", typeName, "RenriLia.IRTrans.Commands.IRDeviceMenuState", "RenriLia.IRTrans");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.PresenceSimulator", typeName, "RenriLia.Tasks.PresenceSimulator", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.MathCommands.MathOpertionTypes", typeName, "RenriLia.Tasks.MathCommands.MathOpertionTypes", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.AnalogThreshold", typeName, "RenriLia.Tasks.AnalogThreshold", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.Thermostat", typeName, "RenriLia.Tasks.Thermostat", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.GC100.Commands.StateWithDiscreteCode", typeName, "RenriLia.GC100.Commands.StateWithDiscreteCode", "RenriLia.GC100");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.IRTrans.Commands.StateClass", typeName, "RenriLia.IRTrans.Commands.StateClass", "RenriLia.IRTrans");
            }
            if (type == null)
            {
                // Same nested-type pattern as the If command: IfTrigger+ConditionTypes is tried
                // before IfTrigger, and either order would work.
                type = this.ChangeNameSpace("CMServer.Tasks.TaskTriggers.IfTrigger+ConditionTypes", typeName, "RenriLia.Tasks.TaskTriggers.IfTrigger+ConditionTypes", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.TaskTriggers.IfTrigger", typeName, "RenriLia.Tasks.TaskTriggers.IfTrigger", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.Scene", typeName, "RenriLia.Tasks.Scene", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.TaskCommands.DelayIntervalEnum", typeName, "RenriLia.Tasks.TaskCommands.DelayIntervalEnum", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.TaskCommands.Delay", typeName, "RenriLia.Tasks.TaskCommands.Delay", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.TaskCommands.SetValue", typeName, "RenriLia.Tasks.TaskCommands.SetValue", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.TaskCommands.Run", typeName, "RenriLia.Tasks.TaskCommands.Run", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.TaskCommands.Else", typeName, "RenriLia.Tasks.TaskCommands.Else", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.MathCommands.Integral", typeName, "RenriLia.Tasks.MathCommands.Integral", "RenriLia.Tasks");
            }
            if (type == null)
            {
                // CMCommon.Data.MessageType becomes MelviLix.Data.MessageType. That name is also a
                // filter near the end, mapped to MelviLix.Log.Common.MessageType, but the old
                // CMCommon name never reaches that step's target, because lookups are one hop.
                type = this.ChangeNameSpace("CMCommon.Data.MessageType", typeName, "MelviLix.Data.MessageType", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.TaskCommands.Exit", typeName, "RenriLia.Tasks.TaskCommands.Exit", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Common.ThemeFolder", typeName, "MelviLix.Main.Themes", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EnOcean.Devices.Dimmer", typeName, "RenriLia.EnOcean.Devices.Dimmer", "RenriLia.EnOcean");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EnOcean.Common.SwitchButtonEnum", typeName, "RenriLia.EnOcean.Common.SwitchButtonEnum", "RenriLia.EnOcean");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EnOcean.Devices.DigitalOutput", typeName, "RenriLia.EnOcean.Devices.DigitalOutput", "RenriLia.EnOcean");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EnOcean.Devices.WaterSensor", typeName, "RenriLia.EnOcean.Devices.WaterSensor", "RenriLia.EnOcean");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Variables.String", typeName, "RenriLia.Variables.Nodes.String", "RenriLia.Variables");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Variables.DateAndTime", typeName, "RenriLia.Variables.Nodes.DateAndTime", "RenriLia.Variables");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EnOcean.Common.EnOceanSwitch", typeName, "RenriLia.EnOcean.Common.EnOceanSwitch", "RenriLia.EnOcean");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.SMSAndEmail.Messages.OutgoingMessage", typeName, "RenriLia.SMSAndEmail.Messages.OutgoingMessage", "RenriLia.SMSAndEmail");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.SMSAndEmail.Helpers.MessageMode", typeName, "RenriLia.SMSAndEmail.Helpers.MessageMode", "RenriLia.SMSAndEmail");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.TaskCommands.HttpRequest", typeName, "RenriLia.Tasks.TaskCommands.HttpRequest", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Templates.SkinData", typeName, "MelviLix.Templates.SkinData", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Templates.ThemeTemplate", typeName, "MelviLix.Templates.ThemeTemplate", "MelviLix");
            }
            if (type == null)
            {
                // ServerFiles moves from CMConnect to the CalvaVel assembly under the CalvaVel
                // namespace.
                type = this.ChangeNameSpace("CMConnect.ServerFiles", typeName, "CalvaVel.ServerFiles", "CalvaVel");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Templates.ControlTemplates", typeName, "MelviLix.Templates.ControlTemplates", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Templates.ControlTemplate", typeName, "MelviLix.Templates.ControlTemplate", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Nodes.PanelNode", typeName, "NORSAVANTheme.Nodes.PanelNode", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Nodes.PositioningTypes", typeName, "NORSAVANTheme.Nodes.PositioningTypes", "NORSAVANTheme");
            }
            if (type == null)
            {
                // The old and new names are the same here and in the next four steps; only the
                // assembly is fixed to NORSAVANTheme. These names resolve when the stream recorded
                // them under an assembly that the Type.GetType call above could not load.
                type = this.ChangeNameSpace("NORSAVANTheme.Controls.StartProgram", typeName, "NORSAVANTheme.Controls.StartProgram", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("NORSAVANTheme.Controls.AndroidProgStartEnable", typeName, "NORSAVANTheme.Controls.AndroidProgStartEnable", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("NORSAVANTheme.Controls.Spacer", typeName, "NORSAVANTheme.Controls.Spacer", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("NORSAVANTheme.Controls.DateTime", typeName, "NORSAVANTheme.Controls.DateTime", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("NORSAVANTheme.Controls.PanelLink", typeName, "NORSAVANTheme.Controls.PanelLink", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.RSS.Controls.RssReader", typeName, "RenriLia.RSS.Controls.RssReader", "RenriLia.RSS");
            }
            if (type == null)
            {
                // CMImageHost keeps its short name and moves to the MelviLix root namespace.
                type = this.ChangeNameSpace("CMCommon.CMImageHost", typeName, "MelviLix.CMImageHost", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.UPSGeneric.PowerFailPinValueEnum", typeName, "RenriLia.UPSGeneric.PowerFailPinValueEnum", "RenriLia.UPSGeneric");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.UPSGeneric.LowBatteryPinValueEnum", typeName, "RenriLia.UPSGeneric.LowBatteryPinValueEnum", "RenriLia.UPSGeneric");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Pool.Pool", typeName, "RenriLia.Pool.Pool", "RenriLia.Pool");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Data.PlaySound", typeName, "MelviLix.Data.PlaySound", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.AnalogThresholdMode", typeName, "RenriLia.Tasks.AnalogThresholdMode", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Nodes.MainNode", typeName, "NORSAVANTheme.Nodes.MainNode", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Nodes.HistoryButtonsModeEnum", typeName, "NORSAVANTheme.Nodes.HistoryButtonsModeEnum", "NORSAVANTheme");
            }
            if (type == null)
            {
                // A CMTheme.References type keeps its name and sub-namespace and loads from
                // NORSAVANTheme.
                type = this.ChangeNameSpace("CMTheme.References.ThemePanelCloneReference", typeName, "NORSAVANTheme.References.ThemePanelCloneReference", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMTheme.Controls.StartProgram", typeName, "NORSAVANTheme.Controls.StartProgram", "NORSAVANTheme");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.SMSAndEmail.SMSEmailFolder", typeName, "RenriLia.SMSAndEmail.SMSEmailFolder", "RenriLia.SMSAndEmail");
            }
            if (type == null)
            {
                // The same old name is tried again with an assembly named just RenriLia. This runs
                // only when loading it from RenriLia.SMSAndEmail above returned null.
                type = this.ChangeNameSpace("CMServer.SMSAndEmail.SMSEmailFolder", typeName, "RenriLia.SMSAndEmail.SMSEmailFolder", "RenriLia");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Data.UserList", typeName, "MelviLix.Data.UserList", "MelviLix");
            }
            if (type == null)
            {
                // UserData maps to a type with a different short name, MelviLix.Data.AdminUser, so
                // the stored user data is read into that type.
                type = this.ChangeNameSpace("CMCommon.Data.UserData", typeName, "MelviLix.Data.AdminUser", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Data.UserType", typeName, "MelviLix.Data.UserType", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Zwave.Zwave", typeName, "RenriLia.Zwave.Zwave", "RenriLia.Zwave");
            }
            if (type == null)
            {
                // MessageBoard binds to the Devices folder type in MelviLix.Main, the same target
                // as CMCommon.Objects.DeviceFolder earlier.
                type = this.ChangeNameSpace("CMServer.Common.MessageBoard", typeName, "MelviLix.Main.Devices", "MelviLix");
            }
            if (type == null)
            {
                // MessageBoardItem is bound to System.Object from mscorlib. The name is resolved
                // here and is not reported in ErrorReport, provided that assembly name loads.
                type = this.ChangeNameSpace("CMCommon.Helpers.MessageBoardItem", typeName, "System.Object", "mscorlib");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Data.Alert", typeName, "MelviLix.Data.Alert", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Data.MailMessage", typeName, "MelviLix.Data.MailMessage", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Data.Event", typeName, "MelviLix.Data.Event", "MelviLix");
            }
            if (type == null)
            {
                // MelviLix.Main.ClientUserType and, in the next step,
                // CMCommon.Users.ClientUserType both land on MelviLix.Data.UserType. For the
                // CMCommon name this is the second target, reached only after
                // MelviLix.Main.ClientUserType could not be loaded earlier.
                type = this.ChangeNameSpace("MelviLix.Main.ClientUserType", typeName, "MelviLix.Data.UserType", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.Users.ClientUserType", typeName, "MelviLix.Data.UserType", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.SMSAndEmail.Messages.IncomingMessage", typeName, "RenriLia.SMSAndEmail.Messages.IncomingMessage", "RenriLia.SMSAndEmail");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.SMSAndEmail.Messages.OutgoingMessage", typeName, "RenriLia.SMSAndEmail.Messages.OutgoingMessage", "RenriLia.SMSAndEmail");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.TaskCommands.WakeUpOnLAN", typeName, "RenriLia.Tasks.TaskCommands.WakeUpOnLAN", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.TaskCommands.Restart", typeName, "RenriLia.Tasks.TaskCommands.Restart", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.Tasks.TaskCommands.RestartIntervalEnum", typeName, "RenriLia.Tasks.TaskCommands.RestartIntervalEnum", "RenriLia.Tasks");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.TEMPer.TEMPer", typeName, "RenriLia.TEMPer.TEMPer", "RenriLia.TEMPer");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.EnOcean.Devices.EnOceanFolder", typeName, "RenriLia.EnOcean.Devices.EnOceanFolder", "RenriLia.EnOcean");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.GC100.Devices.ACDevice", typeName, "RenriLia.GC100.Devices.ACDevice", "RenriLia.GC100");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMCommon.GC100.ACMode", typeName, "RenriLia.GC100.Common.ACMode", "RenriLia.GC100");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("CMServer.GC100.Common.ACIRCommand", typeName, "RenriLia.GC100.Helpers.ACIRCommand", "RenriLia.GC100");
            }
            if (type == null)
            {
                // The RenriLia person helper moves on to DorroFen. The older
                // CMServer.SMSAndEmail.Helpers.Person maps only to the RenriLia name, because
                // lookups are one hop.
                type = this.ChangeNameSpace("RenriLia.SMSAndEmail.Helpers.Person", typeName, "DorroFen.Helpers.Person", "DorroFen");
            }
            if (type == null)
            {
                // Time zone helpers, including the SYSTEMTIME structure, move from
                // MelviLix.Helpers to DorroFen.Helpers and keep their short names.
                type = this.ChangeNameSpace("MelviLix.Helpers.TimeZone", typeName, "DorroFen.Helpers.TimeZone", "DorroFen");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("MelviLix.Helpers.TimeZoneInformation", typeName, "DorroFen.Helpers.TimeZoneInformation", "DorroFen");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("MelviLix.Helpers.SYSTEMTIME", typeName, "DorroFen.Helpers.SYSTEMTIME", "DorroFen");
            }
            if (type == null)
            {
                // DeviceForm binds to a type with a different short name, NodeControl, in the same
                // namespace and assembly.
                type = this.ChangeNameSpace("NORSAVANTheme.Controls.DeviceForm", typeName, "NORSAVANTheme.Controls.NodeControl", "NORSAVANTheme");
            }
            if (type == null)
            {
                // Second target for CMCommon.Objects.Building; it runs only when
                // MelviLix.Main.Building, tried earlier, cannot be loaded.
                type = this.ChangeNameSpace("CMCommon.Objects.Building", typeName, "DorroFen.Building", "DorroFen");
            }
            if (type == null)
            {
                // Nested enums from RenriLia.Basic move into the RenriLia.Http assembly. Their
                // outer type names, HttpCommand and Double, stay, while the namespace around them
                // changes.
                type = this.ChangeNameSpace("RenriLia.Basic.Commands.HttpCommand+MethodTypeEnum", typeName, "RenriLia.Http.Commands.HttpCommand+MethodTypeEnum", "RenriLia.Http");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("RenriLia.Basic.Receiver.Double+DecimalMarkEnum", typeName, "RenriLia.Http.Values.Double+DecimalMarkEnum", "RenriLia.Http");
            }
            if (type == null)
            {
                // DeviceLogMessage and, a few steps down, MelviLix.Data.ServerMessage both bind to
                // MelviLix.Log.Data.DevicesLog, so two stored message types are read into one log
                // type.
                type = this.ChangeNameSpace("MelviLix.Log.Data.DeviceLogMessage", typeName, "MelviLix.Log.Data.DevicesLog", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("RenriLia.Zwave.Commands.CommandClass", typeName, "RenriLia.Zwave.Common.CommandClass", "RenriLia.Zwave");
            }
            if (type == null)
            {
                // MelviLix.Data.MessageType, the target of the CMCommon.Data.MessageType step
                // above, is itself moved to MelviLix.Log.Common.MessageType for streams that
                // stored the MelviLix name.
                type = this.ChangeNameSpace("MelviLix.Data.MessageType", typeName, "MelviLix.Log.Common.MessageType", "MelviLix");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("MelviLix.Data.ServerMessage", typeName, "MelviLix.Log.Data.DevicesLog", "MelviLix");
            }
            if (type == null)
            {
                // In NORSAVANAlexa, Appliances becomes Endpoints, and both Appliance and Scene
                // become Endpoint, so data saved for either is read into that one type.
                type = this.ChangeNameSpace("NORSAVANAlexa.Appliances", typeName, "NORSAVANAlexa.Endpoints", "NORSAVANAlexa");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("NORSAVANAlexa.Appliance", typeName, "NORSAVANAlexa.Endpoint", "NORSAVANAlexa");
            }
            if (type == null)
            {
                type = this.ChangeNameSpace("NORSAVANAlexa.Scene", typeName, "NORSAVANAlexa.Endpoint", "NORSAVANAlexa");
            }
            if (type == null)
            {
                // DorroFen.SystemNode binds to DorroFen.General within the same assembly; this is
                // the last table step.
                type = this.ChangeNameSpace("DorroFen.SystemNode", typeName, "DorroFen.General", "DorroFen");
            }
            // Reached only when Type.GetType and every table step returned null, including names
            // that contain System.Drawing.Color, Size or Point in a form other than exact or List.
            if (type == null)
            {
                // The header is written only on the first failure for this instance, while the
                // report still equals the empty string.
                if (ErrorReport == "")
                {
                    ErrorReport = "Error deserializing types: \n";
                }
                // Each failing name gets its own line, and a name is appended again each time this
                // method fails on it. Example: failing on "A.B" and then "C.D" leaves "Error
                // deserializing types: \nA.B\nC.D\n".
                ErrorReport += typeName + "\n";
                // The same name also goes to standard output at once, so a failure shows up even
                // if ErrorReport is never read.
                Console.WriteLine("Error deserializing type: " + typeName);
                // Returns object instead of null, so the binder always supplies a type for the
                // name. The caller learns of the miss only through ErrorReport and the console
                // line.
                return typeof(object);
            }
            // Either the type from the System.Drawing branch, from Type.GetType, or from the first
            // table step that matched.
            return type;
        }

        /// <summary>
        /// Translates one stored name to a new type if it matches filter, and returns null
        /// otherwise so that BindToType moves on to its next step. Only two forms match: the exact
        /// full name, or a generic List whose element is that name. Arrays and other generics of
        /// the old name return null. The assembly given by oldTypeName is ignored; newAssemblyName
        /// is always used, as a short name with no version.
        /// </summary>
        private Type ChangeNameSpace(string filter, string oldTypeName, string newTypeName, string newAssemblyName)
        {
            // The comma after filter ends the match at the element type's full name, so
            // "CMTheme.General.Weather" does not match a List of
            // "CMTheme.General.WeatherDisplayType". Example:
            // "System.Collections.Generic.List`1[[CMCommon.Users.User, CMCommon, Version=…]]" with
            // filter "CMCommon.Users.User" matches here.
            if (oldTypeName.Contains("System.Collections.Generic.List`1[[" + filter + ","))
            {
                // string.Format with only "{0}" returns its argument unchanged. Continuing the
                // example, the name built is
                // "System.Collections.Generic.List`1[[MelviLix.Main.User, MelviLix]]". The outer
                // List carries no assembly name; Type.GetType finds it in the core library, and
                // only the element type names its assembly. The result is always a List of the new
                // type, and null comes back if that type cannot be loaded.
                return Type.GetType(string.Format("{0}", "System.Collections.Generic.List`1[[" + newTypeName + ", " + newAssemblyName + "]]"));
            }
            else if (oldTypeName == filter)
            {
                // Only a whole-name, case-sensitive match reaches here. The new name is loaded
                // from the short assembly name, so any version of that assembly will do, and null
                // comes back if the type or assembly is not found.
                return Type.GetType(string.Format("{0}, {1}", newTypeName, newAssemblyName));
            }
            // No match: null tells BindToType to try its next pairing.
            return null;
        }
    }
}
