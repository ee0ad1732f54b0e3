/*
 * Adds push-notification settings, an enable flag and a read-only device token, shared by the
 * client device types that can receive push messages. The Android and iOS client nodes derive from
 * it and check EnablePush before forwarding a notification with PushToken.
 */
using MelviLix.Attributes;
using MelviLix.Plugin;
using System.Runtime.Serialization;

namespace DorroFen.ClientDevices
{
    public class ClientDevicePush : ClientDevice
    {
        #region Serialization

        public ClientDevicePush()
            : base()
        {
        }

        /// <summary>
        /// This constructor calls ClientDevice() implicitly, so Initialize still runs and the
        /// action list is non-null. Nothing is read from info here.
        /// </summary>
        public ClientDevicePush(SerializationInfo info, StreamingContext ctxt)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
        }

        #endregion Serialization

        #region Properties

        /// <summary>
        /// Push notification enable for this client device.
        /// </summary>
        [SettingInfo(
            DisplayName = "Enable Push",
            Description = "Enable alerts forwaring via Android Push Notifications.",
            DefaultValue = true
        )]
        public bool EnablePush { get; set; }

        /// <summary>
        /// Token for push notifications.
        /// </summary>
        [SettingInfo(
            DisplayName = "Token",
            Description = "Device token for push notification service.",
            ReadOnly = true
        )]
        public string PushToken { get; set; }

        #endregion Properties
    }
}
