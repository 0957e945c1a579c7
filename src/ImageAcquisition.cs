namespace Lannera.Afx.ActiveX.DocumentScanner
{
    using System;

    /// <summary>
    /// Holds the scan settings; DPI is 150, 300 or 600 and Type is 4 or 1 as set by the control.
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
    }
}
