/*
 * Holds a QR scan outcome: an error code and the scanned text.
 */
namespace ETModel
{
    public class ScanQrCodeResult
    {
        public int error;
        public string qrText;
    }
}
