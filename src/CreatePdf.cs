/*
 * Lays out a report with iTextSharp in a memory stream and returns the PDF bytes. getPdf draws a
 * portrait first page of tables and a graph from the main form, then, unless only that page is
 * wanted, a larger summary page, a landscape graph page and pages of pass data. Each put method
 * appends cell strings row by row while gWidth widens the columns, builds per-cell property and
 * colour arrays indexed by CellProp and CellColr, adjusts borders and colours, and calls addTable.
 * addTable writes the table at an absolute position and returns the height that callers subtract
 * from a running y. bw selects black on white.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace AlneRel
{
    /// <summary>
    /// Keeps only the black-and-white choice, the form that draws the graph and a pass total across
    /// calls; the document, writer and stream are local to each getPdf call.
    /// </summary>
    internal class CreatePdf
    {
        /// <summary>
        /// Set by getPdf to the pass count of the right track when one is selected, otherwise of
        /// the left track; it stays 0 when neither is selected.
        /// </summary>
        private double pbCntTotal;
        private double pbCnt;

        /// <summary>
        /// Supplies the graph bitmap through GraphData2; putGraph asks it for an image sized from
        /// the current page.
        /// </summary>
        private Form1 mainForm;

        /// <summary>
        /// True gives black text on white cells in every table that otherwise uses blue, light blue
        /// and red fills.
        /// </summary>
        private bool bw;

        /// <summary>
        /// Stores the form and the colour choice only; no PDF work starts until getPdf is called.
        /// </summary>
        public CreatePdf(Form1 form, bool BlackWhite)
        {
            this.bw = BlackWhite;
            this.mainForm = form;
        }

        public void CreatSavePDF()
        {
        }

        /// <summary>
        /// Builds the report folder path under the common application data folder and makes sure it
        /// exists. It returns false with an empty path only when the system reports no such base
        /// folder. Otherwise it returns createDirectory's result, which is true; a folder that
        /// cannot be created shows up as an exception from Directory.CreateDirectory rather than as
        /// false.
        /// </summary>
        public bool CheckBrimeToFolder(out string path)
        {
            bool retval = false;
            path = "";
            path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            // GetFolderPath returns an empty string rather than throwing when the special folder
            // is not available, and that is the case caught here.
            if (path == null || path.Length == 0)
            {
                return false;
            }

            // The two subfolders are appended with backslash separators, the Windows form, giving
            // the folder where putLogo looks for Logo.bmp.
            path = path + "\\BrimeTo\\HWT-Report";
            if (createDirectory(path))
            {
                return true;
            }
            return retval;
        }

        /// <summary>
        /// Makes sure the folder exists and reports true. Directory.CreateDirectory creates every
        /// missing parent along the path and does nothing when the folder is already there, so
        /// repeated calls are harmless.
        /// </summary>
        private bool createDirectory(string path)
        {
            if (path.Length > 0)
            {
                System.IO.Directory.Exists(path);
            }
            System.IO.Directory.CreateDirectory(path);
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }

            return true;
        }

        /// <summary>
        /// Returns the finished PDF bytes and moves the progress bar through 23, 25, 40, 66 and up
        /// to 99, then hides it. Every index into cData, userData and wData below must exist. cData
        /// needs at least 51 entries, userData 4 and wData 6. nthPass equal to 1 lists every pass; any
        /// other value lists the pass100 series.
        /// </summary>
        public byte[] getPdf(string[] userData, string[] cData, string[] wData, string notes, string[] values, Form1.PROJECT_DATA pd, ref ProgressBar pb, int nthPass, bool forceIncrease, bool fitData, string Spec, bool JustFirstPage)
        {
            // The bar moves to fixed checkpoints here and at each stage below; putAllData later
            // fills the stretch from 66 toward 97 as pages of pass data are written.
            pb.Value = 23;
            pb.Refresh();
            // pbCntTotal is reset first, so a call with no track selected leaves it at 0; when
            // both tracks exist, the right track's count wins because it is assigned last.
            pbCntTotal = 0.0;
            if (pd.left >= 0)
            {
                pbCntTotal = pd.td[pd.left].pass.Count;
            }
            if (pd.right >= 0)
            {
                pbCntTotal = pd.td[pd.right].pass.Count;
            }

            float y;
            byte[] pdfBytes;
            // Black, used for the titles and the version line.
            iTextSharp.text.BaseColor baseColor = new iTextSharp.text.BaseColor(0, 0, 0);
            // A4 portrait with 10-point margins. The tables below are written straight to the
            // content layer at absolute positions, so the margins do not limit them.
            iTextSharp.text.Document document = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4, 10f, 10f, 10f, 10f);
            MemoryStream memoryStream = new MemoryStream();
            // The writer must be tied to the document before Open, and Open must come before any
            // content is added.
            PdfWriter pdfWriter = PdfWriter.GetInstance(document, memoryStream);
            document.Open();
            PdfContentByte pdfContentByte = pdfWriter.DirectContent;
            // y is measured from the bottom edge, so moving down the page means subtracting. On
            // A4, which is 842 points high, this starts at 742.
            y = document.PageSize.Height - 100f;

            // The logo's lower edge sits at y and the logo rises 80 points above it, so the title
            // is placed 30 points lower.
            putLogo(pdfContentByte, y);

            y -= 30f;
            // Style 1 is bold in iTextSharp's font style flags.
            CenterTextBold(pdfContentByte, 16f, baseColor, "HWT-Report  " + Spec.Trim(), y, 0f, 1);
            // A tiny version line near the bottom-left corner, at x 35 and y 10, independent of
            // the running y.
            AddText(pdfContentByte, 5f, baseColor, "BrimeTo Inc. HWT-Report Version 2.2.6", 35f, 10f, 0f, 0);
            y -= 15f;
            // Each put method returns the drawn table's height, so subtracting it moves y to just
            // under that table.
            y -= putProjTable(pdfContentByte, userData, y, 10f);
            y -= 15f;
            
            float widthTot;
            // The criteria table's top is remembered so the values table can start at the same
            // height to its right.
            float TableStart = y;
            float[] widths;            
            // The criteria table sits at x 20. Its total width comes back in widthTot, which sizes
            // the notes table below it and places the values table at 30 + widthTot, leaving a
            // 10-point gap between the two columns.
            y -= putCriteriaTable(pdfContentByte, cData, wData, y, 20f, out widthTot, 9f, out widths);
            
            y -= 10f;
            y -= putNotesTable(pdfContentByte, notes, y, 20f, widthTot);
            // BeginTable2 is where the left column, criteria plus notes, ends, 10 points below the
            // notes.
            float BeginTable2 = y - 10f;
            // y becomes the bottom of the values table, measured down from TableStart rather than
            // from the left column's bottom.
            y = TableStart - putValues(pdfContentByte, values, TableStart, 30f + widthTot, cData[0], cData[1], forceIncrease);

            y -= 10f;
            
            
            pb.Value = 25;
            pb.Refresh();
            // The graph must start below whichever column reaches lower. For example, if the left
            // column leaves BeginTable2 at 390 and the values table leaves y at 440, y drops to
            // 390.
            if (BeginTable2 < y)
            {
                y = BeginTable2;
            }
            // putGraph spans from 10 up to 10 less than the top it is given, so adding the 10 back
            // puts the graph's top against the lower table's bottom edge. 40 is passed on to the
            // form's graph drawing as pbEnd.
            putGraph(pdfContentByte, y + 10f, 40, 9f, fitData);
            pdfContentByte.Stroke();
            if (!JustFirstPage)
            {
                // Second page: the layout starts the same way, but with larger fonts and centred
                // tables.
                document.NewPage();
                y = document.PageSize.Height - 100f;

                putLogo(pdfContentByte, y);

                y -= 40f;
                CenterTextBold(pdfContentByte, 18f, baseColor, "HWT-Report  " + Spec.Trim(), y, 0f, 1);
                y -= 20f;
                // Project details as a two-row, four-column table at 16 points, shrunk if it is
                // wider than the page.
                y -= putProjTable2(pdfContentByte, userData, y, 16f);
                y -= 27f;

                // The optional headings from cData[34] and cData[46] are drawn only when they are
                // not blank, each taking 17 points.
                if (cData[34].Trim().Length > 0)
                {
                    CenterTextBold(pdfContentByte, 14f, baseColor, cData[34], y, 0f, 1);
                    y -= 17f;
                }

                if (cData[46].Trim().Length > 0)
                {
                    CenterTextBold(pdfContentByte, 14f, baseColor, cData[46], y, 0f, 1);
                    y -= 17f;
                }

                y -= 2f;
                y -= putSampleId(pdfContentByte, cData, y);
                y -= 15f;
                // x -1 centres the table. The widths array returned here is the same array
                // putEvalPass then widens and draws with, so both tables share column widths; the
                // widthTot written here is overwritten by the next call.
                y -= putCriteriaTable(pdfContentByte, cData, wData, y, -1f, out widthTot, 14f, out widths);
                y -= 15f;
                y -= putEvalPass(pdfContentByte, cData, y, -1f, out widthTot, 14f, widths);
                y -= 15f;
                // Returns 0 and draws nothing when the notes are blank, so no empty box appears
                // under the evaluation table.
                y -= putNotesTable2(pdfContentByte, notes, y, -1f);
                pdfContentByte.Stroke();
                // SetPageSize only affects pages started afterwards, so it is set before NewPage
                // to make the graph page landscape.
                document.SetPageSize(iTextSharp.text.PageSize.A4.Rotate());
                document.NewPage();
                pb.Refresh();
                pb.Value = 40;
                // The graph fills the landscape page from 10 points above the bottom to 10 points
                // below the top; 66 is passed on to the graph drawing.
                putGraph(pdfContentByte, document.PageSize.Height - 10f, 66, 12f, fitData);
                pb.Value = 66;
                pdfContentByte.Stroke();
                // Each page of pass data is started inside GetHeader, which sets A4 portrait again
                // before its NewPage.
                putAllData(pdfContentByte, pd, cData, ref pb, nthPass, forceIncrease);
                pb.Value = 99;
                pb.Refresh();
            }
            else
            {
                pb.Value = 99;
                pb.Refresh();
            }
            // Close writes the end of the PDF into the stream, so the bytes are copied only after
            // it; MemoryStream.ToArray still works if closing the document has also closed the
            // stream.
            document.Close();
            pdfBytes = memoryStream.ToArray();
            memoryStream.Flush();
            memoryStream.Close();
            memoryStream.Dispose();
            pdfWriter.Flush();
            pdfWriter.Close();
            pdfWriter.Dispose();
            document.Dispose();
            // The bar is hidden on both paths, so a caller that wants it again must make it
            // visible.
            pb.Visible = false;
            return pdfBytes;
        }

        /// <summary>
        /// Appends up to 60 seven-cell rows of pass data to ls, starting at pass index indx and
        /// advancing indx by ref so the next page continues where this one stopped. A row holds the
        /// left pass, rut depth and temperature, the same three for the right track, and the
        /// absolute difference of the two depths; adjusted depths are used when forceIncr is set. A
        /// side that has run out of passes gets three blank cells. Each written cell also widens
        /// its column in widths through AddString.
        /// </summary>
        private void getPassData(
            ref float[] widths,
            ref List<string> ls,
            ref int indx,
            Form1.PROJECT_DATA pd,
            ref ProgressBar pb,
            bool forceIncr,
            float fontsize)
        {
            bool leftDone = false;
            // double.MinValue marks a depth as absent, so the difference is only written when both
            // sides produced a value in the current row.
            double leftDepth = double.MinValue;
            double rightDepth = double.MinValue; 
            int i = 0;
            while (i < 60)
            {
                // column tracks which widths slot the next cell belongs to: 0 to 2 for the left
                // track, 3 to 5 for the right and 6 for the difference.
                int column = 2;
                leftDepth = double.MinValue;
                rightDepth = double.MinValue;
                if (pd.left > -1 && indx < pd.td[pd.left].pass.Count)
                {
                    if (forceIncr)
                    {
                        leftDepth = pd.td[pd.left].adjRutDepth[indx];
                    }
                    else
                    {
                        leftDepth = pd.td[pd.left].RutDepth[indx];
                    }
                    // Pass numbers are rounded to whole numbers, depths to three decimals and
                    // temperatures to two.
                    widths[0] = AddString(ls, fontsize, pd.td[pd.left].pass[indx].ToString("0"), widths[0]);
                    widths[1] = AddString(ls, fontsize, leftDepth.ToString("0.000"), widths[1]);
                    widths[column] = AddString(ls, fontsize, pd.td[pd.left].RutTemp[indx].ToString("0.00"), widths[column]);
                    column++;
                }
                else
                {
                    // Three blanks keep the row at seven cells while the other side still has
                    // data.
                    ls.Add(" ");
                    ls.Add(" ");
                    ls.Add(" ");
                    column = 3;
                    leftDone = true;
                }
                if (pd.right >= 0 && indx < pd.td[pd.right].pass.Count)
                {
                    if (forceIncr)
                    {
                        rightDepth = pd.td[pd.right].adjRutDepth[indx];
                    }
                    else
                    {
                        rightDepth = pd.td[pd.right].RutDepth[indx];
                    }
                    widths[column] = AddString(ls, fontsize, pd.td[pd.right].pass[indx].ToString("0"), widths[column]);
                    column++;

                    widths[column] = AddString(ls, fontsize, rightDepth.ToString("0.000"), widths[column]);
                    column++;
                    widths[column] = AddString(ls, fontsize, pd.td[pd.right].RutTemp[indx].ToString("0.00"), widths[column]);
                    column++;
                }
                else
                {
                    // Both sides are exhausted. The three blanks just added for the left side are
                    // taken off so the list ends on a complete row, and indx is left at the first
                    // pass not listed, which is at least the larger count and so ends the caller's
                    // loop.
                    if (leftDone)
                    {
                        column = 3;
                        for (int j = 0; j < column; j++)
                        {
                            ls.RemoveAt(ls.Count - 1);
                        }
                        return;
                    }
                    ls.Add(" ");
                    ls.Add(" ");
                    ls.Add(" ");
                    // column advances past the three blank right-track columns so the difference
                    // cell still uses index 6. For example, 3 + 3 = 6.
                    column += 3;
                }
                // Example: a left depth of 2.345 and a right depth of 3.100 give the cell 0.755.
                if (leftDepth > double.MinValue && rightDepth > double.MinValue)
                {

                    widths[column] = AddString(ls, fontsize, Math.Abs(leftDepth - rightDepth).ToString("0.000"), widths[column]);
                    column++;
                }
                else
                {
                    // One blank keeps the row at seven cells when only one side has data.
                    ls.Add(" ");
                }
                i++;
                // indx moves only after a complete row, so a page holds at most 60 rows and the
                // 61st pass starts the next page.
                indx++;
            }
        }

        /// <summary>
        /// Does what getPassData does, but reads the pass100 series with its RutDepth100,
        /// adjRutDepth100 and RutTemp100 values; putAllData uses it whenever nthPass is not 1.
        /// </summary>
        private void getPass100Data(
            ref float[] widths,
            ref List<string> ls,
            ref int indx,
            Form1.PROJECT_DATA pd,
            ref ProgressBar pb,
            bool forceIncr,
            float fontsize)
        {
            bool leftDone = false;
            double leftDepth = double.MinValue;
            double rightDepth = double.MinValue;
            int j;
            // Same 60-row page limit as getPassData; indx advances once per written row.
            for (int i = 0; i < 60; i++)
            {
                leftDepth = double.MinValue;
                rightDepth = double.MinValue;
                if (pd.left >= 0 && indx < pd.td[pd.left].pass100.Count)
                {
                    if (forceIncr)
                    {
                        leftDepth = pd.td[pd.left].adjRutDepth100[indx];
                    }
                    else
                    {
                        leftDepth = pd.td[pd.left].RutDepth100[indx];
                    }
                    // j plays the role of column in getPassData: slots 0 to 2 for the left, 3 to 5
                    // for the right and 6 for the difference.
                    j = 2;
                    widths[0] = AddString(ls, fontsize, pd.td[pd.left].pass100[indx].ToString("0"), widths[0]);
                    widths[1] = AddString(ls, fontsize, leftDepth.ToString("0.000"), widths[1]);
                    widths[j] = AddString(ls, fontsize, pd.td[pd.left].RutTemp100[indx].ToString("0.00"), widths[j]);
                    j++;
                }
                else
                {
                    ls.Add(" ");
                    ls.Add(" ");
                    ls.Add(" ");
                    j = 3;
                    leftDone = true;
                }
                if (pd.right >= 0 && indx < pd.td[pd.right].pass100.Count)
                {
                    if (forceIncr)
                    {
                        rightDepth = pd.td[pd.right].adjRutDepth100[indx];
                    }
                    else
                    {
                        rightDepth = pd.td[pd.right].RutDepth100[indx];
                    }
                    widths[j] = AddString(ls, fontsize, pd.td[pd.right].pass100[indx].ToString("0"), widths[j]);
                    j++;
                    widths[j] = AddString(ls, fontsize, rightDepth.ToString("0.000"), widths[j]);
                    j++;
                    widths[j] = AddString(ls, fontsize, pd.td[pd.right].RutTemp100[indx].ToString("0.00"), widths[j]);
                    j++;
                }
                else
                {
                    // With both series exhausted, the left blanks are removed and the method
                    // returns with indx at the first entry not listed.
                    if (leftDone)
                    {
                        j = 3;
                        for (int k = 0; k < j; k++)
                        {
                            ls.RemoveAt(ls.Count - 1);
                        }
                        return;
                    }
                    ls.Add(" ");
                    ls.Add(" ");
                    ls.Add(" ");
                    j += 3;
                }
                // Written only when both depths were read for this row; otherwise a single blank
                // fills the seventh cell.
                if (leftDepth > double.MinValue && rightDepth > double.MinValue)
                {
                    widths[j] = AddString(ls, fontsize, Math.Abs(leftDepth - rightDepth).ToString("0.000"), widths[j]);
                }
                else
                {
                    ls.Add(" ");
                }
                indx++;
            }
        }

        /// <summary>
        /// Adds the string to the list and returns its width with appropriate gap.
        /// </summary>
        /// <param name="ls">The list to add the string to</param>
        /// <param name="fontsize">The font size</param>
        /// <param name="s">The string</param>
        /// <param name="ow">The original width</param>
        /// <returns>A float representing the width</returns>
        private float AddString(List<string> ls, float fontsize, string s, float ow)
        {
            ls.Add(s);
            // The returned width is the larger of ow and the text's measured width plus gWidth's
            // 12-point gap, so callers assign it back to the column's slot.
            return gWidth(fontsize, ow, s);
        }

        /// <summary>
        /// Starts a fresh A4 portrait page and refills ls with the two header rows of a pass-data
        /// table, returning the seven column widths measured from the header text. The first row
        /// holds cData[0] and cData[1], which putAllData spans over three columns each, then the
        /// Difference cell; the second row holds the seven column titles, with t1 and t2 as the two
        /// temperature titles.
        /// </summary>
        private float[] GetHeader(
            PdfContentByte cb,
            ref List<string> ls,
            string[] cData,
            float fontsize,
            string t1,
            string t2,
            int leftLog,
            int rightLog)
        {
            ls.Clear();
            // The page size must be set before NewPage because it applies to the page being
            // opened; this undoes the landscape size used for the graph page.
            cb.PdfDocument.SetPageSize(iTextSharp.text.PageSize.A4);
            cb.PdfDocument.NewPage();
            int columns = 7;
            float[] widths = new float[columns];
            // The two track headings are not measured, because their cells span three columns and
            // take their width from the columns beneath them.
            ls.Add(cData[0]);
            ls.Add(cData[1]);
            int k = 2;
            // The last column is measured from both Difference and ABS (R - L), which sit in that
            // column in the two header rows.
            widths[columns - 1] = AddString(ls, fontsize, "Difference", 0f);
            widths[0] = AddString(ls, fontsize, "Pass", 0f);
            widths[1] = AddString(ls, fontsize, "Rut Depth", 0f);
            widths[k++] = AddString(ls, fontsize, t1, 0f);
            widths[k++] = AddString(ls, fontsize, "Pass", 0f);
            widths[k++] = AddString(ls, fontsize, "Rut Depth", 0f);
            widths[k++] = AddString(ls, fontsize, t2, 0f);
            widths[columns - 1] = AddString(ls, fontsize, "ABS (R - L)", widths[columns - 1]);
            return widths;
        }

        /// <summary>
        /// Writes every pass of the selected series as pages of up to 60 rows, each page under the
        /// two header rows. It does nothing when neither track is selected. Cell styles are rebuilt
        /// every round because the final page usually has fewer rows than the others.
        /// </summary>
        private void putAllData(
            PdfContentByte cb,
            Form1.PROJECT_DATA pd,
            string[] cData,
            ref ProgressBar pb,
            int nthPass,
            bool forceIncr)
        {
            float[] widths;
            iTextSharp.text.BaseColor borderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Black);
            if (pd.left >= 0 || pd.right >= 0)
            {
                // Each temperature title gets its track's units appended and is then trimmed, so
                // an empty unit string leaves Temp. on its own.
                string leftTempTitle = "Temp.";
                string rightTempTitle = "Temp.";
                float fontSize = 9f;
                int listed = 0;
                int passCount = 0;
                List<string> ls = new List<string>();
                // passCount is the longer track's count, so the loop runs until the track with more
                // passes has been fully listed.
                if (nthPass == 1)
                {
                    if (pd.left >= 0)
                    {
                        passCount = pd.td[pd.left].pass.Count;
                    }
                    if (pd.right >= 0 && pd.td[pd.right].pass.Count > passCount)
                    {
                        passCount = pd.td[pd.right].pass.Count;
                    }
                }
                else
                {
                    if (pd.left >= 0)
                    {
                        passCount = pd.td[pd.left].pass100.Count;
                    }
                    if (pd.right >= 0 && pd.td[pd.right].pass100.Count > passCount)
                    {
                        passCount = pd.td[pd.right].pass100.Count;
                    }
                }
                int leftLogCount = 0;
                int rightLogCount = 0;
                if (pd.left > -1)
                {
                    leftTempTitle += pd.td[pd.left].tempUnits;
                    leftLogCount = pd.td[pd.left].logMaxRut.Count;
                }
                if (pd.right > -1)
                {
                    rightTempTitle += pd.td[pd.right].tempUnits;
                    rightLogCount = pd.td[pd.right].logMaxRut.Count;
                }
                leftTempTitle = leftTempTitle.Trim();
                rightTempTitle = rightTempTitle.Trim();
                int leftSpan = 3;
                int rightSpan = 3;
                // Each round starts a page in GetHeader. getPassData or getPass100Data advances
                // listed by ref, which is what ends the loop.
                while (listed < passCount)
                {
                    // Progress runs from 66 toward 97 in integer steps. For example, 60 of 200
                    // passes listed gives 66 + 1860 / 200 = 66 + 9 = 75.
                    pb.Value = 66 + 31 * listed / passCount;
                    pb.Refresh();
                    // GetHeader clears ls and starts a new page, so each round of the loop draws
                    // exactly one page.
                    widths = GetHeader(cb, ref ls, cData, fontSize, leftTempTitle, rightTempTitle, leftLogCount, rightLogCount);
                    if (nthPass == 1)
                    {
                        getPassData(ref widths, ref ls, ref listed, pd, ref pb, forceIncr, fontSize);
                    }
                    else
                    {
                        getPass100Data(ref widths, ref ls, ref listed, pd, ref pb, forceIncr, fontSize);
                    }
                    // The cell count is 10 header cells plus 7 per row, so rows can be addressed
                    // in steps of widths.Length, which is 7.
                    float[][] CellProperties = GetDefaultCellProperties(ls.Count, 0.5f, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, 0f, 1, iTextSharp.text.Font.NORMAL, fontSize);
                    iTextSharp.text.BaseColor[][] CellColors = GetDefaultCellColors(ls.Count, borderColor, new iTextSharp.text.BaseColor(System.Drawing.Color.White), borderColor, borderColor, borderColor, borderColor);
                    // Cells 0 and 1 are the track headings over three columns each; their right
                    // borders are dropped, leaving the neighbouring cells' left borders to mark
                    // the divisions.
                    CellProperties[0][(int)CellProp.span] = leftSpan;
                    CellProperties[1][(int)CellProp.span] = rightSpan;
                    CellProperties[0][(int)CellProp.bwr] = (CellProperties[1][(int)CellProp.bwr] = 0f);
                    CellColors[2][(int)CellColr.fg] = borderColor;
                    // Every cell except the last row's seven loses its bottom border. The next
                    // row's top border already draws that line, so each line is drawn once and
                    // only the final row closes the table.
                    for (int i = 0; i < CellProperties.Length - widths.Length; i++)
                    {
                        CellProperties[i][(int)CellProp.bwb] = 0f;
                    }
                    // j starts at 3, the first cell of the column-title row, and steps one row at
                    // a time. In each row the first six cells lose their right border, so each
                    // vertical line comes from the next cell's left border, and the seventh cell
                    // keeps it as the table's right edge.
                    for (int j = 3; j < CellProperties.Length - 1; j += widths.Length)
                    {
                        for (int k = 0; k < widths.Length - 1; k++)
                        {
                            CellProperties[k + j][(int)CellProp.bwr] = 0f;
                        }
                    }

                    float tableWidth;
                    // x -1 centres the table; its top sits 34 points below the page top, at 808 on
                    // A4.
                    addTable(cb, -1f, cb.PdfDocument.PageSize.Height - 34f, widths.Length, ls, CellProperties, CellColors, widths, out tableWidth);
                    tableWidth = (cb.PdfDocument.PageSize.Width - tableWidth) / 2f;
                    cb.Stroke();
                }
            }
        }

        /// <summary>
        /// Draws the second page's notes as a borderless one-column table at 14 points, headed
        /// NOTES: and with one cell per line of the notes, placed at x, which getPdf passes as -1
        /// to centre it. Blank or whitespace-only notes return 0 without drawing anything.
        /// </summary>
        private float putNotesTable2(PdfContentByte cb, string notes, float y, float x)
        {
            float fontSz = 14f;
            float[] widths = new float[1];
            List<string> list = new List<string>();
            iTextSharp.text.BaseColor borderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Black);
            int cell = 0;
            if (notes.Trim().Length < 1)
            {
                return 0f;
            }
            // Each line is trimmed, which also removes a carriage return left over from splitting
            // CRLF text on the newline.
            string[] lines = notes.Split(new char[]
            {
                '\n'
            });
            list.Add("NOTES:");
            // The column is as wide as the longest line plus the 12-point gap; addTable then caps
            // it at the page width.
            widths[0] = gWidth(fontSz, 0f, list[cell++]);
            if (lines.Length != 0)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    string s = lines[i];
                    list.Add(s.Trim());
                    widths[0] = gWidth(fontSz, widths[0], list[list.Count - 1]);
                }
            }
            float[][] CellProperties = GetDefaultCellProperties(list.Count, 0f, Element.ALIGN_LEFT, Element.ALIGN_MIDDLE, 0f, 1, iTextSharp.text.Font.NORMAL, fontSz);
            iTextSharp.text.BaseColor[][] CellColors = GetDefaultCellColors(list.Count, borderColor, new iTextSharp.text.BaseColor(System.Drawing.Color.White), borderColor, borderColor, borderColor, borderColor);
            float result;
            return addTable(cb, x, y, 1, list, CellProperties, CellColors, widths, out result);
        }

        /// <summary>
        /// Draws the evaluation summary under the second-page criteria table using the same widths
        /// array, which it widens in place. The first row pairs the Evaluation Pass label with
        /// data[50] spanning both value columns. The Average, Maximum and Middle of Track rows
        /// follow, with left values from data[35] to data[37] and right values from data[47] to
        /// data[49]. It returns the table height and writes its width to totalWidth.
        /// </summary>
        private float putEvalPass(
            PdfContentByte cb,
            string[] data,
            float y,
            float x,
            out float totalWidth,
            float fontSize,
            float[] widths)
        {
            List<string> list = new List<string>();
            iTextSharp.text.BaseColor borderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Black);
            int cell = 0;
            // The criteria table already took its 5 points off the shared label width (see
            // below), so they are given back before the labels here are measured against it.
            widths[0] += 5f;
            list.Add("Evaluation Pass:");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[50]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add("Average:");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[35]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(data[47]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Maximum:");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[36]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(data[48]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Middle of Track:");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[37]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(data[49]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            float[][] CellProperties = GetDefaultCellProperties(list.Count, 0.5f, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, 0f, 1, iTextSharp.text.Font.NORMAL, fontSize);
            iTextSharp.text.BaseColor[][] CellColors;
            if (bw)
            {
                CellColors = GetDefaultCellColors(list.Count, new iTextSharp.text.BaseColor(System.Drawing.Color.Black), new iTextSharp.text.BaseColor(System.Drawing.Color.White), borderColor, borderColor, borderColor, borderColor);
            }
            else
            {
                CellColors = GetDefaultCellColors(list.Count, new iTextSharp.text.BaseColor(System.Drawing.Color.White), new iTextSharp.text.BaseColor(System.Drawing.Color.LightBlue), borderColor, borderColor, borderColor, borderColor);
            }
            // Example: a label column left at 130 by the criteria table becomes 135 here; if the
            // labels here need 140, it is stored back as 135.
            widths[0] -= 5f;
            // Cell 1, data[50], spans the two value columns, so the first row has two cells and
            // the remaining nine form three full rows.
            CellProperties[1][(int)CellProp.span] = 2f;
            // The first row keeps black text; in colour mode the default text is white, which
            // would not show on light blue.
            CellColors[0][(int)CellColr.fg] = (CellColors[1][(int)CellColr.fg] = borderColor);
            cell = 0;
            // Only the last three cells keep a bottom border, closing the table.
            while (cell < list.Count - 3)
            {
                CellProperties[cell][(int)CellProp.bwb] = 0f;
                cell++;
            }
            // Starts at cell 2, the first label of the three-cell rows, and steps one row at a
            // time. Labels and left values lose their right borders. Labels are right-aligned,
            // since ALIGN_RIGHT is 2, with 4 points of right padding. In colour mode labels get
            // black text, left values go blue and right values red.
            cell = 2;
            while (cell < list.Count)
            {
                CellProperties[cell][(int)CellProp.bwr] = (CellProperties[cell + 1][(int)CellProp.bwr] = 0f);
                CellProperties[cell][(int)CellProp.ha] = 2f;
                CellProperties[cell][(int)CellProp.pr] = 4f;
                if (!bw)
                {
                    CellColors[cell][(int)CellColr.fg] = borderColor;
                    CellColors[cell + 1][(int)CellColr.bg] = new iTextSharp.text.BaseColor(System.Drawing.Color.Blue);
                    CellColors[cell + 2][(int)CellColr.bg] = new iTextSharp.text.BaseColor(System.Drawing.Color.Red);
                }
                cell += 3;
            }
            return addTable(cb, x, y, 3, list, CellProperties, CellColors, widths, out totalWidth);
        }

        /// <summary>
        /// Draws the centred five-column sample table on the second page. A heading row puts
        /// data[26], data[27], data[38] and data[39] after a blank label cell. The Sample
        /// Identification, Thickness and Percent Air Voids rows follow; for example, Sample
        /// Identification uses data[28], data[31], data[40] and data[43], and each later row moves
        /// one index on in every column.
        /// </summary>
        private float putSampleId(PdfContentByte cb, string[] data, float y)
        {
            float[] widths = new float[5];
            float fontSz = 14f;
            List<string> list = new List<string>();
            iTextSharp.text.BaseColor borderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Black);
            int cell = 0;
            // The blank cell is still measured, as a space, so the label column starts from that
            // width plus 12.
            list.Add(" ");
            widths[0] = gWidth(fontSz, 0f, list[cell++]);
            list.Add(data[26]);
            widths[1] = gWidth(fontSz, 0f, list[cell++]);
            list.Add(data[27]);
            widths[2] = gWidth(fontSz, 0f, list[cell++]);
            list.Add(data[38]);
            widths[3] = gWidth(fontSz, 0f, list[cell++]);
            list.Add(data[39]);
            widths[4] = gWidth(fontSz, 0f, list[cell++]);
            list.Add("Sample Identification:");
            widths[0] = gWidth(fontSz, widths[0], list[cell++]);
            list.Add(data[28]);
            widths[1] = gWidth(fontSz, widths[1], list[cell++]);
            list.Add(data[31]);
            widths[2] = gWidth(fontSz, widths[2], list[cell++]);
            list.Add(data[40]);
            widths[3] = gWidth(fontSz, widths[3], list[cell++]);
            list.Add(data[43]);
            widths[4] = gWidth(fontSz, widths[4], list[cell++]);
            list.Add("Thickness (mm):");
            widths[0] = gWidth(fontSz, widths[0], list[cell++]);
            list.Add(data[29]);
            widths[1] = gWidth(fontSz, widths[1], list[cell++]);
            list.Add(data[32]);
            widths[2] = gWidth(fontSz, widths[2], list[cell++]);
            list.Add(data[41]);
            widths[3] = gWidth(fontSz, widths[3], list[cell++]);
            list.Add(data[44]);
            widths[4] = gWidth(fontSz, widths[4], list[cell++]);
            list.Add("Percent Air Voids:");
            widths[0] = gWidth(fontSz, widths[0], list[cell++]);
            list.Add(data[30]);
            widths[1] = gWidth(fontSz, widths[1], list[cell++]);
            list.Add(data[33]);
            widths[2] = gWidth(fontSz, widths[2], list[cell++]);
            list.Add(data[42]);
            widths[3] = gWidth(fontSz, widths[3], list[cell++]);
            list.Add(data[45]);
            widths[4] = gWidth(fontSz, widths[4], list[cell++]);
            float[][] CellProperties = GetDefaultCellProperties(list.Count, 0.5f, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, 0f, 1, iTextSharp.text.Font.NORMAL, fontSz);
            iTextSharp.text.BaseColor[][] CellColors;
            if (bw)
            {
                CellColors = GetDefaultCellColors(list.Count, new iTextSharp.text.BaseColor(System.Drawing.Color.Black), new iTextSharp.text.BaseColor(System.Drawing.Color.White), borderColor, borderColor, borderColor, borderColor);
            }
            else
            {
                CellColors = GetDefaultCellColors(list.Count, new iTextSharp.text.BaseColor(System.Drawing.Color.White), new iTextSharp.text.BaseColor(System.Drawing.Color.Blue), borderColor, borderColor, borderColor, borderColor);
            }
            // The label column is trimmed by 5 points, the same narrowing the criteria table
            // applies to its labels.
            widths[0] -= 5f;
            cell = 0;
            // All cells but the last row's five lose their bottom border.
            while (cell < list.Count - 5)
            {
                CellProperties[cell][(int)CellProp.bwb] = 0f;
                cell++;
            }
            cell = 0;
            // Each pass handles one row. The label and first value lose their right borders and
            // the label is right-aligned with 4 points of padding. In colour mode the label is
            // black on light blue, columns 1 and 2 keep the default white on blue, and columns 3
            // and 4 turn red.
            while (cell < list.Count)
            {
                CellProperties[cell][(int)CellProp.bwr] = (CellProperties[cell + 1][(int)CellProp.bwr] = 0f);
                CellProperties[cell][(int)CellProp.ha] = 2f;
                CellProperties[cell][(int)CellProp.pr] = 4f;
                if (!bw)
                {
                    CellColors[cell][(int)CellColr.fg] = borderColor;
                    CellColors[cell][(int)CellColr.bg] = new iTextSharp.text.BaseColor(System.Drawing.Color.LightBlue);
                    CellColors[cell + 3][(int)CellColr.bg] = (CellColors[cell + 4][(int)CellColr.bg] = new iTextSharp.text.BaseColor(System.Drawing.Color.Red));
                }
                cell += 5;
            }
            float result;
            // -1 centres the table on the page.
            return addTable(cb, -1f, y, 5, list, CellProperties, CellColors, widths, out result);
        }

        /// <summary>
        /// Gets a graph bitmap from the main form and places it across the current page from 10
        /// points above the bottom up to y. The bitmap is requested at 1.5 times the target size in
        /// points; on A4 with y at 400 it is 892 by 600 pixels, then scaled to 575 by 390 points.
        /// When the form returns null, nothing is drawn.
        /// </summary>
        private void putGraph(PdfContentByte cb, float y, int pbEnd, float fontSize, bool fitData)
        {
            MemoryStream memoryStream = new MemoryStream();
            Bitmap bitmap = mainForm.GraphData2((int)(cb.PdfDocument.PageSize.Width * 1.5f), (int)(y * 1.5f), pbEnd, fontSize, fitData);
            if (bitmap != null)
            {
                // The copy is what gets encoded; the form's bitmap is disposed as soon as it has
                // been copied.
                Bitmap graphCopy = new Bitmap(bitmap);
                bitmap.Dispose();
                // Saved as BMP into memory so Image.GetInstance can read it from a byte array.
                graphCopy.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(memoryStream.ToArray());
                // ScaleAbsolute stretches the image to this box regardless of its pixel
                // proportions.
                image.ScaleAbsolute(cb.PdfDocument.PageSize.Width - 20f, y - 10f);
                image.SetAbsolutePosition(10f, 10f);
                // With an absolute position set, adding the image puts it on the current page at
                // that spot rather than in the text flow.
                cb.PdfDocument.Add(image);
                graphCopy.Dispose();
            }
            memoryStream.Close();
            memoryStream.Dispose();
        }

        /// <summary>
        /// Returns count property rows, each of length CellProp.end, indexed by CellProp. Bottom
        /// padding is fixed at 3, top padding at 0.5, and left and right padding both use padding.
        /// </summary>
        private float[][] GetDefaultCellProperties(
            int count,
            float borderWidth,
            int horizAlign,
            int vertAlign,
            float padding,
            int span,
            int style,
            float fontSz)
        {
            float[][] properties = new float[count][];
            for (int i = 0; i < count; i++)
            {
                // Thirteen slots, matching CellProp.end, each filled below by name.
                properties[i] = new float[]
                {
                    0f,
                    0f,
                    0f,
                    0f,
                    0f,
                    0f,
                    0f,
                    0f,
                    0f,
                    0f,
                    0f,
                    0f,
                    0f
                };
                properties[i][(int)CellProp.bwb] = borderWidth;
                properties[i][(int)CellProp.bwl] = borderWidth;
                properties[i][(int)CellProp.bwr] = borderWidth;
                properties[i][(int)CellProp.bwt] = borderWidth;
                // Alignment constants and style flags are stored as floats because the row is a
                // float array; GetTableCell casts them back to int.
                properties[i][(int)CellProp.ha] = horizAlign;
                properties[i][(int)CellProp.va] = vertAlign;
                properties[i][(int)CellProp.pb] = 3f;
                properties[i][(int)CellProp.pl] = (properties[i][(int)CellProp.pr] = padding);
                properties[i][(int)CellProp.pt] = 0.5f;
                properties[i][(int)CellProp.span] = span;
                properties[i][(int)CellProp.style] = style;
                properties[i][(int)CellProp.fntSz] = fontSz;

            }
            return properties;
        }

        /// <summary>
        /// Returns count colour rows, each indexed by CellColr. Every cell starts with the same text,
        /// fill and border colours.
        /// </summary>
        private iTextSharp.text.BaseColor[][] GetDefaultCellColors(
            int count,
            iTextSharp.text.BaseColor fg,
            iTextSharp.text.BaseColor bg,
            iTextSharp.text.BaseColor bl,
            iTextSharp.text.BaseColor br,
            iTextSharp.text.BaseColor bt,
            iTextSharp.text.BaseColor bb)
        {
            iTextSharp.text.BaseColor[][] colors = new iTextSharp.text.BaseColor[count][];
            for (int i = 0; i < count; i++)
            {
                // Every row refers to the same colour objects passed in. Later code assigns new
                // BaseColor objects to single slots instead of altering these objects, so one
                // cell's change does not spread to the rest.
                colors[i] = new iTextSharp.text.BaseColor[(int)CellColr.end];
                colors[i][(int)CellColr.bb] = bb;
                colors[i][(int)CellColr.bl] = bl;
                colors[i][(int)CellColr.br] = br;
                colors[i][(int)CellColr.bt] = bt;
                colors[i][(int)CellColr.fg] = fg;
                colors[i][(int)CellColr.bg] = bg;
            }
            return colors;
        }

        /// <summary>
        /// Gives one width per string, its text width plus 12, so in putProjTable each string
        /// becomes its own column.
        /// </summary>
        private float[] findWidths(string[] strs, float fontSz)
        {
            float[] widths = new float[strs.Length];
            for (int i = 0; i < strs.Length; i++)
            {
                widths[i] = getStrLen(fontSz, strs[i]) + 12f;
            }
            return widths;
        }

        /// <summary>
        /// Reformats numeric text with the given format and passes anything else through unchanged;
        /// parsing and formatting use the current culture. For example, 2.3456 with 0.00 becomes
        /// 2.35, while a blank cell stays blank.
        /// </summary>
        private string GetValue(string s, string format)
        {
            string result;
            if (double.TryParse(s, out double value))
            {
                result = value.ToString(format);
            }
            else
            {
                result = s;
            }
            return result;
        }

        /// <summary>
        /// Gets the maximum width
        /// </summary>
        /// <param name="sz">Font size</param>
        /// <param name="w">Original width</param>
        /// <param name="s">String to compare</param>
        /// <returns>Width as float</returns>
        private float gWidth(float sz, float w, string s)
        {
            // Example: text measuring 40 points gives 52, but if w is already 60, then 60 is kept.
            // Calling this over all of a column's cells therefore leaves the widest.
            float f = getStrLen(sz, s) + 12;
            if (w > f)
            {
                f = w;
            }
            return f;
        }

        /// <summary>
        /// Draws the seven-column pass summary to the right of the first-page criteria table. The
        /// first row holds the left and right headings, each spanning three columns, and a
        /// Difference cell; the second row holds the column titles. The remaining rows come from
        /// values seven strings at a time: pass, depth and temperature for each side, then the
        /// difference. Numeric depths and differences are shown with two decimals and temperatures
        /// with one.
        /// </summary>
        private float putValues(
            PdfContentByte cb,
            string[] values,
            float y,
            float x,
            string left,
            string right,
            bool forceIncrease)
        {
            float[] widths = new float[7];
            float fontSz = 9f;
            List<string> list = new List<string>();
            iTextSharp.text.BaseColor borderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Black);
            // cell starts at 3 because the three heading cells are added first and not measured;
            // their spans take their width from the columns below.
            int cell = 3;
            string rutDepthTitle = "Rut Depth";
            list.Add(left);
            list.Add(right);
            list.Add("Difference");
            list.Add("Pass");
            widths[0] = gWidth(fontSz, 0f, list[cell++]);
            list.Add(rutDepthTitle);
            widths[1] = gWidth(fontSz, 0f, list[cell++]);
            list.Add("Temp.");
            widths[2] = gWidth(fontSz, 0f, list[cell++]);
            list.Add("Pass");
            widths[3] = gWidth(fontSz, 0f, list[cell++]);
            list.Add(rutDepthTitle);
            widths[4] = gWidth(fontSz, 0f, list[cell++]);
            list.Add("Temp");
            widths[5] = gWidth(fontSz, 0f, list[cell++]);
            list.Add("ABS (R-L)");
            widths[6] = gWidth(fontSz, 0f, list[cell++]);
            int i = 0;
            while (i < values.Length)
            {
                // Reading stops at the first group whose left and right pass cells are both a
                // single space, so no later group is shown. Values are read in whole groups of
                // seven.
                if (values[i].Equals(" ") && values[i + 3].Equals(" "))
                {
                    break;
                }
                list.Add(values[i++]);
                widths[0] = gWidth(fontSz, widths[0], list[cell++]);
                list.Add(GetValue(values[i++], "0.00"));
                widths[1] = gWidth(fontSz, widths[1], list[cell++]);
                list.Add(GetValue(values[i++], "0.0"));
                widths[2] = gWidth(fontSz, widths[2], list[cell++]);
                list.Add(values[i++]);
                widths[3] = gWidth(fontSz, widths[3], list[cell++]);
                list.Add(GetValue(values[i++], "0.00"));
                widths[4] = gWidth(fontSz, widths[4], list[cell++]);
                list.Add(GetValue(values[i++], "0.0"));
                widths[5] = gWidth(fontSz, widths[5], list[cell++]);
                list.Add(GetValue(values[i++], "0.00"));
                widths[6] = gWidth(fontSz, widths[6], list[cell++]);
            }

            float[][] CellProperties = GetDefaultCellProperties(list.Count, 0.5f, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, 0f, 1, iTextSharp.text.Font.NORMAL, fontSz);
            iTextSharp.text.BaseColor[][] CellColors;
            if (bw) 
            {
                CellColors = GetDefaultCellColors(list.Count, new iTextSharp.text.BaseColor(System.Drawing.Color.Black), new iTextSharp.text.BaseColor(System.Drawing.Color.White), borderColor, borderColor, borderColor, borderColor);
            }
            else
            {
                CellColors = GetDefaultCellColors(list.Count, new iTextSharp.text.BaseColor(System.Drawing.Color.White), new iTextSharp.text.BaseColor(System.Drawing.Color.Red), borderColor, borderColor, borderColor, borderColor);
            }
            // Cell 9 is the ABS (R-L) title, directly under Difference in column 6. With its top
            // border off and Difference's bottom border removed by the loop below, the two read as
            // one heading.
            CellProperties[9][(int)CellProp.bwt] = 0f;
            CellColors[2][(int)CellColr.fg] = borderColor;
            i = 0;
            // Only the last seven cells, the final row, keep a bottom border.
            while (i < list.Count - 7)
            {
                CellProperties[i][(int)CellProp.bwb] = 0f;
                i++;
            }
            CellProperties[0][(int)CellProp.span] = (CellProperties[1][(int)CellProp.span] = 3f);
            CellProperties[0][(int)CellProp.bwr] = (CellProperties[1][(int)CellProp.bwr] = 0f);
            if (!bw)
            {
                // In colour mode the left heading is blue, the right keeps the default red, and
                // Difference is black on light blue.
                CellColors[0][(int)CellColr.bg] = new iTextSharp.text.BaseColor(System.Drawing.Color.Blue);
                CellColors[2][(int)CellColr.bg] = new iTextSharp.text.BaseColor(System.Drawing.Color.LightBlue);
            }
            // Steps through each seven-cell row from the titles row on, and the first six cells of
            // each lose their right borders. In colour mode the left three cells are blue, the
            // right three keep the default red, and the difference cell is black on light blue.
            i = 3;
            while (i < list.Count)
            {
                CellProperties[i][(int)CellProp.bwr] = (CellProperties[i + 1][(int)CellProp.bwr] = (CellProperties[i + 2][(int)CellProp.bwr] = (CellProperties[i + 3][(int)CellProp.bwr] = (CellProperties[i + 4][(int)CellProp.bwr] = (CellProperties[i + 5][(int)CellProp.bwr] = 0f)))));
                if (!bw)
                {
                    CellColors[i][(int)CellColr.bg] = (CellColors[i + 1][(int)CellColr.bg] = (CellColors[i + 2][(int)CellColr.bg] = new iTextSharp.text.BaseColor(System.Drawing.Color.Blue)));
                    CellColors[i + 6][(int)CellColr.bg] = new iTextSharp.text.BaseColor(System.Drawing.Color.LightBlue);
                    CellColors[i + 6][(int)CellColr.fg] = borderColor;
                }
                i += 7;
            }
            float totalWidth = 0f;
            i = 0;
            while (i < widths.Length)
            {
                totalWidth += widths[i];
                i++;
            }
            // When the summed widths would run past the right page edge from x, the widths are
            // dropped. addTable then sizes the table itself and caps it at the space right of x.
            if (totalWidth > cb.PdfDocument.PageSize.Width - x)
            {
                widths = null;
            }
            return addTable(cb, x, y, 7, list, CellProperties, CellColors, widths, out totalWidth);
        }

        /// <summary>
        /// Draws the first-page notes at 9 points, one borderless cell per line and without a
        /// heading, in a single column locked to totalWidth so it lines up under the criteria table
        /// at the same x. Blank notes still produce one empty cell, which keeps a small height.
        /// </summary>
        private float putNotesTable(PdfContentByte cb, string notes, float y, float x, float totalWidth)
        {
            float fontSz = 9f;
            List<string> list = new List<string>();
            iTextSharp.text.BaseColor borderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Black);
            string[] lines = notes.Split(new char[]
            {
                '\n'
            });
            if (lines.Length != 0)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    string s = lines[i];
                    list.Add(s.Trim());
                }
            }
            float[][] CellProperties = GetDefaultCellProperties(list.Count, 0f, Element.ALIGN_LEFT, Element.ALIGN_MIDDLE, 0f, 1, iTextSharp.text.Font.NORMAL, fontSz);
            iTextSharp.text.BaseColor[][] CellColors = GetDefaultCellColors(list.Count, borderColor, new iTextSharp.text.BaseColor(System.Drawing.Color.White), borderColor, borderColor, borderColor, borderColor);
            return addTable2(cb, x, y, 1, list, CellProperties, CellColors, null, totalWidth);
        }

        /// <summary>
        /// Draws the three-column criteria table. A heading row puts a blank label over cData[0]
        /// and cData[1]. Fifteen labelled rows follow, whose left and right values come in pairs
        /// from data[2] to data[25]; the three wheel rows use wdata[0] to wdata[2] on the left and
        /// wdata[3] to wdata[5] on the right. It returns the height, puts the table width in
        /// totalWidth and the column widths in widths for putEvalPass. x 20 places it on the first
        /// page, while -1 centres it.
        /// </summary>
        private float putCriteriaTable(
            PdfContentByte cb,
            string[] data,
            string[] wdata,
            float y,
            float x,
            out float totalWidth,
            float fontSize,
            out float[] widths)
        {
            widths = new float[]
            {
                0f,
                0f,
                0f
            };
            List<string> list = new List<string>();
            iTextSharp.text.BaseColor borderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Black);
            int cell = 0;
            // The blank label cell is measured as a space, which gives the label column its
            // starting width.
            list.Add(" ");
            widths[0] = gWidth(fontSize, 0f, list[cell++]);
            list.Add(data[0]);
            widths[1] = gWidth(fontSize, 0f, list[cell++]);
            list.Add(data[1]);
            widths[2] = gWidth(fontSize, 0f, list[cell++]);
            list.Add("Date Tested:");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[2]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(data[3]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Passes Per Minute:");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[4]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(data[5]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Water Temperature:");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[6]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(data[7]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Wheel Diameter (mm):");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(wdata[0]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(wdata[3]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Wheel Width (mm):");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(wdata[1]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(wdata[4]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Wheel Weight (lbs):");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(wdata[2]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(wdata[5]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Rut Depth Limit (mm):");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[8]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(data[9]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Target Passes to Failure:");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[10]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(data[11]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Final Rut Depth:");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[12]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(data[13]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Total Passes:");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[14]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(data[15]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Passes to Failure:");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[16]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(data[17]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Rut Depth Pass/Fail:");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[18]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(data[19]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Creep Slope:");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[20]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(data[21]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Stripping Slope:");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[22]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(data[23]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            list.Add("Stripping Inflection Point:");
            widths[0] = gWidth(fontSize, widths[0], list[cell++]);
            list.Add(data[24]);
            widths[1] = gWidth(fontSize, widths[1], list[cell++]);
            list.Add(data[25]);
            widths[2] = gWidth(fontSize, widths[2], list[cell++]);
            float[][] CellProperties = GetDefaultCellProperties(list.Count, 0.5f, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, 0f, 1, iTextSharp.text.Font.NORMAL, fontSize);
            iTextSharp.text.BaseColor[][] CellColors;
            if (bw)
            {
                CellColors = GetDefaultCellColors(list.Count, new iTextSharp.text.BaseColor(System.Drawing.Color.Black), new iTextSharp.text.BaseColor(System.Drawing.Color.White), borderColor, borderColor, borderColor, borderColor);
            }
            else
            {
                CellColors = GetDefaultCellColors(list.Count, new iTextSharp.text.BaseColor(System.Drawing.Color.White), new iTextSharp.text.BaseColor(System.Drawing.Color.LightBlue), borderColor, borderColor, borderColor, borderColor);
            }
            // The label column gives back 5 of the 12 points that gWidth added as a gap.
            widths[0] -= 5f;
            cell = 0;
            // Cells before the last row drop their bottom border; the last three close the table.
            while (cell < list.Count - 3)
            {
                CellProperties[cell][(int)CellProp.bwb] = 0f;
                cell++;
            }
            cell = 0;
            // For each row, the label and left value lose their right borders and the label is
            // right-aligned with 4 points of padding. In colour mode the label gets black text on
            // the light blue default.
            while (cell < list.Count)
            {
                CellProperties[cell][(int)CellProp.bwr] = (CellProperties[cell + 1][(int)CellProp.bwr] = 0f);
                CellProperties[cell][(int)CellProp.ha] = 2f;
                CellProperties[cell][(int)CellProp.pr] = 4f;
                if (!bw)
                {
                    CellColors[cell][(int)CellColr.fg] = borderColor;
                    // In colour mode, the value cells take white text on a blue (left) or red
                    // (right) fill, as in the evaluation table.
                    CellColors[cell + 1][(int)CellColr.fg] = new iTextSharp.text.BaseColor(System.Drawing.Color.White);
                    CellColors[cell + 2][(int)CellColr.fg] = new iTextSharp.text.BaseColor(System.Drawing.Color.White);
                    CellColors[cell + 1][(int)CellColr.bg] = new iTextSharp.text.BaseColor(System.Drawing.Color.Blue);
                    CellColors[cell + 2][(int)CellColr.bg] = new iTextSharp.text.BaseColor(System.Drawing.Color.Red);
                }
                cell += 3;
            }
            return addTable(cb, x, y, 3, list, CellProperties, CellColors, widths, out totalWidth);
        }

        /// <summary>
        /// Gets the total width of a table.
        /// </summary>
        /// <param name="numCol">The number of columns.</param>
        /// <param name="ls">The list of strings.</param>
        /// <param name="CellProperties">An array of cell properties.</param>
        /// <param name="CellColors">An array of cell colors.</param>
        /// <param name="widths">The widths of the columns. </param>
        /// <returns>The total width.</returns>
        private float getTableWidth(
            int numCol,
            List<string> ls,
            float[][] CellProperties,
            iTextSharp.text.BaseColor[][] CellColors,
            float[] widths)
        {
            float maxLen = getMaxLen(ls, CellProperties);
            // Builds a table with the same cells as addTable but never writes it. The result is
            // just the TotalWidth assigned here: the sum of widths, or the widest text times the
            // cell count when widths is null.
            PdfPTable pdfPTable = new PdfPTable(numCol);
            if (widths != null)
            {
                pdfPTable.SetWidths(widths);
                float total = 0f;
                foreach (float width in widths)
                {
                    total += width;
                }
                pdfPTable.TotalWidth = total;
            }
            else
            {
                pdfPTable.TotalWidth = maxLen * ls.Count;
            }
            if (widths != null)
            {
                pdfPTable.SetWidths(widths);
            }
            pdfPTable.LockedWidth = false;
            for (int j = 0; j < ls.Count; j++)
            {
                pdfPTable.AddCell(GetTableCell(ls[j], CellProperties[j], CellColors[j]));
            }
            return pdfPTable.TotalWidth;
        }

        /// <summary>
        /// Draws the first-page project line as one row of eight columns, with four bold,
        /// right-aligned labels each followed by an underlined value. The font starts at
        /// WantedFontSize and drops 0.1 point per try until the table fits the page width. The
        /// sizes and styles of the final try are the ones drawn, centred.
        /// </summary>
        private float putProjTable(
            PdfContentByte cb,
            string[] userData,
            float y,
            float WantedFontSize)
        {
            float[] widths;
            // The extra 0.1 is taken off at the top of the loop, so the first try uses
            // WantedFontSize itself.
            float fontSize = WantedFontSize + 0.1f;
            float tableWidth;
            float[][] CellProperties;
           
            List<string> list = new List<string>();
            iTextSharp.text.BaseColor[][] CellColors;

            iTextSharp.text.BaseColor borderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Black);
            list.Add("Project:");
            list.Add(userData[0]);
            list.Add("Mix:");
            list.Add(userData[2]);
            list.Add("Date Sampled:");
            list.Add(userData[3]);
            list.Add("Technician:");
            list.Add(userData[1]);
            float result;
            do
            {
                fontSize -= 0.1f;
                // Cells default to underlined text (Font.UNDERLINE); the label cells below switch
                // to style 1, bold, with right alignment and 5 points of right padding.
                CellProperties = GetDefaultCellProperties(8, 0f, Element.ALIGN_LEFT, Element.ALIGN_MIDDLE, 0f, 1, iTextSharp.text.Font.UNDERLINE, fontSize);
                CellColors = GetDefaultCellColors(8, borderColor, new iTextSharp.text.BaseColor(System.Drawing.Color.White), borderColor, borderColor, borderColor, borderColor);
                CellProperties[0][(int)CellProp.style] = 1f;
                CellProperties[0][(int)CellProp.ha] = 2f;
                CellProperties[0][(int)CellProp.pr] = 5f;
                CellProperties[2][(int)CellProp.style] = 1f;
                CellProperties[2][(int)CellProp.ha] = 2f;
                CellProperties[2][(int)CellProp.pr] = 5f;
                CellProperties[4][(int)CellProp.style] = 1f;
                CellProperties[4][(int)CellProp.ha] = 2f;
                CellProperties[4][(int)CellProp.pr] = 5f;
                CellProperties[6][(int)CellProp.style] = 1f;
                CellProperties[6][(int)CellProp.ha] = 2f;
                CellProperties[6][(int)CellProp.pr] = 5f;
                // Every cell is its own column, measured at the current font size; the
                // even-indexed label columns then lose 5 points.
                widths = findWidths(list.ToArray(), fontSize);
                for (int i = 0; i < widths.Length; i += 2)
                {
                    widths[i] -= 5f;
                }
                // Example: if the row measures 640 points at 10 points on A4's width of 595, the
                // next tries use 9.9, 9.8 and so on, until the row is no wider than 595.
                tableWidth = getTableWidth(8, list, CellProperties, CellColors, widths);
            }
            while (tableWidth > cb.PdfDocument.PageSize.Width);
            return addTable(cb, -1f, y, 8, list, CellProperties, CellColors, widths, out result);
        }

        /// <summary>
        /// Lays out the same four label and value pairs as two rows of four columns, Project and
        /// Mix, then Date Sampled and Technician. Each column is as wide as the wider of its two
        /// cells, and the same shrink-to-fit loop as putProjTable applies.
        /// </summary>
        private float putProjTable2(PdfContentByte cb, string[] userData, float y, float WantedFontSize)
        {
            float[] widths = new float[4];
            float fontSize = WantedFontSize + 0.1f;
            float tableWidth;
            float[][] CellProperties;
            List<string> list = new List<string>();
            iTextSharp.text.BaseColor[][] CellColors;
            iTextSharp.text.BaseColor borderColor = new iTextSharp.text.BaseColor(System.Drawing.Color.Black);
            list.Add("Project:");
            list.Add(userData[0]);
            list.Add("Mix:");
            list.Add(userData[2]);
            list.Add("Date Sampled:");
            list.Add(userData[3]);
            list.Add("Technician:");
            list.Add(userData[1]);
            float result;
            do
            {
                fontSize -= 0.1f;
                // Column 0 holds list[0] and list[4], column 1 holds list[1] and list[5], and so
                // on, because cells fill the four-column rows left to right.
                widths[0] = gWidth(fontSize, 0f, list[0]);
                widths[0] = gWidth(fontSize, widths[0], list[4]);
                widths[1] = gWidth(fontSize, 0f, list[1]);
                widths[1] = gWidth(fontSize, widths[1], list[5]);
                widths[2] = gWidth(fontSize, 0f, list[2]);
                widths[2] = gWidth(fontSize, widths[2], list[6]);
                widths[3] = gWidth(fontSize, 0f, list[3]);
                widths[3] = gWidth(fontSize, widths[3], list[7]);
                CellProperties = GetDefaultCellProperties(8, 0f, Element.ALIGN_LEFT, Element.ALIGN_MIDDLE, 0f, 1, iTextSharp.text.Font.UNDERLINE, fontSize);
                CellColors = GetDefaultCellColors(8, borderColor, new iTextSharp.text.BaseColor(System.Drawing.Color.White), borderColor, borderColor, borderColor, borderColor);
                CellProperties[0][(int)CellProp.style] = 1f;
                CellProperties[0][(int)CellProp.ha] = 2f;
                CellProperties[0][(int)CellProp.pr] = 5f;
                CellProperties[2][(int)CellProp.style] = 1f;
                CellProperties[2][(int)CellProp.ha] = 2f;
                CellProperties[2][(int)CellProp.pr] = 5f;
                CellProperties[4][(int)CellProp.style] = 1f;
                CellProperties[4][(int)CellProp.ha] = 2f;
                CellProperties[4][(int)CellProp.pr] = 5f;
                CellProperties[6][(int)CellProp.style] = 1f;
                CellProperties[6][(int)CellProp.ha] = 2f;
                CellProperties[6][(int)CellProp.pr] = 5f;
                for (int i = 0; i < widths.Length; i += 2)
                {
                    widths[i] -= 5f;
                }
                tableWidth = getTableWidth(4, list, CellProperties, CellColors, widths);
            }
            while (tableWidth > cb.PdfDocument.PageSize.Width);
            return addTable(cb, -1f, y, 4, list, CellProperties, CellColors, widths, out result);
        }

        /// <summary>
        /// The three points carry ColumnText's arguments: pf[0] is the lower-left corner, pf[1] the
        /// upper-right, pf[2].X the leading and pf[2].Y the alignment. Go writes the phrase onto cb
        /// at once.
        /// </summary>
        private void SetSimpleColumn(PdfContentByte cb, System.Drawing.PointF[] pf, Phrase p)
        {
            ColumnText columnText = new ColumnText(cb);
            columnText.SetSimpleColumn(p, pf[0].X, pf[0].Y, pf[1].X, pf[1].Y, pf[2].X, (int)pf[2].Y);
            columnText.Go();
        }

        /// <summary>
        /// Returns the width in points of s in the given font at fontSize. Null or empty text is
        /// measured as one space, so the Phrase has a chunk to read and a blank cell still gets a
        /// positive width.
        /// </summary>
        private float getStrLen(float fontSize, string s)
        {
            if (s == null || s.Length < 1) { s = " "; }
            Phrase phrase = new Phrase(s, FontFactory.GetFont("C:\\WINDOWS\\Fonts\\micross.ttf", fontSize, 0, iTextSharp.text.BaseColor.Black));
            return phrase.Chunks[0].GetWidthPoint();
        }

        /// <summary>
        /// Calculates the maximum string length of the array of strings. 
        /// Each has a font size specified in CellProperties[fntSz].
        /// </summary>
        /// <param name="ls">List of strings.</param>
        /// <param name="CellProperties">Cell properties to use for font size.</param>
        /// <returns>The maximum length.</returns>
        private float getMaxLen(List<string> ls, float[][] CellProperties)
        {
            float len = 0.0f;
            // An empty list gives 0; otherwise each cell is measured at its own font size.
            if (ls.Count > 0)
            {
                len = getStrLen(CellProperties[0][(int)CellProp.fntSz], ls[0]);
                float newlen;
                for (int i = 1; i < ls.Count; i++)
                {
                    newlen = getStrLen(CellProperties[i][(int)CellProp.fntSz], ls[i]);
                    if (newlen > len)
                    {
                        len = newlen;
                    }
                }
            }
            return len;
        }

        /// <summary>
        /// Creates a cell
        /// </summary>
        /// <param name="txt">The string to display in the cell.</param>
        /// <param name="CellProperties">Properties of the cell.</param>
        /// <param name="CellColors">Colors of the cell.</param>
        /// <returns>A PdfPCell</returns>
        private PdfPCell GetTableCell(string txt, float[] CellProperties, iTextSharp.text.BaseColor[] CellColors)
        {
            iTextSharp.text.Font font = FontFactory.GetFont("C:\\WINDOWS\\Fonts\\micross.ttf", 
                CellProperties[(int)CellProp.fntSz],
                (int)CellProperties[(int)CellProp.style],
                CellColors[(int)CellColr.fg]);
            PdfPCell pdfPCell = new PdfPCell(new Phrase(txt, font));
            // UseVariableBorders lets each side of the cell keep its own width and colour from the
            // two arrays.
            pdfPCell.UseVariableBorders = true;
            pdfPCell.BorderColorLeft = CellColors[(int)CellColr.bl];
            pdfPCell.BorderColorRight = CellColors[(int)CellColr.br];
            pdfPCell.BorderColorTop = CellColors[(int)CellColr.bt];
            pdfPCell.BorderColorBottom = CellColors[(int)CellColr.bb];
            pdfPCell.BackgroundColor = CellColors[(int)CellColr.bg];
            pdfPCell.BorderWidthLeft = CellProperties[(int)CellProp.bwl];
            pdfPCell.BorderWidthRight = CellProperties[(int)CellProp.bwr];
            pdfPCell.BorderWidthTop = CellProperties[(int)CellProp.bwt];
            pdfPCell.BorderWidthBottom = CellProperties[(int)CellProp.bwb];
            pdfPCell.HorizontalAlignment = (int)CellProperties[(int)CellProp.ha];
            pdfPCell.VerticalAlignment = (int)CellProperties[(int)CellProp.va];
            // Alignment, span and style were stored as floats and are cast back to int here.
            pdfPCell.Colspan = (int)CellProperties[(int)CellProp.span];
            pdfPCell.PaddingRight = CellProperties[(int)CellProp.pr];
            pdfPCell.PaddingBottom = CellProperties[(int)CellProp.pb];
            pdfPCell.PaddingLeft = CellProperties[(int)CellProp.pl];
            pdfPCell.PaddingTop = CellProperties[(int)CellProp.pt];
            return pdfPCell;
        }

        /// <summary>
        /// Adds a table of data.
        /// </summary>
        /// <param name="cb">The PDF container</param>
        /// <param name="x">The x coordinate, -1 to maintain page proportions</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="numCol">The number of columns.</param>
        /// <param name="ls">The list of strings to display.</param>
        /// <param name="CellProperties">The properities of each cell.</param>
        /// <param name="CellColors">The colors of each cell.</param>
        /// <param name="widths">The widths of each cell. NULL to determine in function.</param>
        /// <param name="totalWidth">The total width determined for the table.</param>
        /// <returns>The height of the table.</returns>
        private float addTable(
            PdfContentByte cb,
            float x,
            float y,
            int numCol,
            List<string> ls,
            float[][] CellProperties,
            iTextSharp.text.BaseColor[][] CellColors,
            float[] widths,
            out float totalWidth)
        {
            // maxLen matters only when widths is null.
            float maxLen = getMaxLen(ls, CellProperties);
            PdfPTable pdfPTable = new PdfPTable(numCol);
            if (widths != null)
            {
                // SetWidths gives the columns relative proportions. Assigning their sum as
                // TotalWidth makes those proportions the actual widths in points, and scaling
                // TotalWidth down below keeps the same proportions.
                pdfPTable.SetWidths(widths);
                float total = 0f;
                foreach (float width in widths)
                {
                    total += width;
                }
                pdfPTable.TotalWidth = total;
            }
            else
            {
                // Without widths, every column is sized as though it were as wide as the widest
                // text.
                pdfPTable.TotalWidth = maxLen * numCol;
            }
            if (widths != null)
            {
                pdfPTable.SetWidths(widths);
            }
            // A table placed at x is capped at the space right of x, a centred one at the page
            // width.
            if (pdfPTable.TotalWidth > cb.PdfDocument.PageSize.Width - Math.Max(x, 0f))
            {
                // Example: a table placed at x 270 on A4 can be at most 325 points wide.
                pdfPTable.TotalWidth = cb.PdfDocument.PageSize.Width - Math.Max(x, 0f);
            }
            pdfPTable.LockedWidth = false;
            for (int j = 0; j < ls.Count; j++)
            {
                pdfPTable.AddCell(GetTableCell(ls[j], CellProperties[j], CellColors[j]));
            }
            if (x < 0f)
            {
                // Centring example: a 400-point table on a 595-point page starts at 97.5.
                x = (cb.PdfDocument.PageSize.Width - pdfPTable.TotalWidth) / 2f;
            }
            // WriteSelectedRows takes (x, y) as the top-left corner and draws all rows, 0 to -1,
            // directly on cb, outside the page flow.
            pdfPTable.WriteSelectedRows(0, -1, x, y, cb);
            totalWidth = pdfPTable.TotalWidth;
            // Callers subtract this height from their running y.
            return pdfPTable.TotalHeight;
        }

        /// <summary>
        /// Creates a table of cells.
        /// </summary>
        /// <param name="cb">The PDF container.</param>
        /// <param name="x">The x coordinate of the upper left corner of the table.</param>
        /// <param name="y">The y coordinate of the upper left corner of the table.</param>
        /// <param name="numCol">The number of columns in the table.</param>
        /// <param name="ls">The list of text to add as cells.</param>
        /// <param name="CellProperties">An array of properties for each cell.</param>
        /// <param name="CellColors">An array of colors for each cell.</param>
        /// <param name="widths">An array of widths for each column (not used).</param>
        /// <param name="totalWidth">The total width of the table.</param>
        /// <returns>Returns the total height of the table.</returns>
        private float addTable2(
            PdfContentByte cb,
            float x,
            float y,
            int numCol,
            List<string> ls,
            float[][] CellProperties,
            iTextSharp.text.BaseColor[][] CellColors,
            float[] widths,
            float totalWidth)
        {
            getMaxLen(ls, CellProperties);
            PdfPTable pdfPTable = new PdfPTable(numCol);
            // The width is set by totalWidth alone and locked, so the text lengths do not change
            // it.
            pdfPTable.TotalWidth = totalWidth;
            pdfPTable.LockedWidth = true;
            for (int i = 0; i < ls.Count; i++)
            {
                pdfPTable.AddCell(GetTableCell(ls[i], CellProperties[i], CellColors[i]));
            }
            pdfPTable.WriteSelectedRows(0, -1, x, y, cb);
            totalWidth = pdfPTable.TotalWidth;
            return pdfPTable.TotalHeight;
        }

        /// <summary>
        /// Draws Logo.bmp from the report folder across the top of the page, stretched to the full
        /// page width and 80 pixels high, with its lower edge at y. When the file is missing,
        /// including when no folder path could be found and path stays empty, nothing is drawn.
        /// </summary>
        private void putLogo(PdfContentByte cb, float y)
        {
            string path = "";
            if (CheckBrimeToFolder(out path))
            {
                path = Path.Combine(path, "Logo.bmp");
            }
            MemoryStream memoryStream = new MemoryStream();
            Bitmap bitmap = null;

            if (File.Exists(path))
            {
                // The bitmap is copied out of the image, which needs its stream for as long as it
                // lives, so it stays usable once the file is closed.
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                using (System.Drawing.Image logo = Bitmap.FromStream(fileStream))
                {
                    bitmap = new Bitmap(logo);
                    fileStream.Dispose();
                }
            }
            if (bitmap != null)
            {
                // ResizeImage does not keep the aspect ratio, so the logo is stretched to fill the
                // band.
                Bitmap resized = ResizeImage(bitmap, (int)cb.PdfDocument.PageSize.Width, 80);
                // Saved as JPEG into memory so Image.GetInstance can read it from bytes.
                resized.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(memoryStream.ToArray());
                // x 0 puts the logo flush with the left page edge, since the absolute position
                // ignores the document margins.
                image.SetAbsolutePosition(0f, y);
                cb.PdfDocument.Add(image);
                resized.Dispose();
                bitmap.Dispose();
            }
        }
        
        /// <summary>
        /// Writes one line of text centred horizontally on the page at height lly, with offset
        /// shifting it to the right. Empty text becomes a space so the phrase has a chunk to
        /// measure. Example: a 200-point-wide title on a 595-point page starts at 197.5.
        /// </summary>
        private void CenterTextBold(
            PdfContentByte cb,
            float fontSize,
            iTextSharp.text.BaseColor bc,
            string txt,
            float lly,
            float offset,
            int style)
        {
            PointF[] points = new PointF[3];
            if (txt.Length < 1)
            {
                txt = " ";
            }
            Phrase phrase = new Phrase(txt, FontFactory.GetFont("C:\\WINDOWS\\Fonts\\micross.ttf", fontSize, style, bc));
            // The column's left edge is the centred start point, so the text begins there rather
            // than being centred inside the column.
            points[0] = new PointF((cb.PdfDocument.PageSize.Width - phrase.Chunks[0].GetWidthPoint()) / 2f + offset, lly);
            points[1] = new PointF(cb.PdfDocument.PageSize.Width, points[0].X + 1f);
            points[2] = new PointF(0f, 0f);
            SetSimpleColumn(cb, points, phrase);
        }

        /// <summary>
        /// Writes one line of text with its left edge at llx plus offset and at height lly. The
        /// column is made twice the measured text width, leaving the line room to fit without
        /// wrapping.
        /// </summary>
        private void AddText(
            PdfContentByte cb,
            float fontSize,
            iTextSharp.text.BaseColor bc,
            string txt,
            float llx,
            float lly,
            float offset,
            int style)
        {
            PointF[] points = new PointF[3];
            if (txt.Length < 1)
            {
                txt = " ";
            }
            Phrase phrase = new Phrase(txt, FontFactory.GetFont("C:\\WINDOWS\\Fonts\\micross.ttf", fontSize, style, bc));
            points[0] = new PointF(llx + offset, lly);
            points[1] = new PointF(llx + offset + phrase.Chunks[0].GetWidthPoint() * 2f, points[0].Y + 1f);
            points[2] = new PointF(0f, 0f);
            SetSimpleColumn(cb, points, phrase);
        }

        /// <summary>
        /// Returns a new bitmap of exactly width by height, with bm drawn stretched into it
        /// regardless of the source's aspect ratio; the caller disposes the result. For example,
        /// putLogo turns any logo into a 595 by 80 pixel band on A4.
        /// </summary>
        public Bitmap ResizeImage(Bitmap bm, int width, int height)
        {
            System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(0, 0, width, height);
            Bitmap bitmap = new Bitmap(width, height);
            // libgdiplus reads a BMP's resolution as 0, which SetResolution refuses.
            if (bm.HorizontalResolution > 0 && bm.VerticalResolution > 0)
                bitmap.SetResolution(bm.HorizontalResolution, bm.VerticalResolution);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // SourceCopy replaces destination pixels instead of blending, and the high-quality
                // settings choose bicubic sampling for the scaling.
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                using (System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes())
                {
                    // TileFlipXY mirrors the source at its edges for sampling, which avoids the
                    // faint border that high-quality scaling can otherwise draw along the image
                    // edges.
                    imageAttributes.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(bm, destRect, 0, 0, bm.Width, bm.Height, GraphicsUnit.Pixel, imageAttributes);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Colors of the table cell.
        /// </summary>
        private enum CellColr : int
        {
            /// <summary>
            /// fg is the text colour and bg the cell fill.
            /// </summary>
            fg = 0,
            bg = 1,
            /// <summary>
            /// bl to bb are the left, right, top and bottom border colours.
            /// </summary>
            bl = 2,
            br = 3,
            bt = 4,
            bb = 5,
            /// <summary>
            /// end is the slot count and sets the length of each colour row.
            /// </summary>
            end = 6,
        }

        /// <summary>
        /// Properties of the table cell.
        /// </summary>
        private enum CellProp : int
        {
            /// <summary>
            /// va and ha hold iTextSharp Element alignment constants, such as 2 for right.
            /// </summary>
            va = 0,
            ha = 1,
            /// <summary>
            /// bwl to bwb are border widths in points for the left, right, top and bottom sides.
            /// </summary>
            bwl = 2,
            bwr = 3,
            bwt = 4,
            bwb = 5,
            /// <summary>
            /// pr to pb are padding in points on the right, left, top and bottom.
            /// </summary>
            pr = 6,
            pl = 7,
            pt = 8,
            pb = 9,
            /// <summary>
            /// span is the column span, style holds iTextSharp font style flags (0 normal, 1 bold,
            /// 4 underline), and fntSz is the font size.
            /// </summary>
            span = 10,
            style = 11,
            fntSz = 12,
            /// <summary>
            /// end is the slot count; GetDefaultCellProperties creates rows of exactly 13 values to
            /// match.
            /// </summary>
            end = 13,
        }

    }

}
