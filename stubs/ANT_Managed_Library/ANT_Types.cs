// Stand-in for the ANT_Managed_Library ANT+ USB library: the small types around the device and its channels
// (channel id, channel status, response message, handler delegate, library queries, exception).
using System;

namespace ANT_Managed_Library
{
    public delegate void dChannelResponseHandler(ANT_Response response);

    /// <summary>An ANT channel id: device number (0 = any), device type (0 = any) and transmission type (0 = any).</summary>
    public struct ANT_ChannelID
    {
        public ushort deviceNumber;
        public byte deviceTypeID;
        public byte transmissionTypeID;

        public ANT_ChannelID(ushort deviceNumber, byte deviceTypeID, byte transmissionTypeID)
        {
            this.deviceNumber = deviceNumber;
            this.deviceTypeID = deviceTypeID;
            this.transmissionTypeID = transmissionTypeID;
        }
    }

    public struct ANT_ChannelStatus
    {
        public ANT_ReferenceLibrary.BasicChannelStatusCode BasicStatus;
    }

    public class ANT_Exception : Exception
    {
        public ANT_Exception(string message) : base(message) { }
    }

    public static class ANT_Common
    {
        public static uint getNumDetectedUSBDevices()
        {
            return AntSimulation.UsbStickPresent ? 1u : 0u;
        }
    }

    public static class ANT_VersionInfo
    {
        public static string getUnmanagedLibraryVersion()
        {
            return "ANT simulated USB stick (stand-in)";
        }
    }

    /// <summary>
    /// One ANT message from the stick. messageContents is the message body after its id: for channel
    /// messages byte 0 is the channel number; data messages carry the 8-byte payload next, followed, when
    /// extended messages are on, by the flag byte 0x80 and the sender's channel id (device number LSB,
    /// MSB, device type, transmission type). Channel events are [channel, 0x01, event code]; responses to
    /// a command are [channel, command id, response code].
    /// </summary>
    public class ANT_Response
    {
        public byte antChannel;
        public byte responseID;
        public byte[] messageContents;

        public ANT_Response() { }

        internal ANT_Response(byte antChannel, byte responseID, byte[] messageContents)
        {
            this.antChannel = antChannel;
            this.responseID = responseID;
            this.messageContents = messageContents;
        }

        public ANT_ReferenceLibrary.ANTEventID getChannelEventCode()
        {
            return (ANT_ReferenceLibrary.ANTEventID)messageContents[2];
        }

        public ANT_ReferenceLibrary.ANTMessageID getMessageID()
        {
            return (ANT_ReferenceLibrary.ANTMessageID)messageContents[1];
        }

        public byte[] getDataPayload()
        {
            byte[] payload = new byte[8];
            Array.Copy(messageContents, 1, payload, 0, 8);
            return payload;
        }

        public bool isExtended()
        {
            return messageContents.Length >= 14 && (messageContents[9] & 0x80) != 0;
        }

        public ANT_ChannelID getDeviceIDfromExt()
        {
            if (!isExtended())
                throw new ANT_Exception("Response is not an extended message");
            return new ANT_ChannelID((ushort)(messageContents[10] | messageContents[11] << 8), messageContents[12], messageContents[13]);
        }

        /// <summary>The burst sequence number kept in the upper three bits of the channel byte.</summary>
        public byte getBurstSequenceNumber()
        {
            return (byte)((messageContents[0] & 0xE0) >> 5);
        }
    }
}
