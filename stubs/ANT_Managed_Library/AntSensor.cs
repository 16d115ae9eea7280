// Stand-in for the ANT_Managed_Library ANT+ USB library: not part of the real library's API. One simulated
// ANT+ sensor in range, whose readings the host and tests set. Its pages are encoded as the ANT+ device
// profiles define them (stride-based speed and distance monitor page 1 and 2, heart rate page 4, bicycle
// power page 0x10, fitness equipment pages 0x10 and 0x19), from counters accumulated over simulated time.
// Data pages sent to it (an FE-C trainer's page 0x30 basic resistance, ...) are kept by page number.
using System;
using System.Collections.Generic;

namespace ANT_Managed_Library
{
    public class AntSensor
    {
        public readonly byte DeviceType;
        public readonly ushort DeviceNumber;
        public readonly byte TransmissionType;

        double speed, cadence, heartRate, power;

        readonly double start;
        readonly double period;         // the profile's own message period, in seconds
        double last;
        double distance, strides;
        double nextEvent;
        int eventCount;
        long accumulatedPower;
        double nextBeat = double.NaN, lastBeat, previousBeat;
        int beats;
        readonly Dictionary<byte, byte[]> received = new Dictionary<byte, byte[]>();

        internal AntSensor(byte deviceType, ushort deviceNumber, byte transmissionType, double now)
        {
            DeviceType = deviceType;
            DeviceNumber = deviceNumber;
            TransmissionType = transmissionType;
            start = last = lastBeat = previousBeat = now;
            ushort counts = deviceType switch
            {
                AntSimulation.FootpodType => 8134,
                AntSimulation.HeartRateType => 8070,
                AntSimulation.PowerType => 8182,
                _ => 8192,
            };
            period = counts / 32768.0;
            nextEvent = start + period;
        }

        /// <summary>Speed in m/s (footpod, fitness equipment).</summary>
        public double Speed { get => speed; set { UpdateTo(AntSimulation.Now); speed = value; } }

        /// <summary>Cadence: strides per minute for a footpod, rpm for power and fitness equipment.</summary>
        public double Cadence { get => cadence; set { UpdateTo(AntSimulation.Now); cadence = value; } }

        /// <summary>Heart rate in beats per minute (heart-rate strap).</summary>
        public double HeartRate { get => heartRate; set { UpdateTo(AntSimulation.Now); heartRate = value; } }

        /// <summary>Power in watts (power meter, fitness equipment).</summary>
        public double Power { get => power; set { UpdateTo(AntSimulation.Now); power = value; } }

        internal ANT_ChannelID ChannelID => new ANT_ChannelID(DeviceNumber, DeviceType, TransmissionType);

        /// <summary>The last 8-byte page received with this page number (byte 0), or null.</summary>
        public byte[] GetReceivedPage(byte pageNumber)
        {
            return received.TryGetValue(pageNumber, out byte[] page) ? (byte[])page.Clone() : null;
        }

        /// <summary>The total resistance of the last FE-C page 0x30 (basic resistance) received, in %, or null.</summary>
        public double? ResistancePercent
        {
            get
            {
                byte[] page = GetReceivedPage(0x30);
                return page == null ? (double?)null : page[7] * 0.5;
            }
        }

        internal void Receive(byte[] data)
        {
            received[data[0]] = (byte[])data.Clone();
        }

        /// <summary>Accumulates distance, strides, power events and heart beats from the readings up to t.</summary>
        void UpdateTo(double t)
        {
            if (t <= last)
                return;
            double dt = t - last;
            distance += speed * dt;
            strides += cadence / 60.0 * dt;
            while (nextEvent <= t)
            {
                eventCount++;
                accumulatedPower += (long)Math.Round(Math.Max(0, power));
                nextEvent += period;
            }
            if (heartRate > 0)
            {
                if (double.IsNaN(nextBeat))
                    nextBeat = last + 60.0 / heartRate;
                while (nextBeat <= t)
                {
                    previousBeat = lastBeat;
                    lastBeat = nextBeat;
                    beats++;
                    nextBeat += 60.0 / heartRate;
                }
            }
            else
            {
                nextBeat = double.NaN;
            }
            last = t;
        }

        /// <summary>The page the sensor broadcasts at time t.</summary>
        internal byte[] PageAt(double t)
        {
            UpdateTo(t);
            long message = (long)Math.Floor((t - start) / period);
            switch (DeviceType)
            {
                case AntSimulation.FootpodType:
                    return message % 4 == 3 ? FootpodPage2() : FootpodPage1(t);
                case AntSimulation.HeartRateType:
                    return HeartRatePage4(message);
                case AntSimulation.PowerType:
                    return PowerPage16();
                default:
                    return message % 2 == 0 ? TrainerPage25() : GeneralFEPage16(t);
            }
        }

        static int Clamp(double value, int max)
        {
            return (int)Math.Max(0, Math.Min(max, Math.Round(value)));
        }

        static byte Ticks(double seconds, int perSecond)
        {
            return (byte)((long)Math.Floor(seconds * perSecond) & 0xFF);
        }

        // Speed: whole m/s in the low nibble of byte 4 (15 at most), 1/256 m/s in byte 5.
        void EncodeSpeed(byte[] page)
        {
            int speed256 = Clamp(speed * 256, 16 * 256 - 1);
            page[4] |= (byte)(speed256 >> 8);
            page[5] = (byte)(speed256 & 0xFF);
        }

        // Stride-based speed and distance monitor, page 1: time (1/200 s and s), distance (m and 1/16 m),
        // instantaneous speed, stride count, update latency.
        byte[] FootpodPage1(double t)
        {
            byte[] page = new byte[8];
            long time200 = (long)Math.Round((t - start) * 200);
            long distance16 = (long)Math.Floor(distance * 16);
            page[0] = 0x01;
            page[1] = (byte)(time200 % 200);
            page[2] = (byte)(time200 / 200 & 0xFF);
            page[3] = (byte)(distance16 / 16 & 0xFF);
            page[4] = (byte)((distance16 % 16) << 4);
            EncodeSpeed(page);
            page[6] = (byte)((long)Math.Floor(strides) & 0xFF);
            page[7] = 0;
            return page;
        }

        // Page 2: cadence (strides/min and 1/16), instantaneous speed, status (active, battery good).
        byte[] FootpodPage2()
        {
            byte[] page = new byte[8];
            int cadence16 = Clamp(cadence * 16, 256 * 16 - 1);
            page[0] = 0x02;
            page[1] = 0xFF;
            page[2] = 0xFF;
            page[3] = (byte)(cadence16 >> 4);
            page[4] = (byte)((cadence16 & 0x0F) << 4);
            EncodeSpeed(page);
            page[6] = 0xFF;
            page[7] = 0x11;
            return page;
        }

        // Heart rate page 4, page-change toggle every 4 messages: previous and last beat event times
        // (1/1024 s), beat count, computed heart rate.
        byte[] HeartRatePage4(long message)
        {
            byte[] page = new byte[8];
            int previous = (int)((long)Math.Round((previousBeat - start) * 1024) & 0xFFFF);
            int lastTime = (int)((long)Math.Round((lastBeat - start) * 1024) & 0xFFFF);
            page[0] = (byte)(0x04 | ((message / 4) % 2 == 1 ? 0x80 : 0));
            page[1] = 0xFF;
            page[2] = (byte)(previous & 0xFF);
            page[3] = (byte)(previous >> 8);
            page[4] = (byte)(lastTime & 0xFF);
            page[5] = (byte)(lastTime >> 8);
            page[6] = (byte)(beats & 0xFF);
            page[7] = (byte)Clamp(heartRate, 255);
            return page;
        }

        // Bicycle power, standard power-only page 0x10: event count, pedal power (not used), cadence (rpm),
        // accumulated power (W), instantaneous power (W).
        byte[] PowerPage16()
        {
            byte[] page = new byte[8];
            int instant = Clamp(power, 65535);
            page[0] = 0x10;
            page[1] = (byte)(eventCount & 0xFF);
            page[2] = 0xFF;
            page[3] = (byte)Clamp(cadence, 254);
            page[4] = (byte)(accumulatedPower & 0xFF);
            page[5] = (byte)(accumulatedPower >> 8 & 0xFF);
            page[6] = (byte)(instant & 0xFF);
            page[7] = (byte)(instant >> 8);
            return page;
        }

        // Fitness equipment, general FE data page 0x10: equipment type 25 (trainer), elapsed time (1/4 s),
        // distance (m), speed (1/1000 m/s), heart rate not given, distance enabled, state IN_USE.
        byte[] GeneralFEPage16(double t)
        {
            byte[] page = new byte[8];
            int speed1000 = Clamp(speed * 1000, 65534);
            page[0] = 0x10;
            page[1] = 25;
            page[2] = Ticks(t - start, 4);
            page[3] = (byte)((long)Math.Floor(distance) & 0xFF);
            page[4] = (byte)(speed1000 & 0xFF);
            page[5] = (byte)(speed1000 >> 8);
            page[6] = 0xFF;
            page[7] = 0x04 | 3 << 4;
            return page;
        }

        // Fitness equipment, specific trainer data page 0x19: event count, cadence (rpm), accumulated power
        // (W), instantaneous power (12 bits, W), trainer status none, state IN_USE.
        byte[] TrainerPage25()
        {
            byte[] page = new byte[8];
            int instant = Clamp(power, 4094);
            page[0] = 0x19;
            page[1] = (byte)(eventCount & 0xFF);
            page[2] = (byte)Clamp(cadence, 254);
            page[3] = (byte)(accumulatedPower & 0xFF);
            page[4] = (byte)(accumulatedPower >> 8 & 0xFF);
            page[5] = (byte)(instant & 0xFF);
            page[6] = (byte)(instant >> 8 & 0x0F);
            page[7] = 3 << 4;
            return page;
        }
    }
}
