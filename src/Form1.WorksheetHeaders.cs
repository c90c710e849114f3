/*
 * Reads a worksheet's header row and first data row to fill the form's project, mix, technician
 * and notes fields, and returns the column indexes of the PASSNUM, TEMP, L1, R1 and A1 series.
 * Before parsing it resets the form to a two-sided project, with left at index 0 and right at
 * index 1, and Celsius units on both sides. ws must already hold the worksheet, because the loop
 * reads its cells directly. AddColumns then builds matching columns in dataGridView2 and
 * dataGridView3 through GetColumn: PASS, RUT, one column per measurement offset, TEMPERATURE, Max
 * and Average.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data.OleDb;

namespace AlneRel
{
    public partial class Form1 : Form
    {
        #region PASSNUM parser
        //Used to align the stringIndex that holds the position of the PassNum value in raw data.
        void ParseHeaders(out int r1, out int l1, out int a1, out int pn, out int t)
        {
            string header = "";
            string data = "";
            int column = 0;

            // Every index output starts at -1, so a caller can tell that a header such as PASSNUM,
            // TEMP, L1, R1 or A1 never appeared in the header row.
            r1 = l1 = a1 = pn = t = -1;


            ClearAll();
            TxBxInvisLeft(true);
            TxBxInvisRight(true);
            // The two-entry project is set up before the grid headers below, which read pd.td[0]
            // and pd.td[1].
            pd = new PROJECT_DATA(2);
            pd.left = 0;
            pd.right = 1;
            pd.td[pd.right].tempUnits = pd.td[pd.left].tempUnits = "°C";

            dataGridView1.Columns["colPassL"].HeaderText = "Left Pass";
            dataGridView1.Columns["colPassR"].HeaderText = "Right Pass";
            dataGridView1.Columns["colRutDepthL"].HeaderText = "Left Rut Depth";
            dataGridView1.Columns["colRutDepthR"].HeaderText = "Right Rut Depth";
            dataGridView1.Columns["colAdjRutDepthL"].HeaderText = "Left Increasing Rut Depth";
            dataGridView1.Columns["colAdjRutDepthR"].HeaderText = "Right Increasing Rut Depth";
            // The units come from the "°C" just assigned to both sides, so the header reads "Left
            // Temp.°C".
            dataGridView1.Columns["colTempL"].HeaderText = "Left Temp." + pd.td[0].tempUnits;
            dataGridView1.Columns["colTempR"].HeaderText = "Right Temp." + pd.td[1].tempUnits;

            lblLeftBack.Text = "Left-Back";
            lblRightBack.Text = "Right-Front";
            lblLeftFront.Text = "Left-Front";
            lblRightFront.Text = "Right-Back";
            lblLeft.Text = "Left";
            lblRight.Text = "Right";
            // Both labels show the same file name because one worksheet supplies both sides.
            lblFileNameL.Text = "Left: " + openFileDialog1.SafeFileName;
            lblFileNameR.Text = "Right: " + openFileDialog1.SafeFileName;
            // Ties each side's data to its own rut limit text box.
            pd.td[0].tb = txBxRutLimitL;
            pd.td[1].tb = txBxRutLimitR;

            // These two boxes are emptied because the header cases below only append to them or
            // test them for emptiness.
            txBxMix.Text = "";
            txBxProjName.Text = "";
            // Row 1 holds the header names and row 2 the first data values, and the scan moves
            // across columns starting at 1.
            for (column = 1; column < ws.Columns.Count; column++)
            {
                try
                {
                    // A blank header cell makes ToString throw, which ends the scan, so only the
                    // unbroken run of headers from column 1 is read.
                    header = ws.Cells[1, column].Value.ToString();
                }
                catch
                {
                    break;
                }

                try
                {
                    // A blank data cell becomes an empty string instead of ending the scan.
                    data = ws.Cells[2, column].Value.ToString();
                }
                catch
                {
                    data = "";
                }

                // Matching ignores case and skips unknown headers. A repeated header appends its
                // text again, or overwrites the index so the last matching column wins.
                switch (header.ToUpper())
                {
                    case "TESTNUM":
                        TxBxCustNotes.Text += "Test Number:" + data + "  ";
                        break;
                    case "PROJECT":
                        txBxProjName.Text += data;
                        break;
                    case "PROJECTNUM":
                        txBxProjName.Text += " (" + data + ") ";
                        break;
                    case "JOBNUM":
                        TxBxCustNotes.Text += "Job Number:" + data + "  ";
                        break;
                    case "LABNUM":
                        TxBxCustNotes.Text += "Lab Number:" + data + "  ";
                        break;
                    case "ENGINEER":
                        // ENGINEER and SUBMITTEDBY share this box and are joined by a backslash in
                        // the order they appear, for example "A\B".
                        if (txBxTechnician.Text == "")
                            txBxTechnician.Text = data;
                        else
                            txBxTechnician.Text += "\\" + data;
                        break;
                    case "ASPHALTGRADE":
                        // ASPHALTGRADE and MIXTYPE build one mix string in column order, for
                        // example "PG64-22 Type:SP", or "Type:SP PG64-22" if the mix type comes
                        // first.
                        if (txBxMix.Text == "")
                            txBxMix.Text = data;
                        else
                            txBxMix.Text += " " + data;
                        break;
                    case "MIXTYPE":
                        if(txBxMix.Text == "")
                            txBxMix.Text = "Type:"+data;
                        else
                             txBxMix.Text += " Type:" + data;
                        break;
                    case "PITSOURCE":
                        TxBxCustNotes.Text += "Pit Source:" + data + "  ";
                        break;
                    case "SUBMITTEDBY":
                        if (txBxTechnician.Text == "")
                            txBxTechnician.Text = data;
                        else
                            txBxTechnician.Text += "\\" + data;
                        break;
                    case "SPEEDSET":
                        TxBxCustNotes.Text += "\r\nSpeed Set:" + data + "  ";
                        break;
                    case "TEMPSET":
                        TxBxCustNotes.Text += "Temp Set:" + data + "  ";
                        break;
                    case "MAXDEPTH":
                        // An empty max depth becomes "0", so both rut limit boxes and the notes
                        // still get a value.
                        if (data == "")
                        {
                            data = "0";
                        }
                        txBxRutLimitL.Text = txBxRutLimitR.Text = data;
                        TxBxCustNotes.Text += "Max Depth:" + data + "  ";
                        break;
                    case "STEP1FREQ":
                        // The step pairs build one notes line, such as " Step Freq/Dur: 1=a/b
                        // 2=c/d". Each DUR case appends only "/" and its value, so the text reads
                        // correctly only when each FREQ column comes before its DUR column.
                        TxBxCustNotes.Text += "\r\n Step Freq/Dur: 1=" + data;
                        break;
                    case "STEP1DUR":
                        TxBxCustNotes.Text += "/" + data;
                        break;
                    case "STEP2FREQ":
                        TxBxCustNotes.Text += " 2=" + data;
                        break;
                    case "STEP2DUR":
                        TxBxCustNotes.Text += "/" + data;
                        break;
                    case "STEP3FREQ":
                        TxBxCustNotes.Text += " 3=" + data;
                        break;
                    case "STEP3DUR":
                        TxBxCustNotes.Text += "/" + data;
                        break;
                    case "STEP4FREQ":
                        TxBxCustNotes.Text += " 4=" + data;
                        break;
                    case "STEP4DUR":
                        TxBxCustNotes.Text += "/" + data;
                        break;
                    case "STEP5FREQ":
                        TxBxCustNotes.Text += " 5=" + data;
                        break;
                    case "STEP5DUR":
                        TxBxCustNotes.Text += "/" + data;
                        break;
                    case "MAXPASS":
                        txBxLeftTarget.Text = txBxRightTarget.Text = data;
                        break;
                    case "TESTDATE":
                        pd.td[0].dateTested = pd.td[1].dateTested = txBxDateSamp.Text = data;
                        break;
                    case "COMMENTS":
                        TxBxCustNotes.Text += "\r\n" + data;
                        break;
                    case "PASSNUM":
                        // The index cases record only the column position. The series values are
                        // read elsewhere using these indexes.
                        pn = column;
                        break;
                    case "TEMP":
                        t = column;
                        // TEMP also copies the first data row's temperature to both sides and sets
                        // Celsius units again.
                        pd.td[0].temp = pd.td[1].temp = data;
                        pd.td[0].tempUnits = pd.td[1].tempUnits = "°C";
                        break;
                    case "L1":
                        l1 = column;
                        break;
                    case "R1":
                        r1 = column;
                        break;
                    case "A1":
                        a1 = column;
                        break;
                    default:
                        break;
                }
            }
        }//ws 

        #endregion


        #region Dynamic Columns

        /// <summary>
        /// Adds one text-box column with the same header, read-only flag and colour to both
        /// dataGridView2 and dataGridView3. The selection colour matches the background, so
        /// selected cells keep their colour and show black text. Any exception raised while
        /// building or adding the columns is caught and ignored.
        /// </summary>
        private void GetColumn(string name, bool readOnly, Color color)
        {
            //Create Column
            try
            {
                // create column 
                DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
                column.CellTemplate = new DataGridViewTextBoxCell();
                column.HeaderText = name;
                if (name.Contains('.'))
                {
                    // In dataGridView2, a name containing '.' becomes "I" plus the text before the
                    // first dot, so "40.0[mm]" becomes "I40". Other names are cut at the first
                    // '[', so "RUT[mm]" becomes "RUT".
                    column.Name = "I" + name.Split('.')[0];
                }
                else
                {
                    column.Name = name.Split('[')[0];
                }
                column.ReadOnly = readOnly;
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                column.DefaultCellStyle.SelectionBackColor = column.DefaultCellStyle.BackColor = color;
                column.DefaultCellStyle.SelectionForeColor = Color.Black;

                //add columns to DGV
                dataGridView2.RowTemplate.Cells.Add(column.CellTemplate);
                dataGridView2.Columns.Add(column);

                // create column 
                DataGridViewTextBoxColumn column1 = new DataGridViewTextBoxColumn();
                column1.CellTemplate = new DataGridViewTextBoxCell();
                column1.HeaderText = name;
                // dataGridView3 keeps the full header text as the column name, for example
                // "40.0[mm]".
                column1.Name = name;
                column1.ReadOnly = readOnly;
                column1.SortMode = DataGridViewColumnSortMode.NotSortable;
                column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                column1.DefaultCellStyle.SelectionBackColor = column1.DefaultCellStyle.BackColor = color;
                column1.DefaultCellStyle.SelectionForeColor = Color.Black;

                //add columns to DGV
                dataGridView3.RowTemplate.Cells.Add(column1.CellTemplate);
                dataGridView3.Columns.Add(column1);
            }
            catch (Exception)
            {
            }
        }//END : GetColumn

        /// <summary>
        /// Adds columns in a fixed order: PASS, RUT, the measurement offsets, TEMPERATURE, Max and
        /// Average. Each grid therefore gets numMeasurements plus five columns, provided none fail.
        /// </summary>
        private void AddColumns(int numMeasurements)
        {
            Color color = Color.Wheat;
            //PASS
            GetColumn("PASS", true, Color.Wheat);

            //RUT
            GetColumn("RUT[mm]", true, Color.Wheat);

            //Measurements
            for (int iter = 0; iter < numMeasurements; iter++)
            {
                // Integer division picks the middle measurement to shade light blue. With 5
                // measurements that is iter 2 ("65.0[mm]"), with 4 it is also iter 2, and with 0
                // no measurement columns are added.
                if (iter == numMeasurements / 2)
                {
                    color = Color.LightBlue;
                }
                else
                {
                    color = Color.Wheat;
                }
                // Offsets start at 15 and step by 25, so iter 0 gives "15.0[mm]", iter 1 gives
                // "40.0[mm]" and iter 3 gives "90.0[mm]".
                GetColumn(((iter * 25) + 15).ToString() + ".0[mm]", true, color);
            }

            //TEMPERATURE
            GetColumn("TEMPERATURE[°C]", true, Color.Wheat);

            //Max
            GetColumn("Max", true, Color.LightPink);

            //Average
            GetColumn("Average", true, Color.Wheat);
        }//END : AddColumns
        #endregion
    }//END : Class: Form1
}//END: NameSpace
