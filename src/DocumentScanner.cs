/*
 * Hosts a COM-visible Windows Forms control that runs a scan and reports its result. The button
 * click and ScanDocument both run one handler, which reads DPI and type from the combo boxes and
 * acquires a TIFF through ImageAcquisition. The handler then saves the TIFF under a random name in
 * a subfolder of the user's Documents folder and previews it. If the user confirms, it raises
 * FileAcquired with the file's bytes as hex. _callBackData carries the caller's text from
 * ScanDocument to that event.
 */
namespace Lannera.Afx.ActiveX.DocumentScanner
{
    using Interop.Wiaaut;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;
    using System.Windows.Forms;

    /// <summary>
    /// ComSourceInterfaces exposes the FileAcquired event to COM clients through ControlEvents,
    /// matched by member name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), Guid("F9FF0AC3-F550-4FE9-8F2C-31DA1C0B572F"), ComSourceInterfaces(typeof(ControlEvents)), ZoneIdentityPermission(SecurityAction.Assert, Zone=SecurityZone.Intranet)]
    public class DocumentScanner : UserControl, DocumentScannerInterface
    {
        private IContainer components = null;
        /// <summary>
        /// Passed unchanged to FileAcquired; it starts empty and is overwritten by each
        /// ScanDocument call, so a scan started by the button reuses the last value.
        /// </summary>
        private string _callBackData;
        private Button startScanButton;
        private Label statusLabel;
        private Label DPILabel;
        private ComboBox dpiComboBox;
        private Label label1;
        private ComboBox typeComboBox;
        private PictureBox scannedImage;
        private Label label2;
        public event FileAcquiredHandler FileAcquired;

        public DocumentScanner()
        {
            this.InitializeComponent();
            // Index 0 makes 150 DPI and B&W the defaults, the first branch of each choice in the
            // click handler.
            this.dpiComboBox.SelectedIndex = 0;
            this.typeComboBox.SelectedIndex = 0;
            this._callBackData = "";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.startScanButton = new Button();
            this.statusLabel = new Label();
            this.DPILabel = new Label();
            this.dpiComboBox = new ComboBox();
            this.label1 = new Label();
            this.typeComboBox = new ComboBox();
            this.scannedImage = new PictureBox();
            this.label2 = new Label();
            ((ISupportInitialize)this.scannedImage).BeginInit();
            base.SuspendLayout();
            this.startScanButton.Location = new Point(0x150, 4);
            this.startScanButton.Name = "startScanButton";
            this.startScanButton.Size = new Size(0x4b, 0x17);
            this.startScanButton.TabIndex = 0;
            this.startScanButton.Text = "Start Scan";
            this.startScanButton.UseVisualStyleBackColor = true;
            this.startScanButton.Click += new EventHandler(this.startScanButton_Click);
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new Point(3, 30);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new Size(0x16e, 13);
            this.statusLabel.TabIndex = 1;
            this.statusLabel.Text = "Please place the document in the scanner and click on \"Start Scan\" above.";
            this.DPILabel.AutoSize = true;
            this.DPILabel.Location = new Point(3, 7);
            this.DPILabel.Name = "DPILabel";
            this.DPILabel.Size = new Size(0x19, 13);
            this.DPILabel.TabIndex = 2;
            this.DPILabel.Text = "DPI";
            this.dpiComboBox.FormattingEnabled = true;
            this.dpiComboBox.Items.AddRange(new object[] { "150", "300", "600" });
            this.dpiComboBox.Location = new Point(0x2c, 4);
            this.dpiComboBox.Name = "dpiComboBox";
            this.dpiComboBox.Size = new Size(0x79, 0x15);
            this.dpiComboBox.TabIndex = 3;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(0xab, 7);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x1f, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Type";
            this.typeComboBox.FormattingEnabled = true;
            this.typeComboBox.Items.AddRange(new object[] { "B&W", "Colour", "Gray" });
            this.typeComboBox.Location = new Point(0xd0, 6);
            this.typeComboBox.Name = "typeComboBox";
            this.typeComboBox.Size = new Size(0x79, 0x15);
            this.typeComboBox.TabIndex = 3;
            this.scannedImage.ImageLocation = "";
            this.scannedImage.Location = new Point(-193, 0x2e);
            this.scannedImage.Name = "scannedImage";
            this.scannedImage.Size = new Size(0x578, 0x35b);
            this.scannedImage.SizeMode = PictureBoxSizeMode.Zoom;
            this.scannedImage.TabIndex = 4;
            this.scannedImage.TabStop = false;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(0x1a2, 13);
            this.label2.Name = "label2";
            this.label2.Size = new Size(13, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "2";
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.label2);
            base.Controls.Add(this.scannedImage);
            base.Controls.Add(this.typeComboBox);
            base.Controls.Add(this.dpiComboBox);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.DPILabel);
            base.Controls.Add(this.statusLabel);
            base.Controls.Add(this.startScanButton);
            base.Name = "DocumentScanner";
            base.Size = new Size(0x3ec, 800);
            this.DoubleClick += new EventHandler(this.DocumentScanner_DoubleClick);
            ((ISupportInitialize)this.scannedImage).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private void DocumentScanner_DoubleClick(object sender, EventArgs e)
        {
            MessageBox.Show("Version 1.0.0.0");
        }

        public void ScanDocument(int dpi, int type, string callbackData)
        {
            this._callBackData = callbackData;
            // Null sender and args are fine because the handler reads neither.
            this.startScanButton_Click(null, null);
        }

        private void startScanButton_Click(object sender, EventArgs e)
        {
            try
            {
                ImageAcquisition acquisition = new ImageAcquisition();
                ImageFile file = new ImageFile();
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string directoryLocation = folderPath + @"\Legitimate\ScannedDocuments\";
                // GetRandomFileName already returns a name with an extension, which
                // ChangeExtension replaces, giving names such as "k3f9x2qa.tiff".
                string fileName = Path.ChangeExtension(Path.GetRandomFileName(), ".tiff");
                // Disabled to stop a second scan from starting; it is re-enabled after the try
                // block whether or not an exception occurred.
                this.startScanButton.Enabled = false;
                this.statusLabel.Text = "Acquiring image from scanner...";
                // Any index other than 0 or 1, including -1 when nothing is selected, falls
                // through to 600.
                if (this.dpiComboBox.SelectedIndex == 0)
                {
                    acquisition.DPI = 150;
                }
                else if (this.dpiComboBox.SelectedIndex == 1)
                {
                    acquisition.DPI = 300;
                }
                else
                {
                    acquisition.DPI = 600;
                }
                // "B&W" sets type 4 (text), "Gray" type 2 (grayscale) and "Colour" type 1.
                if (this.typeComboBox.SelectedIndex == 0)
                {
                    acquisition.Type = 4;
                }
                else if (this.typeComboBox.SelectedIndex == 2)
                {
                    acquisition.Type = 2;
                }
                else
                {
                    acquisition.Type = 1;
                }
                // AcquireImage fills file by ref and returns false only when the transfer gives
                // back no ImageFile.
                if (acquisition.AcquireImage(ref file))
                {
                    this.statusLabel.Text = "Saving image to " + directoryLocation + fileName + "...";
                    this.statusLabel.Refresh();
                    if (!Directory.Exists(directoryLocation))
                    {
                        Directory.CreateDirectory(directoryLocation);
                    }
                    file.SaveFile(directoryLocation + fileName);
                    // The bytes are read back from disk so the event carries what was saved; the
                    // reader and stream close before Image.FromFile opens the file again.
                    long length = new FileInfo(directoryLocation + fileName).Length;
                    FileStream input = new FileStream(directoryLocation + fileName, FileMode.Open, FileAccess.Read);
                    BinaryReader reader = new BinaryReader(input);
                    byte[] buffer = reader.ReadBytes((int)length);
                    reader.Close();
                    input.Close();
                    // Image.FromFile keeps the file open while the image is alive, so the file
                    // stays locked while it is previewed; the previous preview is disposed to
                    // release its file.
                    Image image = Image.FromFile(directoryLocation + fileName);
                    if (this.scannedImage.Image != null)
                    {
                        this.scannedImage.Image.Dispose();
                    }
                    this.scannedImage.Image = image;
                    // Declining leaves the file on disk and the preview shown, but raises no
                    // event.
                    if (MessageBox.Show("Did you scan the correct document", "Document Scan", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        // Copying to a local before the null check stops a handler that is removed
                        // between the check and the call from causing a null invocation.
                        FileAcquiredHandler fileAcquiredEvent = this.FileAcquired;
                        if (fileAcquiredEvent != null)
                        {
                            // The hex text is twice the file length, so a 1,048,576-byte TIFF
                            // becomes 2,097,152 characters.
                            fileAcquiredEvent(directoryLocation, fileName, ByteFunctions.ByteArrayToHexString(buffer), this._callBackData);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Scan failed. Please try again");
                }
            }
            catch (Exception ex)
            {
                // Failures in device selection, transfer, saving or loading all land here, and
                // only the exception message is shown.
                MessageBox.Show("Error:" + ex.Message);
            }
            this.startScanButton.Enabled = true;
        }
    }
}
