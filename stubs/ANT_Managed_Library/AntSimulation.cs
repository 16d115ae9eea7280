// Stand-in for the ANT_Managed_Library ANT+ USB library: not part of the real library's API. This is the
// control the host and tests use: whether a USB stick is plugged in, the sensors in range with their
// readings, and Advance, which the host's player loop calls every frame with the simulated time. Advance
// raises, on the caller's thread, every message that the open channels receive up to that time.
using System;
using System.Collections.Generic;

namespace ANT_Managed_Library
{
    public static class AntSimulation
    {
        public const byte FootpodType = 124;
        public const byte HeartRateType = 120;
        public const byte PowerType = 11;
        public const byte FitnessEquipmentType = 17;

        internal static readonly List<ANT_Device> devices = new List<ANT_Device>();
        internal static readonly List<AntSensor> sensors = new List<AntSensor>();

        /// <summary>Whether an ANT USB stick is plugged in (getNumDetectedUSBDevices, new ANT_Device).</summary>
        public static bool UsbStickPresent { get; set; }

        /// <summary>The simulated time in seconds, as last given to Advance.</summary>
        public static double Now { get; private set; }


        /// <summary>
        /// Puts a sensor in range. deviceType is one of the *Type constants; the transmission type is the
        /// profile's usual one (5 for power and fitness equipment, 1 otherwise).
        /// </summary>
        public static AntSensor AddSensor(byte deviceType, ushort deviceNumber)
        {
            byte transmissionType = (byte)(deviceType == PowerType || deviceType == FitnessEquipmentType ? 5 : 1);
            AntSensor sensor = new AntSensor(deviceType, deviceNumber, transmissionType, Now);
            sensors.Add(sensor);
            return sensor;
        }

        public static void RemoveSensor(AntSensor sensor)
        {
            sensors.Remove(sensor);
        }

        /// <summary>The first sensor in the list of the given device type, or null.</summary>
        public static AntSensor FindSensor(byte deviceType)
        {
            return sensors.Find(s => s.DeviceType == deviceType);
        }

        /// <summary>Whether an open channel of a device in use hears the sensor.</summary>
        public static bool IsHeard(AntSensor sensor)
        {
            foreach (ANT_Device device in devices)
                foreach (ANT_Channel channel in device.Channels)
                    if (channel.Open && channel.tracked == sensor)
                        return true;
            return false;
        }

        /// <summary>Back to nothing: no stick, no sensors, open devices forgotten, time 0.</summary>
        public static void Reset()
        {
            foreach (ANT_Device device in devices.ToArray())
            {
                ANT_Device d = device;
                ANT_Device.shutdownDeviceInstance(ref d);
            }
            sensors.Clear();
            UsbStickPresent = false;
            Now = 0;
        }

        /// <summary>
        /// Runs the radio up to nowSeconds: queued messages first, then each channel period that falls due,
        /// in time order across all channels, with Now set to that period's time while it is handled.
        /// </summary>
        public static void Advance(double nowSeconds)
        {
            if (nowSeconds < Now)
                return;
            foreach (ANT_Device device in devices.ToArray())
                device.RaisePending();
            while (true)
            {
                ANT_Channel next = null;
                foreach (ANT_Device device in devices)
                    foreach (ANT_Channel channel in device.Channels)
                        if (channel.Open && channel.NextSlot <= nowSeconds && (next == null || channel.NextSlot < next.NextSlot))
                            next = channel;
                if (next == null)
                    break;
                Now = Math.Max(Now, next.NextSlot);
                next.ProcessSlot();
            }
            Now = nowSeconds;
        }
    }
}
