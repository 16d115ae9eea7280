// Stand-in for the Garmin FIT SDK (Dynastream.Fit): the file_id message (global number 0).
namespace Dynastream.Fit
{
    public class FileIdMesg : Mesg
    {
        public FileIdMesg() : base(0)
        {
        }

        public void SetType(File type)
        {
            SetByte(0, Enum, (byte)type);
        }

        public void SetManufacturer(ushort manufacturer)
        {
            SetUInt16(1, manufacturer);
        }

        public void SetSerialNumber(uint serialNumber)
        {
            SetUInt32(3, UInt32z, serialNumber);
        }

        public void SetProductName(string productName)
        {
            SetString(8, productName);
        }
    }
}
