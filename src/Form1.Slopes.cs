/*
 * Fits straight lines and a four-coefficient rut model to rut-depth versus pass data, separating a
 * flatter creep segment from a steeper strip segment and locating where their lines cross.
 * CalcCreepyStripper2 and CalcCreepyStripper3 cut each series at the first depth above 15, pass it
 * to FitLine, and read slopes, crossing x and ratios from the first two EQ_LINE results. FitLine
 * picks a method from the form's radio buttons: the NCAT curve fit in GetNcatFit, or
 * MinMaxSlopeDrMacon, or the windowed search in GetBothSlopes, where LowerSection starts at the
 * index where UpperSection's span ends. When four or more lines come back, FitLine averages the
 * two methods' pairs. Every line built here holds its slope in SlopeIntercpt.X and its intercept
 * in SlopeIntercpt.Y, which GetIntersect relies on. CalcCreepyStripper2 also writes the fit report
 * and draws markers, the fitted curve and a legend on the Graph, and a few button handlers save
 * the picture as a bitmap, show the about box or start PDF export.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using iTextSharp;
using iTextSharp.text;
using iTextSharp.text.pdf;
using MathNet.Numerics;

namespace AlneRel
{
    public partial class Form1 : Form
    {
        #region Various Creepy Stripper Algorithms

        /// <summary>
        /// Given an x value, this function returns the point on the graph linearly interpolated between the neighbouring samples.
        /// </summary>
        /// <param name="aryX">Array of X values</param>
        /// <param name="aryY">Array of Y values</param>
        /// <param name="x">Value to interpolate</param>
        /// <returns>Point of Interpolated Value</returns>
        private System.Drawing.PointF FindPointOnGraph(double[] aryX, double[] aryY, float x)
        {
            // Y starts at -1 and stays there when x lies beyond the last sample, so -1 means no
            // point was found; an x below aryX[0] is extrapolated from the first segment.
            PointF p = new PointF(x, -1);
            for (int i = 1; i < aryX.Length; i++)
            {
                if (aryX[i] >= x)
                {
                    // Straight-line interpolation between samples i-1 and i. Example: aryX
                    // {0,100,200} and aryY {0,2,4} with x=150 stop at i=2 and give 2 +
                    // (4-2)*(150-100)/(200-100) = 3. This assumes aryX ascends; equal neighbouring
                    // x values make the double division infinite or NaN rather than throwing.
                    p.Y = (float)(aryY[i - 1] + (((aryY[i] - aryY[i - 1]) * (p.X - aryX[i - 1])) / (aryX[i] - aryX[i - 1])));
                    break;
                }
            }
            return p;
        }

        /// <summary>
        /// Finds the flattest span covering more than 750 x units. A backward pass picks the far
        /// point whose chord from sample 0 has the smallest absolute slope, and a forward pass then
        /// picks a start point whose chord to that far point is at least as flat. The samples
        /// between the two are then least-squares fitted, with the endpoints stored in a and b and
        /// the slope and intercept in SlopeIntercpt.
        /// </summary>
        private EQ_LINE UpperSection(double[] aryX, double[] aryY)
        {
            float slope;
            int i;

            // Single.MaxValue is passed as the starting slope, so the first candidate chord wins
            // the <= comparison below; the code that follows treats an index of -1 as no span
            // found.
            EQ_LINE slopeIntcept = new EQ_LINE(Single.MaxValue, "RGS1");
            // The loop stops once the chord to sample 0 would cover 750 x units or less, so it
            // never reaches i = 0, and a series spanning 750 or less picks nothing. Example: x
            // {0,500,1000,1500,2000} tries i = 4, 3 and 2 and stops at i = 1.
            for (i = aryY.Length - 1; (aryX[i] - aryX[0]) > 750; i--)
            {
                if ((aryX[i] - aryX[0]) != 0)
                {
                    slope = (float)((aryY[i] - aryY[0]) / (aryX[i] - aryX[0]));
                    // With <= a later tie wins, and because i falls, ties go to the nearer far
                    // point.
                    if (Math.Abs(slope) <= Math.Abs(slopeIntcept.SlopeIntercpt.X))
                    {
                        slopeIntcept.SlopeIntercpt.X = slope;
                        slopeIntcept.index2 = i;
                    }
                }
            }
            if (slopeIntcept.index2 > -1)
            {
                slope = slopeIntcept.SlopeIntercpt.X;
                // This pass keeps comparing against the first pass's slope rather than restarting.
                // At i = 0 it recomputes exactly that winning chord, so index1 is set at least to
                // 0 whenever index2 was found.
                for (i = 0; (aryX[slopeIntcept.index2] - aryX[i]) > 750; i++)
                {
                    if ((aryX[slopeIntcept.index2] - aryX[i]) != 0)
                    {
                        slope = (float)((aryY[i] - aryY[slopeIntcept.index2]) / (aryX[i] - aryX[slopeIntcept.index2]));
                        if (Math.Abs(slope) <= Math.Abs(slopeIntcept.SlopeIntercpt.X))
                        {
                            slopeIntcept.SlopeIntercpt.X = slope;
                            slopeIntcept.index1 = i;
                        }
                    }
                }
                if (slopeIntcept.index1 > -1)
                {
                    // The window runs from index1 to index2 inclusive; for example, index1 2 and
                    // index2 9 copy 8 samples.
                    double[] x = new double[slopeIntcept.index2 - (slopeIntcept.index1) + 1];
                    double[] y = new double[x.Length];

                    slopeIntcept.a.X = (float)aryX[slopeIntcept.index1];
                    slopeIntcept.a.Y = (float)aryY[slopeIntcept.index1];

                    slopeIntcept.b.X = (float)aryX[slopeIntcept.index2];
                    slopeIntcept.b.Y = (float)aryY[slopeIntcept.index2];
                    Array.Copy(aryX, slopeIntcept.index1, x, 0, x.Length);
                    Array.Copy(aryY, slopeIntcept.index1, y, 0, x.Length);

                    // MathNet's Fit.Line returns the least-squares intercept as Item1 and the
                    // slope as Item2, so the chord slope used for the search is replaced by the
                    // fitted line.
                    Tuple<double, double> mb = MathNet.Numerics.Fit.Line(x, y);

                    slopeIntcept.SlopeIntercpt.X = (float)mb.Item2;
                    slopeIntcept.SlopeIntercpt.Y = (float)mb.Item1;
                }
            }
            return slopeIntcept;
        }
        /// <summary>
        /// Mirror of UpperSection for the steepest span, starting at strtIndx. The forward pass
        /// picks the start whose chord to the last sample is steepest, and the backward pass picks
        /// the end whose chord from that start is steepest. The samples between them are then
        /// least-squares fitted.
        /// </summary>
        private EQ_LINE LowerSection(double[] aryX, double[] aryY, int strtIndx)
        {
            float slope = 0;
            EQ_LINE slopeIntcept = new EQ_LINE(0, "RGS2");
            for (int i = strtIndx; (aryX[aryY.Length - 1] - aryX[i] > 750); i++)
            {
                slope = (float)((aryY[i] - aryY[aryX.Length - 1]) / (aryX[i] - aryX[aryX.Length - 1]));
                // The slope starts at 0 and the comparison is strict, so the earliest of equally
                // steep chords wins, and an entirely flat stretch leaves index1 unset.
                if (Math.Abs(slope) > Math.Abs(slopeIntcept.SlopeIntercpt.X))
                {
                    slopeIntcept.SlopeIntercpt.X = slope;
                    slopeIntcept.index1 = i;
                }
            }
            if (slopeIntcept.index1 > -1)
            {
                // Reset so the backward search compares only chords that share the chosen start.
                slopeIntcept.SlopeIntercpt.X = 0;
                // j moves back from the last sample until the span from index1 is 750 or less; the
                // strict > keeps the farthest end among equally steep chords.
                for (int j = aryY.Length - 1; (aryX[j] - aryX[slopeIntcept.index1] > 750); j--)
                {
                    slope = (float)((aryY[j] - aryY[slopeIntcept.index1]) / (aryX[j] - aryX[slopeIntcept.index1]));
                    if (Math.Abs(slope) > Math.Abs(slopeIntcept.SlopeIntercpt.X))
                    {
                        slopeIntcept.SlopeIntercpt.X = slope;
                        slopeIntcept.index2 = j;
                    }
                }
                if (slopeIntcept.index2 > -1)
                {
                    double[] x = new double[slopeIntcept.index2 - slopeIntcept.index1 + 1];
                    double[] y = new double[x.Length];

                    Array.Copy(aryX, slopeIntcept.index1, x, 0, x.Length);
                    Array.Copy(aryY, slopeIntcept.index1, y, 0, x.Length);

                    // As in UpperSection, Item2 becomes the slope and Item1 the intercept.
                    Tuple<double, double> mb = MathNet.Numerics.Fit.Line(x, y);




                    slopeIntcept.a.X = (float)aryX[slopeIntcept.index1];
                    slopeIntcept.a.Y = (float)aryY[slopeIntcept.index1];

                    slopeIntcept.b.X = (float)aryX[slopeIntcept.index2];
                    slopeIntcept.b.Y = (float)aryY[slopeIntcept.index2];

                    slopeIntcept.SlopeIntercpt.X = (float)mb.Item2;
                    slopeIntcept.SlopeIntercpt.Y = (float)mb.Item1;
                }
            }
            return slopeIntcept;
        }

        /// <summary>
        /// Returns nothing when no upper span is found; otherwise it returns [upper, lower], both
        /// coloured c, with the lower search starting at the upper span's end index and the upper
        /// line marked valid.
        /// </summary>
        private EQ_LINE[] GetBothSlopes(double[] aryX, double[] aryY, System.Drawing.Color c)
        {
            List<EQ_LINE> myModel = new List<EQ_LINE>();
            EQ_LINE rgs1 = UpperSection(aryX, aryY);
            if (rgs1.index1 > -1)
            {
                rgs1.valid = true;
                EQ_LINE rgs2 = LowerSection(aryX, aryY, rgs1.index2);
                rgs2.c = rgs1.c = c;
                // ratio is the lower slope over the upper slope; for example, 0.003 / 0.001 gives
                // 3. An upper slope of 0 yields an infinite or NaN float rather than an exception.
                rgs2.ratio = rgs1.ratio = rgs2.SlopeIntercpt.X / rgs1.SlopeIntercpt.X;
                // The lower line counts only if it was found and its slope differs from the upper
                // by more than 0.0002; for example, 0.0010 against 0.0011 leaves it invalid.
                if (rgs2.index1 > -1 && Math.Abs(rgs1.SlopeIntercpt.X - rgs2.SlopeIntercpt.X) > 0.0002)
                {
                    rgs2.valid = true;
                }
                else
                {
                    rgs2.valid = false;
                }
                myModel.Add(rgs1);
                myModel.Add(rgs2);
            }

            return myModel.ToArray();
        }

        /// <summary>
        /// Fits the NCAT rut model and derives the creep and strip slopes from it
        /// </summary>
        /// <param name="c">Color</param>
        /// <returns>EQ_LINE[]</returns>
        private EQ_LINE[] GetNcatFit(double[] aryXt, double[] aryYt, System.Drawing.Color c, double expectedRutDepth)
        {
            // This is the header of the fit report appended to TxtBxNCAT; the lines below add the
            // solver settings, coefficients, creep and strip points and the crossing.
            TxtBxNCAT.Text += "Rut=A*Pass^B+C*(e^(D*Pass)-1)\r\n";
            double[] initGuess = new double[] { 0.25, 0.338, 0.04, 0.0006 };
            // determine fit to power curve
            SolveFit solver = new SolveFit(aryXt, aryYt, initGuess);

            expectedRutDepth = expectedRutDepth <= 0 ? 12.5 : expectedRutDepth;

            // Both lines start invalid and become valid only in the creep block below, so every
            // call returns exactly two NCAT entries even when the fit yields no creep point.
            EQ_LINE[] eqLine = new EQ_LINE[2];
            eqLine[0] = new EQ_LINE(0, "NCAT");
            eqLine[0].valid = false;
            eqLine[1] = new EQ_LINE(0, "NCAT");
            eqLine[1].valid = false;
            eqLine[0].c = eqLine[1].c = c;

            // Levenberg-Marquardt gets lower and upper coefficient bounds from the settings, while
            // Nelder-Mead is called without bounds. Either way, the coefficients A to D of the
            // report formula are stored on the creep line only.
            if (RdBtnLeven.Checked)
            {
                initGuess = new double[] { Properties.Settings.Default.LevenInitA, Properties.Settings.Default.LevenInitB, Properties.Settings.Default.LevenInitC, Properties.Settings.Default.LevenInitD };

                double[] lowerBound = new double[4];
                lowerBound[0] = Properties.Settings.Default.LevenLowBndA;
                lowerBound[1] = Properties.Settings.Default.LevenLowBndB;
                lowerBound[2] = Properties.Settings.Default.LevenLowBndC;
                lowerBound[3] = Properties.Settings.Default.LevenLowBndD;
                
                double[] upperBound = new double[4];
                upperBound[0] = Properties.Settings.Default.LevenUpBndA;
                upperBound[1] = Properties.Settings.Default.LevenUpBndB;
                upperBound[2] = Properties.Settings.Default.LevenUpBndC;
                upperBound[3] = Properties.Settings.Default.LevenUpBndD;

                eqLine[0].coef = solver.SolveLevenbergMarquardt(lowerBound, upperBound);
                TxtBxNCAT.Text += "  (Levenberg Marquardt Fit)";
                TxtBxNCAT.Text += "\r\nMax Iter:" + Properties.Settings.Default.LevenIter;
                TxtBxNCAT.Text += " Gradient:" + Properties.Settings.Default.LevenGradTol;
                TxtBxNCAT.Text += "\r\nFunc Tol:" + Properties.Settings.Default.LevenFunTol;
                TxtBxNCAT.Text += " Step Tol:" + Properties.Settings.Default.LevenStepTol;
                TxtBxNCAT.Text += "\r\nInit Mu:" + Properties.Settings.Default.LevenInitMu;
                TxtBxNCAT.Text += "\r\nInit Guess:" + string.Join(",", initGuess);
                TxtBxNCAT.Text += "\r\nLower Bounds:" + string.Join(",", lowerBound);
                TxtBxNCAT.Text += "\r\nUpper Bounds:" + string.Join(",", upperBound);
            }
            else
            {
                initGuess = new double[] { Properties.Settings.Default.NeldInitA, Properties.Settings.Default.NeldInitB, Properties.Settings.Default.NeldInitC, Properties.Settings.Default.NeldInitD };
                eqLine[0].coef = solver.SolveNelderMeadSimplex();
                TxtBxNCAT.Text += "  (Nelder Mead Simplex Fit)";
                TxtBxNCAT.Text += "\r\nMax Iter:" + Properties.Settings.Default.NelderIter;
                TxtBxNCAT.Text += " Convergence:" + Properties.Settings.Default.NelderConvTol;
                TxtBxNCAT.Text += "\r\nInit Guess:{" + string.Join(",", initGuess) + "}";            
            }
            
            double creepSlope;

            // The same output fills the creep point, its index, both curve point lists and the
            // creep slope.
            solver.GetMinimumSlope(out eqLine[0].xVal, out eqLine[0].yVal, out eqLine[0].index2, out eqLine[1].NcatFit, out eqLine[0].NcatFit, out creepSlope);
            TxtBxNCAT.Text += "\r\nIter.:" + solver.Iterations + " Sum Sq:" + solver.SumSquares.ToString("0.0#");
            TxtBxNCAT.Text += "\r\nA = " + eqLine[0].coef[0];
            TxtBxNCAT.Text += "\r\nB = " + eqLine[0].coef[1];
            TxtBxNCAT.Text += "\r\nC = " + eqLine[0].coef[2];
            TxtBxNCAT.Text += "\r\nD = " + eqLine[0].coef[3];

            // calculate creepy
            if (eqLine[0].coef.Length == 4 && creepSlope > 0 && eqLine[0].xVal > 0)
            {
                TxtBxNCAT.Text += "\r\nCreep X: " + eqLine[0].xVal + "    Y: " + eqLine[0].yVal.ToString("0.000");
                // This is the tangent through the creep point, with intercept = y - slope*x; for
                // example, slope 0.0005 at (4000, 3.0) gives 3.0 - 2.0 = 1.0. The report shows
                // slopes multiplied by 1000.
                double intc = eqLine[0].yVal - (creepSlope * eqLine[0].xVal);
                TxtBxNCAT.Text += "\r\n  Slope: " + (creepSlope * 1000).ToString("0.000") + " Int: " + intc.ToString("0.000");
                eqLine[0].SlopeIntercpt = new PointF((float)creepSlope, (float)intc);
                eqLine[0].valid = true;

                //calculate stripper
                eqLine[1].index2 = eqLine[1].index1 = eqLine[1].NcatFit.Count - 1;
                eqLine[1].xVal = eqLine[1].NcatFit[eqLine[1].NcatFit.Count - 1];
                eqLine[1].yVal = solver.SolveForY(eqLine[1].xVal, eqLine[0].coef);
                double stripSlope = solver.Solve1stDerivative(eqLine[1].xVal, eqLine[0].coef);
                double intercept = eqLine[1].yVal - (stripSlope * eqLine[1].xVal);
                TxtBxNCAT.Text += "\r\nStrip X: " + eqLine[1].xVal + "    Y: " + eqLine[1].yVal.ToString("0.000");
                TxtBxNCAT.Text += "\r\n  Slope: " + (stripSlope * 1000).ToString("0.000") + " Int: " + intercept.ToString("0.000");
                eqLine[1].SlopeIntercpt = new PointF((float)stripSlope, (float)intercept);
                // As in the windowed method, the strip line counts only if its slope differs from
                // the creep slope by more than 0.0002.
                if (Math.Abs(eqLine[0].SlopeIntercpt.X - eqLine[1].SlopeIntercpt.X) > 0.0002)
                {
                    eqLine[1].valid = true;
                }

                // ratio is strip over creep and ratDif is their absolute difference; both lines
                // carry the same values, so callers can read either one.
                eqLine[0].ratio = eqLine[1].ratio = eqLine[1].SlopeIntercpt.X / eqLine[0].SlopeIntercpt.X;
                eqLine[0].ratDif = eqLine[1].ratDif = Math.Abs(eqLine[0].SlopeIntercpt.X - eqLine[1].SlopeIntercpt.X);
                TxtBxNCAT.Text += "\r\n  Ratio: " + eqLine[1].ratio.ToString("0.000") + " Diff: " + eqLine[1].ratDif.ToString("0.000");
                // The tangents' crossing is only reported here; FitLine recomputes the
                // intersection for the lines it returns.
                System.Drawing.PointF myPnt = GetIntersect(eqLine[0].SlopeIntercpt, eqLine[1].SlopeIntercpt);
                TxtBxNCAT.Text += "\r\n  SIP X: " + myPnt.X.ToString("0.000") + "  Y: " + myPnt.Y.ToString("0.000");
            }

            TxtBxNCAT.Text += "\r\n\r\n";
            return eqLine;
        }

        /// <summary>
        /// Fit Line routine determines either a backwards min/max to find RGS and associated UGS, both
        /// </summary>
        /// <param name="c">Color</param>
        /// <returns>List<EQ_LINE></returns>
        private List<EQ_LINE> FitLine(double[] aryX, double[] aryY, System.Drawing.Color c, double expectedRutDepth)
        {
            // Reduces the chosen method's output to a creep line followed by a strip line that
            // share one Intersection. With four or more entries, entries 0 and 2 and entries 1 and
            // 3 are averaged, which assumes each method lists its creep line before its strip
            // line.
            List<EQ_LINE> myModel = new List<EQ_LINE>();
            EQ_LINE[] myLine = { new EQ_LINE(0, "Both"), new EQ_LINE(0, "Both") };

            // This case-insensitive project-name check only makes PnlWindow visible; nothing else
            // here depends on it.
            if (txBxProjName.Text.ToLower().Equals("brimeto"))
            {
                PnlWindow.Visible = true;
            }


            if (RdBtnUseNcatMethod.Checked)
            {
                PnlFit.Visible = true;
                myModel.AddRange(GetNcatFit(aryX, aryY, c, expectedRutDepth));
            }
            else
            {
                PnlFit.Visible = false;
                // The Both option appends the MinMaxSlopeDrMacon lines before the GetBothSlopes
                // lines, which is the order the averaging below relies on.
                if (rdBtnBoth.Checked)
                {
                    myModel.AddRange(MinMaxSlopeDrMacon(aryX, aryY, c));
                    myModel.AddRange(GetBothSlopes(aryX, aryY, c));
                }
                else if (rdBtnWindow.Checked)
                {
                    myModel.AddRange(MinMaxSlopeDrMacon(aryX, aryY, c));
                }
                else
                {
                    myModel.AddRange(GetBothSlopes(aryX, aryY, c));
                }
            }

            int count = myModel.Count;
            if (count > 3)
            {
                float middleStart = 0;
                float middleEnd = 0;
                // Sums the start and end indexes of entries 0 and 2. For example, index1 values 10
                // and 13 give 23, and 23 / 2 = 11.5 rounds away from zero to 12.
                for (int i = 0; i < 4; i += 2)
                {
                    middleStart += myModel[i].index1;
                    middleEnd += myModel[i].index2;
                }

                // Each pass overwrites myLine, so with exactly four entries the slope and
                // intercept are the means of entries 0 and 2 (creep) and of entries 1 and 3
                // (strip).
                for (int i = 0; i < count; i += 4)
                {
                    myLine[0].SlopeIntercpt = new PointF((myModel[i].SlopeIntercpt.X + myModel[i + 2].SlopeIntercpt.X) / 2, (myModel[i].SlopeIntercpt.Y + myModel[i + 2].SlopeIntercpt.Y) / 2);
                    myLine[0].c = c;
                    myLine[1].SlopeIntercpt = new PointF((myModel[i + 1].SlopeIntercpt.X + myModel[i + 3].SlopeIntercpt.X) / 2, (myModel[i + 1].SlopeIntercpt.Y + myModel[i + 3].SlopeIntercpt.Y) / 2);
                    myLine[1].c = c;
                }
                myLine[0].index1 = (int)Math.Round(middleStart / 2, 0, MidpointRounding.AwayFromZero);
                myLine[0].index2 = (int)Math.Round(middleEnd / 2, 0, MidpointRounding.AwayFromZero);
                myLine[1].valid = myLine[0].valid = true;
                // The x comes from the two lines' crossing, but y is read from the data curve at
                // that x, so Intersection.Y is -1 when the crossing lies past the last sample.
                myLine[0].Intersection = myLine[1].Intersection = FindPointOnGraph(aryX, aryY, GetIntersect(myLine[0].SlopeIntercpt, myLine[1].SlopeIntercpt).X);
                myLine[0].ratio = myLine[1].ratio = myLine[1].SlopeIntercpt.X / myLine[0].SlopeIntercpt.X;

                return new List<EQ_LINE>(myLine);
            }
            else if (count > 1)
            {
                // With two or three lines, only the first two are kept and returned as creep and
                // strip, with the same curve-based Intersection.
                while (myModel.Count > 2)
                {
                    myModel.RemoveAt(2);
                }

                myLine[0] = myModel[0];
                myLine[1] = myModel[1];

                myLine[0].Intersection = myLine[1].Intersection = FindPointOnGraph(aryX, aryY, GetIntersect(myLine[0].SlopeIntercpt, myLine[1].SlopeIntercpt).X);
                return new List<EQ_LINE>(myLine);
            }
            else if (count == 1)
            {
                // A single line is returned unchanged, with no Intersection computed.
                return myModel;
            }
            else
            {
                return new List<EQ_LINE>();
            }
        }

        /// <summary>
        /// Fits one series and, if ckBxSIP is checked, draws the result on gr. It returns {creep
        /// slope, strip slope, crossing x, slope difference, slope ratio}, all zero when fewer than
        /// two lines come back or the fit throws. SipFound is true only when the strip line is
        /// valid.
        /// </summary>
        private double[] CalcCreepyStripper2(double[] aryX, double[] aryY,
            ref Graph gr, System.Drawing.Color color, int maxX, int whichCreepy, bool usePicBx, float fontSize, out bool SipFound, bool isLeft, double expectedRutDepth)
        {
            List<EQ_LINE> myModel = new List<EQ_LINE>();
            int PixelWidth = gr.getPixelWidth();

            int i;
            int count = aryY.Length - 1;
            SipFound = false;
            double[] retNum = new double[5];
            double[] myAryX = null;
            double[] myAryY = null;
            EQ_LINE[] myLines = new EQ_LINE[] { };

            if (aryX.Length > 5 && aryY.Length > 5)
            {
                // count becomes the index of the first depth above 15, so that sample and all
                // after it are dropped; if no depth exceeds 15, count stays Length - 1 and only
                // the last sample is dropped.
                for (i = 0; i < aryY.Length; i++)
                    if (aryY[i] > 15)
                    {
                        count = i;
                        break;
                    }
                // If the first depth already exceeds 15, count is 0 and Max() on the empty array
                // throws. This catch, like any failure inside FitLine, clears the model and leaves
                // retNum all zero.
                try
                {
                    myAryX = new double[count];
                    Array.Copy(aryX, myAryX, count);
                    maxX = (int)myAryX.Max();

                    myAryY = new double[count];
                    Array.Copy(aryY, myAryY, count);

                    myModel = FitLine(myAryX, myAryY, color, expectedRutDepth);

                    if (myModel.Count > 1)
                    {
                        retNum[0] = myModel[0].SlopeIntercpt.X;
                        retNum[1] = myModel[1].SlopeIntercpt.X;
                        retNum[2] = myModel[0].Intersection.X;
                        retNum[3] = myModel[1].ratDif;
                        retNum[4] = myModel[1].ratio;
                        if (myModel[1].valid)
                        {
                            SipFound = true;
                        }
                    }
                }
                catch (Exception)
                {
                    myModel.Clear();
                }

            }
            if (ckBxSIP.Checked)
            {
                string add = "SIP:";
                string leg = "";
                // The pixel width is set to 1 for the markers and lines, and then restored to the
                // saved width on both branches.
                gr.setPixelWidth(1);
                if (myModel.Count > 0 && myModel[0].valid)
                {
                    leg = "Creep:(" + myModel[0].SlopeIntercpt.X.ToString("0.0000") + "," + myModel[0].SlopeIntercpt.Y.ToString("0.00") + ") ";
                }
                else
                {
                    leg += "Creep:NA ";
                }
                string intersect = "";
                if (myModel.Count > 1)
                {
                    if (myModel[0].valid)
                    {
                        float cmX = myModel[0].index1;
                        float stX = myModel[0].index2;
                        int mid = (int)Math.Round((cmX + stX) / 2, 0, MidpointRounding.AwayFromZero);

                        PointF pcm;
                        // NCAT fits mark the solver's creep point. Other methods mark the sample
                        // midway between the creep line's index1 and index2; these indexes point
                        // into the truncated copy, which starts at sample 0, so they address the
                        // same samples in aryX and aryY.
                        if (myModel[0].type.ToUpper().Contains("NCAT"))
                        {
                            pcm = new PointF((float)myModel[0].xVal, (float)myModel[0].yVal);
                        }
                        else
                        {
                            pcm = new PointF((float)aryX[mid], (float)aryY[mid]);
                        }
                        // The marker is drawn with nine CirclePoint calls at one point, using the
                        // values 11 to 19.
                        for (i = 11; i < 20; i++)
                        {
                            gr.CirclePoint(pcm, color, i);
                        }
                        intersect = " SN:(" + pcm.X.ToString("0") + ", " + (pcm.Y).ToString("0.0") + ")";
                    }

                    if (myModel[1].valid)
                    {
                        for (i = 11; i < 20; i++)
                        {
                            gr.CirclePoint(myModel[0].Intersection, color, i);
                        }
                        leg = leg + "Strip:(" + myModel[1].SlopeIntercpt.X.ToString("0.0000") + "," + myModel[1].SlopeIntercpt.Y.ToString("0.00") + ") ";
                        // The legend shows the crossing x rounded to a whole number and its y to
                        // one decimal, followed by the strip-minus-creep difference and the
                        // strip/creep ratio.
                        add += "(" + Math.Round(myModel[0].Intersection.X, 0) + "," + myModel[0].Intersection.Y.ToString("0.0") + ")" + " SS-CS=" + myModel[1].ratDif.ToString("0.####") + " SS/CS=" + myModel[1].ratio.ToString("0.##");
                    }
                    else
                    {
                        leg = leg + "Strip:NA ";
                        add += "Not Found";
                    }

                    add = leg + add;
                    // For NCAT fits, the fitted curve itself is drawn in lime green from the two
                    // NcatFit lists.
                    if (myModel[0].type.Contains("NCAT"))
                    {
                        gr.AddPoints(myModel[0].NcatFit.ToArray(), myModel[1].NcatFit.ToArray(), System.Drawing.Color.LimeGreen);
                    }

                    if (ckBxShowBiLines.Checked)
                    {
                        if (myModel.Count > 0)
                        {
                            for (int j = 0; j < myLines.Length; j++)
                                myModel.Add(myLines[j]);
                            // With usePicBx, the drawn image replaces pictureBox1's image;
                            // otherwise only the graph object draws.
                            if (usePicBx)
                            {
                                pictureBox1.Image = gr.DrawLines(myModel.ToArray());
                            }
                            else
                            {
                                gr.DrawLines(myModel.ToArray());
                            }
                        }
                    }
                    gr.setPixelWidth(PixelWidth);
                }
                else
                {
                    // With fewer than two lines the text is just SIP:Not Found with no creep
                    // legend, and any lines are drawn at the restored pixel width.
                    add += "Not Found";
                    gr.setPixelWidth(PixelWidth);
                    if (ckBxShowBiLines.Checked)
                    {
                        if (myModel.Count > 0)
                        {
                            for (int j = 1; j < myLines.Length; j++)
                                myModel.Add(myLines[j]);

                            if (usePicBx)
                            {
                                pictureBox1.Image = gr.DrawLines(myModel.ToArray());
                            }
                            else
                            {
                                gr.DrawLines(myModel.ToArray());
                            }
                        }
                    }
                }
                // intersect is empty unless a creep marker was drawn, so the label is the legend
                // text alone in that case.
                gr.AddString2(color, add + intersect, whichCreepy, fontSize, isLeft);
            }
            return retNum;
        }

        /// <summary>
        /// Performs the same truncation and fit as CalcCreepyStripper2, with a white colour and no
        /// drawing. It returns {creep slope, strip slope, crossing x} and sets SipFound whenever
        /// two or more lines come back, whether or not the strip line is valid.
        /// </summary>
        private double[] CalcCreepyStripper3(double[] aryX, double[] aryY, out bool SipFound, double expectedRutDepth)
        {
            List<EQ_LINE> myModel = new List<EQ_LINE>();
            int PixelWidth = gr.getPixelWidth();

            int i;
            int count = aryY.Length - 1;
            SipFound = false;
            double[] retNum = new double[3];
            double[] myAryX = null;
            double[] myAryY = null;
            EQ_LINE[] myLines = new EQ_LINE[] { };

            if (aryX.Length > 5 && aryY.Length > 5)
            {
                for (i = 0; i < aryY.Length; i++)
                    if (aryY[i] > 15)
                    {
                        count = i;
                        break;
                    }
                try
                {
                    myAryX = new double[count];
                    Array.Copy(aryX, myAryX, count);
                    double maxX = myAryX.Max();

                    myAryY = new double[count];
                    Array.Copy(aryY, myAryY, count);

                    myModel = FitLine(myAryX, myAryY, System.Drawing.Color.White, expectedRutDepth);

                    if (myModel.Count > 1)
                    {
                        retNum[0] = myModel[0].SlopeIntercpt.X;
                        retNum[1] = myModel[1].SlopeIntercpt.X;
                        retNum[2] = myModel[0].Intersection.X;
                        SipFound = true;
                    }
                }
                catch
                {
                    myModel.Clear();
                }

            }

            return retNum;
        }

        #endregion

        #region ET_HelperFunctions
        private System.Drawing.PointF GetIntersect(System.Drawing.PointF si1, System.Drawing.PointF si2)
        {
            // Each PointF holds a line as X = slope and Y = intercept, so solving m1*x + b1 = m2*x
            // + b2 gives x = (b2 - b1)/(m1 - m2). Example: (0.0005, 2) and (0.002, -10) give x =
            // -12 / -0.0015 = 8000 and y = 0.0005*8000 + 2 = 6. Equal slopes make the float
            // division infinite or NaN instead of throwing.
            System.Drawing.PointF myAns = new PointF();
            myAns.X = (si2.Y - si1.Y) / (si1.X - si2.X);
            myAns.Y = (si1.X * myAns.X) + si1.Y;
            return myAns;
        }

        #endregion ET_HelperFunctions

        #region ET_Button_Events
        private void button3_Click(object sender, System.EventArgs e)
        {
            // Clears the previous name and limits the dialog to bitmaps; the extension is appended
            // when the chosen name lacks it, compared case-insensitively.
            saveFileDialog1.FileName = "";
            saveFileDialog1.Filter = "Bitmap(.bmp)|*.bmp";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                if (!saveFileDialog1.FileName.ToLower().EndsWith(".bmp"))
                {
                    saveFileDialog1.FileName += ".bmp";
                }
                pictureBox1.Image.Save(saveFileDialog1.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
            }
        }

        private void btnAbout_Click(object sender, EventArgs e)
        {
            // Show opens the about box modelessly, so the main form stays usable.
            SplashScreen.SplashScreen aboutBox = new SplashScreen.SplashScreen();
            aboutBox.Show();
        }

        private void saveAsPDFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SavePDF(false);
        }


        #endregion ET_Button_Events
    }

}
