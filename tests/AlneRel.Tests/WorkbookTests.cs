/*
 * These tests open workbooks from the test data folder through the form's File > Open handler,
 * with the dialog answered as a user would, then read the form's private controls to check what
 * was loaded. One test checks that a profile workbook fills the text boxes, both profile grids and
 * the picture; the other checks that a workbook without track headers is refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AlneRel.Tests
{
    public class WorkbookTests
    {
        [Fact]
        public void OpeningAWorkbookFillsBothProfileGridsAndTheReport()
        {
            using (Form1 f = new Form1())
            {
                var seen = Ui.Open(f, Ui.DataFolder, "profiles.xlsx");
                // Each seen text begins with the window's title, so only the Open dialog may have
                // appeared and no message box did.
                Assert.DoesNotContain(seen, s => !s.StartsWith("Open"));
                Assert.Equal("Main St (42) ", f.Get<TextBox>("txBxProjName").Text);
                Assert.Equal("J. Smith", f.Get<TextBox>("txBxTechnician").Text);
                Assert.Contains("Max Depth:12.5", f.Get<TextBox>("TxBxCustNotes").Text);
                Assert.Contains("\r\nWet test", f.Get<TextBox>("TxBxCustNotes").Text);
                Assert.Equal("12.5", f.Get<TextBox>("txBxRutLimitR").Text);
                foreach (string name in new[] { "dataGridView2", "dataGridView3" })
                {
                    DataGridView dv = f.Get<DataGridView>(name);
                    // Both grids get the same ten columns: pass, rut, five offset readings,
                    // temperature, max and average.
                    Assert.Equal(new[] { "PASS", "RUT[mm]", "15.0[mm]", "40.0[mm]", "65.0[mm]", "90.0[mm]", "115.0[mm]", "TEMPERATURE[°C]", "Max", "Average" },
                        dv.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                    Assert.Equal(21, dv.Rows.Count);
                }
                DataGridView left = f.Get<DataGridView>("dataGridView2");
                // last row, left: readings 13.5 * (0.6, 0.85, 1.0, 0.9, 0.7), negated back
                Assert.Equal(new object[] { "20000", "13.50", "8.10", "11.47", "13.50", "12.15", "9.45", "50.00", "13.50", "10.93" },
                    left.Rows[20].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
                // In the last row, the 65.0 mm reading (13.50, equal to the row's RUT and Max) is
                // pink, while the 40.0 mm reading (11.47) is not.
                Assert.Equal(System.Drawing.Color.LightPink, left.Rows[20].Cells[4].Style.BackColor);
                Assert.NotEqual(System.Drawing.Color.LightPink, left.Rows[20].Cells[3].Style.BackColor);
                // The left final rut equals the last row's RUT value.
                Assert.Equal("13.50", f.Get<TextBox>("txBxFinRutL").Text);
                Assert.Equal("10.00", f.Get<TextBox>("txBxFinRutR").Text);
                Assert.Equal("20000", f.Get<TextBox>("txBxTotPassesL").Text);
                Assert.NotNull(f.Get<PictureBox>("pictureBox1").Image);
                Assert.True((bool)f.Call("ParseWorksheet", Ui.Data("profiles.xlsx")));
            }
        }

        [Fact]
        public void AWorkbookWithoutTrackHeadersIsNotParsed()
        {
            using (Form1 f = new Form1())
            {
                var seen = Ui.Open(f, Ui.DataFolder, "noheaders.xlsx");
                // The message box's title leads its text, then its message.
                Assert.Contains(seen, s => s.StartsWith("PMW File Error!: Unable to Parse file"));
                Assert.Equal(0, f.Get<DataGridView>("dataGridView2").Rows.Count);
                Assert.Equal(0, f.Get<DataGridView>("dataGridView1").Rows.Count);
            }
        }
    }
}
