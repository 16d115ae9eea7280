// Stand-in for the ANT_Managed_Library ANT+ USB library: the USB stick (ANT_Device). It opens only while
// AntSimulation says a stick is plugged in; what it receives is produced by AntSimulation.Advance.
using System.Collections.Generic;

namespace ANT_Managed_Library
{
    public class ANT_Device
    {
        public delegate void dDeviceResponseHandler(ANT_Response response);

        /// <summary>Messages that no channel handler takes: startup, and messages of channels without a handler.</summary>
        public event dDeviceResponseHandler deviceResponse;

        const int NumChannels = 8;
        readonly ANT_Channel[] channels = new ANT_Channel[NumChannels];
        readonly List<(ANT_Channel channel, ANT_Response response)> pending = new List<(ANT_Channel, ANT_Response)>();
        internal bool extendedMessages;
        internal bool shutDown;

        public ANT_Device()
        {
            if (!AntSimulation.UsbStickPresent)
                throw new ANT_Exception("No ANT USB device found");
            for (int i = 0; i < NumChannels; i++)
                channels[i] = new ANT_Channel(this, (byte)i);
            AntSimulation.devices.Add(this);
        }

        public ANT_Channel getChannel(int num)
        {
            return channels[num];
        }

        public int getNumChannels()
        {
            return NumChannels;
        }

        /// <summary>Resets the stick: every channel is unassigned and a startup message (reset by command) follows.</summary>
        public void ResetSystem()
        {
            if (shutDown)
                return;
            foreach (ANT_Channel channel in channels)
                channel.Reset();
            extendedMessages = false;
            pending.Clear();
            Queue(null, new ANT_Response(0, (byte)ANT_ReferenceLibrary.ANTMessageID.STARTUP_MESG_0x6F,
                new[] { (byte)ANT_ReferenceLibrary.StartupMessage.RESET_CMD }));
        }

        public bool setNetworkKey(byte netNumber, byte[] networkKey, uint responseWaitTime)
        {
            return !shutDown && netNumber < 8 && networkKey != null && networkKey.Length == 8;
        }

        /// <summary>With extended messages on, each received data message also carries its sender's channel id.</summary>
        public bool enableRxExtendedMessages(bool enable, uint responseWaitTime)
        {
            if (shutDown)
                return false;
            extendedMessages = enable;
            return true;
        }

        public ANT_Response requestMessageAndResponse(byte channelNum, ANT_ReferenceLibrary.RequestMessageID messageID, uint responseWaitTime)
        {
            if (shutDown || channelNum >= NumChannels || messageID != ANT_ReferenceLibrary.RequestMessageID.CHANNEL_ID_0x51)
                throw new ANT_Exception("Timed out waiting for requested message");
            ANT_ChannelID id = channels[channelNum].CurrentID();
            return new ANT_Response(channelNum, (byte)ANT_ReferenceLibrary.ANTMessageID.CHANNEL_ID_0x51,
                new[] { channelNum, (byte)(id.deviceNumber & 0xFF), (byte)(id.deviceNumber >> 8), id.deviceTypeID, id.transmissionTypeID });
        }

        public static void shutdownDeviceInstance(ref ANT_Device deviceToShutdown)
        {
            if (deviceToShutdown == null)
                return;
            deviceToShutdown.shutDown = true;
            foreach (ANT_Channel channel in deviceToShutdown.channels)
                channel.Reset();
            deviceToShutdown.pending.Clear();
            AntSimulation.devices.Remove(deviceToShutdown);
            deviceToShutdown = null;
        }

        internal IEnumerable<ANT_Channel> Channels => channels;

        /// <summary>Keeps a message for the next AntSimulation.Advance.</summary>
        internal void Queue(ANT_Channel channel, ANT_Response response)
        {
            pending.Add((channel, response));
        }

        internal void RaisePending()
        {
            var raised = pending.ToArray();
            pending.Clear();
            foreach (var (channel, response) in raised)
            {
                if (shutDown)
                    return;
                if (channel != null)
                    Deliver(channel, response);
                else
                    deviceResponse?.Invoke(response);
            }
        }

        /// <summary>A channel's message goes to its handlers, or to the device handler when it has none.</summary>
        internal void Deliver(ANT_Channel channel, ANT_Response response)
        {
            if (shutDown)
                return;
            if (!channel.Raise(response))
                deviceResponse?.Invoke(response);
        }
    }
}
