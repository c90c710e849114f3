/*
 * Exercises Form1's output paths: full and one-page PDF reports, saving the graph as a bitmap, and
 * CreatePdf's colour tables. It also covers Graph redrawing, an imported PDF logo, printing the
 * cover page through the preview and printer dialogs, and the About box and logo animation. Files
 * are written by answering the form's save dialog with a path in a temporary folder. PDFs are
 * checked through their raw page content and resources with iTextSharp, and graphics by comparing
 * pixels.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using Xunit;

namespace AlneRel.Tests
{
    public class ReportTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance. xUnit creates an instance for each test, so no two tests write
        /// into the same folder, and Dispose removes the folder with everything in it.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "hwt-out-" + Guid.NewGuid().ToString("N"));

        public ReportTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>Answers the save dialog with a file name typed into its name box, then Save.</summary>
        static void SaveAs(Form1 f, Action action, string path)
        {
            // The dialog opens in the target folder, so only the file name needs typing.
            f.Get<SaveFileDialog>("saveFileDialog1").InitialDirectory = Path.GetDirectoryName(path);
            Ui.Answering(action, w =>
            {
                // Any other window that appears is closed so the action can go on.
                if (!w.Text.StartsWith("Save")) { w.Close(); return; }
                Ui.FileName(w, Path.GetFileName(path), "Save");
            });
        }

        /// <summary>
        /// Decodes each page's raw content stream as Windows-1252, so text operators such as "(Main
        /// Street)Tj" can be matched as plain strings; pages are 1-based.
        /// </summary>
        static string Text(PdfReader pdf) =>
            string.Concat(Enumerable.Range(1, pdf.NumberOfPages).Select(p => Encoding.GetEncoding(1252).GetString(pdf.GetPageContent(p))));

        static int Images(PdfReader pdf, int page)
        {
            // Counts the XObject entries in a page's resources; a page without that dictionary
            // counts 0.
            PdfDictionary xobjects = pdf.GetPageN(page).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
            return xobjects == null ? 0 : xobjects.Keys.Count;
        }

        static Form1 Loaded()
        {
            Form1 f = new Form1();
            Ui.Open(f, Ui.DataFolder, "Mix12 LEFT.txt", "Mix12 RIGHT.txt");
            f.Get<TextBox>("txBxProjName").Text = "Main Street";
            return f;
        }

        [Fact]
        public void FullAndOnePagePdfReports()
        {
            using (Form1 f = Loaded())
            {
                // Index 1 selects AASHTO T 324, which sets testType 1 and puts that name in the
                // report title.
                f.Get<ComboBox>("cmBxAASH").SelectedIndex = 1;
                Assert.Equal(1, f.pd.testType);
                string full = Path.Combine(dir, "full.pdf"), one = Path.Combine(dir, "one.pdf");
                SaveAs(f, () => f.Call("saveAsPDFToolStripMenuItem_Click", null, EventArgs.Empty), full);
                SaveAs(f, () => f.Call("print1PageReportToolStripMenuItem_Click", null, EventArgs.Empty), one);
                PdfReader pdf = new PdfReader(full);
                // first page, detail page, landscape graph page, then 60 passes a listing page
                Assert.Equal(3 + 4, pdf.NumberOfPages);
                // The graph page is rotated 90 degrees.
                Assert.Equal(90, pdf.GetPageRotation(3));
                string text = Text(pdf);
                Assert.Contains("(HWT-Report  AASHTO T 324)Tj", text);
                Assert.Contains("(Main Street)Tj", text);
                // Rut depths appear with two decimals and passes as whole numbers.
                Assert.Contains("(13.50)Tj", text);
                Assert.Contains("(9.80)Tj", text);
                Assert.Contains("(19900)Tj", text);
                // Without an imported logo, the first page holds one image.
                Assert.Equal(1, Images(pdf, 1));
                Assert.Equal(1, new PdfReader(one).NumberOfPages);
            }
        }

        [Fact]
        public void GraphSavesAsBitmap()
        {
            using (Form1 f = Loaded())
            {
                string bmp = Path.Combine(dir, "graph");
                // The name has no extension; the saved file is expected at graph.bmp with the same
                // size as the picture box.
                SaveAs(f, () => f.Call("button3_Click", null, EventArgs.Empty), bmp);
                using (System.Drawing.Bitmap saved = new System.Drawing.Bitmap(bmp + ".bmp"))
                    Assert.Equal(f.Get<PictureBox>("pictureBox1").Size, saved.Size);
            }
        }

        [Fact]
        public void ColourTablesShowTheirValuesAndStayOnThePage()
        {
            Type creator = typeof(Form1).Assembly.GetType("AlneRel.CreatePdf");
            // CreatePdf is built by reflection with the arguments null and false.
            object colour = Activator.CreateInstance(creator, null, false);
            MemoryStream ms = new MemoryStream();
            iTextSharp.text.Document doc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);
            PdfWriter writer = PdfWriter.GetInstance(doc, ms);
            doc.Open();
            PdfContentByte cb = writer.DirectContent;
            // Draws a criteria table of 51 labelled values and 6 empty entries at y 700.
            colour.Call("putCriteriaTable", cb, Enumerable.Range(0, 51).Select(i => "v" + i).ToArray(), new string[6], 700f, 20f, null, 9f, null);
            // placed where its own widths don't fit, the values table is sized by addTable
            colour.Call("putValues", cb, Enumerable.Range(0, 21).Select(i => (1000 * i).ToString()).ToArray(), 400f, 450f, "Left", "Right", false);
            doc.Close();
            string page = Text(new PdfReader(ms.ToArray()));
            // the first value row's text is not drawn in its cell's fill colour, blue left and red right
            Assert.NotEqual("0 0 1", Regex.Match(page, @"(\S+ \S+ \S+) rg[^()]*\(v2\)Tj").Groups[1].Value);
            Assert.NotEqual("1 0 0", Regex.Match(page, @"(\S+ \S+ \S+) rg[^()]*\(v3\)Tj").Groups[1].Value);
            // Each re operator is "x y width height re"; x plus width must stay between 0 and
            // 595.5, just over the A4 width of 595 points.
            Assert.All(Regex.Matches(page, @"([\d.]+) [\d.]+ ([\d.]+) [\d.]+ re\b").Cast<Match>(),
                m => Assert.InRange(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) + float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), 0f, 595.5f));
        }

        [Fact]
        public void RedrawnGraphRestartsItsLegendAndJoinsOnlyPlottedPoints()
        {
            object graph = Activator.CreateInstance(typeof(Form1).Assembly.GetType("AlneRel.Graph"));
            graph.Call("setBackGroundColor", System.Drawing.Color.White);
            double[][] data = { new double[] { 0, 1000, 2000 }, new double[] { 1, 2, 3 } };
            Func<System.Drawing.Bitmap> draw = () =>
            {
                // The same data and settings are drawn twice.
                graph.Call("drawGraph", data, 300, 400, new[] { System.Drawing.Pens.Black, System.Drawing.Pens.Blue }, new[] { "Passes", "Left" }, true, true, 10f, 10.0, true);
                return (System.Drawing.Bitmap)graph.Call("AddString2", System.Drawing.Color.Green, "1.5", 1, 10f, true);
            };
            // first is a copy, so it keeps the first drawing even if the graph draws into the same
            // bitmap again.
            System.Drawing.Bitmap first = new System.Drawing.Bitmap(draw()), second = draw();
            Assert.All(Enumerable.Range(0, 400).SelectMany(x => Enumerable.Range(0, 300).Select(y => (x, y))),
                p => Assert.Equal(first.GetPixel(p.x, p.y), second.GetPixel(p.x, p.y)));
            // a series whose first value is off the axis starts at its first plotted point: no line
            // crosses the left margin from the bitmap's corner
            graph.Call("AddPoints", new double[] { -5, 2 }, new double[] { 0, 1000 }, System.Drawing.Color.Red);
            // Pixel column 2 lies in the left margin and must be unchanged, so no red segment runs
            // in from the bitmap's corner.
            Assert.All(Enumerable.Range(0, 300), y => Assert.Equal(first.GetPixel(2, y), second.GetPixel(2, y)));
        }

        [Fact]
        public void ImportedLogoReachesThePdfHeader()
        {
            // Reflection writes the method's out value back into this array, so folder[0] holds
            // the folder after the call.
            object[] folder = { null };
            Type creator = typeof(Form1).Assembly.GetType("AlneRel.CreatePdf");
            creator.GetMethod("CheckBrimeToFolder").Invoke(Activator.CreateInstance(creator, null, true), folder);
            // Logo.bmp in that folder is where the test expects the imported logo to be saved.
            string logo = Path.Combine((string)folder[0], "Logo.bmp");
            string picture = Path.Combine(dir, "picture.png");
            // A blank 60 by 20 PNG is enough to import.
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(60, 20))
                b.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            try
            {
                using (Form1 f = Loaded())
                {
                    f.Call("importPDFLogoToolStripMenuItem_Click", null, EventArgs.Empty);
                    Form import = Application.OpenForms.Cast<Form>().Single(w => w is ImportImage);
                    Ui.Answering(() => import.Controls.OfType<Button>().First(b => b.Text.StartsWith("Choose")).PerformClick(),
                        w => Ui.FileName(w, picture, "Open"));
                    import.Controls.OfType<Button>().First(b => b.Text.StartsWith("Save")).PerformClick();
                    import.Close();
                    // Pressing Save in the import window must have written Logo.bmp.
                    Assert.True(File.Exists(logo));
                    string pdf = Path.Combine(dir, "logo.pdf");
                    SaveAs(f, () => f.Call("print1PageReportToolStripMenuItem_Click", null, EventArgs.Empty), pdf);
                    // The first page now holds two images: the one seen without a logo, plus the
                    // logo.
                    Assert.Equal(2, Images(new PdfReader(pdf), 1));
                }
            }
            finally { File.Delete(logo); }
        }

        [Fact]
        public void CoverPagePreviewAsksForThePrinterBeforePrinting()
        {
            // the virtual PDF printer writes each job into ~/PDF
            string printed = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            // Counts the existing files, so a new print job shows up as one more file.
            int jobs = Directory.Exists(printed) ? Directory.GetFiles(printed).Length : 0;
            using (Form1 f = Loaded())
            {
                Ui.Show(f);
                string printDialog = null;
                var seen = Ui.Answering(() => f.Call("printCoverPageToolStripMenuItem_Click", null, EventArgs.Empty), w =>
                {
                    // Only the preview window is answered; any other window is left alone.
                    if (!(w is PrintPreviewDialog)) return;
                    ToolBar bar = w.Controls.OfType<ToolBar>().Single();
                    // the preview's print button: the printer dialog comes first, answered OK
                    printDialog = Ui.Answering(() => bar.Call("OnButtonClick", new ToolBarButtonClickEventArgs(bar.Buttons[0])),
                        p => Ui.Descendants(p).OfType<Button>().First(b => b.Text == "OK").PerformClick()).Single();
                    w.Close();
                });
                Assert.StartsWith("Print: Printer", printDialog);
                // Polls every 100 ms, up to 100 times (about 10 seconds), until a new file
                // appears.
                for (int i = 0; i < 100 && (!Directory.Exists(printed) || Directory.GetFiles(printed).Length == jobs); i++)
                    System.Threading.Thread.Sleep(100);
                Assert.Equal(jobs + 1, Directory.GetFiles(printed).Length);
                // the printed snapshot holds the report, dark on paper white: project name, a result, the graph
                Panel panel = f.Get<Panel>("pnlPrnt");
                System.Drawing.Bitmap page = f.Get<System.Drawing.Bitmap>("MemoryImage");
                Assert.Equal(panel.Size, page.Size);
                foreach (Control c in new Control[] { f.Get<TextBox>("txBxProjName"), f.Get<TextBox>("txBxFinRutL"), f.Get<PictureBox>("pictureBox1") })
                {
                    // Each control's area, mapped into the panel's coordinates, must hold at least
                    // one dark pixel, meaning R + G + B below 200 out of 765.
                    System.Drawing.Rectangle r = panel.RectangleToClient(c.RectangleToScreen(c.ClientRectangle));
                    Assert.Contains(Enumerable.Range(r.Left, r.Width).SelectMany(x => Enumerable.Range(r.Top, r.Height).Select(y => page.GetPixel(x, y))),
                        p => p.R + p.G + p.B < 200);
                }
            }
        }

        [Fact]
        public void AboutBoxAndLogoAnimation()
        {
            using (Form1 f = Loaded())
            {
                f.Call("btnAbout_Click", null, EventArgs.Empty);
                Form about = Application.OpenForms.Cast<Form>().Single(w => w is SplashScreen.SplashScreen);
                // The About box must show the version string.
                Assert.Contains("Version 2.2.6", Ui.Texts(about));
                about.Close();

                Timer timer = f.Get<Timer>("timer1");
                f.Call("button4_Click", null, EventArgs.Empty);
                Assert.True(timer.Enabled);
                var before = f.Get<PictureBox>("pictureBox1").Image;
                // Pumping messages for 400 ms lets the timer tick and replace the picture box's
                // image.
                DateTime end = DateTime.Now.AddMilliseconds(400);
                while (DateTime.Now < end) Application.DoEvents();
                Assert.NotSame(before, f.Get<PictureBox>("pictureBox1").Image);
                // A second click stops the timer.
                f.Call("button4_Click", null, EventArgs.Empty);
                Assert.False(timer.Enabled);
            }
        }
    }
}
