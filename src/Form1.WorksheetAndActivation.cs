/*
 * Reads a measurement worksheet through Excel interop into left and right tables, and checks at
 * startup for an activation code tied to this machine and kept in the current user's registry.
 * ParseWorksheet resets the project data, gets the worksheet column numbers from ParseHeaders and
 * passes them to GetData, which rebuilds both grids. AddDataTable shows the row layout each side
 * uses. On load, GetID derives a four-hex-digit code from the Windows product ID and compares it
 * with the stored one, and writeIdRegistry saves an accepted code in the format readIdRegistry
 * splits.
 */
using System;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using SplashScreen;
using System.Drawing.Drawing2D;
using System.Data;
using Excel = Microsoft.Office.Interop.Excel;
using System.Globalization;
using System.Management;
using Microsoft.Win32;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace AlneRel
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Builds one left row in dt1 and one right row in dt2 for each worksheet row, starting at
        /// row 2 below the header. l1 and r1 are the first columns of the left and right blocks, pn
        /// and t are the columns read for index 0 and for thickness, and a1 is not read here.
        /// </summary>
        private void AddDataTable(int r1, int l1, int a1, int pn, int t, ref DataTable dt1, ref DataTable dt2)
        {
            // The distance between the two block starts is used as the width of each block.
            int columns = Math.Abs(r1 - l1);
            // With columns = 10 the layout is: 0 the pn value, 1 the negated centerline, 2..11 the
            // profile cells, 12 thickness, 13 maximum, 14 average, giving 15 entries.
            string[] datarow = new string[columns+5];
            int ncols;

            lblTopLog.Text = "Top = Left";
            lblBottomLog.Text = "Bottom = Right";

            for (int r = 2; r < ws.Rows.CurrentRegion.EntireRow.Count+1; r++)
            
             {

                try
                {
                    double max;
                    double value;
                    double sum;
                    System.Data.DataRow workRow = dt1.NewRow();

                    // An empty cell has a null Value, so this throws and ends the loop in the
                    // catch below.
                    datarow[0] = ws.Cells[r, pn].Value.ToString();

                    //change to a negative number, so that TKD text component can always
                    //use a + number.
                    datarow[1] = ws.Cells[r, columns / 2 + l1].Value.ToString();
                    // Left, Right - Convert to Centerlines
                    tryParseDouble(datarow[1], out value);
                    // Formatting with "0.00" rounds the negated value to two decimals.
                    datarow[1] = (value * -1).ToString("0.00");
                    sum = 0;
                    max = double.MinValue;

                    Excel.Range cs = ws.Cells[r, l1];
                    Excel.Range ce = ws.Cells[r, l1 + columns - 1];
                    // The Value of a multi-cell range comes back as a 1-based two-dimensional
                    // array, which is why indexing starts at vals[1, 1].
                    dynamic vals = ws.get_Range(cs, ce).Value;

                    //need the log file to still have one block, so
                    //the 0XX section has columns+thickness_columns cells
                    for (ncols = 1; ncols < columns + 1; ncols++)
                    {
                        // The same pass fills the row and keeps a running sum and maximum over the
                        // block.
                        datarow[ncols + 1] = vals[1, ncols].ToString("0.00");
                        tryParseDouble(datarow[ncols + 1], out value);
                        sum += value;
                        if (value > max) max = value;
                    }
                    // If columns is zero, this is 0 divided by 0 in double arithmetic, giving NaN
                    // rather than an exception.
                    sum=sum / columns;
                    // When the loop exits, ncols equals columns + 1, and this step moves it to
                    // columns + 2, the thickness slot.
                    ncols++;

                    // Thickness
                    datarow[ncols] = ws.Cells[r, t].Value.ToString();
                    tryParseDouble(datarow[ncols], out value);
                    datarow[ncols] = value.ToString("0.00");

                    // Max and Avg
                    datarow[++ncols] = max.ToString("0.00");
                    tryParseDouble(datarow[ncols], out value);
                    datarow[ncols++] = value.ToString("0.00");

                    datarow[ncols] = sum.ToString("0.00");
                    tryParseDouble(datarow[ncols], out value);
                    datarow[ncols] = value.ToString("0.00");

                    
                    //populate the left table
                    for (int i = 0; i < datarow.Length; i++)
                    {
                        // The table needs at least datarow.Length columns, or this indexer throws
                        // and the catch ends the loop.
                        workRow[i] = datarow[i];
                    }

                    // The left row is added before the right side is read, so a failure in the
                    // right half leaves dt1 one row longer than dt2.
                    dt1.Rows.Add(workRow);

                    workRow =dt2.NewRow();

                    //populate the right table

                    datarow[1] = ws.Cells[r, columns / 2 + r1].Value.ToString();

                    // Left, Right - Convert to Centerlines
                    tryParseDouble(datarow[1], out value);
                    datarow[1] = (value * -1).ToString("0.00");

                    cs = ws.Cells[r, r1];
                    ce = ws.Cells[r, r1 + columns - 1];
                    vals = ws.get_Range(cs, ce).Value;

                    sum = 0;
                    max = double.MinValue;
                    for (ncols = 1; ncols < columns + 1; ncols++)
                    {
                        datarow[ncols + 1] = vals[1, ncols].ToString("0.00");
                        tryParseDouble(datarow[ncols + 1], out value);
                        sum += value;
                        if (value > max) max = value;
                    }
                    sum = sum / columns;
                    ncols++;

                    // Thickness
                    datarow[ncols] = ws.Cells[r, t].Value.ToString();
                    tryParseDouble(datarow[ncols], out value);
                    datarow[ncols] = value.ToString("0.00");

                    // Max and Avg
                    datarow[++ncols] = max.ToString("0.00");
                    tryParseDouble(datarow[ncols], out value);
                    datarow[ncols++] = value.ToString("0.00");

                    datarow[ncols] = sum.ToString("0.00");
                    tryParseDouble(datarow[ncols], out value);
                    datarow[ncols] = value.ToString("0.00");

                    for (int i = 0; i < datarow.Length; i++)
                    {
                        workRow[i] = datarow[i];
                    }
                    dt2.Rows.Add(workRow);

                }
                catch (Exception ex)
                {
                    // The first row that throws ends reading, so any rows after a blank or
                    // unreadable row are not loaded.
                    break;
                }

            }//for r

            //make the columns NotSortable
            try
            {
                // NotSortable keeps the grids in worksheet row order, so clicking a header does
                // not reorder them.
                foreach (DataGridViewColumn dataColumn in dataGridView2.Columns)
                {
                    dataColumn.SortMode = DataGridViewColumnSortMode.NotSortable;

                }
    
                    foreach (DataGridViewColumn dataColumn in dataGridView3.Columns)
                    {
                        dataColumn.SortMode = DataGridViewColumnSortMode.NotSortable;

                    }
    
                dataGridView3.DataSource = dt2;

            }
            catch (Exception ex) { }
           
        }
        /// <summary>
        /// Clears every column and row-template cell from both grids before AddColumns rebuilds
        /// them for a block width of |l1 - r1|. Returns true unless one of the calls throws.
        /// </summary>
        private bool GetData(int r1, int l1, int a1, int pn, int t)
        {
            bool retVal = false;

            DataTable dt1 = new DataTable();
            DataTable dt2 = new DataTable();

            dataGridView2.RowTemplate.Cells.Clear();
            dataGridView3.RowTemplate.Cells.Clear();

            while (dataGridView2.Columns.Count > 0)
            {
                dataGridView2.Columns.RemoveAt(0);
            }
            while (dataGridView3.Columns.Count > 0)
            {
                dataGridView3.Columns.RemoveAt(0);
            }


            AddColumns(Math.Abs(l1 - r1));
            AddData( r1,  l1,  a1,  pn,  t);
            retVal = true;

            return retVal;
            
        }

        private bool ParseWorksheet(string filename)
        {
            bool retVal = false;
            pd.td[0].logPasses.Clear();
            pd.td[0].logAvgRut.Clear();
            pd.td[0].logMaxRut.Clear();
            pd.td[1].logPasses.Clear();
            pd.td[1].logAvgRut.Clear();
            pd.td[1].logMaxRut.Clear();
            // The lists cleared above belong to the old object, and pd is then replaced by a fresh
            // PROJECT_DATA with two entries.
            pd = new PROJECT_DATA(2);

            Cursor.Current = Cursors.WaitCursor;
            // The flag stays false while the grids are rebuilt and is set back to true only after
            // parsing finishes.
            DATASELECTIONCHANGE = false;

            Int32 valueColumnRight;
            Int32 valueColumnLeft;
            Int32 valueColumnA;
            Int32 valueColumnP;
            Int32 valueColumnT;

            ParseHeaders(out valueColumnRight, out valueColumnLeft, out valueColumnA, out valueColumnP,out valueColumnT);

            pd.td[0].filename = lblFileNameL.Text;
            pd.td[1].filename= lblFileNameR.Text;

            // Both block columns must be found (greater than zero), or parsing stops with an error
            // message.
            if ((valueColumnLeft > 0) && (valueColumnRight > 0))
            {
                if( GetData(valueColumnRight, valueColumnLeft, valueColumnA, valueColumnP, valueColumnT))
                {
                    retVal = true;
                }

            }
            else
            {
                MessageBox.Show("Unable to Parse file", "PMW File Error!");
            }

            DATASELECTIONCHANGE = true;
            Cursor.Current = Cursors.Default;
            return retVal;
        }//ParseWorksheet


        private void Form1_Load(object sender, EventArgs e)
        {
            GetID();
        }

        /// <summary>
        /// Called from Form1_Load. A stored code that matches skips the dialog. Otherwise the user
        /// must enter the master string or the hex form of val, or the form closes.
        /// </summary>
        private string GetID()
        {
            DateTime dt = DateTime.MinValue;
            UInt32 pid = GetWindowsProductId();
            // Taking the value modulo 65536 keeps 16 bits, so X04 always gives exactly four hex
            // digits; for example, pid = 0 gives 8371, which is "20B3".
            UInt32 val = (UInt32)(((pid ^ 8371) % 65536));
            string id = val.ToString("X04");

            string text = readIdRegistry();
            // The stored value has the form "code ticks". A value without a space, such as "Fail",
            // is compared whole.
            string[] ss = text.Split(' ');
            if (ss.Length > 1)
            {
                text = ss[0];
                long temp = long.Parse(ss[1], System.Globalization.NumberStyles.HexNumber);
                dt = new DateTime(temp);

            }


            if (text != id)
            {
                // The dialog is given the product ID itself, not the derived code.
                NotActivated nt = new NotActivated(pid.ToString("X04"));
                nt.ShowDialog();

                if (nt.dr == DialogResult.OK)
                {



                    // Convert.ToUInt32 with base 16 throws on text that is not hex or that exceeds
                    // 32 bits, and GetID does not catch that.
                    if (nt.result.Equals("MASTER_UNLOCK_CODE_PLACEHOLDER") || Convert.ToUInt32(nt.result.ToUpper(), 16) == val)
                    {
                        writeIdRegistry(id);
                    }
                    else
                    {
                        MessageBox.Show("      Incorrect Code!\nApplication will close", "Incorrect entry");
                        // Close ends the form, but GetID still returns id after it.
                        Close();
                    }
                }
                else
                {
                    Close();
                }

                text = nt.result;
            }

            return id;

        }


        /// <summary>
        /// XORs each byte with the key character at the same position modulo the key length, so
        /// running the same XOR twice on the bytes restores them. (byte)c keeps only the low 8 bits
        /// of each key character.
        /// </summary>
        private string encrypStr(string s)
        {
            Byte[] bits = StringToByteArray(s);
            string key = "ENCRYPTION_KEY_PLACEHOLDER";
            int i = 0;

            while (i < bits.Length)
            {

                int j = 0;
                foreach (char c in key)
                {
                    bits[j+i] ^= (byte)c;
                    j++;
                    // Stops partway through the key when the last block is shorter than the key.
                    if (j + i >= bits.Length) break;

                }
                i += key.Length;

            }
            return Form1.ByteArrayToString(bits);

        }


        /// <summary>
        /// Returns "Fail" when the key cannot be opened or has no ID value. "Fail" contains non-hex
        /// letters, so it never equals a generated code.
        /// </summary>
        private string readIdRegistry()
        {
            string sSubKeyName = "BrimeToInc\\HWT-Report";
            string value = "";
            try
            {

                RegistryKey rkSubKey;
                // CreateSubKey opens the key, or creates it if it is missing, so a first run reads
                // a null value rather than failing.
                rkSubKey = Registry.CurrentUser.CreateSubKey(sSubKeyName);
                value = (string)rkSubKey.GetValue("ID");
                rkSubKey.Close();
            }
            catch
            {
                value = "Fail";
            }
            if (value == null) value = "Fail";

            return value;

        }

        /// <summary>
        /// Stores the code followed by a space and the current time as 16 hex digits of ticks, the
        /// pair GetID splits apart.
        /// </summary>
        private void writeIdRegistry(string id)
        {
            DateTime dt = DateTime.Now;
            string val = dt.Ticks.ToString("X016");

            val = id + " " + val;
            string sSubKeyName = "BrimeToInc\\HWT-Report";
            try
            {
                RegistryKey rkSubKey;
                rkSubKey = Registry.CurrentUser.CreateSubKey(sSubKeyName);
                rkSubKey.SetValue("ID", val);


                rkSubKey.Close();
            }
            catch (Exception e)
            {

            }
        }



    }//class
}
