// Stand-in for the Garmin FIT SDK (Dynastream.Fit): the session message (global number 18).
namespace Dynastream.Fit
{
    public class SessionMesg : Mesg
    {
        public SessionMesg() : base(18)
        {
        }

        public void SetSport(Sport sport)
        {
            SetByte(5, Enum, (byte)sport);
        }
    }
}
