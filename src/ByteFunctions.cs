namespace Lannera.Afx.ActiveX.DocumentScanner
{
    using System.Globalization;
    using System.Text;

    internal class ByteFunctions
    {
        public static string ByteArrayToHexString(byte[] buf)
        {
            string str;
            // A null or empty buffer returns null rather than an empty string.
            if ((buf != null) && (buf.Length > 0))
            {
                byte num2;
                int index = 0;
                StringBuilder builder = new StringBuilder(buf.Length * 2);
                while (index < buf.Length)
                {
                    // The high nibble is masked, shifted down and masked again, so each byte
                    // yields exactly two uppercase digits, high first; 0x3C gives "3C".
                    num2 = (byte)(buf[index] & 240);
                    num2 = (byte)(num2 >> 4);
                    num2 = (byte)(num2 & 15);
                    builder.Append("0123456789ABCDEF"[num2]);
                    num2 = (byte)(buf[index] & 15);
                    builder.Append("0123456789ABCDEF"[num2]);
                    index++;
                }
                str = builder.ToString();
            }
            else
            {
                str = null;
            }
            return str;
        }

        public static byte[] HexStringToByteArray(string s)
        {
            // Length is s.Length / 2, so an odd trailing character is ignored; a non-hex pair
            // makes int.Parse throw.
            byte[] buf = new byte[((s.Length / 2) - 1) + 1];
            int index = 0;
            byte[] numArray = buf;
            while (index < numArray.Length)
            {
                buf[index] = (byte)int.Parse(s.Substring(2 * index, 2), NumberStyles.HexNumber);
                index++;
            }
            return buf;
        }
    }
}
