/*
 * Represents an iOS client device node built on the push-capable base. OpenUrl queues a
 * RunProgram2 command with the iOS flag and URL set through the inherited SetClientAction, so the
 * device receives it from the shared action list.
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
        DisplayName = "iOS Client",
        Icon = "DorroFen.Icons.iOSClient.svg",
        Info = "iOS client device.",
        Parents = "DorroFen.User, DorroFen"
    )]
    public class iOSClient : ClientDevicePush
    {
        #region Serialization

        public iOSClient()
            : base()
        {
        }

        public iOSClient(SerializationInfo info, StreamingContext ctxt)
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
            DisplayName = "Open Url",
            Description = "Opens URL in android browser on device running LorveVel.",
            FunctionTaskRun = true
        )]
        public void OpenUrl(string url)
        {
            //Create command
            RunProgram2 command = new RunProgram2();
            command.IOSEnable = true;
            command.IOSUrl = url;

            //Send
            SetClientAction(command);
        }

        /// <summary>
        /// Skips the action list: when EnablePush is true, this calls the host's SendIOSPush
        /// function with the stored PushToken and the message. Otherwise nothing is sent and no
        /// error is raised.
        /// </summary>
        [FunctionInfo(
            DisplayName = "Send Notification",
            Description = "Sends iOS push notification.",
            FunctionTaskRun = true
        )]
        public void SendNotification(string message)
        {
            //Send
            if (EnablePush)
                Host.MessagesHost.CallFunction("SendIOSPush", PushToken, message);
        }

        #endregion Functions
    }
}
