/*
 * Checks that a new Form1, with no data loaded, builds its named controls, grid columns and tags,
 * and the AASHTO choices. It also checks that each result box is copied into its twin, and that
 * cmBxNthPass maps to its pass steps.
 */
using System.Linq;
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
                string controls = "dataGridView1 dataGridView2 dataGridView3 dataGridView4 tabPage3 lblTopLog lblBottomLog labelAverageTop " +
                    "labelAverageBottom pictureBox4 pnlPrnt panel1 panel2 panel3 panel4 pnlSpec pnlCalBtn lblSmarTrac lblDateSampled " +
                    "label1 label4 label5 label6 label8 label9 label10 label11 label12 label13 label15 label16 label17 label18 label23 " +
                    "label31 label32 label33 label34 label46 label48 ckBxSIP ckBxShowBiLines ckBoxAddLogAvg ckBxAddLogMax " +
                    "ckBxAddMachineCalc ckBxConDots ckBxGraphNthPass cmBxNthPass rdBtnWindow rdBtnBoth RdBtnUseNcatMethod rdBtnBilinear " +
                    "PnlWindow tbCreepWindow tbStripWindow PnlFit RdBtnLeven RdBtnNelder TxtBxNCAT";
                foreach (string name in controls.Split(' '))
                    Assert.NotNull(f.Get<Control>(name));
                // Left columns first, then right, then the difference column, in this exact order.
                Assert.Equal(new[] { "colPassL", "colRutDepthL", "colAdjRutDepthL", "colTempL", "colPassR", "colRutDepthR", "colAdjRutDepthR", "colTempR", "colDiff" },
                    f.Get<DataGridView>("dataGridView1").Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
                Assert.Equal("top", f.Get<DataGridView>("dataGridView2").Tag);
                Assert.Equal("bottom", f.Get<DataGridView>("dataGridView3").Tag);
                Assert.Equal(20, f.Get<DataGridView>("dataGridView4").Rows.Count);
                // txBxSpec must sit directly inside pnlSpec.
                Assert.Same(f.Get<Panel>("pnlSpec"), f.Get<TextBox>("txBxSpec").Parent);
                Assert.Equal(new object[] { "None", "AASHTO T 324" }, f.Get<ComboBox>("cmBxAASH").Items.Cast<object>());

                // Each left name is paired with its right one: a trailing L becomes R
                // (txBxRutLimitL gives txBxRutLimitR), and otherwise Left becomes Right
                // (txBxLeftTarget gives txBxRightTarget).
                foreach (string mirrored in "txBxRutLimitL txBxLeftTarget txBxFinRutL txBxTotPassesL txBxPassesToFailL txBxRutDepthPfL txBxCreapyL txBxStrSlopeL txBxStripInfPtL".Split(' '))
                    foreach (string side in new[] { mirrored, mirrored.EndsWith("L") ? mirrored.TrimEnd('L') + "R" : mirrored.Replace("Left", "Right") })
                    {
                        f.Get<TextBox>(side).Text = "7.25";
                        // Text typed into a box appears in the box of the same name ending in 1.
                        Assert.Equal("7.25", f.Get<TextBox>(side + "1").Text);
                    }

                ComboBox nth = f.Get<ComboBox>("cmBxNthPass");
                // Index i of cmBxNthPass must give steps[i] through GetComboBoxValue.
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
