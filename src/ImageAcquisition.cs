namespace Lannera.Afx.ActiveX.DocumentScanner
{
    using Interop.Wiaaut;
    using System;

    /// <summary>
    /// Holds the scan settings; DPI is 150, 300 or 600 and Type is 4, 2 or 1 as set by the control.
    /// </summary>
    public class ImageAcquisition
    {
        private int _dpi;
        private int _type;

        public int DPI
        {
            get
            {
                return this._dpi;
            }
            set
            {
                this._dpi = value;
            }
        }

        public int Type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }

        /// <summary>
        /// Scans the first item of the scanner the user selects through WIA at this DPI and Type
        /// (the current intent) and hands the TIFF back through file. No device, or a failed
        /// transfer, throws.
        /// </summary>
        public bool AcquireImage(ref ImageFile file)
        {
            Device device = new CommonDialog().ShowSelectDevice(WiaDeviceType.ScannerDeviceType, false, false);
            Item item = device.Items[1];
            this.SetProperty(item, "6146", this._type);
            this.SetProperty(item, "6147", this._dpi);
            this.SetProperty(item, "6148", this._dpi);
            file = item.Transfer(FormatID.wiaFormatTIFF) as ImageFile;
            return file != null;
        }

        private void SetProperty(Item item, object id, object value)
        {
            item.Properties.get_Item(ref id).set_Value(ref value);
        }
    }
}
