/*
 * Builds the PDF report from the values the form's controls show, loads test data into those
 * controls, and handles the menu, option and animation events that redraw them. Loading text files
 * replaces pd, fills the result boxes and writes three labels in a fixed "X (Left) / Y (Right)"
 * layout. SavePDF later reads those boxes and splits the same labels on spaces into fixed array
 * slots, so the writer and the reader must change together. Both paths select the report tab
 * before any Visible test. Option handlers rerun calBothPass2Fail, fillInReport and FillSpecs in
 * that order through RedrawGraph, while a timer moves a bitmap over the graph in steps that
 * gr.UpdateBitmap may alter.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Windows.Forms;

namespace AlneRel
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Graph that timer1_Tick draws the moving bitmap with; while it is null the timer keeps
        /// ticking but nothing moves.
        /// </summary>
        Graph gr;
        /// <summary>
        /// Current position of the moving bitmap; each tick adds gBmStepX and gBmStepY to it.
        /// </summary>
        int gBmX = 0;
        int gBmY = 0;

        /// <summary>
        /// Project on show: a fresh two-slot project is made on each load of text files, and the
        /// report and the spec combo handler read it.
        /// </summary>
        public PROJECT_DATA pd;
        private System.ComponentModel.IContainer components;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TextBox txBxMix;
        private TextBox txBxProjName;
        private Label lblWaterTemp;
        private Label lblPPM;
        private Label lblDateTested;
        private TextBox txBxTechnician;
        private TextBox txBxDateSamp;
        private TextBox txBxAirVoidLf;
        private TextBox txBxThicknessLf;
        private TextBox txBxSampIdLf;
        private Label lblRightFront;
        private Label lblRightBack;
        private Label lblLeftBack;
        private Label lblLeftFront;
        private TextBox txBxStripInfPtR;
        private TextBox txBxStripInfPtL;
        private TextBox txBxRutDepthPfR;
        private TextBox txBxRutDepthPfL;
        private TextBox txBxPassesToFailR;
        private TextBox txBxPassesToFailL;
        private TextBox txBxTotPassesR;
        private TextBox txBxFinRutR;
        private TextBox txBxRutLimitR;
        private TextBox txBxTotPassesL;
        private TextBox txBxFinRutL;
        private TextBox txBxRutLimitL;
        private Label lblRight;
        private Label lblLeft;
        private TextBox txBxAirVoidRb;
        private TextBox txBxThicknessRb;
        private TextBox txBxSampIdRb;
        private TextBox txBxAirVoidRf;
        private TextBox txBxThicknessRf;
        private TextBox txBxSampIdRf;
        private TextBox txBxAirVoidLb;
        private TextBox txBxThicknessLb;
        private TextBox txBxSampIdLb;
        private Label lblFileNameL;
        private Label lblFileNameR;
        private PictureBox pictureBox1;
        private TextBox txBxStrSlopeR;
        private TextBox txBxStrSlopeL;
        private TextBox txBxCreapyR;
        private TextBox txBxCreapyL;
        private TextBox txBxRightTarget;
        private TextBox txBxLeftTarget;
        private TextBox TxBxCustNotes;
        private SaveFileDialog saveFileDialog1;
        private DataGridView dataGridView4;
        private DataGridViewTextBoxColumn d4lp;
        private DataGridViewTextBoxColumn d4lrd;
        private DataGridViewTextBoxColumn d4lird;
        private DataGridViewTextBoxColumn d4lt;
        private DataGridViewTextBoxColumn d4rp;
        private DataGridViewTextBoxColumn d4rrd;
        private DataGridViewTextBoxColumn d4rird;
        private DataGridViewTextBoxColumn d4rt;
        private DataGridViewTextBoxColumn d4dif;
        private TextBox txBxSpec;
        private TextBox txBxMaxR;
        private TextBox txBxMaxL;
        private TextBox txBxAvgR;
        private TextBox txBxAvgL;
        private TextBox txBxMidR;
        private TextBox txBxMidL;
        private CheckBox ckBxForceIncreasingData;
        private ProgressBar progressBar1;
        private TextBox txBxWheelWidthR;
        private TextBox txBxWheelWidthL;
        private TextBox txBxWheelWeightR;
        private TextBox txBxWheelWeightL;
        private TextBox txBxWheelDiamR;
        private TextBox txBxWheelDiamL;
        private CheckBox CkBxFitData;
        private ComboBox cmBxAASH;
        private Timer timer1;

        private FolderBrowserDialog folderBrowserDialog1;
        private ComboBox cmBxAllFiles;
        /// <summary>
        /// Per-tick movement of the bitmap; button4_Click sets it to 10, and UpdateBitmap gets it
        /// by ref, so it may change it for the next tick.
        /// </summary>
        private int gBmStepX = 0;
        private int gBmStepY = 0;

        /// <summary>
        /// Gathers every shown value into fixed string slots and grid entries, has CreatePdf build
        /// the whole document, then offers a save name taken from the data file label and writes
        /// and opens the result; JustFirstPage goes through to getPdf unchanged.
        /// </summary>
        private void SavePDF(bool JustFirstPage)
        {
            // The report tab is chosen so the Visible tests below see the report's own controls;
            // unlike RedrawGraph, the previous tab is not selected again.
            tabControl1.SelectedTab = tabPage1;
            CreatePdf pdf = new CreatePdf(this, true);

            string[] userData = new string[4];

            // Slot layout: 0-1 side labels, 2-3 dates, 4-5 speeds, 6-7 temperatures, 8-25
            // left/right pairs of results (even left, odd right), 26-37 left sample block, 38-49
            // right sample block, 50 spec text.
            string[] cData = new string[51];
            // Slots 0-2 hold left wheel diameter, width and weight, and 3-5 the same for the
            // right; a hidden box leaves its slot null, because this array is not prefilled the
            // way cData is.
            string[] wData = new string[6];
            // The bar is reset here and passed by ref to getPdf, which gets the bar to update
            // while it builds the document.
            progressBar1.Visible = true;
            progressBar1.BringToFront();
            progressBar1.Value = 0;
            progressBar1.Refresh();

            // Run before any box is read, so the boxes hold fresh results when copied.
            fillInReport(23);
            userData[0] = txBxProjName.Text;
            userData[1] = txBxTechnician.Text;
            userData[2] = txBxMix.Text;
            userData[3] = txBxDateSamp.Text;
            // Every slot starts as a single space so that a field hidden below prints blank
            // instead of null.
            for (int i = 0; i < cData.Length; i++)
            {
                cData[i] = " ";
            }
            if (lblLeft.Visible)
            {
                cData[0] = lblLeft.Text;
            }
            else
            {
                cData[0] = "N / A";
            }
            if (lblRight.Visible)
            {
                cData[1] = lblRight.Text;
            }
            else
            {
                cData[1] = "N / A";
            }

            // The label is "Date Tested: A (Left) / B (Right)" for two sides, which gives 7 tokens
            // with the dates at 2 and 5, or "Date Tested: A" for one side, which gives 3 tokens
            // with the date at 2; each date is taken to be one word.
            string[] tokens = lblDateTested.Text.Split(' ');
            if (tokens.Length > 6)
            {
                if (lblLeft.Visible)
                {
                    cData[2] = tokens[2];
                    cData[3] = tokens[5];
                }
                else
                {
                    // With the left label hidden the order is swapped, and in the one-side case
                    // below the single date goes to the right slot, 3.
                    cData[3] = tokens[2];
                    cData[2] = tokens[5];
                }
            }
            else if (tokens.Length > 2)
            {
                if (lblLeft.Visible)
                {
                    cData[2] = tokens[2];
                }
                else
                {
                    cData[3] = tokens[2];
                }
            }

            // "Passes Per Minute (PPM): A (Left) / B (Right)" splits into 9 tokens with the speeds
            // at 4 and 7; the one-side form has 5 tokens with the speed at 4.
            tokens = lblPPM.Text.Split(' ');
            if (tokens.Length > 8)
            {
                if (lblLeft.Visible)
                {
                    cData[4] = tokens[4];
                    cData[5] = tokens[7];
                }
                else
                {
                    cData[4] = tokens[7];
                    cData[5] = tokens[4];
                }
            }
            else if (tokens.Length > 4)
            {
                if (lblLeft.Visible)
                {
                    cData[4] = tokens[4];
                }
                else
                {
                    cData[5] = tokens[4];
                }
            }

            // Each temperature is read as two tokens: two sides give "Water Temperature: a b
            // (Left) / c d (Right)", 9 tokens joined as 2+3 and 6+7, and one side gives 4 tokens
            // joined as 2+3.
            tokens = lblWaterTemp.Text.Split(' ');
            if (tokens.Length > 8)
            {
                if (lblLeft.Visible)
                {
                    cData[6] = tokens[2] + " " + tokens[3];
                    cData[7] = tokens[6] + " " + tokens[7];
                }
                else
                {
                    cData[6] = tokens[6] + " " + tokens[7];
                    cData[7] = tokens[2] + " " + tokens[3];
                }
            }
            else if (tokens.Length > 3)
            {
                if (lblLeft.Visible)
                {
                    cData[6] = tokens[2] + " " + tokens[3];
                }
                else
                {
                    cData[7] = tokens[2] + " " + tokens[3];
                }
            }

            // From here on, each result goes in only if its box is visible; a hidden box keeps the
            // space placed earlier.
            if (txBxRutLimitL.Visible)
            {
                cData[8] = txBxRutLimitL.Text;
            }
            if (txBxRutLimitR.Visible)
            {
                cData[9] = txBxRutLimitR.Text;
            }

            if (txBxWheelDiamL.Visible)
            {
                wData[0] = txBxWheelDiamL.Text;
            }
            if (txBxWheelWidthL.Visible)
            {
                wData[1] = txBxWheelWidthL.Text;
            }
            if (txBxWheelWeightL.Visible)
            {
                wData[2] = txBxWheelWeightL.Text;
            }

            if (txBxWheelDiamR.Visible)
            {
                wData[3] = txBxWheelDiamR.Text;
            }
            if (txBxWheelWidthR.Visible)
            {
                wData[4] = txBxWheelWidthR.Text;
            }
            if (txBxWheelWeightR.Visible)
            {
                wData[5] = txBxWheelWeightR.Text;
            }

            if (txBxLeftTarget.Visible)
            {
                cData[10] = txBxLeftTarget.Text;
            }
            if (txBxRightTarget.Visible)
            {
                cData[11] = txBxRightTarget.Text;
            }

            if (txBxFinRutL.Visible)
            {
                cData[12] = txBxFinRutL.Text;
            }
            if (txBxFinRutR.Visible)
            {
                cData[13] = txBxFinRutR.Text;
            }
            if (txBxTotPassesL.Visible)
            {
                cData[14] = txBxTotPassesL.Text;
            }
            if (txBxTotPassesR.Visible)
            {
                cData[15] = txBxTotPassesR.Text;
            }

            if (txBxPassesToFailL.Visible)
            {
                cData[16] = txBxPassesToFailL.Text;
            }
            if (txBxPassesToFailR.Visible)
            {
                cData[17] = txBxPassesToFailR.Text;
            }

            if (txBxRutDepthPfL.Visible)
            {
                cData[18] = txBxRutDepthPfL.Text;
            }
            if (txBxRutDepthPfR.Visible)
            {
                cData[19] = txBxRutDepthPfR.Text;
            }

            if (txBxCreapyL.Visible)
            {
                cData[20] = txBxCreapyL.Text;
            }
            if (txBxCreapyR.Visible)
            {
                cData[21] = txBxCreapyR.Text;
            }

            if (txBxStrSlopeL.Visible)
            {
                cData[22] = txBxStrSlopeL.Text;
            }
            if (txBxStrSlopeR.Visible)
            {
                cData[23] = txBxStrSlopeR.Text;
            }

            if (txBxStripInfPtL.Visible)
            {
                cData[24] = txBxStripInfPtL.Text;
            }
            if (txBxStripInfPtR.Visible)
            {
                cData[25] = txBxStripInfPtR.Text;
            }

            // Both labels and all ten boxes of the left sample block are copied together; when it
            // is hidden, only the two labels become "N / A" and slots 28-37 stay blank.
            if (lblLeftFront.Visible)
            {
                cData[26] = lblLeftFront.Text;
                cData[27] = lblLeftBack.Text;
                cData[28] = txBxSampIdLf.Text;
                cData[29] = txBxThicknessLf.Text;
                cData[30] = txBxAirVoidLf.Text;
                cData[31] = txBxSampIdLb.Text;
                cData[32] = txBxThicknessLb.Text;
                cData[33] = txBxAirVoidLb.Text;
                cData[34] = lblFileNameL.Text;
                cData[35] = txBxAvgL.Text;
                cData[36] = txBxMaxL.Text;
                cData[37] = txBxMidL.Text;
            }
            else
            {
                cData[26] = "N / A";
                cData[27] = "N / A";
            }

            // Right sample block, laid out like the left one twelve slots later.
            if (lblRightFront.Visible)
            {
                cData[38] = lblRightFront.Text;
                cData[39] = lblRightBack.Text;
                cData[40] = txBxSampIdRf.Text;
                cData[41] = txBxThicknessRf.Text;
                cData[42] = txBxAirVoidRf.Text;
                cData[43] = txBxSampIdRb.Text;
                cData[44] = txBxThicknessRb.Text;
                cData[45] = txBxAirVoidRb.Text;
                cData[46] = lblFileNameR.Text;
                cData[47] = txBxAvgR.Text;
                cData[48] = txBxMaxR.Text;
                cData[49] = txBxMidR.Text;
            }
            else
            {
                cData[38] = "N / A";
                cData[39] = "N / A";
            }

            cData[50] = txBxSpec.Text;

            // A flat list with exactly seven entries per grid row, in the order d4lp, d4lrd or
            // else d4lird, d4lt, d4rp, d4rrd or else d4rird, d4rt, d4dif; a hidden column adds "
            // ", so 3 rows always give 21 entries.
            List<string> values = new List<string>();

            for (int r = 0; r < dataGridView4.Rows.Count; r++)
            {
                if (dataGridView4.Columns["d4lp"].Visible)
                {
                    values.Add(getValue(r, "d4lp"));
                }
                else
                {
                    values.Add(" ");
                }

                if (dataGridView4.Columns["d4lrd"].Visible)
                {
                    values.Add(getValue(r, "d4lrd"));
                }
                else if (dataGridView4.Columns["d4lird"].Visible)
                {
                    values.Add(getValue(r, "d4lird"));
                }
                else
                {
                    values.Add(" ");
                }

                if (dataGridView4.Columns["d4lt"].Visible)
                {
                    values.Add(getValue(r, "d4lt"));
                }
                else
                {
                    values.Add(" ");
                }

                if (dataGridView4.Columns["d4rp"].Visible)
                {
                    values.Add(getValue(r, "d4rp"));
                }
                else
                {
                    values.Add(" ");
                }

                if (dataGridView4.Columns["d4rrd"].Visible)
                {
                    values.Add(getValue(r, "d4rrd"));
                }
                else if (dataGridView4.Columns["d4rird"].Visible)
                {
                    values.Add(getValue(r, "d4rird"));
                }
                else
                {
                    values.Add(" ");
                }

                if (dataGridView4.Columns["d4rt"].Visible)
                {
                    values.Add(getValue(r, "d4rt"));
                }
                else
                {
                    values.Add(" ");
                }

                if (dataGridView4.Columns["d4dif"].Visible)
                {
                    values.Add(getValue(r, "d4dif"));
                }
                else
                {
                    values.Add(" ");
                }
            }
            // GetComboBoxValue supplies the nthPass argument of getPdf.
            int nthPass = GetComboBoxValue();
            string spec = cmBxAASH.Text;
            // The "None" choice becomes a run of spaces, so no spec name shows in the document.
            if (spec.Equals("None"))
            {
                spec = "            ";
            }
            // The document is built before the save dialog opens, so cancelling the dialog throws
            // the built bytes away.
            byte[] pdfBytes = pdf.getPdf(userData, cData, wData, TxBxCustNotes.Text, values.ToArray(), pd, ref progressBar1, nthPass, ckBxForceIncreasingData.Checked, CkBxFitData.Checked, spec, JustFirstPage);
            saveFileDialog1.DefaultExt = ".pdf";
            saveFileDialog1.Filter = "PDF Files (*.pdf)|*.pdf";
            // The left data file label ("Left: name", or " " when hidden) is tried first; a text
            // shorter than 4 characters falls back to the right label, and a text of 4 characters
            // or fewer after that gives "*.pdf".
            string fileName = cData[34];
            if (fileName.Length < 4)
            {
                fileName = cData[46];
            }
            if (fileName.Length > 4)
            {
                // Trace for "Left: S1 LEFT.txt": parts[1] is " S1 LEFT.txt", upper-cased to " S1
                // LEFT.TXT", then " S1 .TXT" with "LEFT" removed, then " S1 " with ".TXT" removed;
                // the suggested name is " S1 .pdf".
                string[] parts = fileName.Split(':');
                if (parts.Length > 1)
                {
                    fileName = parts[1].ToUpper().Replace("LEFT", "");
                    fileName = fileName.Replace("LEFT", "");
                    fileName = fileName.Replace(".TXT", "");
                    saveFileDialog1.FileName = fileName.Replace("  ", " ") + ".pdf";
                }
                else
                {
                    saveFileDialog1.FileName = "*.pdf";
                }
            }
            else
            {
                saveFileDialog1.FileName = "*.pdf";
            }
            // Any failure to write shows the message; a failure to open the saved file in its
            // default program is ignored, and the file stays written.
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    File.WriteAllBytes(saveFileDialog1.FileName, pdfBytes);
                    try
                    {
                        Process.Start(saveFileDialog1.FileName);
                    }
                    catch
                    {
                        //ignore
                    }
                }
                catch
                {
                    MessageBox.Show("Close any apps that may be using the file", "Unable to acess the file!");
                }
            }
        }

        /// <summary>
        /// Returns the cell's text, or " " when the value is null or when reading the cell throws,
        /// for example on a bad row index or column name, so every grid entry handed to getPdf is
        /// non-null.
        /// </summary>
        private string getValue(int row, string column)
        {
            string str;
            try
            {
                if (dataGridView4.Rows[row].Cells[column].Value == null)
                {
                    return " ";
                }
                str = dataGridView4.Rows[row].Cells[column].Value.ToString();
            }
            catch
            {
                str = " ";
            }
            return str;
        }

        private void print1PageReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same report as the full save, with the page limit passed as true.
            SavePDF(true);
        }

        /// <summary>
        /// Recomputes passes to failure and PASS/FAIL, the grid, the graph, the 1000-pass summary
        /// and the spec boxes from what the boxes and options now hold.
        /// </summary>
        private void RedrawGraph()
        {
            // fillInReport shows the result boxes by the report's own boxes' Visible, which holds
            // only while the report tab is selected; the user's tab is selected again after.
            TabPage shown = tabControl1.SelectedTab;
            tabControl1.SelectedTab = tabPage1;
            // Pass-to-failure values are recomputed first so that fillInReport and FillSpecs use
            // them, the same order LoadChosenFiles ends with.
            calBothPass2Fail();
            fillInReport(0);
            FillSpecs();
            tabControl1.SelectedTab = shown;
        }

        private void CbPolyOrder_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new polynomial order reruns the whole recompute and redraw.
            RedrawGraph();
        }

        private void cmBxAASH_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only records the chosen index in the project; nothing is redrawn until some later
            // step reads it.
            pd.testType = cmBxAASH.SelectedIndex;
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // Starts or stops the logo moving over the graph.
            gBmStepX = gBmStepY = 10;
            // Both steps are reset to 10 on every toggle, so stopping and starting again drops any
            // direction the animation had reached.
            timer1.Enabled = !timer1.Enabled;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // The timer is paused during the update and always turned on again, so one tick
            // finishes before the next begins.
            this.timer1.Enabled = false;
            if (gr != null)
            {
                this.gBmX += this.gBmStepX;
                this.gBmY += this.gBmStepY;
                // The position advances before the call; UpdateBitmap gets the steps by ref and
                // the next tick uses whatever it leaves in them.
                this.pictureBox1.Image = gr.UpdateBitmap(Properties.Resources.xp2, this.gBmX, this.gBmY, ref this.gBmStepX, ref this.gBmStepY);
            }
            this.timer1.Enabled = true;
        }

        private void rdBtnWindow_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires for both the button losing its check and the one gaining it, so
            // acting only on the checked one runs GraphData once per switch.
            RadioButton rdBtn = sender as RadioButton;
            if (rdBtn.Checked == true)
            {
                GraphData();
            }
        }

        private void importPDFLogoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ImportImage i = new ImportImage();
            // Opened without waiting, so the main form stays usable meanwhile.
            i.Show();
        }

        private void button5_Click(object sender, EventArgs e)
        {
            var result = folderBrowserDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                // Collects every .txt file under the chosen folder and its subfolders.
                var files = Directory.GetFiles(folderBrowserDialog1.SelectedPath, "*.txt", SearchOption.AllDirectories);
                if (files.Length > 0)
                {
                    // Found files are added to the entries already listed, so picking several
                    // folders builds up one list.
                    cmBxAllFiles.Items.AddRange(files);
                    // The drop-down is made as wide as the longest path measured in the combo's
                    // font, so full paths can be read.
                    cmBxAllFiles.DropDownWidth =
                        cmBxAllFiles.Items.Cast<string>().Max(x => TextRenderer.MeasureText(x, cmBxAllFiles.Font).Width);
                    // Selecting the first entry loads it through
                    // cmBxAllFiles_SelectedIndexChanged, but only when the index actually changes;
                    // if it was already 0, nothing reloads.
                    cmBxAllFiles.SelectedIndex = 0;
                }
            }
        }

        private void cmBxAllFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmBxAllFiles.SelectedItem == null)
                return;
            // The chosen path is put in the dialog because LoadChosenFiles reads its file names
            // from openFileDialog1.
            openFileDialog1.FileName = cmBxAllFiles.SelectedItem.ToString();
            LoadChosenFiles();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                LoadChosenFiles();
            }
        }

        /// <summary>
        /// Loads what openFileDialog1 holds: a workbook of profile readings, or one or two test
        /// files (left and right wheel) with the profile logs found beside them.
        /// </summary>
        private void LoadChosenFiles()
        {
            string ext = Path.GetExtension(openFileDialog1.FileName).ToLower();
            // A workbook is parsed from its first worksheet (interop sheets count from 1) and
            // closed, and the method returns without clearing or refilling any box.
            if (ext == ".xls" || ext == ".xlsx")
            {
                xlWorkBook = xlApp.Workbooks.Open(openFileDialog1.FileName);
                ws = xlWorkBook.Worksheets[1];
                ParseWorksheet(openFileDialog1.FileName);
                xlWorkBook.Close();
                return;
            }

            // As in SavePDF: the report tab is selected, so fillInReport sees its boxes shown.
            tabControl1.SelectedTab = tabPage1;
            // Everything is cleared and a fresh two-slot project made before any file is parsed,
            // so nothing from the previous load remains.
            ClearAll();
            pd = new PROJECT_DATA(2);
            for (int i = 0; i < 2; i++)
            {
                // ParseFile returns 0 on success; a slot whose side reads "Right" becomes the
                // right side and any other value the left, so with two "Right" files the second
                // one wins.
                if (ParseFile(i) == 0)
                {
                    if (pd.td[i].lr == "Right")
                        pd.right = i;
                    else
                        pd.left = i;
                }
            }
            // A side with no parsed file keeps a negative index, which the checks from here on
            // treat as absent; when both are absent, loading stops with the boxes set to match.
            TxBxInvisLeft(pd.left >= 0);
            TxBxInvisRight(pd.right >= 0);
            if (pd.left < 0 && pd.right < 0)
                return;

            lblLeft.Text = "Left";
            lblRight.Text = "Right";
            string[] dates = new string[2], speeds = new string[2], temps = new string[2];
            // sides maps each column (0 left, 1 right) to its project slot, and each row of boxes
            // holds rut limit, final rut, total passes and target, in that order.
            int[] sides = { pd.left, pd.right };
            TextBox[][] boxes = {
                new[] { txBxRutLimitL, txBxFinRutL, txBxTotPassesL, txBxLeftTarget },
                new[] { txBxRutLimitR, txBxFinRutR, txBxTotPassesR, txBxRightTarget } };
            for (int s = 0; s < 2; s++)
            {
                if (sides[s] < 0)
                    continue;
                TEST_DATA td = pd.td[sides[s]];
                // The project keeps this side's rut limit box, set through the array element
                // itself.
                pd.td[sides[s]].tb = boxes[s][0];
                (s == 0 ? lblFileNameL : lblFileNameR).Text = (s == 0 ? "Left: " : "Right: ") + td.filename;
                boxes[s][0].Text = td.expectedRutDepth.ToString();
                boxes[s][1].Text = td.finalRutDepth;
                boxes[s][2].Text = td.passes.ToString();
                boxes[s][3].Text = td.target.ToString();
                // Collected per side so the labels below can be built in the layout SavePDF
                // expects.
                dates[s] = td.dateTested;
                speeds[s] = td.ppm.ToString();
                temps[s] = td.temp;
            }
            // SavePDF reads these labels back token by token, so the layout must stay as it is.
            if (pd.left >= 0 && pd.right >= 0)
            {
                lblDateTested.Text = "Date Tested: " + dates[0] + " (Left) / " + dates[1] + " (Right)";
                lblPPM.Text = "Passes Per Minute (PPM): " + speeds[0] + " (Left) / " + speeds[1] + " (Right)";
                lblWaterTemp.Text = "Water Temperature: " + temps[0] + " (Left) / " + temps[1] + " (Right)";
            }
            else
            {
                // Only one side is present here; s picks it, so these labels carry a single value.
                int s = pd.left >= 0 ? 0 : 1;
                lblDateTested.Text = "Date Tested: " + dates[s];
                lblPPM.Text = "Passes Per Minute (PPM): " + speeds[s];
                lblWaterTemp.Text = "Water Temperature: " + temps[s];
            }

            // Pass-to-failure is computed once the boxes hold the new files' values, and before
            // the logs are read.
            calBothPass2Fail();
            for (int s = 0; s < 2; s++)
            {
                if (sides[s] < 0)
                    continue;
                DataGridView dv = s == 0 ? dataGridView2 : dataGridView3;
                // tryLogFile works out the profile log for each test file; the dialog's file name
                // is indexed by project slot, so slot 0 is the first chosen file. Left logs fill
                // dataGridView2 and right logs fill dataGridView3.
                parseLogFile(tryLogFile(pd.td[sides[s]].filename, openFileDialog1.FileNames[sides[s]]), ref dv, sides[s]);
            }
            // The report and specs are filled last, after the grids hold the log data.
            fillInReport(0);
            FillSpecs();
        }

        private void RadioButton1_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rdBtn = sender as RadioButton;
            // As with rdBtnWindow, only the newly checked button acts, so one switch gives one
            // redraw.
            if (rdBtn.Checked == true)
            {
                RedrawGraph();
            }
        }

        private void BtnFitDefaults_Click(object sender, EventArgs e)
        {
            FitSettings frm = new FitSettings();
            // Settings are applied by redrawing only when the dialog closes with OK; cancelling
            // leaves the graph as it is.
            if (frm.ShowDialog() == DialogResult.OK)
            {
                RedrawGraph();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the container of designer-made components first.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // Mono cannot dispose a grid whose columns are still selected.
                DATASELECTIONCHANGE = false;
                dataGridView2.ClearSelection();
                dataGridView3.ClearSelection();
            }
            base.Dispose(disposing);
        }
    }
}
