// Stand-in for the Garmin FIT SDK (Dynastream.Fit): a FIT timestamp, whole seconds since
// 1989-12-31 00:00:00 UTC.
namespace Dynastream.Fit
{
    public class DateTime
    {
        static readonly System.DateTime FitEpoch = new System.DateTime(1989, 12, 31, 0, 0, 0, System.DateTimeKind.Utc);

        readonly uint timeStamp;

        public DateTime(uint timeStamp)
        {
            this.timeStamp = timeStamp;
        }

        // A local or unspecified time is taken as local time and converted to UTC.
        public DateTime(System.DateTime dateTime)
        {
            timeStamp = (uint)(dateTime.ToUniversalTime() - FitEpoch).TotalSeconds;
        }

        public uint GetTimeStamp()
        {
            return timeStamp;
        }
    }
}
