/*
 * Sends queued SMBus items to one I2C address on a Linux bus device through NativeI2CSMBus,
 * opening and closing the bus for every item. A write may be followed by a one-byte read, whose
 * result is stored on the item before InvokeSent reports it.
 */
using System.Threading;
using MelviLix.Helpers.NativeI2C;
using MelviLix.Plugin;

namespace MelviLix.Drivers
{
    public abstract class NORSAVANLinuxSMBusClient : DriverBase
    {
        private readonly NodeBaseDevice mDevice;
        private readonly string mBusFileName;
        private readonly int mI2CAddress;
        /// <summary>
        /// Handle of the bus opened for the current item. It is valid only between OpenBus and
        /// CloseBus in BaseSend.
        /// </summary>
        private int mBusHandle;

        /// <summary>
        ///     NORSAVAN Linux Smbus Client constructor.
        /// </summary>
        protected NORSAVANLinuxSMBusClient(NodeBaseDevice device, string busFileName, int addressI2C, int commandDelay)
            : base(device, commandDelay)
        {
            mDevice = device;
            // Initialize values.
            mBusFileName = busFileName;
            mI2CAddress = addressI2C;
        }

        internal override void BaseSend(QueueItem item)
        {
            var queueItem = (SMBusQueueItem)item;
            // Linux Client
            mBusHandle = NativeI2CSMBus.OpenBus(mBusFileName);
            var ret = NativeI2CSMBus.WriteBytes(mBusHandle, mI2CAddress, queueItem.Data, queueItem.Data.Length);
            if (ret < 0)
            {
                // A failed write is reported, but the read check and InvokeSent still follow.
                mDevice.DeviceException("Write failed with code " + ret, null);
            }
            // if this is a read command
            if (((queueItem.Data[0] & 1) > 0) && (queueItem.Data[0] < 128))
            {
                // Reached when the first byte is odd and below 128: for example 0x05 reads, while
                // 0x04 and 0x85 do not. After a 50 ms pause one byte is read back. Data must hold
                // at least one byte.
                Thread.Sleep(50);
                var data = new byte[1];
                NativeI2CSMBus.ReadBytes(mBusHandle, mI2CAddress, data, data.Length);
                queueItem.Response = data[0];
            }
            NativeI2CSMBus.CloseBus(mBusHandle);
            InvokeSent(queueItem);
        }
    }
}
