// Stand-in for the Garmin FIT SDK (Dynastream.Fit): the FIT profile values the game uses.
namespace Dynastream.Fit
{
    // FIT profile type "file" (enum).
    public enum File : byte
    {
        Activity = 4
    }

    // FIT profile type "sport" (enum).
    public enum Sport : byte
    {
        Running = 1,
        Cycling = 2
    }

    // FIT profile type "manufacturer" (uint16).
    public static class Manufacturer
    {
        public const ushort Development = 255;
    }
}
