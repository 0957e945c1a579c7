/*
 * Declares the COM contracts of the scanner control: the IDispatch event source whose FileAcquired
 * carries the saved image's folder, name, hex-encoded bytes and caller text, the interface callers
 * use to start a scan, and the matching .NET delegate.
 */
namespace Lannera.Afx.ActiveX.DocumentScanner
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("8F55E5AF-658E-4AD8-9C78-96D85D0A3445"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ControlEvents
    {
        [DispId(0x60020004)]
        void FileAcquired(string directoryLocation, string fileName, string fileBytes, string callbackData);
        void ScanDocument(int dpi, int type, string callbackData);
    }

    [Guid("475CCBAA-FD09-4AC7-9FFA-6E3920D202CF")]
    public interface DocumentScannerInterface
    {
        void ScanDocument(int dpi, int type, string callbackData);
    }

    public delegate void FileAcquiredHandler(string directoryLocation, string fileName, string fileBytes, string callbackData);
}
