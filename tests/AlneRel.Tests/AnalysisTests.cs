/*
 * Drives Form1 through its named controls on sample data files and checks the analysis results.
 * These cover pass or fail against the rut limit, passes to failure, the grid's pass step, the
 * forced increasing rut column, the creep and stripping results of each method and solver, and a
 * changed fit setting reaching the next fit. Each test builds and disposes its own form and loads
 * its own files. The only shared state is the application settings, which the last test resets in
 * its finally block.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace AlneRel.Tests
{
    public class AnalysisTests
    {
        static string Box(Form1 f, string name) => f.Get<TextBox>(name).Text;

        /// <summary>
        /// Calculation is run through the button's OnClick, as a click would run it.
        /// </summary>
        static void Calculate(Form1 f) => f.Get<Button>("btnCalculate").Call("OnClick", EventArgs.Empty);

        [Fact]
        public void CalculateFollowsRutLimitTargetAndPassStep()
        {
            using (Form1 f = new Form1())
            {
                Ui.Open(f, Ui.DataFolder, "Mix12 LEFT.txt", "Mix12 RIGHT.txt");
                // At the limit loaded with the data the left side fails. Raising the limit to 14
                // turns it to PASS, and the failure passes become the last pass, 20000.
                Assert.Equal("FAIL", Box(f, "txBxRutDepthPfL"));
                f.Get<TextBox>("txBxRutLimitL").Text = "14";
                Calculate(f);
                Assert.Equal("PASS", Box(f, "txBxRutDepthPfL"));
                Assert.Equal("20000", Box(f, "txBxPassesToFailL"));
                // The typed limit is also kept as the left RutLimit after Calculate.
                Assert.Equal(14.0, f.pd.td[f.pd.left].RutLimit);

                // A limit of 6.5 is reached before the end, at 13000 passes, so the result is FAIL
                // again.
                f.Get<TextBox>("txBxRutLimitL").Text = "6.5";
                Calculate(f);
                Assert.Equal("FAIL", Box(f, "txBxRutDepthPfL"));
                Assert.Equal("13000", Box(f, "txBxPassesToFailL"));

                // Index 6 is a step of 1000 and index 0 a step of 1 (see BuildTests). 21 rows
                // against 201 rows is consistent with readings every 100 passes up to 20000.
                f.Get<ComboBox>("cmBxNthPass").SelectedIndex = 6;
                Assert.Equal(21, f.Get<DataGridView>("dataGridView1").Rows.Count);
                f.Get<ComboBox>("cmBxNthPass").SelectedIndex = 0;
                Assert.Equal(201, f.Get<DataGridView>("dataGridView1").Rows.Count);
            }
        }

        [Fact]
        public void ZeroLimitFailsAndABadTargetFallsBackToTheLastPass()
        {
            using (Form1 f = new Form1())
            {
                Ui.Open(f, Ui.DataFolder, "Mix12 LEFT.txt", "Mix12 RIGHT.txt");
                // A zero limit always fails, and both an empty and a negative target fall back to
                // the last pass, 20000.
                f.Get<TextBox>("txBxRutLimitR").Text = "0";
                f.Get<TextBox>("txBxLeftTarget").Text = "";
                f.Get<TextBox>("txBxRightTarget").Text = "-5";
                Calculate(f);
                Assert.Equal("FAIL", Box(f, "txBxRutDepthPfR"));
                Assert.Equal("20000", Box(f, "txBxLeftTarget"));
                Assert.Equal("20000", Box(f, "txBxRightTarget"));
            }
        }

        [Fact]
        public void ForcedIncreasingDataNeverDecreases()
        {
            using (Form1 f = new Form1())
            {
                Ui.Open(f, Ui.DataFolder, "Mix12 LEFT.txt", "Mix12 RIGHT.txt");
                CheckBox force = f.Get<CheckBox>("ckBxForceIncreasingData");
                // Clicking ticks the box and swaps the grid from the raw right rut column to the
                // adjusted one.
                force.Call("OnClick", EventArgs.Empty);
                Assert.True(force.Checked);
                DataGridView grid = f.Get<DataGridView>("dataGridView1");
                Assert.True(grid.Columns["colAdjRutDepthR"].Visible);
                Assert.False(grid.Columns["colRutDepthR"].Visible);
                double[] adj = grid.Rows.Cast<DataGridViewRow>().Select(r => (double)r.Cells["colAdjRutDepthR"].Value).ToArray();
                // Each adjusted value is at least the one before it.
                Assert.True(adj.Zip(adj.Skip(1), (a, b) => b >= a).All(x => x));
                // In row 200 the raw column keeps the measured 9.8 while the adjusted column holds
                // 9.91.
                Assert.Equal(9.8, (double)grid.Rows[200].Cells["colRutDepthR"].Value, 6);
                Assert.Equal(9.91, adj[200], 6);
            }
        }

        [Fact]
        public void AnOptionTickedOnTheAnalysisTabKeepsEveryResultBox()
        {
            using (Form1 f = new Form1())
            {
                Ui.Show(f);
                Ui.Open(f, Ui.DataFolder, "Mix12 LEFT.txt", "Mix12 RIGHT.txt");
                TabControl tabs = f.Get<TabControl>("tabControl1");
                TabPage analysis = f.Get<TabPage>("tabPage4");
                tabs.SelectedTab = analysis;
                // Ticking an option on the analysis tab must leave that tab selected and keep
                // every result box on the other tabs visible.
                f.Get<CheckBox>("ckBoxAddLogAvg").Call("OnClick", EventArgs.Empty);
                Assert.Same(analysis, tabs.SelectedTab);
                tabs.SelectedTab = f.Get<TabPage>("tabPage1");
                Assert.All(new[] { "txBxAvgL", "txBxMaxL", "txBxMidR", "txBxWheelDiamR" }, n => Assert.True(f.Get<TextBox>(n).Visible, n));
                tabs.SelectedTab = f.Get<TabPage>("tabPage2");
                Assert.All(new[] { "txBxRutLimitL1", "txBxStripInfPtR1" }, n => Assert.True(f.Get<TextBox>(n).Visible, n));
            }
        }

        [Theory]
        [InlineData("rdBtnWindow")]
        [InlineData("rdBtnBoth")]
        public void WindowAndBothMethodsFindTheKnee(string method)
        {
            using (Form1 f = new Form1())
            {
                Ui.Open(f, Ui.DataFolder, "Mix12 LEFT.txt", "Mix12 RIGHT.txt");
                f.Get<RadioButton>(method).Checked = true;
                // Both methods must give the same left creep slope and stripping slope, and
                // stripping points near 10000 left and 12000 right. The precision argument
                // compares after rounding to that many decimals.
                Assert.Equal(0.0003, double.Parse(Box(f, "txBxCreapyL")), 5);
                Assert.Equal(0.001, double.Parse(Box(f, "txBxStrSlopeL")), 5);
                Assert.InRange(int.Parse(Box(f, "txBxStripInfPtL")), 9900, 10100);
                Assert.Equal(0.0009, double.Parse(Box(f, "txBxStrSlopeR")), 5);
                Assert.InRange(int.Parse(Box(f, "txBxStripInfPtR")), 11900, 12100);
            }
        }

        /// <summary>
        /// Takes the last "name = value" line of the report, parsed with the invariant culture, so
        /// a value listed again later wins over an earlier one.
        /// </summary>
        static double Coef(string report, string name) =>
            double.Parse(Regex.Matches(report, "\r\n" + name + " = (\\S+)").Cast<Match>().Last().Groups[1].Value, CultureInfo.InvariantCulture);

        [Theory]
        [InlineData("RdBtnLeven", "Levenberg Marquardt")]
        [InlineData("RdBtnNelder", "Nelder Mead")]
        public void NcatFitRecoversTheModelWithEachSolver(string solver, string title)
        {
            using (Form1 f = new Form1())
            {
                Ui.Open(f, Ui.DataFolder, "Ncat LEFT.txt");
                f.Get<RadioButton>(solver).Checked = true;
                f.Get<RadioButton>("RdBtnUseNcatMethod").Checked = true;
                string report = Box(f, "TxtBxNCAT");
                Assert.Contains(title, report);
                // the file holds Rut = 0.3*Pass^0.3 + 0.05*(e^(0.00025*Pass)-1)
                Assert.Equal(0.3, Coef(report, "B"), 1);
                Assert.Equal(0.00025, Coef(report, "D"), 4);
                // The creep slope, stripping slope and stripping point come from the fitted curve,
                // not from the raw readings.
                Assert.Equal(0.000255, double.Parse(Box(f, "txBxCreapyL")), 4);
                Assert.Equal(0.0019, double.Parse(Box(f, "txBxStrSlopeL")), 3);
                Assert.InRange(int.Parse(Box(f, "txBxStripInfPtL")), 16000, 17400);
            }
        }

        [Fact]
        public void NelderMeadAtItsIterationLimitKeepsItsBestPoint()
        {
            using (Form1 f = new Form1())
            {
                // the file's rut grows 0.0003 mm a pass to 7000 passes and 0.0014 after: the
                // simplex does not meet NelderConvTol within NelderIter
                Ui.Open(f, Ui.DataFolder, "Knee LEFT.txt");
                f.Get<RadioButton>("RdBtnNelder").Checked = true;
                f.Get<RadioButton>("RdBtnUseNcatMethod").Checked = true;
                Assert.True(double.Parse(Box(f, "txBxCreapyL")) > 0);
                Assert.True(double.Parse(Box(f, "txBxStrSlopeL")) > 0);
                Assert.InRange(int.Parse(Box(f, "txBxStripInfPtL")), 7000, 12000);
                string report = Box(f, "TxtBxNCAT");
                // The report's iteration count equals the cap, which SolveFit's exception path
                // passes to Keep in place of a solver count.
                Assert.Contains("\r\nIter.:1000 ", report);
                // Even without converging, the kept best point has a positive D.
                Assert.True(Coef(report, "D") > 0);
            }
        }

        [Fact]
        public void AChangedFitSettingReachesTheNextFit()
        {
            // The settings object is reached by reflection so the test can read a value and reset
            // all values afterwards.
            var settings = (System.Configuration.ApplicationSettingsBase)typeof(Form1).Assembly
                .GetType("AlneRel.Properties.Settings").GetProperty("Default").GetValue(null);
            try
            {
                using (Form1 f = new Form1())
                {
                    Ui.Open(f, Ui.DataFolder, "Ncat LEFT.txt");
                    f.Get<RadioButton>("RdBtnUseNcatMethod").Checked = true;
                    // The fit defaults dialog is answered by setting the upper bound of C to 0.045
                    // and pressing OK.
                    Ui.Answering(() => f.Call("BtnFitDefaults_Click", null, EventArgs.Empty), w =>
                    {
                        w.Controls.Find("LevenUpBndC", true)[0].Text = "0.045";
                        w.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                    });
                    // OK has written the value into the settings.
                    Assert.Equal(0.045, (double)settings["LevenUpBndC"]);
                    string report = Box(f, "TxtBxNCAT");
                    // The next NCAT report lists the new bound with the other three unchanged, and
                    // the fitted C stays within the bound.
                    Assert.Contains("Upper Bounds:100,1,0.045,0.01", report);
                    Assert.InRange(Coef(report, "C"), 0.03, 0.045);
                }
            }
            finally { settings.Reset(); }
        }
    }
}
