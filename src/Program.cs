/*
 * Starts the Windows Forms application and, in Form1, loads rut test readings from an Excel
 * worksheet into two grids and per-track data. AddData walks the sheet row by row, reading the
 * pass count, temperature and a row of profile depths for each track. It negates each depth, then
 * stores the centre depth, its running maximum, and the profile average and maximum in pd.td[0]
 * for the left track and pd.td[1] for the right. After the last readable row it shows the final
 * depths and pass counts, then refreshes the grid, graph and specs in that order.
 */
using System;
using System.Windows.Forms;
using itext = iTextSharp.text;
using pdf = iTextSharp.text.pdf;
using draw = System.Drawing;
using System.Numerics;
using System.Diagnostics.Eventing.Reader;
using Label = System.Windows.Forms.Label;
using ComboBox = System.Windows.Forms.ComboBox;
using MathNet.Numerics.Statistics;
using MathNet.Numerics;
using Point = System.Drawing.Point;
using TextBox = System.Windows.Forms.TextBox;
using SplashScreen;
using System.Management;
using Timer = System.Windows.Forms.Timer;

namespace AlneRel
{
    /// <summary>
    /// Entry point; Main runs Form1 as the main window on a single-threaded apartment thread, which
    /// Windows Forms needs for its COM-based controls.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }

    public partial class Form1 : Form
    {
        /// <summary>
        /// l1 and r1 are the first columns of the left and right profiles, pn is the passes column
        /// and t the temperature column; the profile width is the gap between r1 and l1.
        /// </summary>
        private void AddData(int r1, int l1, int a1, int pn, int t)
        {
            int count = Math.Abs(r1 - l1);
            // Row layout for count = 4 (length 9): [0] passes, [1] centre depth, [2..5] profile,
            // [6] temperature, [7] max, [8] average.
            string[] data = new string[count + 5];
            int curr, row;
            double RutAvg, val = 0, cycles = 0, maxVal = double.MinValue;
            // The trackers start at double.MinValue, so the first reading always replaces them.
            double rightRut = double.MinValue, rightAbsMin = double.MinValue;
            double leftRut = double.MinValue, leftAbsMin = double.MinValue;

            lblTopLog.Text = "Top = Left"; lblBottomLog.Text = "Bottom = Right";

            pd.left = 0;
            pd.right = 1;

            pd.td[0].cs = 0;
            // Starts at row 2 to skip the header and stops at the height of the sheet's current
            // region.
            for (row = 2; row < ws.Rows.CurrentRegion.EntireRow.Count + 1; row++)
            {
                try
                {
                    data[0] = ws.Cells[row, pn].Value.ToString();
                    tryParseDouble(data[0], out cycles);
                    pd.td[0].pass.Add(cycles);
                    pd.td[1].pass.Add(cycles);

                    // The centre reading sits at l1 + count/2; with l1 = 3 and count = 4 that is
                    // column 5.
                    data[1] = ws.Cells[row, count / 2 + l1].Value.ToString();
                    tryParseDouble(data[1], out val);
                    // Every sheet depth is negated before it is stored, shown or averaged.
                    val *= -1;
                    leftRut = val;

                    pd.td[0].RutDepth.Add(val);
                    if (val > leftAbsMin) leftAbsMin = val;
                    // adjRutDepth holds the running maximum, so it never decreases from one row to
                    // the next.
                    pd.td[0].adjRutDepth.Add(leftAbsMin);
                    data[1] = val.ToString("0.00");

                    RutAvg = 0;
                    maxVal = double.MinValue;

                    Microsoft.Office.Interop.Excel.Range xlR1 = ws.Cells[row, l1];
                    Microsoft.Office.Interop.Excel.Range xlR2 = ws.Cells[row, l1 + count - 1];
                    var xlR3 = ws.Range[xlR1, xlR2];
                    // Range.Value on a multi-cell range gives a 1-based two-dimensional array,
                    // hence the [1, curr] indexes.
                    var dimension_data_left = xlR3.Value;

                    for (curr = 1; curr < count + 1; curr++)
                    {
                        data[curr + 1] = dimension_data_left[1, curr].ToString("0.00");
                        tryParseDouble(data[curr + 1], out val);
                        val *= -1;
                        data[curr + 1] = val.ToString("0.00");
                        RutAvg += val;
                        if (val > maxVal) maxVal = val;
                    }

                    RutAvg /= count;
                    // The loop leaves curr at count + 1, so this moves it to the temperature slot.
                    curr++;

                    data[curr] = ws.Cells[row, t].Value.ToString();
                    tryParseDouble(data[curr], out val);
                    data[curr++] = val.ToString("0.00");
                    pd.td[0].RutTemp.Add(val);
                    pd.td[1].RutTemp.Add(val);

                    data[curr] = maxVal.ToString("0.00");
                    tryParseDouble(data[curr], out val);
                    data[curr++] = val.ToString("0.00");

                    data[curr] = RutAvg.ToString("0.00");
                    tryParseDouble(data[curr], out val);
                    // The post-decrement leaves curr on the max slot, which the highlight loop
                    // below compares against.
                    data[curr--] = val.ToString("0.00");

                    pd.td[0].logAvgRut.Add(RutAvg);
                    pd.td[0].logMaxRut.Add(maxVal);
                    pd.td[0].logPasses.Add(cycles);

                    var index = dataGridView2.Rows.Add(data);
                    // Highlights every cell in columns 0 to count + 1 whose text equals the
                    // formatted max, ties included; the temperature, max and average columns are
                    // not checked.
                    for (int column = 0; column < data.Length - 3; column++)
                    {
                        if (data[curr].Equals(dataGridView2.Rows[index].Cells[column].Value.ToString()))
                        {
                            DataGridViewCell cell = dataGridView2.Rows[index].Cells[column];
                            cell.Style.SelectionBackColor = cell.Style.BackColor = System.Drawing.Color.LightPink;
                        }
                    }

                    // Repeats the left-track steps with r1, filling td[1] and dataGridView3;
                    // temperature is not added again because both tracks got it above.
                    data[1] = ws.Cells[row, count / 2 + r1].Value.ToString();
                    tryParseDouble(data[1], out val);
                    val *= -1;
                    rightRut = val;


                    pd.td[1].RutDepth.Add(val);
                    if (val > rightAbsMin) rightAbsMin = val;
                    pd.td[1].adjRutDepth.Add(rightAbsMin);
                    data[1] = val.ToString("0.00");

                    xlR1 = ws.Cells[row, r1];
                    xlR2 = ws.Cells[row, r1 + count - 1];
                    var xlR4 = ws.Range[xlR1, xlR2];

                    RutAvg = 0;
                    maxVal = double.MinValue;
                    var dimension_data_right = xlR4.Value;
                    for (curr = 1; curr < count + 1; curr++)
                    {
                        data[curr + 1] = dimension_data_right[1, curr].ToString("0.00");
                        tryParseDouble(data[curr + 1], out val);
                        val *= -1;
                        data[curr + 1] = val.ToString("0.00");
                        RutAvg += val;
                        if (val > maxVal) maxVal = val;
                    }
                    RutAvg /= count;
                    curr++;

                    data[curr] = ws.Cells[row, t].Value.ToString();
                    tryParseDouble(data[curr], out val);
                    data[curr++] = val.ToString("0.00");

                    data[curr] = maxVal.ToString("0.00");
                    tryParseDouble(data[curr], out val);
                    data[curr++] = val.ToString("0.00");

                    data[curr] = RutAvg.ToString("0.00");
                    tryParseDouble(data[curr], out val);
                    data[curr--] = val.ToString("0.00");

                    pd.td[1].logAvgRut.Add(RutAvg);
                    pd.td[1].logMaxRut.Add(maxVal);
                    pd.td[1].logPasses.Add(cycles);

                    var index2 = dataGridView3.Rows.Add(data);

                    for (int column = 0; column < data.Length - 3; column++)
                    {
                        if (data[curr].Equals(dataGridView3.Rows[index2].Cells[column].Value.ToString()))
                        {
                            DataGridViewCell cell = dataGridView3.Rows[index2].Cells[column];
                            cell.Style.SelectionBackColor = cell.Style.BackColor = System.Drawing.Color.LightPink;
                        }
                    }
                }
                catch (Exception e) { break; }

            }

            // Uses the last row read; "#.00" drops the leading zero, so 0.5 shows as ".50".
            txBxFinRutL.Text = leftRut.ToString("#.00");
            txBxFinRutR.Text = rightRut.ToString("#.00");
            pd.td[0].finalRutDepth = txBxFinRutL.Text;
            pd.td[1].finalRutDepth = txBxFinRutR.Text;
            // Passes come from the last row read and are truncated to an int.
            pd.td[0].passes = pd.td[1].passes = (int)cycles;
            txBxPassesToFailR.Text = txBxPassesToFailL.Text = txBxTotPassesL.Text = txBxTotPassesR.Text = cycles.ToString();
            // Runs after all rows are loaded, so the grid, graph and specs see the complete track
            // data.
            FillDataGridView(0);
            ckBxSIP.Checked = true;
            GraphData();
            FillSpecs();

        }
    }
}
