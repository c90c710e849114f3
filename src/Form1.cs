/*
 * Loads tab-separated rut logs for a left and a right test into two grids and works out a per-row
 * maximum and average over the depth columns. It fills the pass, average-rut and max-rut lists in
 * pd.td[which], finds the peak average and asks CalcCreepyStripper3 for three slopes. It also
 * renders the cover-page panel to MemoryImage in print colours for printDocCoverPage. pd.left and
 * pd.right select the entries in pd.td, and a negative index means that side is absent.
 * DATASELECTIONCHANGE lets the code pick columns without the grids' selection handlers reacting.
 * Order matters: GetPrintArea must fill MemoryImage before PrintPage draws it, and ReCalcAvg
 * rewrites logAvgRut before the peak is read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System.Linq;
using System.Runtime.CompilerServices;

namespace AlneRel
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Recolours the cover page for paper, snapshots it, optionally previews it, then puts the
        /// screen look back; the snapshot is taken while the print colours are still in place.
        /// </summary>
        private void printCoverPage(bool preview)
        {
            // Hidden so they are not in the snapshot; they are shown again at the end.
            pnlSpec.Visible = pnlCalBtn.Visible = false;

            // A negative side index means no test on that side, so the boxes get "-1" instead of
            // reading pd.td.
            if (pd.left < 0)
            {
                txBxRutLimitL.Text = txBxLeftTarget.Text = "-1";
            }
            else
            {
                txBxLeftTarget.Text = pd.td[pd.left].target.ToString();
                txBxRutLimitL.Text = pd.td[pd.left].RutLimit.ToString();
            }
            if (pd.right < 0)
            {
                 txBxRutLimitR.Text = txBxRightTarget.Text = "-1";
                }
            else
            {
                txBxRightTarget.Text = pd.td[pd.right].target.ToString();
                txBxRutLimitR.Text = pd.td[pd.right].RutLimit.ToString();
            }

            // Saves the screen colours before they are switched to print colours. The order
            // matters: savedColors[0] is the print panel, savedColors[1] the side panels,
            // savedColors[2..5] the pass-to-fail and rut-depth text, and savedColors[6] the shared
            // textbox background.
            Color[] savedColors = new Color[] {pnlPrnt.BackColor, panel1.BackColor,
                txBxPassesToFailL.ForeColor,txBxPassesToFailR.ForeColor,
                txBxRutDepthPfL.ForeColor,txBxRutDepthPfR.ForeColor,
                    txBxFinRutL.BackColor};

            // All twenty result boxes; the restore further down writes indices 0 to 19, so the
            // array must keep twenty entries.
            TextBox[] boxes = new TextBox[] {txBxFinRutL,txBxFinRutR,
                txBxTotPassesL,txBxTotPassesR,txBxPassesToFailL,txBxPassesToFailR,
                txBxRutDepthPfL,txBxRutDepthPfR,txBxCreapyL,txBxCreapyR,
                txBxStrSlopeL,txBxStrSlopeR,txBxStripInfPtL,txBxStripInfPtR,
                txBxAvgL,txBxAvgR,txBxMaxL,txBxMaxR,txBxMidL,txBxMidR}; 

            Panel[] panels = new Panel[] { panel1, panel2 };

            // Turned black for printing, and on restore set to White rather than to saved colours.
            Label[] labels = new Label[] {
                label1,label12,label9,label4,label5,label6,label8,
                label10,label11,label13,label23,label15,label16,
                label17,label18, lblDateSampled,lblDateTested,
                lblPPM,lblWaterTemp,lblLeftBack,lblLeftFront,lblLeft,
                lblFileNameL,lblRightBack,lblRightFront,lblRight,
                lblFileNameR,label31,label32,label33,label34 };

            // panel3 is whitened here alongside the print panel but is not among the saved
            // colours.
            pnlPrnt.BackColor = panel3.BackColor = Color.White;
                foreach (Panel p in panels)
                    p.BackColor = Color.White;

                foreach (TextBox t in boxes)
                    t.BackColor = Color.White;

                foreach (Label l in labels)
                    l.ForeColor = Color.Black;

                txBxPassesToFailL.ForeColor = txBxPassesToFailR.ForeColor =
                    txBxRutDepthPfL.ForeColor = txBxRutDepthPfR.ForeColor = Color.Black;

                cmBxAASH.ForeColor = lblSmarTrac.ForeColor = Color.Black;

            // Margins are in hundredths of an inch; the PrintPage handler places the image from
            // PageBounds, so this value does not enter its arithmetic.
            printDocCoverPage.DefaultPageSettings.Margins.Left = 75;

            // Must run while the print colours are applied, or the bitmap keeps the screen
            // colours.
            GetPrintArea(pnlPrnt);

            // With preview false the snapshot is still taken and the colours restored, but nothing
            // is shown or printed here.
            if (preview)
            {
                PrintPreviewDialogSelectPrinter ppf = new PrintPreviewDialogSelectPrinter();
                ppf.Document = printDocCoverPage;

                // ShowDialog blocks until the dialog closes, and PrintPage draws MemoryImage
                // during it, so the colours are restored only after printing is done.
                ppf.ShowDialog();
                ppf.Close();
                ppf.Dispose();
            }

            pnlPrnt.BackColor = savedColors[0];
            foreach (Panel p in panels) p.BackColor = savedColors[1];
            // panel3 takes panel1's saved colour, as its own was never saved.
            panel3.BackColor = savedColors[1];

            foreach (Label l in labels) l.ForeColor = Color.White;
            txBxPassesToFailL.ForeColor = savedColors[2];
            txBxPassesToFailR.ForeColor = savedColors[3];
            txBxRutDepthPfL.ForeColor = savedColors[4];
            txBxRutDepthPfR.ForeColor = savedColors[5];

            // Every textbox in boxes gets the single background saved from txBxFinRutL.
            boxes[0].BackColor = boxes[1].BackColor = 
                boxes[2].BackColor = boxes[3].BackColor = 
                boxes[4].BackColor = boxes[5].BackColor = 
                boxes[6].BackColor = boxes[7].BackColor = 
                boxes[8].BackColor = boxes[9].BackColor = 
                boxes[10].BackColor = boxes[11].BackColor = 
                boxes[12].BackColor = boxes[13].BackColor = 
                boxes[14].BackColor = boxes[15].BackColor = 
                boxes[16].BackColor = boxes[17].BackColor = 
                boxes[18].BackColor = boxes[19].BackColor = savedColors[6];

            cmBxAASH.ForeColor = lblSmarTrac.ForeColor = Color.White;

            // Brings back the two panels hidden at the start.
            pnlSpec.Visible = pnlCalBtn.Visible = true;
        }

        private void printCoverPageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Always passes true, so this menu item goes through the preview dialog.
            printCoverPage(true);
        }

        /// <summary>
        /// Replaces MemoryImage with a bitmap of the panel at its own size; disposing the old
        /// bitmap first releases its GDI resources before the new one is made.
        /// </summary>
        public void GetPrintArea(Panel pnl)
        {

            if (MemoryImage != null)
                MemoryImage.Dispose();
            MemoryImage = new Bitmap(pnl.Width, pnl.Height);
            pnl.DrawToBitmap(MemoryImage, new Rectangle(0, 0, pnl.Width, pnl.Height));

            // Mono's DrawToBitmap paints the panel alone, none of its child controls, so there
            // the visible ones are drawn over it, each at its place in the panel.
            if (Type.GetType("Mono.Runtime") != null)
                using (Graphics g = Graphics.FromImage(MemoryImage))
                    DrawChildren(g, pnl, 0, 0);
        }

        /// <summary>
        /// x and y are the parent's offset inside the root panel, so a child at (10,20) inside a
        /// control at (100,50) lands at (110,70).
        /// </summary>
        private static void DrawChildren(Graphics g, System.Windows.Forms.Control parent, int x, int y)
        {
            // Drawn from the back of the z-order to the front, each control before its children.
            for (int i = parent.Controls.Count - 1; i >= 0; i--)
            {
                System.Windows.Forms.Control c = parent.Controls[i];
                // A hidden control and all its children are skipped, and so is a zero-sized one,
                // for which new Bitmap would throw.
                if (!c.Visible || c.Width <= 0 || c.Height <= 0) continue;
                using (Bitmap b = new Bitmap(c.Width, c.Height))
                {
                    c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
                    g.DrawImage(b, new Rectangle(x + c.Left, y + c.Top, c.Width, c.Height));
                }
                // Recursing after drawing the control puts its children on top of it.
                DrawChildren(g, c, x + c.Left, y + c.Top);
            }
        }

        /// <summary>
        /// Left empty and without a base call, so handlers attached to the form's Paint event are
        /// not raised.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {

        }

        /// <summary>
        /// Draws MemoryImage at its natural size; HasMorePages is never set, so the job is one
        /// page.
        /// </summary>
        private void printDocCoverPage_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            System.Drawing.Rectangle r = e.PageBounds;

            if (PRINT_SINGLE_PAGE == true)
            {
                // Centred using panel4's size, not the image's: a page of 850 by 1100 and a panel4
                // of 700 by 900 give (75,100).
                e.Graphics.DrawImage(MemoryImage, (r.Width - panel4.Width) / 2, (r.Height - panel4.Height) / 2);
            }
            else
            {
                // Centred across the page by panel1's width, with the top at panel1's Y within its
                // parent.
                e.Graphics.DrawImage(MemoryImage, r.Width / 2 - panel1.Width / 2, panel1.Location.Y);
            }
        }

        /// <summary>
        /// Returns null for an empty path and five "NA" entries for a log of two lines or fewer;
        /// otherwise it returns the pass at peak average, the peak average and three slopes, with
        /// NA wherever a value could not be had.
        /// </summary>
        private string[] parseLogFile(string file, ref DataGridView dv, int which)
        {
            string header;
            string[] results = new string[5];
            results[0] = results[1] = results[2] = results[3] = results[4] = "NA";
            // return rutting depth, passes, coeffs from polyfit

            string[] parsed;
            DataGridViewColumn dataGridViewColumn;
            DataGridViewCell dgvc;
            int rNum = 2;

            SuspendLayout();

            // Template cells, rows and columns are all cleared, so a shorter log leaves nothing
            // behind from the previous one.
            dv.RowTemplate.Cells.Clear();
            dv.Rows.Clear();
            while (dv.Columns.Count > 0)
                dv.Columns.RemoveAt(0);

            // On this path the grid stays empty and CalcAverage and FillSpecs are not run.
            if (file == "")  // null returned if file for single part of test is either not in the log or it isn't found
            {
                this.ResumeLayout();
                return null;
            }

            double value;

            // A missing or unreadable file throws out of this method from ReadAllLines.
            string[] logLines = File.ReadAllLines(file);
            // For short files the lists and the grid are left empty, and the NA results are
            // returned after CalcAverage and FillSpecs.
            if (logLines.Length > 2) // bigger than a hello, goodbye file from no tracking
            {
                // Cleared so the lists hold one entry per accepted row, aligned by index with the
                // grid rows; ReCalcAvg relies on that.
                pd.td[which].logPasses.Clear();
                pd.td[which].logAvgRut.Clear();
                pd.td[which].logMaxRut.Clear();

                // grab header info, add headers to dataview columns and cells to row template cell
                parsed = logLines[0].Split('\t');
                // indx advances only on headers that don't start with "pass", so it equals the
                // column position when a single such header exists; with none, passColumnIndex
                // stays 0.
                int passColumnIndex = 0, indx = 0;

                foreach (string p in parsed)
                {
                    header = p.Trim();
                    dataGridViewColumn = new DataGridViewColumn();
                    dataGridViewColumn.HeaderText = header;

                    if (header.ToLower().StartsWith("pass"))
                        passColumnIndex = indx;  // need to know the pass number for proper scaling and averages
                    else
                        indx++;
                    // The name is upper-cased so HideLogRows can find the column as "PASS", while
                    // the header keeps its own case.
                    dataGridViewColumn.Name = header.ToUpper();
                    dataGridViewColumn.ReadOnly = true;
                    dataGridViewColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                    dataGridViewColumn.DefaultCellStyle.SelectionBackColor =
                        dataGridViewColumn.DefaultCellStyle.BackColor = Color.Wheat;
                    dataGridViewColumn.DefaultCellStyle.SelectionForeColor = Color.Black;

                    dgvc = new DataGridViewTextBoxCell();
                    dataGridViewColumn.CellTemplate = dgvc;
                    dv.RowTemplate.Cells.Add(dgvc);
                    dv.Columns.Add(dataGridViewColumn);
                }

                // Max and then Average are appended after the log columns, so Average is last and
                // Max second last; data rows must then have Columns.Count - 2 fields.
                dataGridViewColumn = new DataGridViewColumn();
                dataGridViewColumn.HeaderText = "Max"; dataGridViewColumn.Name = "Max";
                dataGridViewColumn.ReadOnly = true; dataGridViewColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                dgvc = new DataGridViewTextBoxCell(); dataGridViewColumn.DefaultCellStyle.BackColor = Color.Wheat;
                dataGridViewColumn.CellTemplate = dgvc;
                dv.Columns.Add(dataGridViewColumn);

                dataGridViewColumn = new DataGridViewColumn();
                dataGridViewColumn.HeaderText = "Average"; dataGridViewColumn.Name = "Average";
                dataGridViewColumn.ReadOnly = true; dataGridViewColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                dataGridViewColumn.DefaultCellStyle.BackColor = Color.Wheat;
                dgvc = new DataGridViewTextBoxCell();
                dataGridViewColumn.CellTemplate = dgvc;
                dv.Columns.Add(dataGridViewColumn);

                int numPasses = 0;
                // Starts at 1 to skip the header line.
                for (int i = 1; i < logLines.Length; i++)
                {
                    parsed = logLines[i].Split('\t');
                    // A header of 13 fields gives 15 columns, so each row must have exactly 13
                    // fields.
                    if (parsed.Length == dv.Columns.Count - 2) // must match number from header columns, leaving room for average value
                    {
                        int rowIndx = dv.Rows.Add();
                        // Starting at Double.MinValue lets the first parsed value become the
                        // maximum.
                        double maxVal = Double.MinValue,
                            average = 0;

                        // A pass field that doesn't parse leaves numPasses at 0.
                        int.TryParse(parsed[passColumnIndex], out numPasses);

                        if (parsed.Length >= 8)
                            rNum = 1 + (parsed.Length - 8) / 2;

                        for (int j = 0; j < parsed.Length; j++)
                        {
                            dv.Rows[rowIndx].Cells[j].Value = parsed[j];

                            // Only fields 2 to Length-2 are averaged, leaving out the first two
                            // and the last: for 13 fields that is fields 2 to 11, ten values.
                            if ((j > 1) && (j < parsed.Length - 1))
                            {
                                // Marks the middle of that range: for 13 fields, 2 + 10/2 = 7.
                                if (j == (parsed.Length - 3) / 2 + 2)
                                    dv.Rows[rowIndx].Cells[j].Style.SelectionBackColor =
                                        dv.Rows[rowIndx].Cells[j].Style.BackColor = Color.LightBlue;

                                tryParseDouble(parsed[j], out value);
                                average += value;
                                if (value > maxVal)
                                    maxVal = value;
                            }
                        }

                        // Divides by the count of averaged fields, Length - 3, which is 10 for 13
                        // fields.
                        average /= parsed.Length - 3;
                        // Row 0 has one cell per column, so the last index is Average and the one
                        // before it is Max.
                        dv.Rows[rowIndx].Cells[dv.Rows[0].Cells.Count - 1].Value = average.ToString("G3");
                        dv.Rows[rowIndx].Cells[dv.Rows[0].Cells.Count - 2].Value = maxVal.ToString("0.00");
                        pd.td[which].logAvgRut.Add(average);
                        pd.td[which].logMaxRut.Add(maxVal);
                        pd.td[which].logPasses.Add(numPasses);

                        // Compares text, so a maximum of 3.4, written as "3.40", marks only cells
                        // whose raw text is "3.40"; the Max cell itself always matches.
                        for (int i2 = 2; i2 < dv.Rows[0].Cells.Count; i2++)
                        {
                            if (dv.Rows[rowIndx].Cells[dv.Rows[0].Cells.Count - 2].Value.ToString().Equals(
                                dv.Rows[rowIndx].Cells[i2].Value.ToString()))
                                dv.Rows[rowIndx].Cells[i2].Style.SelectionBackColor =
                                    dv.Rows[rowIndx].Cells[i2].Style.BackColor = Color.LightPink;
                        }
                    }
                    else
                    {
                        // Reading stops at the first row with the wrong field count; rows already
                        // added are kept.
                        MessageBox.Show("Log file is incomplete", "ERROR IN LOG FILE");
                        break;
                    }
                }
                // Picks the column band before averaging, so ReCalcAvg works on the middle depth
                // columns.
                SelectMiddle5Columns(ref dv);

                bool gotCoeff = false;
                // Recomputes both grids and overwrites logAvgRut with averages over the selected
                // columns, forced upward if that box is checked, so the peak below uses those
                // values and not the full-row averages from the loop.
                btnAvgCalc_Click(null, null);

                // A log whose first data row was refused has no averages, and no peak.
                if (pd.td[which].logAvgRut.Count > 0)
                {
                    results[1] = pd.td[which].logAvgRut.Max().ToString();
                    // IndexOf returns the first occurrence, so a flat peak, such as one made by
                    // forcing, reports the earliest pass.
                    int peakIndex = pd.td[which].logAvgRut.IndexOf(pd.td[which].logAvgRut.Max());
                    results[0] = pd.td[which].logPasses[peakIndex].ToString();
                }

                // The arrays are built from lists aligned row by row; if no coefficients come
                // back, results 2 to 4 stay "NA".
                double[] slopes = CalcCreepyStripper3(pd.td[which].logPasses.ToArray(),
                    pd.td[which].logAvgRut.ToArray(), out gotCoeff,pd.td[which].expectedRutDepth);
                if (gotCoeff)
                {
                    results[2] = slopes[0].ToString();
                    results[3] = slopes[1].ToString();
                    results[4] = slopes[2].ToString();
                }

                // calc Average, fill specs, hide log data rows to reduce number actually being shown
                HideLogRows(ref dv,which);
            }

            // Runs for short logs too and recomputes both sides, not just this one.
            CalcAverage();
            FillSpecs();

            this.ResumeLayout();
            return results;
        }

        /// <summary>
        /// GetComboBoxValue gives a pass step n, and rows whose pass number is not a multiple of n
        /// are hidden: with n = 50, pass 75 is hidden and pass 100 shown; n = 0 shows every row.
        /// </summary>
        private void HideLogRows(ref DataGridView dv, int which)
        {
            int passColumnIndex = 0;
            int n = GetComboBoxValue();
            // Found only when a header is exactly "pass" ignoring case and spaces; otherwise
            // column 0 is read as the pass number.
            if (dv.Columns["PASS"] != null)
            {
                try { passColumnIndex = dv.Columns["PASS"].Index; }
                catch { passColumnIndex = 0; }
            }
            for (int i = 0; i < dv.Rows.Count; i++)
            {
                double pss;
                tryParseDouble(dv.Rows[i].Cells[passColumnIndex].Value.ToString(), out pss);
                // Hidden rows remain in dv.Rows, so ReCalcAvg still averages them.
                if (n != 0 && pss % n != 0)
                    dv.Rows[i].Visible = false;
                else
                    dv.Rows[i].Visible = true;
            }
        }

        /// <summary>
        /// Deselects every column, then selects up to five depth columns centred in the depth
        /// range, which is taken to begin at index 2.
        /// </summary>
        private void SelectMiddle5Columns(ref DataGridView dv)
        {
            // Cleared so the SelectionChanged handlers ignore the changes made here.
            DATASELECTIONCHANGE = false;
            dv.Refresh();
            int numDepthColumns = 0, startIndx = 2;
            List<int> selIndices = new List<int>();

            // first, deselect everything
            for (int i = 0; i < dv.Columns.Count; i++)
            {
                if (dv.Columns[i] != null)
                    try { dv.Columns[i].Selected = false; }
                    catch (Exception) { }

                // A depth column is any column whose header does not start with pass, rut, temp,
                // average or max.
                if ((!dv.Columns[i].HeaderText.ToLower().StartsWith("pass")) &&
                    (!dv.Columns[i].HeaderText.ToLower().StartsWith("rut")) &&
                    (!dv.Columns[i].HeaderText.ToLower().StartsWith("temp")) &&
                    (!dv.Columns[i].HeaderText.ToLower().StartsWith("average")) &&
                    (!dv.Columns[i].HeaderText.ToLower().StartsWith("max")))
                    numDepthColumns++;
            }

            if (numDepthColumns > 5)
            {
                // With 11 depth columns the start is 2 + 3 = 5, so columns 5 to 9 are chosen; with
                // 4 depth columns, columns 2 to 5 are chosen.
                startIndx = 2 + (numDepthColumns - 5) / 2;
                numDepthColumns = 5;
            }

            // should pick columns around middle of data
            for (int i = startIndx; i < numDepthColumns + startIndx; i++)
            {
                // Guards against running past the last column.
                if (i < dv.Columns.Count) dv.Columns[i].Selected = true;
            }
            DATASELECTIONCHANGE = true;
        }

        /// <summary>
        /// Selects the same middle band as SelectMiddle5Columns, not every column.
        /// </summary>
        private void SelectAllColumns(ref DataGridView dv)
        {
            SelectMiddle5Columns(ref dv);
        }

        /// <summary>
        /// Looks in the folder of path p for one log whose name matches s, and returns its full
        /// path or "" when USETABPAGE3 is off or the match is not unique.
        /// </summary>
        private string tryLogFile(string s, string p)
        {
            if (!USETABPAGE3) return "";

            List<string> f;
            string prevPath, subString = "";

            // Both separators are split on and the folder is rebuilt with backslashes:
            // "C:/a/b/x.dat" gives "C:\a\b\".
            string[] pathSubStrings = p.Split('\\', '/');
            for (int i = 0; i < pathSubStrings.Length - 1; i++)
                subString += pathSubStrings[i] + '\\';
            prevPath = subString;

            f = EnumFiles(subString, s);
            if (f.Count == 1)
                return prevPath + f[0];
            else
                return "";
        }

        /// <summary>
        /// Returns the log files in the folder whose normalised name starts with n minus its last
        /// few characters, trimming one more character each pass until exactly one file matches.
        /// </summary>
        private List<string>EnumFiles(string path, string n)
        {
            List<string> matches = new List<string>();
            List<string> allFiles = new List<string>();
            // If the folder can't be listed, the list stays empty and every pass finds nothing.
            try { allFiles = new List<string>(Directory.EnumerateFiles(path, "*.*", SearchOption.TopDirectoryOnly)); }
            catch { }

            string fileName;
            int maxStep = 4;
            while (matches.Count != 1)
            {
                matches.Clear();
                foreach (string file in allFiles)
                {
                    string[] parts = file.Split('\\', '/');
                    fileName = parts[parts.Length - 1];

                    // The check ignores case, but the split below only cuts a lower-case ".log".
                    if (fileName.ToUpper().Contains(".LOG"))
                    {
                        // "Run7.log" splits into "Run7" and "", which join as "Run7 .log"; a name
                        // ending in ".LOG" is not split and becomes "RUN7.LOG.log".
                        string[] pieces = fileName.Split(new string[] { ".log" }, StringSplitOptions.None);
                        string joined = "";
                        foreach (string piece in pieces)
                        {
                            if (joined.Length > 0)
                                joined += " ";
                            joined += piece.Trim();
                        }
                        joined += ".log";

                        // A name of 11 characters or fewer never matches anything.
                        if (n.Length > 11)
                        {
                            // The first pass drops the last 4 characters of n, and each later pass
                            // drops one more.
                            string s = n.Substring(0, n.Length-maxStep);

                            if (joined.StartsWith(s))
                                matches.Add(fileName);
                        }
                    }
                }
                // Passes run with maxStep from 4 to 12, nine in all; a shorter prefix matches a
                // superset, so once more than one file matches, the count never returns to one,
                // and the list returned may hold several names or none.
                if ((maxStep++) > 11) break;
            }
            return matches;
        }

        #region Smart Tracker DataGridView Events

        /// <summary>
        /// Drops non-depth columns from the user's selection and, if nothing is left, selects the
        /// middle band; this is skipped while DATASELECTIONCHANGE is false.
        /// </summary>
        private void dataGridView2_SelectionChanged(object sender, EventArgs e)
        {
            if (DATASELECTIONCHANGE)
            {

                foreach (DataGridViewColumn dc in dataGridView2.SelectedColumns)
                {
                    string lower = dc.HeaderText.ToLower();
                    if (lower.StartsWith("pass") ||
                        lower.StartsWith("rut") ||
                        lower.StartsWith("temp") ||
                        lower.StartsWith("average") ||
                        lower.StartsWith("max"))
                        dc.Selected = false;
                }
                if (dataGridView2.SelectedColumns.Count == 0)
                {
                    SelectAllColumns(ref dataGridView2);
                }
            }
        }

        /// <summary>
        /// Same rule as dataGridView2_SelectionChanged, for the other grid.
        /// </summary>
        private void dataGridView3_SelectionChanged(object sender, EventArgs e)
        {
            if (DATASELECTIONCHANGE)
            {
                string lower;

                foreach (DataGridViewColumn dc in dataGridView3.SelectedColumns)
                {
                    lower = dc.HeaderText.ToLower();
                    if (lower.StartsWith("pass") ||
                    lower.StartsWith("rut") ||
                    lower.StartsWith("temp") ||
                    lower.StartsWith("average") ||
                    lower.StartsWith("max"))
                        dc.Selected = false;
                }
                if (dataGridView3.SelectedColumns.Count == 0)
                {
                    SelectAllColumns(ref dataGridView3);
                }
            }
        }
        #endregion

        #region LogView calcs
        /// <summary>
        /// Averages each row over the chosen depth columns, writes the result into the Average
        /// column and into logAvgRut, and copies Max into logMaxRut; which &lt; 0 means that side
        /// is absent and nothing changes.
        /// </summary>
        private void ReCalcAvg(ref DataGridView dv, int which)
        {
            if (which < 0) return;

            List<int> selectedIndices = new List<int>();
            List<double> cols = new List<double>();

            double depth, avgCalc;
            int selectedCount = 0, rr, ss;

            try
            {
                foreach (DataGridViewColumn dc in dv.SelectedColumns)
                {
                    string lower = dc.HeaderText.ToLower();
                    if (!lower.StartsWith("pass") &&
                        !lower.StartsWith("rut") &&
                        !lower.StartsWith("temp") &&
                        !lower.StartsWith("average") &&
                        !lower.StartsWith("max"))
                        selectedCount++;
                }

                // When no depth column is selected, the middle band is selected first; any
                // exception in this step ends the recalculation.
                if (selectedCount == 0)
                    SelectAllColumns(ref dv);
            }
            catch { return; }

            // Rebuilt from scratch on every call as the list of depths used.
            pd.td[which].avgString = "(";

            // Reached only when the selection is still empty, and then every depth column is used.
            if (dv.SelectedColumns.Count == 0)
            {
                foreach (DataGridViewColumn dc in dv.Columns)
                {
                    string lower = dc.HeaderText.ToLower();
                    if (!lower.StartsWith("pass") &&
                        !lower.StartsWith("rut") &&
                        !lower.StartsWith("temp") &&
                        !lower.StartsWith("average") &&
                        !lower.StartsWith("max"))
                    {
                        // The depth is the header text before any '[': a header "20[a]" gives 20.
                        tryParseDouble(lower.Split('[')[0], out depth);
                        cols.Add(depth);
                        selectedIndices.Add(dc.Index);
                    }
                }
            }
            else
            {
                foreach (DataGridViewColumn dc in dv.SelectedColumns)
                {
                    // make sure selections don't have rut or pass
                    string lower = dc.HeaderText.ToLower();
                    if (!lower.StartsWith("pass") &&
                        !lower.StartsWith("rut") &&
                        !lower.StartsWith("temp") &&
                        !lower.StartsWith("average") &&
                        !lower.StartsWith("max"))
                    {
                        tryParseDouble(lower.Split('[')[0], out depth);
                        cols.Add(depth);
                        selectedIndices.Add(dc.Index);
                    }
                }
            }

            cols.Sort();
            // Sorted and de-duplicated depths 15, 10, 15 become "(10,15 mm)".
            cols = cols.Distinct().ToList();

            foreach (double x in cols)
                pd.td[which].avgString += x.ToString() + ",";
            // Cuts the trailing comma; with no depths it cuts the "(" instead, leaving " mm)".
            pd.td[which].avgString = pd.td[which].avgString.Substring(0, pd.td[which].avgString.Length - 1);
            pd.td[which].avgString += " mm)";
            // dv.Tag must be set, and "top" selects the upper label.
            if (dv.Tag.ToString().Equals("top"))
                labelAverageTop.Text = "Depths Used for Average: " + pd.td[which].avgString;
            else
                labelAverageBottom.Text = "Depths Used for Average: " + pd.td[which].avgString;

            selectedIndices.Sort();

            if (selectedIndices.Count > 0)
            {
                for (rr = 0; rr < dv.Rows.Count; rr++)
                {
                    double val, maxVal, avgCalc2 = 0;
                    // Walks from the lowest to the highest selected index, adding only selected
                    // cells, then divides by their count: selected columns 5, 7 and 9 holding 2, 3
                    // and 4 average to 3.
                    for (ss = selectedIndices[0]; ss <= selectedIndices[selectedIndices.Count - 1]; ss++)
                    {
                        if (selectedIndices.Contains(ss))
                        {
                            val = 0;
                            // An empty cell adds 0 but still counts in the divisor.
                            if (dv.Rows[rr].Cells[ss].Value != null)
                                tryParseDouble(dv.Rows[rr].Cells[ss].Value.ToString(), out val);
                            avgCalc2 += val;
                        }
                    }
                    avgCalc2 /= selectedIndices.Count;
                    if (dv.Rows[rr].Cells["Max"].Value != null)
                        tryParseDouble(dv.Rows[rr].Cells["Max"].Value.ToString(), out maxVal);
                    else
                        maxVal = 0;
                    // The lists can be shorter than the rows, so rows beyond them update only the
                    // grid.
                    if (rr < pd.td[which].logAvgRut.Count)
                    {
                        // Compares with the already-forced previous entry, so the list keeps a
                        // running maximum: 1.2, 1.5, 1.4 is stored as 1.2, 1.5, 1.5.
                        if (ckBxForceIncreasingData.Checked && rr > 0 && avgCalc2 < pd.td[which].logAvgRut[rr - 1])
                            pd.td[which].logAvgRut[rr] = pd.td[which].logAvgRut[rr - 1];
                        else
                            pd.td[which].logAvgRut[rr] = avgCalc2;

                        if (ckBxForceIncreasingData.Checked && rr > 0 && maxVal < pd.td[which].logMaxRut[rr - 1])
                            pd.td[which].logMaxRut[rr] = pd.td[which].logMaxRut[rr - 1];
                        else
                            pd.td[which].logMaxRut[rr] = maxVal;
                    }

                    // The grid shows the unforced average, even when logAvgRut holds a forced
                    // value.
                    dv.Rows[rr].Cells["Average"].Value = avgCalc2.ToString("0.00");
                }
            }
        }

        /// <summary>
        /// Recomputes both sides like btnAvgCalc_Click, but with no visual cue and no GraphData.
        /// </summary>
        private void CalcAverage()
        {
            ReCalcAvg(ref dataGridView2, pd.left);
            ReCalcAvg(ref dataGridView3, pd.right);
        }

        /// <summary>
        /// Each side is filled only when it exists and its grid has more than one row.
        /// </summary>
        private void FillSpecs()
        {
            if (pd.left >= 0 && dataGridView2.Rows.Count > 1)
                FillSpecificationBoxes(ref dataGridView2, true);
            if (pd.right >= 0 && dataGridView3.Rows.Count > 1)
                FillSpecificationBoxes(ref dataGridView3, false);
        }

        /// <summary>
        /// The tab turns red and the tab control is disabled while averaging runs; Refresh paints
        /// that at once, since the work blocks the UI thread, and the graph is redrawn after.
        /// </summary>
        private void btnAvgCalc_Click(object sender, EventArgs e)
        {
            Color c = tabPage3.BackColor;
            tabControl1.Enabled = false;
            tabPage3.BackColor = Color.Red;
            this.Refresh();
            ReCalcAvg(ref dataGridView2, pd.left);
            ReCalcAvg(ref dataGridView3, pd.right);
            tabPage3.BackColor = c;
            tabControl1.Enabled = true;

            GraphData();
        }

        #endregion
    }
}
