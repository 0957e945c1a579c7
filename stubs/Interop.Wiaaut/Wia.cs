// Stand-in for the Windows WIA service, its interop assembly Interop.Wiaaut and a flatbed scanner,
// none of which exist off Windows; only the members that the control calls. The document on the
// glass is the image file that the environment variable SCANNER_PAGE names.
namespace Interop.Wiaaut
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Runtime.InteropServices;

    public enum WiaDeviceType
    {
        ScannerDeviceType = 1
    }

    public static class FormatID
    {
        public const string wiaFormatTIFF = "{B96B3CB1-0728-11D3-9D7B-0000F81EF32E}";
    }

    public class CommonDialog
    {
        public Device ShowSelectDevice(WiaDeviceType DeviceType, bool AlwaysSelectDevice, bool CancelError)
        {
            string page = Environment.GetEnvironmentVariable("SCANNER_PAGE");
            if (!File.Exists(page))
            {
                // WIA_S_NO_DEVICE_AVAILABLE
                throw new COMException("No WIA device of the selected type is available.", unchecked((int)0x80210015));
            }
            return new Device(new Item(page));
        }
    }

    public class Device
    {
        internal Device(Item item)
        {
            this.Items = new Items(item);
        }

        public Items Items { get; private set; }
    }

    public class Items
    {
        private readonly Item[] items;

        internal Items(params Item[] items)
        {
            this.items = items;
        }

        // WIA collections count from 1.
        public Item this[int Index]
        {
            get
            {
                return this.items[Index - 1];
            }
        }
    }

    public class Item
    {
        private readonly string page;

        internal Item(string page)
        {
            this.page = page;
            this.Properties = new Properties();
        }

        public Properties Properties { get; private set; }

        /// <summary>
        /// Scans the page at the item's resolution (6147, 6148) and intent (6146); intent 2
        /// (grayscale) makes each pixel gray and intent 4 (text) black or white. The result is
        /// always saved as TIFF.
        /// </summary>
        public object Transfer(string FormatID)
        {
            using (Bitmap original = new Bitmap(this.page))
            {
                int horizontal = this.Read("6147");
                int vertical = this.Read("6148");
                Bitmap image = new Bitmap((int)Math.Round(original.Width * horizontal / original.HorizontalResolution), (int)Math.Round(original.Height * vertical / original.VerticalResolution));
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    // Nearest neighbour, so the edges take no transparency from outside the page.
                    graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                    graphics.DrawImage(original, 0, 0, image.Width, image.Height);
                }
                image.SetResolution(horizontal, vertical);
                int intent = this.Read("6146");
                if ((intent == 2) || (intent == 4))
                {
                    for (int y = 0; y < image.Height; y++)
                    {
                        for (int x = 0; x < image.Width; x++)
                        {
                            Color pixel = image.GetPixel(x, y);
                            int gray = ((pixel.R * 299) + (pixel.G * 587) + (pixel.B * 114)) / 1000;
                            image.SetPixel(x, y, (intent == 2) ? Color.FromArgb(gray, gray, gray) : ((pixel.GetBrightness() < 0.5f) ? Color.Black : Color.White));
                        }
                    }
                }
                return new ImageFile(image);
            }
        }

        private int Read(object id)
        {
            return Convert.ToInt32(this.Properties.get_Item(ref id).value);
        }
    }

    public class Properties
    {
        // The scanner's own settings until the caller sets them: no intent, 100 DPI.
        private readonly Dictionary<string, Property> properties = new Dictionary<string, Property>
        {
            { "6146", new Property(0) },
            { "6147", new Property(100) },
            { "6148", new Property(100) }
        };

        public Property get_Item(ref object Index)
        {
            return this.properties[Index.ToString()];
        }
    }

    public class Property
    {
        internal object value;

        internal Property(object value)
        {
            this.value = value;
        }

        public void set_Value(ref object Value)
        {
            this.value = Value;
        }
    }

    public class ImageFile
    {
        private readonly Image image;

        public ImageFile()
        {
        }

        internal ImageFile(Image image)
        {
            this.image = image;
        }

        public void SaveFile(string Filename)
        {
            this.image.Save(Filename, ImageFormat.Tiff);
        }
    }
}
