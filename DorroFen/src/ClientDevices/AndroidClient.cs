/*
 * Represents an Android client device node that turns function calls into commands for the device.
 * RunProgram and OpenUrl each build a RunProgram2 command and hand it to the inherited
 * SetClientAction, which stores it in the shared action list and raises a change notification.
 * SendNotification skips that list and forwards a message through the host's push function, using
 * the push settings inherited from ClientDevicePush. Serialization only passes through to the base
 * class.
 */
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.Plugin;
using System;
using System.Runtime.Serialization;

namespace DorroFen.ClientDevices
{
    [Serializable]
    [NodeInfo(
        DisplayName = "Android Client",
        Icon = "DorroFen.Icons.AndroidClient.svg",
        Info = "Android client device.",
        Description = "Android Client node represents device running CMCilent for Android.",
        Parents = "DorroFen.User, DorroFen"
    )]
    public class AndroidClient : ClientDevicePush
    {
        #region Serialization

        public AndroidClient()
            : base()
        {
        }

        public AndroidClient(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        #endregion Serialization

        #region Functions

        [FunctionInfo(
            DisplayName = "Run Program",
            Description = "Runs android application on device running LorveVel.",
            FunctionTaskRun = true
        )]
        public void RunProgram(string packageName)
        {
            //Create command
            RunProgram2 command = new RunProgram2();
            // AndroidEnable selects which field the device reads: RUN_PROGRAM here uses
            // AndroidProgramName, while OPEN_URL in OpenUrl uses AndroidUrl; the other fields keep
            // their default values.
            command.AndroidEnable = AndroidProgStartEnable.RUN_PROGRAM;
            command.AndroidProgramName = packageName;

            //Send
            SetClientAction(command);
        }

        [FunctionInfo(
            DisplayName = "Open Url",
            Description = "Opens URL in android browser on device running LorveVel.",
            FunctionTaskRun = true
        )]
        public void OpenUrl(string url)
        {
            //Create command
            RunProgram2 command = new RunProgram2();
            command.AndroidEnable = AndroidProgStartEnable.OPEN_URL;
            command.AndroidUrl = url;

            //Send
            SetClientAction(command);
        }

        /// <summary>
        /// When EnablePush is true, this asks the messages host to run SendAndroidPush with the
        /// stored PushToken and the message. When it is false, nothing is sent and no error is
        /// raised.
        /// </summary>
        [FunctionInfo(
            DisplayName = "Send Notification",
            Description = "Sends Android push notification.",
            FunctionTaskRun = true
        )]
        public void SendNotification(string message)
        {
            //Send
            if (EnablePush)
                Host.MessagesHost.CallFunction("SendAndroidPush", PushToken, message);
        }

        #endregion Functions
    }
}
