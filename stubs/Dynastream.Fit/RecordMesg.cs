// Stand-in for the Garmin FIT SDK (Dynastream.Fit): the record message (global number 20), with
// the FIT profile's scales: distance in metres is stored in centimetres.
using System;

namespace Dynastream.Fit
{
    public class RecordMesg : Mesg
    {
        public RecordMesg() : base(20)
        {
        }

        public void SetTimestamp(DateTime timestamp)
        {
            SetUInt32(253, UInt32, timestamp.GetTimeStamp());
        }

        // Semicircles.
        public void SetPositionLat(int positionLat)
        {
            SetSInt32(0, positionLat);
        }

        // Semicircles.
        public void SetPositionLong(int positionLong)
        {
            SetSInt32(1, positionLong);
        }

        // Beats per minute.
        public void SetHeartRate(byte heartRate)
        {
            SetByte(3, UInt8, heartRate);
        }

        // Metres, stored as uint32 with scale 100.
        public void SetDistance(float distance)
        {
            SetUInt32(5, UInt32, (uint)Math.Round(distance * 100.0));
        }

        // Watts.
        public void SetPower(ushort power)
        {
            SetUInt16(7, power);
        }
    }
}
