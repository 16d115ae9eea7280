// Stand-in for the ANT_Managed_Library ANT+ USB library: one channel of the stick (ANT_Channel). A slave
// receive channel searches for a sensor in range whose id matches its own (0 = any), tracks it and
// receives its broadcast pages once per channel period of simulated time, or closes after the search
// timeout. A background-scanning channel (assignChannelExt with ADV_AlwaysSearch_0x01) never times out
// and receives from every matching sensor in range. Data sent to the sensor goes out at the next period.
using System.Collections.Generic;
using static ANT_Managed_Library.ANT_ReferenceLibrary;

namespace ANT_Managed_Library
{
    public class ANT_Channel
    {
        public event dChannelResponseHandler channelResponse;

        const byte SensorRadioFrequency = 57;   // ANT+ sensors transmit on 2457 MHz
        const int MissesBeforeSearch = 8;
        const double SearchTimeoutSeconds = 25;  // the default search timeout, 10 units of 2.5 s

        readonly ANT_Device device;
        readonly byte number;
        BasicChannelStatusCode status;
        ChannelTypeExtended extended;
        ANT_ChannelID id;
        byte frequency;
        ushort period;
        double nextSlot;
        double searchStart;
        internal AntSensor tracked;
        int misses;
        readonly Queue<(byte[] data, bool acknowledged)> outgoing = new Queue<(byte[], bool)>();

        internal ANT_Channel(ANT_Device device, byte number)
        {
            this.device = device;
            this.number = number;
            Reset();
        }

        internal void Reset()
        {
            status = BasicChannelStatusCode.UNASSIGNED_0x0;
            extended = 0;
            id = new ANT_ChannelID();
            frequency = 66;
            period = 8192;
            tracked = null;
            outgoing.Clear();
        }

        /// <summary>
        /// Only BasicStatus is filled in, whereas the library also reports the channel's network
        /// number and type from the stick's reply. The responseWaitTime argument is ignored here
        /// and in every other method of this stub: each call answers at once from the channel's own
        /// state and never waits on a device, while the library sends the command and waits up to
        /// that time for the stick's response.
        /// </summary>
        public ANT_ChannelStatus requestStatus(uint responseWaitTime)
        {
            if (device.shutDown)
                throw new ANT_Exception("Device is shut down");
            return new ANT_ChannelStatus { BasicStatus = status };
        }

        public bool assignChannel(ChannelType channelTypeByte, byte networkNumber, uint responseWaitTime)
        {
            return assignChannelExt(channelTypeByte, networkNumber, 0, responseWaitTime);
        }

        public bool assignChannelExt(ChannelType channelTypeByte, byte networkNumber, ChannelTypeExtended extAssignByte, uint responseWaitTime)
        {
            if (device.shutDown || status != BasicChannelStatusCode.UNASSIGNED_0x0 || networkNumber >= 8)
                return false;
            status = BasicChannelStatusCode.ASSIGNED_0x1;
            extended = extAssignByte;
            return true;
        }

        public bool unassignChannel(uint responseWaitTime)
        {
            if (device.shutDown || status != BasicChannelStatusCode.ASSIGNED_0x1)
                return false;
            Reset();
            return true;
        }

        /// <summary>
        /// pairingEnabled is ignored and bit 7 of deviceTypeID is cleared, whereas the library sets
        /// that bit when pairing is enabled.
        /// </summary>
        public bool setChannelID(ushort deviceNumber, bool pairingEnabled, byte deviceTypeID, byte transmissionTypeID, uint responseWaitTime)
        {
            if (!Assigned())
                return false;
            id = new ANT_ChannelID(deviceNumber, (byte)(deviceTypeID & 0x7F), transmissionTypeID);
            return true;
        }

        public bool setChannelFreq(byte RFFreqOffset, uint responseWaitTime)
        {
            if (!Assigned() || RFFreqOffset > 124)
                return false;
            frequency = RFFreqOffset;
            return true;
        }

        /// <summary>The message period in 1/32768 s.</summary>
        public bool setChannelPeriod(ushort messagePeriod, uint responseWaitTime)
        {
            if (!Assigned() || messagePeriod == 0)
                return false;
            period = messagePeriod;
            return true;
        }

        public bool openChannel(uint responseWaitTime)
        {
            if (device.shutDown || status != BasicChannelStatusCode.ASSIGNED_0x1)
                return false;
            status = BasicChannelStatusCode.SEARCHING_0x2;
            searchStart = AntSimulation.Now;
            nextSlot = AntSimulation.Now + PeriodSeconds;
            tracked = null;
            misses = 0;
            return true;
        }

        /// <summary>Closes an open channel; EVENT_CHANNEL_CLOSED follows on the next Advance.</summary>
        public bool closeChannel(uint responseWaitTime)
        {
            if (!Open)
                return false;
            Close();
            device.Queue(this, Event(ANTEventID.EVENT_CHANNEL_CLOSED_0x07));
            return true;
        }

        public bool sendBroadcastData(byte[] data)
        {
            return Send(data, false);
        }

        /// <summary>Sent at the next channel period; EVENT_TRANSFER_TX_COMPLETED or _FAILED tells the outcome.</summary>
        public bool sendAcknowledgedData(byte[] data)
        {
            return Send(data, true);
        }

        bool Send(byte[] data, bool acknowledged)
        {
            if (!Open || data == null || data.Length != 8)
                return false;
            outgoing.Enqueue(((byte[])data.Clone(), acknowledged));
            return true;
        }

        bool Assigned() => !device.shutDown && status != BasicChannelStatusCode.UNASSIGNED_0x0;

        internal bool Open => !device.shutDown && (status == BasicChannelStatusCode.SEARCHING_0x2 || status == BasicChannelStatusCode.TRACKING_0x3);

        internal double NextSlot => nextSlot;

        double PeriodSeconds => period / 32768.0;

        bool BackgroundScanning => (extended & ChannelTypeExtended.ADV_AlwaysSearch_0x01) != 0;

        /// <summary>The channel id as the stick reports it: the tracked sensor's once paired.</summary>
        internal ANT_ChannelID CurrentID()
        {
            return tracked != null ? tracked.ChannelID : id;
        }

        internal bool Raise(ANT_Response response)
        {
            if (channelResponse == null)
                return false;
            channelResponse(response);
            return true;
        }

        void Close()
        {
            status = BasicChannelStatusCode.ASSIGNED_0x1;
            tracked = null;
            outgoing.Clear();
        }

        bool Matches(AntSensor sensor)
        {
            return frequency == SensorRadioFrequency
                && (id.deviceNumber == 0 || id.deviceNumber == sensor.DeviceNumber)
                && (id.deviceTypeID == 0 || id.deviceTypeID == sensor.DeviceType)
                && (id.transmissionTypeID == 0 || id.transmissionTypeID == sensor.TransmissionType);
        }

        /// <summary>One channel period at AntSimulation.Now: search, receive, send, or time out.</summary>
        internal void ProcessSlot()
        {
            nextSlot += PeriodSeconds;
            if (BackgroundScanning)
            {
                foreach (AntSensor candidate in AntSimulation.sensors.ToArray())
                    if (Open && Matches(candidate))
                        device.Deliver(this, Data(candidate));
                return;
            }
            if (status == BasicChannelStatusCode.SEARCHING_0x2)
            {
                tracked = AntSimulation.sensors.Find(Matches);
                if (tracked != null)
                {
                    status = BasicChannelStatusCode.TRACKING_0x3;
                    misses = 0;
                }
                else
                {
                    bool timedOut = AntSimulation.Now - searchStart >= SearchTimeoutSeconds;
                    FailOutgoing();
                    if (timedOut)
                    {
                        Close();
                        device.Deliver(this, Event(ANTEventID.EVENT_RX_SEARCH_TIMEOUT_0x01));
                        device.Deliver(this, Event(ANTEventID.EVENT_CHANNEL_CLOSED_0x07));
                    }
                    return;
                }
            }
            AntSensor sensor = tracked;
            if (AntSimulation.sensors.Contains(sensor))
            {
                misses = 0;
                (byte[] data, bool acknowledged) sent = (null, false);
                if (outgoing.Count > 0)
                {
                    sent = outgoing.Dequeue();
                    sensor.Receive(sent.data);
                }
                device.Deliver(this, Data(sensor));
                if (sent.acknowledged)
                    device.Deliver(this, Event(ANTEventID.EVENT_TRANSFER_TX_COMPLETED_0x05));
            }
            else // the tracked sensor was taken away (RemoveSensor): missed, then searched for again
            {
                FailOutgoing();
                device.Deliver(this, Event(ANTEventID.EVENT_RX_FAIL_0x02));
                if (++misses >= MissesBeforeSearch && status == BasicChannelStatusCode.TRACKING_0x3)
                {
                    status = BasicChannelStatusCode.SEARCHING_0x2;
                    tracked = null;
                    searchStart = AntSimulation.Now;
                    device.Deliver(this, Event(ANTEventID.EVENT_RX_FAIL_GO_TO_SEARCH_0x08));
                }
            }
        }

        /// <summary>With no sensor to hear it, the next message in line fails.</summary>
        void FailOutgoing()
        {
            if (outgoing.Count > 0 && outgoing.Dequeue().acknowledged)
                device.Deliver(this, Event(ANTEventID.EVENT_TRANSFER_TX_FAILED_0x06));
        }

        ANT_Response Event(ANTEventID code)
        {
            return new ANT_Response(number, (byte)ANTMessageID.RESPONSE_EVENT_0x40, new byte[] { number, 0x01, (byte)code });
        }

        ANT_Response Data(AntSensor sensor)
        {
            byte[] page = sensor.PageAt(AntSimulation.Now);
            byte[] contents = new byte[device.extendedMessages ? 14 : 9];
            contents[0] = number;
            page.CopyTo(contents, 1);
            if (device.extendedMessages)
            {
                contents[9] = 0x80;
                contents[10] = (byte)(sensor.DeviceNumber & 0xFF);
                contents[11] = (byte)(sensor.DeviceNumber >> 8);
                contents[12] = sensor.DeviceType;
                contents[13] = sensor.TransmissionType;
            }
            return new ANT_Response(number, (byte)ANTMessageID.BROADCAST_DATA_0x4E, contents);
        }
    }
}
