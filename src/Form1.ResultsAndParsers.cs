/*
 * Helpers behind the rut-test form: header-line parsers, pass/fail evaluation for the left and
 * right wheels, form reset and visibility toggles, plus checksum, hex and machine-ID utilities.
 * The parsers take one header line and a test index, split the line on single spaces, check the
 * token count and write the parsed value into that test's entry in pd.td. On a bad line most of
 * them show a "Header Error" box and return false. Shared state is pd, whose left and right fields
 * index into pd.td, with -1 meaning that wheel has no test loaded. calBothPass2Fail reads the
 * limit and target boxes, calls calculatePass2Fail for each loaded side, and writes PASS/FAIL and
 * passes-to-failure back into the boxes.
 */
namespace AlneRel
{
    using iTextSharp.text;
    using iTextSharp.text.pdf;
    using System;
    using System.Data;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Globalization;
    using System.Linq;
    using System.Management;
    using System.Reflection;
    using System.Windows.Forms;
    using Microsoft.Win32;

    public partial class Form1 : Form
    {
        /// <summary>
        /// Reads two hex digits at each even index, so "0A1F" gives {0x0A, 0x1F}; an odd-length
        /// string makes the last Substring run past the end and throw.
        /// </summary>
        private static byte[] StringToByteArray(string hex) {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }

        /// <summary>
        /// Inverse of StringToByteArray: BitConverter yields "0A-1F" and removing the dashes gives
        /// upper-case "0A1F".
        /// </summary>
        private static string ByteArrayToString(byte[] ba) {
            string hex = BitConverter.ToString(ba);
            return hex.Replace("-", "");
        }

        /// <summary>
        /// Folds the Windows serial number from WMI into a number seeded with 0x0774, which is also
        /// returned if the query throws.
        /// </summary>
        public uint GetWindowsProductId() {
            int validationBase = 0x0774;
            string sn;
            try {
                sn = (from managementObject in new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_OperatingSystem").Get().Cast<ManagementObject>()
                      from propertyData in managementObject.Properties.Cast<PropertyData>()
                      where propertyData.Name == "SerialNumber"
                      select new { managementObject, propertyData }).Select(a => (string)a.propertyData.Value).FirstOrDefault();
            } catch {
                return 0x0774;
            }
            // Characters are taken in pairs as (first << 8) | second and XORed in; e.g. "AB" gives
            // 0x4142 ^ 0x0774 = 0x4636, and an odd trailing character is used alone, shifted left
            // by 8.
            for (int i = 0; i < sn.Length; i += 2) {
                int ib = sn[i] << 8; if (i + 1 < sn.Length) ib |= sn[i + 1];
                validationBase ^= ib;
            }
            return (uint)validationBase;
        }

        /// <summary>
        /// step records the step in progress, so the error box names the control that threw. Steps
        /// after a failing one are skipped, but Refresh still runs.
        /// </summary>
        private void ClearAll() {
            string step = "ckBxForce";

            try {
                ckBxForceIncreasingData.Checked = false;

                step = "dataGridView1";
                dataGridView1.Rows.Clear();

                step = "pictureBox1";
                pictureBox1.Image = null;

                step = "pictureBox4";
                pictureBox4.Image = null;

                // An index of -1 means no test is loaded on that side, so its log lists are
                // skipped.
                if (pd.left > -1) {
                    step = "logX";
                    pd.td[pd.left].logPasses.Clear();

                    step = "logAvgY";
                    pd.td[pd.left].logAvgRut.Clear();

                    step = "logMaxY";
                    pd.td[pd.left].logMaxRut.Clear();
                }

                if (pd.right > -1) {
                    step = "logX";
                    pd.td[pd.right].logPasses.Clear();

                    step = "logAvgY";
                    pd.td[pd.right].logAvgRut.Clear();

                    step = "logMaxY";
                    pd.td[pd.right].logMaxRut.Clear();
                }

                step = "DATASELECTIONCHANGE";
                DATASELECTIONCHANGE = false;

                step = "dataGridView2";
                dataGridView2.Rows.Clear();

                step = "dataGridView3";
                dataGridView3.Rows.Clear();

                step = "TxBxCustNotes";
                TxBxCustNotes.Clear();

                step = "txBxTechnician";
                txBxTechnician.Text = txBxFinRutL.Text = txBxFinRutR.Text = lblTopLog.Text = lblBottomLog.Text = "";

                step = "txBxPassesToFailL";
                txBxPassesToFailL.Text = txBxPassesToFailR.Text = "";

                step = "txBxRutDepthPfL";
                txBxRutDepthPfL.Text = txBxRutDepthPfR.Text = "";

                step = "txBxStripInfPtL";
                txBxStripInfPtL.Text = txBxStripInfPtR.Text = "";

                step = "txBxTotPassesL";
                txBxTotPassesL.Text = txBxTotPassesR.Text = "";

                step = "txBxCreapyL";
                txBxCreapyL.Text = txBxCreapyR.Text = "";

                step = "txBxStrSlopeL";
                txBxStrSlopeL.Text = txBxStrSlopeR.Text = "";

                step = "txBxAvgL";
                txBxAvgL.Text = txBxAvgR.Text = txBxMaxL.Text = txBxMaxR.Text = txBxMidL.Text = "";

                step = "txBxMidR";
                txBxMidR.Text = "";

                step = "lblDateTested";
                lblDateTested.Text = "Date Tested: ";

                step = "lblPPM";
                lblPPM.Text = " Passes Per Minute (PPM): ";

                step = "lblWaterTemp";
                lblWaterTemp.Text = "Water Temperature: ";

            } catch {
                try {
                    // Frame 1 is the caller of ClearAll, so the box reads like "callerName -
                    // step".
                    step = new StackTrace().GetFrame(1).GetMethod().Name + " - " + step;
                } catch {
                    // do nothing
                }
                MessageBox.Show(step, "Error Clearing!");
            }

            // Reached whether or not a step failed, so the form repaints with whatever was
            // cleared.
            Refresh();
        }

        /// <summary>
        /// Shows or hides every right-wheel control and grid column in one chained assignment; the
        /// grid columns are looked up by name, so those names must match the designer's column
        /// names.
        /// </summary>
        private void TxBxInvisRight(bool visible) {
            lblRightBack.Visible = lblRightFront.Visible = dataGridView1.Columns["colPassR"].Visible = dataGridView1.Columns["colRutDepthR"].Visible = dataGridView1.Columns["colAdjRutDepthR"].Visible = dataGridView1.Columns["colTempR"].Visible = txBxMidR.Visible = txBxMaxR.Visible = txBxAvgR.Visible = txBxStrSlopeR.Visible = txBxCreapyR.Visible = txBxWheelDiamR.Visible = txBxWheelWeightR.Visible =
            txBxWheelWidthR.Visible = txBxPassesToFailR.Visible = txBxFinRutR.Visible = txBxRutDepthPfR.Visible = txBxRutLimitR.Visible = txBxSampIdRb.Visible = txBxRightTarget.Visible = txBxAirVoidRb.Visible = txBxAirVoidRf.Visible = txBxSampIdRf.Visible =
            txBxStripInfPtR.Visible = txBxThicknessRb.Visible = lblFileNameR.Visible = txBxThicknessRf.Visible = txBxTotPassesR.Visible = lblRight.Visible = visible;
        }

        /// <summary>
        /// Left-wheel mirror of TxBxInvisRight, with the same by-name column lookups.
        /// </summary>
        private void TxBxInvisLeft(bool visible) {
            lblLeftBack.Visible = lblLeftFront.Visible = dataGridView1.Columns["colPassL"].Visible = dataGridView1.Columns["colRutDepthL"].Visible = dataGridView1.Columns["colAdjRutDepthL"].Visible = dataGridView1.Columns["colTempL"].Visible = txBxMidL.Visible = txBxMaxL.Visible = txBxAvgL.Visible = txBxStrSlopeL.Visible = txBxCreapyL.Visible = txBxWheelDiamL.Visible = txBxWheelWeightL.Visible =
            txBxWheelWidthL.Visible = txBxPassesToFailL.Visible = txBxFinRutL.Visible = txBxRutDepthPfL.Visible = txBxRutLimitL.Visible = txBxSampIdLb.Visible = txBxLeftTarget.Visible = txBxAirVoidLb.Visible = txBxAirVoidLf.Visible = txBxSampIdLf.Visible =
            txBxStripInfPtL.Visible = txBxThicknessLb.Visible = lblFileNameL.Visible = txBxThicknessLf.Visible = txBxTotPassesL.Visible = lblLeft.Visible = visible;
        }

        /// <summary>
        /// Decides PASS or FAIL per loaded side: PASS only when the pass at which the rut limit is
        /// first reached is above the target. E.g. target 20000 and limit reached at pass 15000
        /// gives FAIL; if the limit is never reached and the last pass is 20000, the result is
        /// 20001 and gives PASS.
        /// </summary>
        private void calBothPass2Fail() {
            double limit;

            // When the text doesn't parse, the out value is 0, which makes calculatePass2Fail
            // return -1 and the side FAIL.
            tryParseDouble(txBxRutLimitL.Text, out limit);
            double newTarget;

            if (pd.left >= 0 && pd.td[pd.left].pass.Count > 0) {
                // An empty, unparseable or negative target falls back to the last recorded pass,
                // and that value is written back into the box.
                if (txBxLeftTarget.Text == "" || !tryParseDouble(txBxLeftTarget.Text, out newTarget) || newTarget < 0) {
                    newTarget = pd.td[pd.left].pass[pd.td[pd.left].pass.Count - 1];
                }

                pd.td[pd.left].target = newTarget;
                txBxLeftTarget.Text = pd.td[pd.left].target.ToString();
                pd.td[pd.left].passes2failure = calculatePass2Fail(pd.left, limit);

                txBxRutDepthPfL.BackColor = txBxPassesToFailR.BackColor = txBxRutDepthPfR.BackColor = txBxPassesToFailL.BackColor = txBxRutDepthPfL.BackColor;
                if (pd.td[pd.left].passes2failure > newTarget) {
                    txBxRutDepthPfL.ForeColor = txBxPassesToFailL.ForeColor = Color.LimeGreen;
                    txBxRutDepthPfL.Text = "PASS";
                } else {
                    txBxRutDepthPfL.ForeColor = txBxPassesToFailL.ForeColor = Color.Red;
                    txBxRutDepthPfL.Text = "FAIL";
                }
                // After the PASS/FAIL decision, the shown value is capped at the last recorded
                // pass, so the never-reached 20001 displays as 20000.
                if (pd.td[pd.left].passes2failure > pd.td[pd.left].pass[pd.td[pd.left].pass.Count - 1]) {
                    pd.td[pd.left].passes2failure = pd.td[pd.left].pass[pd.td[pd.left].pass.Count - 1];
                }
                txBxPassesToFailL.Text = pd.td[pd.left].passes2failure.ToString();
            }
            if (pd.right >= 0 && pd.td[pd.right].pass.Count > 0) {
                // The right side parses its own limit box, replacing the left limit held in the
                // shared variable.
                tryParseDouble(txBxRutLimitR.Text, out limit);

                if (txBxRightTarget.Text == "" || !tryParseDouble(txBxRightTarget.Text, out newTarget) || newTarget < 0) {
                    newTarget = pd.td[pd.right].pass[pd.td[pd.right].pass.Count - 1];
                }

                pd.td[pd.right].target = newTarget;
                txBxRightTarget.Text = pd.td[pd.right].target.ToString();
                pd.td[pd.right].passes2failure = calculatePass2Fail(pd.right, limit);

                if (pd.td[pd.right].passes2failure > newTarget) {
                    txBxPassesToFailR.ForeColor = txBxRutDepthPfR.ForeColor = Color.LimeGreen;
                    txBxRutDepthPfR.Text = "PASS";
                } else {
                    txBxPassesToFailR.ForeColor = txBxRutDepthPfR.ForeColor = Color.Red;
                    txBxRutDepthPfR.Text = "FAIL";
                }
                if (pd.td[pd.right].passes2failure > pd.td[pd.right].pass[pd.td[pd.right].pass.Count - 1]) {
                    pd.td[pd.right].passes2failure = pd.td[pd.right].pass[pd.td[pd.right].pass.Count - 1];
                }
                txBxPassesToFailR.Text = pd.td[pd.right].passes2failure.ToString();
            }

        }

        /// <summary>
        /// Returns the pass at the first reading whose rut depth is at or above value. If none is,
        /// it returns last pass + 1; if value is 0, it returns -1.
        /// </summary>
        private double calculatePass2Fail(int which, double value) {
            int i;
            // Requires a non-empty pass list, which the caller checks; pass and RutDepth are read
            // with the same index, so they must line up reading for reading.
            double result = pd.td[which].pass[pd.td[which].pass.Count - 1] + 1;

            // Stores the limit on the test as a side effect, before the zero check, so a zero
            // limit is also saved.
            pd.td[which].RutLimit = value;

            if (value == 0) {
                return -1;
            }

            for (i = 0; i < pd.td[which].RutDepth.Count; i++) {
                if (pd.td[which].RutDepth[i] >= value) {
                    result = pd.td[which].pass[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Adds each character's code to the running sum in cs, so calls chain across lines; uint
        /// addition wraps on overflow.
        /// </summary>
        private void GetCheckSum(string s, ref uint cs) {
            int i;
            for (i = 0; i < s.Length; i++) {
                cs += s[i];
            }
            // 0x0D + 0x0A = 0x17, so one add accounts for both line-ending characters.
            cs += 0x17; // CRLF
        }

        private void GetCheckSumNoCR(string s, ref uint cs) {
            int i;
            for (i = 0; i < s.Length; i++) {
                cs += s[i];
            }
            // Same sum as GetCheckSum, but the line ending counted is a lone LF.
            cs += 0x0A;     // LF
        }

        private void GetCheckSumNoLF(string s, ref uint cs) {
            int i;
            for (i = 0; i < s.Length; i++) {
                cs += s[i];
            }
            // Same sum as GetCheckSum, but the line ending counted is a lone CR.
            cs += 0x0D;     // CR
        }

        /// <summary>
        /// A null culture is replaced by a specific culture built from "es", or by the invariant
        /// culture if that comes back null.
        /// </summary>
        private CultureInfo CheckCultureInfo(CultureInfo ci) {
            if (ci == null) {
                ci = CultureInfo.CreateSpecificCulture("es");
                if (ci == null) {
                    ci = CultureInfo.InvariantCulture;
                }
            }
            return ci;
        }

        /// <summary>
        /// Keeps the last space-separated token as the date text and always returns true; a blank
        /// line stores an empty date.
        /// </summary>
        private bool parseTestDate(string s, int which, CultureInfo ci) {
            ci = CheckCultureInfo(ci);
            s = s.Trim();
            string[] element = s.Split(' ');
            pd.td[which].dateTested = element[element.Length - 1].Trim();
            return true;
        }

        /// <summary>
        /// The whole line is stored as testType, and the side is found by substring match on its
        /// lower-cased form.
        /// </summary>
        private void parseTestType(string s, int which) {
            string lower = s.ToLower();
            pd.td[which].testType = s;
            pd.td[which].lr = "Left";
            // Right words are checked first, so a line containing both a right and a left word
            // resolves to Right.
            if (lower.Contains("right") ||   // eng
                lower.Contains("destra") ||  // ita
                lower.Contains("derecha") || // spa
                lower.Contains("prave") ||   // hrv
                lower.Contains("dreapta") || // ron
                lower.Contains("droite") ||  // fra
                lower.Contains("правое") ||  // rus
                lower.Contains("direita") || // por
                lower.Contains("recht") ||  // deu
                lower.Contains("prawe") ||  // pol
                lower.Contains("δεξιά ρόδα")    // ελλ
                ) {
                pd.td[which].lr = "Right";
            } else if (lower.Contains("left") || // eng
                       lower.Contains("sinistra") || // ita
                       lower.Contains("izquierda") || // spa
                       lower.Contains("leve") ||     // hrv
                       lower.Contains("stanga") ||   // ron
                       lower.Contains("gauche") ||   // fra
                       lower.Contains("левое") ||    // rus
                       lower.Contains("esquerda") || // por
                       lower.Contains("linke") ||  // deu
                       lower.Contains("lewe") ||   // pol
                       lower.Contains("αριστερό τιμόνι") // ελλ
                       ) {
                pd.td[which].lr = "Left";
            } else {
                // lr was already set to "Left" above, so this branch only warns.
                showMessageBox("Could Not Parse Wheel of Test:\n" + s + " in " + pd.td[which].filename + "\n\nDefaulting to Left", "Header Error");
            }
        }

        private void parseTestTime(string s, int which, CultureInfo ci) {
            string[] element = s.Split(' ');
            ci = CheckCultureInfo(ci);

            // If the last token contains "m", as in AM or PM, it is joined with the token before
            // it so the 12-hour time parses. The time is stored as it was parsed.
            string time = element[element.Length - 1].Trim().ToLower().Contains("m") ? element[element.Length - 2].Trim() + " " + element[element.Length - 1] : element[element.Length - 1].Trim();
            // On failure "::" is stored as a placeholder time and a box is shown; on success the
            // text itself, not dt, is kept.
            if (!DateTime.TryParse(time, ci, DateTimeStyles.None, out DateTime dt)) {
                pd.td[which].timeTested = "::";
                showMessageBox("Could Not Parse Test Time:\n" + s + " in " + pd.td[which].filename, "Header Error");
            } else {
                pd.td[which].timeTested = time;
            }
        }

        /// <summary>
        /// Expects exactly three tokens with the number second; tryParseDouble writes ppm directly,
        /// so a failed parse leaves ppm at 0.
        /// </summary>
        private bool parseSpeed(string s, int which) {
            string[] element = s.Split(' ');
            if (element.Length != 3 || !tryParseDouble(element[1].Trim(), out pd.td[which].ppm)) {
                showMessageBox("Could Not Parse Speed in " + pd.td[which].filename, "Header Error");
                return false;
            }
            return true;
        }

        private bool parseTemperature(string s, int which) {
            string[] element = s.Split(' ');
            int result = 0;
            double dbl;

            // Three tokens put the value at index 1; four tokens, as with a two-word label, put it
            // at index 2. result marks the units token in either case.
            if (element.Length == 3 && tryParseDouble(element[1].Trim(), out dbl)) {
                result = 2;
            } else if (element.Length == 4 && tryParseDouble(element[2].Trim(), out dbl)) {
                result = 3;
            }

            if (result == 0) {
                showMessageBox("Could Not Parse Temperature in " + pd.td[which].filename, "Header Error");
                return false;
            } else {
                pd.td[which].tempUnits = element[result].Trim();
                // Stored as value and units joined, e.g. "50 C".
                pd.td[which].temp = element[result - 1].Trim() + " " + element[result].Trim();
            }

            return true;
        }

        /// <summary>
        /// Expects exactly two tokens with an integer second; an empty or extra token fails.
        /// </summary>
        private bool parsePasses(string s, int which) {
            string[] element = s.Split(' ');
            if (element.Length != 2 || !int.TryParse(element[1].Trim(), out int tPasses)) {
                showMessageBox("Could Not Parse # of Passes in " + pd.td[which].filename, "Header Error");
                return false;
            }
            pd.td[which].passes = tPasses;
            // A negative target means none is set yet; either way the target becomes the larger of
            // the existing target and the pass count.
            if (pd.td[which].target < 0) {
                pd.td[which].target = tPasses;
            } else if (tPasses > pd.td[which].target) {
                pd.td[which].target = tPasses;
            } else {
                pd.td[which].passes = tPasses;
            }
            return true;
        }

        private bool parseExpectedRutDepth(string s, int which) {
            string[] element = s.Split(' ');
            // Unlike the other parsers, this one uses double.TryParse with the current culture,
            // not tryParseDouble. On any mismatch it quietly defaults to 12.5 and still returns
            // true.
            if (element.Length != 5 || !Double.TryParse(element[3].Trim(), out double f)) {
                pd.td[which].expectedRutDepth = 12.5;
            } else {
                pd.td[which].expectedRutDepth = f;
            }
            return true;
        }
        private bool parseRutDepth(string s, int which) {
            string[] element = s.Split(' ');
            // The number is parsed only to validate it; the stored text keeps the third and fourth
            // tokens, value and unit, as written.
            if (element.Length != 4 || !tryParseDouble(element[2].Trim(), out double f)) {
                showMessageBox("Could Not Parse # of Rut Depth in " + pd.td[which].filename, "Header Error");
                return false;
            }
            pd.td[which].finalRutDepth = element[2] + " " + element[3];
            return true;
        }
        private bool parseSIP(string s, int which) {
            string[] element = s.Split(' ');
            // Expects exactly three tokens with an integer third.
            if (element.Length != 3 || !int.TryParse(element[2].Trim(), out int result)) {
                showMessageBox("Could Not Parse # of SIP Passes in " + pd.td[which].filename, "Header Error");
                return false;
            }
            pd.td[which].stripInfPnt = result;
            return true;
        }
        private bool parseFail(string s, int which) {
            string[] element = s.Split(' ');
            // Same three-token layout as parseSIP, stored as failPasses.
            if (element.Length != 3 || !int.TryParse(element[2].Trim(), out int result)) {
                showMessageBox("Could Not Parse # of FAIL Passes in " + pd.td[which].filename, "Header Error");
                return false;
            }
            pd.td[which].failPasses = result;
            return true;
        }

        /// <summary>
        /// Commas become dots and all spaces are removed before parsing, so "1 234,5" reaches the
        /// parser as "1234.5"; parsing then uses cultureInfoUs with NumberStyles.Any.
        /// </summary>
        private bool tryParseDouble(string ds, out double d) {
            ds = ds.Replace(",", ".");
            ds = ds.Replace(" ", "");
            return double.TryParse(ds, NumberStyles.Any, cultureInfoUs, out d);
        }
    }
}
