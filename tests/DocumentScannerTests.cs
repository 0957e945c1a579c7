/*
 * Runs the control end to end against the generated page that Item.Transfer reads through
 * SCANNER_PAGE. Each test starts a scan or a double-click inside Answer, whose timer answers every
 * modal box so the action can run without a user. It then checks the captions of the boxes that
 * were answered and the FileAcquired events that were recorded. The scan tests reopen the saved
 * TIFF to check its size and colours against Transfer's resolution scaling and intent conversion.
 */
namespace Lannera.Afx.ActiveX.DocumentScanner.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>
    /// Drives a real control on a shown form, with a 64 x 32 page at 96 DPI, navy on the left and
    /// light yellow on the right, as the scanner's glass. One class, so the tests that set
    /// SCANNER_PAGE run one after another.
    /// </summary>
    public class DocumentScannerTests : IDisposable
    {
        private readonly string page = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
        private readonly Form host = new Form();
        private readonly DocumentScanner scanner = new DocumentScanner();
        /// <summary>
        /// One entry per FileAcquired, holding its four arguments in order: directory, file name,
        /// hex bytes, callback data.
        /// </summary>
        private readonly List<string[]> events = new List<string[]>();
        /// <summary>
        /// The caption of each box that Answer closed, in the order they were seen.
        /// </summary>
        private readonly List<string> boxes = new List<string>();

        public DocumentScannerTests()
        {
            using (Bitmap bitmap = new Bitmap(64, 32))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.Navy);
                    graphics.FillRectangle(Brushes.LightYellow, 32, 0, 32, 32);
                }
                bitmap.Save(this.page, ImageFormat.Png);
            }
            Environment.SetEnvironmentVariable("SCANNER_PAGE", this.page);
            this.scanner.FileAcquired += delegate(string directoryLocation, string fileName, string fileBytes, string callbackData)
            {
                this.events.Add(new string[] { directoryLocation, fileName, fileBytes, callbackData });
            };
            this.host.Controls.Add(this.scanner);
            this.host.Show();
        }

        public void Dispose()
        {
            this.host.Dispose();
            File.Delete(this.page);
        }

        [Theory]
        [InlineData(true, 0, 0, 100)]
        [InlineData(false, 2, 1, 400)]
        [InlineData(true, 1, 2, 200)]
        public void ScanAnsweredYesHandsTheSavedTiffToThePage(bool button, int dpiIndex, int typeIndex, int width)
        {
            ((ComboBox)this.scanner.Controls["dpiComboBox"]).SelectedIndex = dpiIndex;
            ((ComboBox)this.scanner.Controls["typeComboBox"]).SelectedIndex = typeIndex;
            // The button path passes no callback data of its own, so the event is expected to
            // carry the empty string.
            string callbackData = button ? "" : "row-7";
            this.Answer(DialogResult.Yes, delegate
            {
                if (button)
                {
                    ((Button)this.scanner.Controls["startScanButton"]).PerformClick();
                }
                else
                {
                    this.scanner.ScanDocument(150, 4, callbackData);
                }
            });

            Assert.Equal(new string[] { "Document Scan" }, this.boxes);
            string[] acquired = Assert.Single(this.events);
            // The directory ends with a backslash, so the file name is appended without a
            // separator.
            Assert.EndsWith(@"\Legitimate\ScannedDocuments\", acquired[0]);
            Assert.EndsWith(".tiff", acquired[1]);
            byte[] bytes = File.ReadAllBytes(acquired[0] + acquired[1]);
            // BitConverter.ToString gives uppercase hex pairs joined by dashes; with the dashes
            // removed, this must match the event's byte string exactly.
            Assert.Equal(BitConverter.ToString(bytes).Replace("-", ""), acquired[2]);
            Assert.Equal(callbackData, acquired[3]);
            using (Bitmap saved = new Bitmap(new MemoryStream(bytes)))
            {
                Assert.Equal(ImageFormat.Tiff, saved.RawFormat);
                // Transfer sizes the page as pixels × DPI / 96, so a width of 100 means 150 DPI
                // (64 × 150 / 96). Height is half of that because the page is 64 x 32 and both
                // resolutions are set alike.
                Assert.Equal(new Size(width, width / 2), saved.Size);
                // Gray: navy and light yellow by luminance (0.299 R + 0.587 G + 0.114 B).
                Color[][] expected = { new Color[] { Color.Black, Color.White }, new Color[] { Color.Navy, Color.LightYellow }, new Color[] { Color.FromArgb(14, 14, 14), Color.FromArgb(251, 251, 251) } };
                // The sample points stay clear of the page edges and of the middle, where the two
                // halves meet after scaling.
                Assert.Equal(expected[typeIndex][0].ToArgb(), saved.GetPixel(2, 2).ToArgb());
                Assert.Equal(expected[typeIndex][1].ToArgb(), saved.GetPixel(width - 3, 2).ToArgb());
                if (typeIndex != 1)
                {
                    // For text and gray, every pixel must be one of the two expected values.
                    for (int y = 0; y < saved.Height; y++)
                    {
                        for (int x = 0; x < saved.Width; x++)
                        {
                            Assert.Contains(saved.GetPixel(x, y).ToArgb(), expected[typeIndex].Select(color => color.ToArgb()));
                        }
                    }
                }
            }
            File.Delete(acquired[0] + acquired[1]);
        }

        [Fact]
        public void ScanAnsweredNoRaisesNoEvent()
        {
            this.Answer(DialogResult.No, delegate
            {
                this.scanner.ScanDocument(300, 4, "row-7");
            });

            Assert.Equal(new string[] { "Document Scan" }, this.boxes);
            Assert.Empty(this.events);
        }

        [Fact]
        public void NoScannerShowsAnErrorAndEnablesTheButtonAgain()
        {
            // With the variable cleared, File.Exists fails in ShowSelectDevice, which then throws
            // the no-device COMException.
            Environment.SetEnvironmentVariable("SCANNER_PAGE", null);
            this.Answer(DialogResult.OK, delegate
            {
                this.scanner.ScanDocument(300, 4, "row-7");
            });

            // The error box is expected to have an empty caption, unlike the "Document Scan"
            // prompt.
            Assert.Equal(new string[] { "" }, this.boxes);
            Assert.Empty(this.events);
            Assert.True(this.scanner.Controls["startScanButton"].Enabled);
        }

        [Fact]
        public void DoubleClickShowsABox()
        {
            this.Answer(DialogResult.OK, delegate
            {
                // OnDoubleClick is protected, so reflection raises the event as a real
                // double-click would.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.scanner, new object[] { EventArgs.Empty });
            });

            Assert.Single(this.boxes);
        }

        /// <summary>
        /// Runs action while a timer answers each box it opens, noting the box's caption.
        /// </summary>
        private void Answer(DialogResult answer, Action action)
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // Answering a box closes it and changes OpenForms, so the loop walks a copy.
                foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>()))
                {
                    // A box already answered but not yet closed still has its DialogResult set, so
                    // this check records each box only once.
                    if ((form != this.host) && (form.DialogResult == DialogResult.None))
                    {
                        this.boxes.Add(form.Text);
                        form.DialogResult = answer;
                    }
                }
            };
            timer.Start();
            // The timer ticks on this thread's message loop, so it fires while a modal box inside
            // the action pumps messages.
            action();
            timer.Stop();
        }
    }
}
