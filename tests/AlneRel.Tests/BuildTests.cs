using System.Windows.Forms;
using Xunit;

namespace AlneRel.Tests
{
    public class BuildTests
    {
        [Fact]
        public void FormBuildsWithItsControlsAndPassStep()
        {
            using (Form1 f = new Form1())
            {
                string[] controls = { "dataGridView1", "dataGridView2", "dataGridView3", "dataGridView4", "pnlPrnt", "panel1", "panel2",
                    "panel3", "panel4", "pnlSpec", "pnlCalBtn", "PnlWindow", "PnlFit", "pictureBox1", "pictureBox4", "TxtBxNCAT",
                    "rdBtnWindow", "rdBtnBoth", "RdBtnUseNcatMethod", "RdBtnLeven", "ckBxSIP", "ckBxGraphNthPass", "txBxStripInfPtR1", "label48" };
                foreach (string name in controls)
                    Assert.NotNull(f.Get<Control>(name));
                Assert.Equal(20, f.Get<DataGridView>("dataGridView4").Rows.Count);

                ComboBox nth = f.Get<ComboBox>("cmBxNthPass");
                int[] steps = { 1, 10, 20, 50, 100, 500, 1000, 5000 };
                for (int i = 0; i < steps.Length; i++)
                {
                    nth.SelectedIndex = i;
                    Assert.Equal(steps[i], (int)f.Call("GetComboBoxValue"));
                }
            }
        }
    }
}
