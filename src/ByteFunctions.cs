/*
 * Converts between byte arrays and uppercase hexadecimal text at two characters per byte; the
 * scanner control uses the encoding direction to pass a saved image's bytes to event handlers as a
 * string.
 */
namespace Lannera.Afx.ActiveX.DocumentScanner
{
    using System.Globalization;
    using System.Text;

    internal class ByteFunctions
    {
        public static string ByteArrayToHexString(byte[] buf)
        {
            string hex;
            // Null or empty input yields null, not an empty string.
            if ((buf != null) && (buf.Length > 0))
            {
                byte nibble;
                int index = 0;
                StringBuilder builder = new StringBuilder(buf.Length * 2);
                while (index < buf.Length)
                {
                    // The high nibble picks the first digit and the low nibble the second, so 0x3C
                    // gives "3" then "C".
                    nibble = (byte)(buf[index] & 240);
                    nibble = (byte)(nibble >> 4);
                    nibble = (byte)(nibble & 15);
                    builder.Append("0123456789ABCDEF"[nibble]);
                    nibble = (byte)(buf[index] & 15);
                    builder.Append("0123456789ABCDEF"[nibble]);
                    index++;
                }
                hex = builder.ToString();
            }
            else
            {
                hex = null;
            }
            return hex;
        }

        public static byte[] HexStringToByteArray(string s)
        {
            // An odd-length string loses its last character; each pair parses as one byte, e.g.
            // "FF" to 255.
            byte[] buf = new byte[s.Length / 2];
            int index = 0;
            while (index < buf.Length)
            {
                buf[index] = (byte)int.Parse(s.Substring(2 * index, 2), NumberStyles.HexNumber);
                index++;
            }
            return buf;
        }
    }
}
