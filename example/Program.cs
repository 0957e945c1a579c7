namespace Lannera.Afx.ActiveX.DocumentScanner.Example
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Hosts the control as its web page would: prints each FileAcquired and, given an argument,
    /// calls ScanDocument with it as the callback data once the window is shown.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Form form = new Form();
            DocumentScanner scanner = new DocumentScanner();
            form.ClientSize = scanner.Size;
            form.Controls.Add(scanner);
            scanner.FileAcquired += delegate(string directoryLocation, string fileName, string fileBytes, string callbackData)
            {
                Console.WriteLine("FileAcquired {0} {1} {2} {3} {4}", directoryLocation, fileName, fileBytes.Length, fileBytes.Substring(0, 8), callbackData);
            };
            if (args.Length > 0)
            {
                form.Shown += delegate
                {
                    scanner.ScanDocument(300, 4, args[0]);
                };
            }
            Application.Run(form);
        }
    }
}
