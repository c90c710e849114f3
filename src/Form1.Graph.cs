/*
 * Draws rut-depth-versus-passes charts for one or two data sets in pd.td, chosen by pd.left and
 * pd.right. GraphData draws onto the shared Graph gr and puts the result in pictureBox1 and
 * pictureBox4, filling the creep, strip-slope and inflection text boxes on the way. GraphData2
 * draws the same data onto its own Graph and returns a bitmap of a requested size, advancing
 * progressBar1 as it goes. Both use the same checkboxes to choose overlays: machine lines from
 * CalcCreepyStripper2, average lines from AddAvg, maximum lines from AddMax, and rut-limit lines.
 * MeasureString sizes legend text. MinMaxSlopeDrMacon finds the flattest window, then the steepest
 * window after it, and fits a line to each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Drawing;
using System.Management;
using MathNet.Numerics;

namespace AlneRel
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Builds the on-screen chart from scratch on each call. Every later gr call (getMinX,
        /// getMaxY, GetPixel, AddString) depends on gr.drawGraph having run earlier in this method.
        /// </summary>
        private void GraphData()
        {
            // A set doNotGraph flag leaves both picture boxes and all text boxes unchanged.
            if (doNotGraph)
                return;
            // Only kept when neither side is selected. Otherwise it is replaced by the larger rut
            // limit of the selected sides.
            double yMax = 15;
            List<string> strings = new List<string>();
            List<Color> colors = new List<Color>();
            List<float> deltaWidth = new List<float>();
            double[] eqTemp;
            // Used to cut each file name at its first ".txt" for the legend, so "run7.txt" becomes
            // "run7".
            string[] splitter = { ".txt" };
            int lrCount = 0, maxPassCount = 0, index = 0;
            double otherStripInfPnt = -1;
            double[][] aryD, aryG;
            double[][] ary = null;
            int RutIndex = 0;

            // A new Graph replaces the field each time, so lines and strings added by a previous
            // call are not carried over.
            gr = new Graph();
            gr.setBackGroundColor(Color.White);
            gr.setPixelWidth(3);
            axis[0] = "Passes";
            axis[1] = axis[2] = "";
            TxtBxNCAT.Text = "";
            // When both sides exist, the left entry becomes the primary index and the right entry
            // is reached as index ^ 1. Example: left limit 12.5 and right limit 10 give yMax =
            // 12.5 and lrCount = 2.
            if (pd.left >= 0)
            {
                yMax = pd.td[pd.left].RutLimit;
                index = pd.left;
                axis[1] = pd.td[pd.left].filename;
                maxPassCount = pd.td[pd.left].pass.Count;
                lrCount = 1;
                if (pd.right >= 0)
                {
                    if (pd.td[pd.right].RutLimit > yMax)
                        yMax = pd.td[pd.right].RutLimit;
                    lrCount++;
                    axis[2] = pd.td[pd.right].filename;
                    if (pd.td[pd.right].pass.Count > maxPassCount)
                        maxPassCount = pd.td[pd.right].pass.Count;
                }
            }
            else if (pd.right >= 0)
            {
                yMax = pd.td[pd.right].RutLimit;
                axis[1] = pd.td[pd.right].filename;
                index = pd.right;
                lrCount = 1;
            }
            if (lrCount > 0)
            {
                // Slot 0 holds the shared pass (x) values, slot 1 the primary side's depths, and
                // slot 2 the other side's depths when there are two. ary keeps full-resolution
                // data for calculations, while aryG holds what is actually plotted.
                ary = new double[lrCount + 1][];
                aryG = new double[lrCount + 1][];
                // index ^ 1 is read even when only one side is selected, so pd.td needs valid
                // entries at both indexes. The longer pass list becomes the x-axis. Example: 120
                // left passes and 150 right passes select the right list.
                if (pd.td[index].pass.Count < pd.td[index ^ 1].pass.Count)
                {
                    aryG[0] = ary[0] = pd.td[index ^ 1].pass.ToArray();
                }
                else
                    aryG[0] = ary[0] = pd.td[index].pass.ToArray();//if no left data, must be right <is true per above
                // RutIndex is the highest pass value on the primary side. The next statement
                // replaces maxPassCount with the highest pass value on the other side, and that
                // value is what the second CalcCreepyStripper2 call receives.
                if (pd.td[index].pass.Count > 0)
                    RutIndex = (int)pd.td[index].pass.Max();
                if (pd.td[index ^ 1].pass.Count > 0)
                    maxPassCount = (int)pd.td[index ^ 1].pass.Max();

                // The checkbox chooses between adjusted depths (adjRutDepth) and raw depths
                // (RutDepth). The same choice is applied to the thinned lists below.
                if (ckBxForceIncreasingData.Checked)
                {
                    aryG[1] = ary[1] = pd.td[index].adjRutDepth.ToArray();
                    if (lrCount > 1)
                    {
                        aryG[2] = ary[2] = pd.td[index ^ 1].adjRutDepth.ToArray();
                        // otherStripInfPnt is set only when both sides are present. It decides below
                        // whether the second rut limit is drawn.
                        otherStripInfPnt = pd.td[index ^ 1].stripInfPnt;
                    }
                }
                else //!ckBxForceIncreasingData.Checked
                {
                    aryG[1] = ary[1] = pd.td[index].RutDepth.ToArray();
                    if (lrCount > 1)
                    {
                        aryG[2] = ary[2] = pd.td[index ^ 1].RutDepth.ToArray();
                        otherStripInfPnt = pd.td[index ^ 1].stripInfPnt;
                    }
                }
                // Thinned every-Nth-pass data replaces only the plotted arrays in aryG. The
                // machine calculations further down still use the full arrays in ary.
                if (cmBxNthPass.SelectedIndex != 0 && ckBxGraphNthPass.Checked)
                {
                    if (pd.td[index].pass100.Count < pd.td[index ^ 1].pass100.Count)
                    {
                        aryG[0] = pd.td[index ^ 1].pass100.ToArray();
                    }
                    else                                          //data exists and filter already ran
                    {
                        aryG[0] = pd.td[index].pass100.ToArray();
                    }
                    if (ckBxForceIncreasingData.Checked)
                    {
                        aryG[1] = pd.td[index].adjRutDepth100.ToArray();
                        if (lrCount > 1)
                            aryG[2] = pd.td[index ^ 1].adjRutDepth100.ToArray();
                    }
                    else //!ckBxForceIncreasingData.Checked
                    {
                        aryG[1] = pd.td[index].RutDepth100.ToArray();
                        if (lrCount > 1)
                            aryG[2] = pd.td[index ^ 1].RutDepth100.ToArray();
                    }
                }
                #region "are we adding the machine calculated values to the graph"
                //the remainder builds the primar PictureBox with the rut-depth graph
                bool plotMachineData = true;
                // Machine values are hidden only when the machine checkbox is clear and averages
                // or maxima are requested. In every other case the machine checkbox is forced on,
                // so at least one kind of series is always shown.
                if (ckBxAddMachineCalc.Checked == false
                    && (ckBoxAddLogAvg.Checked || ckBxAddLogMax.Checked))
                {
                    plotMachineData = false;
                }
                else
                    ckBxAddMachineCalc.Checked = true;
                #endregion
                // Draws the base chart and sets the axis ranges that all the overlays below are
                // positioned against.
                pictureBox1.Image = gr.drawGraph(aryG,
                    pictureBox1.Height, pictureBox1.Width,
                    pns, axis, ckBxConDots.Checked, plotMachineData, 14, yMax, CkBxFitData.Checked);
                // Resets the pens for the first and second series after drawing. GraphData2 may
                // set pns[1] to red, and this restores blue for later draws.
                pns[1] = new Pen(Color.Blue);           //VoidStrip[0]
                pns[2] = new Pen(Color.Red);            //VoidStrip[1]

                //this is take the plot data and determine market locations
                //including the void line and strip line and fit small tiny cyan
                //lines to identify positions. This match the final graph that
                //is placed into the export pdf file
                if (ckBxSIP.Checked)
                {
                    // Machine overlay lines are drawn one pixel wide. The width returns to 3 once
                    // this block ends.
                    gr.setPixelWidth(1);
                    if (ckBxAddMachineCalc.Checked)
                    {
                        // CalcCreepyStripper2 draws onto gr and returns three values, shown as
                        // creep, strip slope and strip inflection point. It also sets sipFound on
                        // the primary entry through the out parameter.
                        eqTemp = CalcCreepyStripper2(ary[0], ary[1], ref gr, Color.Blue, RutIndex, 1, true, 10, out pd.td[index].sipFound, index == pd.left, pd.td[index].expectedRutDepth);
                        if (index == pd.left)       //index is still previous value, not yet updated
                        {
                            txBxCreapyL.Text = eqTemp[0].ToString("G4");
                            txBxStrSlopeL.Text = eqTemp[1].ToString("G4");
                            if (pd.td[pd.left].sipFound == true)
                            {
                                // Rounds half up to a whole pass, for example 1234.6 gives 1235.
                                txBxStripInfPtL.Text = ((int)(eqTemp[2] + 0.5)).ToString();
                            }
                            else
                            {
                                txBxStripInfPtL.Text = "Not Found"; //index==pd.left 
                            }
                        }
                        else
                        {
                            txBxCreapyR.Text = eqTemp[0].ToString("G4");
                            txBxStrSlopeR.Text = eqTemp[1].ToString("G4");
                            if (pd.td[pd.right].sipFound == true)
                            {
                                txBxStripInfPtR.Text = ((int)(eqTemp[2] + 0.5)).ToString();
                            }
                            else
                            {
                                txBxStripInfPtR.Text = "Not Found"; //index !=pd.left 
                            }
                        }
                    }
                    if (lrCount > 1 && ckBxAddMachineCalc.Checked)
                    {
                        // Switches to the other side for its machine calculation. The switch is
                        // undone after this block, so the rut-limit code below still works on the
                        // primary side.
                        index ^= 1;
                        eqTemp = CalcCreepyStripper2(ary[0], ary[2], ref gr, Color.Red, maxPassCount, 1, true, 10, out pd.td[index].sipFound, index == pd.left, pd.td[index].expectedRutDepth);
                        if (index == pd.left) //index was swapped
                        {
                            txBxCreapyL.Text = eqTemp[0].ToString("G4");
                            txBxStrSlopeL.Text = eqTemp[1].ToString("G4");
                            if (pd.td[pd.left].sipFound == true)
                            {
                                txBxStripInfPtL.Text = ((int)(eqTemp[2] + 0.5)).ToString();
                            }
                            else
                            {
                                // When no inflection point is found for the second side, all three
                                // of its boxes show "Not Found". For the primary side above, only
                                // the inflection box does.
                                txBxCreapyL.Text = txBxStrSlopeL.Text = txBxStripInfPtL.Text = "Not Found";
                            }
                        }
                        else    //I assume it is right now
                        {
                            txBxCreapyR.Text = eqTemp[0].ToString("G4");
                            txBxStrSlopeR.Text = eqTemp[1].ToString("G4");
                            if (pd.td[pd.right].sipFound == true)
                            {
                                txBxStripInfPtR.Text = ((int)(eqTemp[2] + 0.5)).ToString();
                            }
                            else
                            {
                                txBxCreapyR.Text = txBxStrSlopeR.Text = txBxStripInfPtR.Text = "Not Found";
                            }
                        }
                        index ^= 1;
                    }
                    gr.setPixelWidth(3);

                }//get creepy stripper, add lines
                // Draws a dark-gray line at the primary rut limit, spanning gr.getMinX() to
                // gr.getMaxX().
                if (pd.td[index].RutLimit > 0)             //rut limit is set/measured
                {
                    aryD = GetLine(gr.getMinX(), gr.getMaxX(), 0, pd.td[index].RutLimit);
                    gr.AddPoints(aryD[1], aryD[0], Color.DarkGray);
                }
                // A second limit line and a side-labelled caption are drawn only when the other
                // side has a positive strip inflection point and its own positive limit, and its
                // trimmed tb text differs from the primary's. Otherwise one unlabelled caption is
                // drawn for the primary limit.
                if (otherStripInfPnt > 0)
                {
                    if (!pd.td[index].tb.Text.Trim().Equals(pd.td[index ^ 1].tb.Text.Trim())
                        && (pd.td[index ^ 1].RutLimit) > 0)       //both rut limits exist and rut limits not equal
                    {
                        if (pd.td[index].RutLimit > 0)
                            gr.AddString(7500, (float)pd.td[index].RutLimit, Color.Blue, pd.td[index
                                ].lr + " Rut Limit = " + pd.td[index].RutLimit.ToString(), -90, -24);
                        aryD = GetLine(gr.getMinX(), gr.getMaxX(), 0, pd.td[index ^ 1].RutLimit);
                        gr.AddPoints(aryD[1], aryD[0], Color.DarkGray);
                        pictureBox1.Image = gr.AddString(10, (float)pd.td[index ^ 1].RutLimit, Color.Red, pd.td[index ^ 1
                            ].lr + " Rut Limit = " + pd.td[index ^ 1].RutLimit.ToString(), 0, -24);
                    }
                    else if (pd.td[index].RutLimit >= 0)
                        pictureBox1.Image = gr.AddString(7500
                            , (float)pd.td[index].RutLimit, Color.Blue, "Rut Limit = " + pd.td[index].RutLimit.ToString(), -90, -24);
                }
                else if (pd.td[index].RutLimit >= 0)
                    pictureBox1.Image = gr.AddString(7500
                        , (float)pd.td[index].RutLimit, Color.Blue, "Rut Limit = " + pd.td[index].RutLimit.ToString(), -90, -24);
            }
            //let's add the averages calculations
            if (ckBoxAddLogAvg.Checked && lrCount > 0)
            {
                // With two sides the primary index is pd.left, so the primary values go to the L
                // boxes and the other side's to the R boxes. With two sides these boxes are
                // written only when machine values are off. With one side they are written in any
                // case, so averages replace machine values there.
                eqTemp = AddAvg(index, Color.CadetBlue, ref gr, true, 10);
                if (lrCount > 1)
                {
                    var eqTemp2 = AddAvg(index ^ 1, Color.PaleVioletRed, ref gr, true, 10);
                    if (ckBxAddMachineCalc.Checked == false)
                    {
                        txBxCreapyL.Text = eqTemp[0].ToString("G4");
                        txBxStrSlopeL.Text = eqTemp[1].ToString("G4");
                        txBxStripInfPtL.Text = ((int)(eqTemp[2] + 0.5)).ToString();
                        txBxCreapyR.Text = eqTemp2[0].ToString("G4");
                        txBxStrSlopeR.Text = eqTemp2[1].ToString("G4");
                        txBxStripInfPtR.Text = ((int)(eqTemp2[2] + 0.5)).ToString();
                    }
                }
                else
                {
                    if (index == pd.left)
                    {
                        txBxCreapyL.Text = eqTemp[0].ToString("G4");
                        txBxStrSlopeL.Text = eqTemp[1].ToString("G4");
                        txBxStripInfPtL.Text = ((int)(eqTemp[2] + 0.5)).ToString();

                    }
                    else
                    {
                        txBxCreapyR.Text = eqTemp[0].ToString("G4");
                        txBxStrSlopeR.Text = eqTemp[1].ToString("G4");
                        txBxStripInfPtR.Text = ((int)(eqTemp[2] + 0.5)).ToString();
                    }
                }
            }
            //let's add the maximum calculations
            if (ckBxAddLogMax.Checked)
            {
                // With two sides, maximum values fill the boxes only when neither machine nor
                // average values are on, so machine values take precedence, then averages. With
                // one side the maxima always overwrite the boxes.
                eqTemp = AddMax(index, Color.Navy, ref gr, true, 10);
                if (lrCount > 1)
                {
                    var eqTemp2 = AddMax(index ^ 1, Color.Maroon, ref gr, true, 10);
                    if (ckBxAddMachineCalc.Checked == false &&
                        ckBoxAddLogAvg.Checked == false)
                    {
                        txBxCreapyL.Text = eqTemp[0].ToString("G4");
                        txBxStrSlopeL.Text = eqTemp[1].ToString("G4");
                        txBxStripInfPtL.Text = ((int)(eqTemp[2] + 0.5)).ToString();
                        txBxCreapyR.Text = eqTemp2[0].ToString("G4");
                        txBxStrSlopeR.Text = eqTemp2[1].ToString("G4");
                        txBxStripInfPtR.Text = ((int)(eqTemp2[2] + 0.5)).ToString();
                    }
                }
                else
                {
                    if (index == pd.left)
                    {
                        txBxCreapyL.Text = eqTemp[0].ToString("G4");
                        txBxStrSlopeL.Text = eqTemp[1].ToString("G4");
                        txBxStripInfPtL.Text = ((int)(eqTemp[2] + 0.5)).ToString();
                    }
                    else
                    {
                        txBxCreapyR.Text = eqTemp[0].ToString("G4");
                        txBxStrSlopeR.Text = eqTemp[1].ToString("G4");
                        txBxStripInfPtR.Text = ((int)(eqTemp[2] + 0.5)).ToString();
                    }
                }
            }
            // pictureBox4 is given the same image again after the legend is added, at the end of
            // the method.
            pictureBox4.Image = pictureBox1.Image;
            #region "add strings to the graph"
            // The legend is drawn only when the x data and the primary depths each have at least
            // six points.
            if (ary != null && ary[0] != null && ary[1] != null && ary[0].Length > 5 && ary[1].Length > 5)
            {
                var mult = 1;
                double x, maxPixelHeightFirstLine = 0.8, maxonetwo;
                SizeF MeasureFirst = new Size();
                colors.Clear();
                strings.Clear();

                // The size of "Inst" serves as the line height and as the indent for the
                // average-equation lines.
                MeasureFirst = MeasureString("Inst");
                // Computes, for each series, the fraction of the y range lying between its last
                // point and the top. Example: y from 0 to 15 with a last depth of 12 gives 0.2.
                maxPixelHeightFirstLine = maxonetwo = (gr.getMaxY() - ary[1][ary[1].Length - 1]) / (gr.getMaxY() - gr.getMinY());
                if (lrCount > 1)
                    maxonetwo = (gr.getMaxY() - ary[2][ary[2].Length - 1]) / (gr.getMaxY() - gr.getMinY());
                // When both fractions are under 0.67 the legend starts near the bottom (0.01).
                // Otherwise, when both exceed 0.34, it starts near the top (0.92) and stacks with
                // a negative step. Mixed cases start at 0.34. Both 0.5 hits the first test.
                if (maxPixelHeightFirstLine < 0.67 && maxonetwo < 0.67)
                    maxPixelHeightFirstLine = 0.01;
                else if (maxPixelHeightFirstLine > 0.34 && maxonetwo > 0.34)
                {
                    maxPixelHeightFirstLine = 0.92;
                    mult = -1;
                }
                else
                    maxPixelHeightFirstLine = 0.34;
                // Converts the fraction into a y value. Example: 0.92 of a 0 to 15 range gives
                // 13.8.
                maxPixelHeightFirstLine = gr.getMinY() + maxPixelHeightFirstLine * (gr.getMaxY() - gr.getMinY());
                if (ckBxForceIncreasingData.Checked) //fix adjusting of rut data depth
                {
                    strings.Add("Increasing Data");
                    colors.Add(Color.Black);
                    deltaWidth.Add(0);
                }
                if (ckBxAddLogMax.Checked)
                {
                    if (lrCount > 1)
                    {
                        strings.Add(axis[2].Split(splitter, StringSplitOptions.None)[0] + " Max values");
                        colors.Add(Color.Maroon);
                        deltaWidth.Add(0);
                    }
                    strings.Add(axis[1].Split(splitter, StringSplitOptions.None)[0] + " Max values");
                    colors.Add(Color.Navy);
                    deltaWidth.Add(0);
                }
                if (ckBoxAddLogAvg.Checked)
                {
                    if (lrCount > 1)
                    {
                        if (mult < 0)
                        {
                            // Because lines stack in the opposite direction when mult is negative,
                            // the equation text and its heading are added in swapped order, and
                            // the equation line is indented by the width of "Inst".
                            strings.Add(pd.td[1].avgString);
                            colors.Add(Color.PaleVioletRed);
                            deltaWidth.Add(MeasureFirst.Width);
                            strings.Add(axis[2].Split(splitter, StringSplitOptions.None)[0] + " Average values");
                            colors.Add(Color.PaleVioletRed);
                            deltaWidth.Add(0);
                        }
                        else
                        {
                            strings.Add(axis[2].Split(splitter, StringSplitOptions.None)[0] + " Average values");
                            colors.Add(Color.PaleVioletRed);
                            deltaWidth.Add(0);
                            strings.Add(pd.td[1].avgString);
                            colors.Add(Color.PaleVioletRed);
                            deltaWidth.Add(MeasureFirst.Width);
                        }
                    }
                    if (mult < 0)
                    {
                        strings.Add(pd.td[0].avgString);
                        colors.Add(Color.CadetBlue);
                        deltaWidth.Add(MeasureFirst.Width);
                        strings.Add(axis[1].Split(splitter, StringSplitOptions.None)[0] + " Average values");
                        colors.Add(Color.CadetBlue);
                        deltaWidth.Add(0);
                    }
                    else
                    {
                        strings.Add(axis[1].Split(splitter, StringSplitOptions.None)[0] + " Average values");
                        colors.Add(Color.CadetBlue);
                        deltaWidth.Add(0);
                        strings.Add(pd.td[0].avgString);
                        colors.Add(Color.CadetBlue);
                        deltaWidth.Add(MeasureFirst.Width);
                    }
                }
                if (ckBxAddMachineCalc.Checked)
                {
                    if (lrCount > 1)
                    {
                        strings.Add(axis[2].Split(splitter, StringSplitOptions.None)[0] + " Machine values");
                        colors.Add(Color.Red);
                        deltaWidth.Add(0);
                    }
                    strings.Add(axis[1].Split(splitter, StringSplitOptions.None)[0] + " Machine values");
                    colors.Add(Color.Blue);
                    deltaWidth.Add(0);
                }
                string secondLastLine;
                // A combo text such as "100" yields "Showing Every 100th Pass".
                if (cmBxNthPass.Text == "ALL")
                    secondLastLine = "Showing All Available Passes";
                else
                    secondLastLine = "Showing Every " + cmBxNthPass.Text + "th Pass";
                // The two title lines go last when mult is negative and first otherwise, again
                // because of the reversed stacking direction.
                if (mult < 0)
                {

                    strings.Add(secondLastLine);
                    colors.Add(Color.Black);
                    deltaWidth.Add(0);
                    strings.Add("BrimeTo Inc.® HWT-Report");
                    colors.Add(Color.FromArgb(35, 64, 142));
                    deltaWidth.Add(0);
                }
                else
                {
                    strings.Insert(0, secondLastLine);
                    colors.Insert(0, Color.Black);
                    deltaWidth.Insert(0, 0);
                    strings.Insert(0, "BrimeTo Inc.® HWT-Report");
                    colors.Insert(0, Color.FromArgb(35, 64, 142));
                    deltaWidth.Insert(0, 0);
                }
                index = 0;
                SizeF MeasureTemp;

                // Finds the widest legend line including its indent. MeasureFirst.Width starts at
                // the width of "Inst", so it is never narrower than that.
                for (; index < strings.Count; ++index)
                {
                    MeasureTemp = MeasureString(strings[index]);
                    MeasureTemp.Width += deltaWidth[index];
                    if (MeasureTemp.Width > MeasureFirst.Width)
                        MeasureFirst.Width = MeasureTemp.Width;
                }
                // Right-aligns the legend block 5 pixels from the picture edge, clamped at 0 when
                // the text is wider than the picture.
                MeasureFirst.Width = pictureBox1.Width - MeasureFirst.Width - 5;
                if (MeasureFirst.Width < 0)
                    MeasureFirst.Width = 0;
                x = MeasureFirst.Width;                             //let's assume we start the string here and go down or up
                double y = 0;
                // Converts the pixel x into graph x. y is only a placeholder for the call.
                gr.GetPixel(ref x, ref y);                       //convert the 5 pixels to x
                float yInc = 0;
                for (index = 0; index < strings.Count; ++index)
                {
                    pictureBox1.Image = gr.AddString((float)x, (float)maxPixelHeightFirstLine, colors[index]
                        , strings[index], deltaWidth[index], yInc, 8);
                    // The line step is 1.1 times the text height, signed by mult. Example: a
                    // height of 13 gives a step of 14.3, or -14.3 when mult is negative.
                    yInc += (float)((MeasureFirst.Height + 0.1 * MeasureFirst.Height) * mult);
                }
            }
            #endregion
            pictureBox4.Image = pictureBox1.Image;
        }
        /// <summary>
        /// Renders the chart with a border into a width-by-height bitmap using its own Graph, so
        /// the on-screen gr is left untouched. It changes pns[1], the sipFound flags and the
        /// machine checkbox, and it advances progressBar1 toward pbEnd.
        /// </summary>
        public Bitmap GraphData2(int width, int height, int pbEnd, float fontSize, bool fitData)
        {
            double yMax = 15;
            // The remaining progress is split into fifths by integer division. Example: from 40 to
            // 93 each step is 10. Only a two-sided run with machine lines takes all five steps,
            // and the bar then ends at 90.
            int progressInc = (pbEnd - progressBar1.Value) / 5;
            int lrCount = 0, maxPassCount = 0, index = 0;
            double otherStripInfPnt = -1;
            double[][] aryD;
            int RutIndex = 0;
            int incRutIndex = 0;
            Bitmap rtnBM = null;
            Graph gr3 = new Graph();

            gr3.setBackGroundColor(Color.White);
            gr3.setPixelWidth(3);
            string[] myaxis = new string[1];
            myaxis[0] = "Passes";
            if (pd.left >= 0)
            {
                yMax = pd.td[pd.left].RutLimit;
                index = pd.left;
                maxPassCount = pd.td[pd.left].pass.Count;
                lrCount = 1;
                if (pd.right >= 0)
                {
                    if (pd.td[pd.right].RutLimit > yMax)
                        yMax = pd.td[pd.right].RutLimit;
                    lrCount++;
                    if (pd.td[pd.right].pass.Count > maxPassCount)
                        maxPassCount = pd.td[pd.right].pass.Count;
                }
            }
            else if (pd.right >= 0)
            {
                yMax = pd.td[pd.right].RutLimit;
                index = pd.right;
                lrCount = 1;
            }
            if (lrCount > 0)
            {
                double[][] AryGraph2 = new double[lrCount + 1][];
                double[][] AryCalc2 = new double[lrCount + 1][];
                if (pd.td[index].pass.Count < pd.td[index ^ 1].pass.Count)
                {
                    AryGraph2[0] = AryCalc2[0] = pd.td[index ^ 1].pass.ToArray();
                }
                else
                    AryGraph2[0] = AryCalc2[0] = pd.td[index].pass.ToArray();//if no left data, must be right <is true per above
                if (pd.td[index].pass.Count > 0)
                    RutIndex = (int)pd.td[index].pass.Max();
                if (pd.td[index ^ 1].pass.Count > 0)
                    incRutIndex = (int)pd.td[index ^ 1].pass.Max();

                if (ckBxForceIncreasingData.Checked)
                {
                    AryGraph2[1] = AryCalc2[1] = pd.td[index].adjRutDepth.ToArray();
                    if (lrCount > 1)
                    {
                        AryGraph2[2] = AryCalc2[2] = pd.td[index ^ 1].adjRutDepth.ToArray();
                        otherStripInfPnt = pd.td[index ^ 1].stripInfPnt;
                    }
                }
                else //!ckBxForceIncreasingData.Checked
                {
                    AryGraph2[1] = AryCalc2[1] = pd.td[index].RutDepth.ToArray();
                    if (lrCount > 1)
                    {
                        AryGraph2[2] = AryCalc2[2] = pd.td[index ^ 1].RutDepth.ToArray();
                        otherStripInfPnt = pd.td[index ^ 1].stripInfPnt;
                    }
                }
                // Unlike GraphData, thinned data is used whenever the combo is not on its first
                // entry, without checking ckBxGraphNthPass. The passed pass limits come from the
                // thinned lists, while the calculations still use the full AryCalc2 arrays.
                if (cmBxNthPass.SelectedIndex != 0)
                {
                    if (pd.td[index].pass100.Count < pd.td[index ^ 1].pass100.Count)
                    {
                        AryGraph2[0] = pd.td[index ^ 1].pass100.ToArray();
                    }
                    else                                          //data exists and filter already ran
                    {
                        AryGraph2[0] = pd.td[index].pass100.ToArray();
                    }
                    if (pd.td[index].pass100.Count > 0)
                        RutIndex = (int)pd.td[index].pass100.Max();
                    if (pd.td[index ^ 1].pass100.Count > 0)
                        incRutIndex = (int)pd.td[index ^ 1].pass100.Max();

                    if (ckBxForceIncreasingData.Checked)
                    {
                        AryGraph2[1] = pd.td[index].adjRutDepth100.ToArray();
                        if (lrCount > 1)
                        {
                            AryGraph2[2] = pd.td[index ^ 1].adjRutDepth100.ToArray();
                            otherStripInfPnt = pd.td[index ^ 1].stripInfPnt;
                        }
                    }
                    else //!ckBxForceIncreasingData.Checked
                    {
                        AryGraph2[1] = pd.td[index].RutDepth100.ToArray();
                        if (lrCount > 1)
                        {
                            AryGraph2[2] = pd.td[index ^ 1].RutDepth100.ToArray();
                            otherStripInfPnt = pd.td[index ^ 1].stripInfPnt;
                        }
                    }
                }
                #region "are we adding the machine calculated values to the graph"
                //the remainder builds the primar PictureBox with the rut-depth graph
                bool plotMachineData = true;
                if (ckBxAddMachineCalc.Checked == false
                    && (ckBoxAddLogAvg.Checked || ckBxAddLogMax.Checked))
                {
                    plotMachineData = false;
                }
                else
                    ckBxAddMachineCalc.Checked = true;
                #endregion

                Color nextColor = Color.Blue;
                // A right-only chart draws its single series with a red pen, matching the right
                // side's color when both sides are present.
                if (lrCount == 1 && index == pd.right)
                    pns[1] = new Pen(Color.Red);
                else
                {
                    pns[1] = new Pen(Color.Blue);
                }
                // rtnBM starts as the bordered base chart. It is replaced only where an AddString
                // result is assigned to it below.
                rtnBM = gr3.drawGraphBorder(AryGraph2,
                    height, width,
                    pns, myaxis, ckBxConDots.Checked, plotMachineData,
                    12, yMax, fitData);

                #region "adding CHAT tags"
                //this is take the plot data and determine market locations
                //including the void line and strip line and fit small tiny cyan
                //lines to identify positions. This match the final graph that
                //is placed into the export pdf file
                if (ckBxSIP.Checked)
                {
                    gr3.setPixelWidth(1);
                    if (ckBxAddMachineCalc.Checked)
                    {
                        if (lrCount == 1 && index == pd.right)
                        {
                            nextColor = Color.Red;
                        }
                        progressBar1.Value += progressInc;
                        progressBar1.Refresh();
                        // Only the drawing and the sipFound flag are used here. The returned
                        // values are ignored, and no text boxes change.
                        CalcCreepyStripper2(AryCalc2[0],
                            AryCalc2[1],
                            ref gr3, nextColor,
                            RutIndex, 1, false, fontSize, out pd.td[index].sipFound, index == pd.left, pd.td[index].expectedRutDepth);
                        progressBar1.Value += progressInc;
                        progressBar1.Refresh();
                    }
                    if (lrCount > 1 && ckBxAddMachineCalc.Checked)
                    {
                        progressBar1.Value += progressInc;
                        progressBar1.Refresh();
                        CalcCreepyStripper2(AryCalc2[0],
                            AryCalc2[2],
                            ref gr3, Color.Red,
                            incRutIndex, 2, false, fontSize, out pd.td[(index ^ 1)].sipFound, (index ^ 1) == pd.left, pd.td[index ^ 1].expectedRutDepth);
                        progressBar1.Value += progressInc;
                        progressBar1.Refresh();
                    }
                    gr3.setPixelWidth(3);
                }//get creepy stripper, add lines
                #endregion
                if (pd.td[index].RutLimit > 0)             //rut limit is set/measured
                {
                    aryD = GetLine(gr3.getMinX(), gr3.getMaxX(), 0, pd.td[index].RutLimit);
                    gr3.AddPoints(aryD[1], aryD[0], Color.DarkGray);
                }
                // Rut-limit captions are added only when the chart's top exceeds both sides'
                // limits. The limit line itself is drawn regardless.
                if (gr3.getMaxY() > pd.td[index].RutLimit && gr3.getMaxY() > pd.td[index ^ 1].RutLimit)
                {
                    if (otherStripInfPnt > 0)
                    {
                        if (!pd.td[index].tb.Text.Trim().Equals(pd.td[index ^ 1].tb.Text.Trim())
                            && (pd.td[index ^ 1].RutLimit) > 0)       //both rut limits exist and rut limits not equal
                        {
                            if (pd.td[index].RutLimit > 0)
                                gr3.AddString(7500, (float)pd.td[index].RutLimit, Color.Blue,
                                    pd.td[index].lr +
                                    " Rut Limit = " + pd.td[index].RutLimit.ToString(),
                                    -90, -20);
                            aryD = GetLine(gr3.getMinX(), gr3.getMaxX(), 0, pd.td[index ^ 1].RutLimit);
                            gr3.AddPoints(aryD[1], aryD[0], Color.DarkGray);
                            rtnBM = gr3.AddString(10, (float)pd.td[index ^ 1].RutLimit, Color.Red,
                                pd.td[index ^ 1].lr + " Rut Limit = " + pd.td[index ^ 1].RutLimit.ToString(),
                                -90, -20);
                        }
                        else
                        {
                            if (pd.td[index].RutLimit >= 0)
                                rtnBM = gr3.AddString(7500, (float)pd.td[index].RutLimit, Color.Blue,
                                    "Rut Limit = " + pd.td[index].RutLimit.ToString(), -90, -20);
                        }
                    }
                    else if (pd.td[index].RutLimit >= 0)
                        rtnBM = gr3.AddString(7500
                           , (float)pd.td[index].RutLimit, Color.Blue, "Rut Limit = " + pd.td[index].RutLimit.ToString(), -90, -20);

                }
            }
            //let's add the averages calculations
            if (ckBoxAddLogAvg.Checked && lrCount > 0)
            {
                AddAvg(index, Color.CadetBlue, ref gr3, false, fontSize);
                if (lrCount > 1)
                {
                    AddAvg(index ^ 1, Color.PaleVioletRed, ref gr3, false, fontSize);
                }
            }
            //let's add the maximum calculations
            if (ckBxAddLogMax.Checked)
            {
                AddMax(index, Color.Navy, ref gr3, false, fontSize);
                if (lrCount > 1)
                {
                    AddMax(index ^ 1, Color.Maroon, ref gr3, false, fontSize);
                }
            }
            progressBar1.Value += progressInc;
            progressBar1.Refresh();
            return rtnBM;
        }

        /// <summary>
        /// Measures text in 8-point bold Arial on the current pictureBox1 image. It returns a zero
        /// size when no image is set yet, which also makes legend indents and spacing zero.
        /// </summary>
        private SizeF MeasureString(string s)
        {
            if (pictureBox1.Image == null)
            {
                return new SizeF(0, 0);
            }
            SizeF retVal;
            using (Graphics g = Graphics.FromImage(pictureBox1.Image))
            {
                System.Drawing.Font font = new Font("Arial", 8.0F, FontStyle.Bold
                    , GraphicsUnit.Point);
                retVal = g.MeasureString(s, font);
                font.Dispose();
            }
            return retVal;
        }

        /// <summary>
        /// Returns the index of the pass value exactly equal to 1000. Failing that, it returns the
        /// first value above 1000, or -1 when every value is at most 1000. Example: {500, 900,
        /// 1100} returns 2.
        /// </summary>
        int Get1000Index(double[] aryX)
        {
            List<double> xValues = new List<double>(aryX);

            int test = xValues.IndexOf(1000);
            if (test < 0)//we never matched 1,000.  we need to find the first time we have > 1,000 passes
            {
                for (int i = 0; i < aryX.Length; ++i)
                {
                    if (aryX[i] > 1000)	//we select just above 1,000 because we want at least 1,000 of the front of the data for our calcs.
                    {
                        test = i;
                        break;
                    }
                }
            }
            return test;
        }
        /// <summary>
        /// Returns either two EQ_LINE entries, the flattest segment ("Macon1") then the steepest
        /// later segment ("Macon2"), or an empty array. Both windows are measured in passes and
        /// converted to point counts using the spacing between aryX[1] and aryX[2].
        /// </summary>
        EQ_LINE[] MinMaxSlopeDrMacon(double[] aryX, double[] aryY, Color c)
        {
            int window;
            // Unparseable text falls back to 4000. The value is clamped to 500 through 9000 and
            // written back to the box.
            if (!int.TryParse(tbCreepWindow.Text, out window))
                window = 4000;
            if (window < 500) window = 500;
            if (window > 9000) window = 9000;
            tbCreepWindow.Text = window.ToString();
            // Only a value of exactly 4000 is auto-sized from the last pass value. Example: a
            // final pass of 12000 gives 2000. Below 6000 it becomes an eighth of the point count.
            if (window == 4000)
            {
                if (aryX[aryX.Length - 1] > 19999)
                    window = 4000;
                else if (aryX[aryX.Length - 1] > 9999)
                    window = 2000;
                else if (aryX[aryX.Length - 1] > 5999)
                    window = 1000;
                else
                    window = aryY.Length / 8;
            }
            // The point count per window. Example: window 2000 with a spacing of 20 passes gives
            // 100. aryX needs at least three values, and a spacing that truncates to 0 throws
            // DivideByZeroException.
            int i, index = window / (int)(aryX[2] - aryX[1]);
            float curr1;
            List<EQ_LINE> rtnList = new List<EQ_LINE>();
            int Start = 0, End;
            EQ_LINE eq1 = new EQ_LINE(0, "Macon1"), eq2 = new EQ_LINE(0, "Macon2");
            eq1.SlopeIntercpt.X = float.MaxValue;
            eq2.SlopeIntercpt.X = 0;
            eq1.index1 = eq2.index1 = eq1.index2 = eq2.index2 = -1;  //seems -1 is a bad location - set to -1 as a bad value test
            eq2.window = eq1.window = index;

            // Creep scan: each start point is compared over index points ahead, and the smallest
            // absolute slope is kept. eq1 starts at float.MaxValue, so the first segment always
            // sets it.
            for (i = Start; i < aryY.Length - index; ++i)
            {
                var w2 = (int)(aryX[i + index] - aryX[i]);
                // When irregular spacing makes the span wider than the window, index is shrunk
                // until it fits. The smaller index stays in force for later iterations and for the
                // loop bound.
                if (w2 > window)
                {
                    for (int j = i + index - 1; j > i; --j)
                    {
                        index = j - i;
                        w2 = (int)(aryX[i + index] - aryX[i]);
                        if (w2 <= window)
                            break;
                    }
                }
                // Slope is first minus last depth over the pass span. Example: 2.0 at 1000 and 2.5
                // at 3000 give -0.00025.
                curr1 = (float)((aryY[i] - aryY[i + index]) / (w2));
                if (Math.Abs(curr1) < Math.Abs(eq1.SlopeIntercpt.X))
                {
                    eq1.SlopeIntercpt.X = curr1;
                    eq1.index1 = i;
                    eq1.index2 = i + index;
                    eq1.valid = true;
                }
            }
            if (eq1.index1 > -1)
            {
                // Unparseable text falls back to 1000, clamped to 250 through 9000 and not written
                // back. Auto-sizing runs only when the value is exactly 2000; the fallback of 1000
                // is used as it is.
                if (!int.TryParse(tbStripWindow.Text, out window))
                    window = 1000;
                if (window < 250) window = 250;
                if (window > 9000) window = 9000;
                if (window == 2000)
                {
                    if (aryX[aryX.Length - 1] > 19999)
                        window = 2000;
                    else if (aryX[aryX.Length - 1] > 9999)
                        window = 1000;
                    else if (aryX[aryX.Length - 1] > 5999)
                        window = 500;
                    else
                        window = (aryY.Length - eq1.index2 + 1) / 8;
                }

                index = window / (int)(aryX[2] - aryX[1]);
                // The strip search starts just after the creep segment and keeps the largest
                // absolute slope. eq2 starts at 0, so if every slope is 0 or the range is empty,
                // index1 stays -1 and the result is empty.
                Start = eq1.index2 + 1;
                End = aryY.Length - index;
                for (i = Start; i < End; ++i)
                {
                    int w2 = (int)(aryX[i + index] - aryX[i]);
                    // Any exception in one step is discarded and the scan moves on to the next
                    // start point.
                    try
                    {
                        curr1 = (float)((aryY[i] - aryY[i + index]) / (w2));
                        if (Math.Abs(curr1) > Math.Abs(eq2.SlopeIntercpt.X))
                        {
                            eq2.SlopeIntercpt.X = curr1;
                            eq2.index1 = i;
                            eq2.index2 = i + index;
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                    }

                }
                if (eq2.index1 > -1)
                {
                    #region "Getting the SlopeInbercpt and intersect points."
                    double[] aryX2 = new double[eq1.index2 - eq1.index1 + 1];
                    double[] aryY2 = new double[aryX2.Length];
                    Array.Copy(aryX, eq1.index1, aryX2, 0, aryX2.Length);
                    Array.Copy(aryY, eq1.index1, aryY2, 0, aryX2.Length);
                    // Fit.Line returns (intercept, slope), so the least-squares fit over the
                    // chosen points replaces the window slope. X holds the slope and Y the
                    // intercept.
                    var curr2 = MathNet.Numerics.Fit.Line(aryX2,
                        aryY2);
                    eq1.a.X = (float)aryX[eq1.index1];
                    eq1.a.Y = (float)aryY[eq1.index1];
                    eq1.b.X = (float)aryX[eq1.index2];
                    eq1.b.Y = (float)aryY[eq1.index2];
                    eq1.SlopeIntercpt.X = (float)curr2.Item2;
                    eq1.SlopeIntercpt.Y = (float)curr2.Item1;
                    eq1.valid = true;
                    aryX2 = new double[eq2.index2 - eq2.index1 + 1];
                    aryY2 = new double[aryX2.Length];
                    Array.Copy(aryX, eq2.index1, aryX2, 0, aryX2.Length);
                    Array.Copy(aryY, eq2.index1, aryY2, 0, aryX2.Length);
                    curr2 = MathNet.Numerics.Fit.Line(aryX2,
                        aryY2);
                    eq2.a.X = (float)aryX[eq2.index1];
                    eq2.a.Y = (float)aryY[eq2.index1];
                    eq2.b.X = (float)aryX[eq2.index2];
                    eq2.b.Y = (float)aryY[eq2.index2];
                    eq2.SlopeIntercpt.X = (float)curr2.Item2;
                    eq2.SlopeIntercpt.Y = (float)curr2.Item1;
                    // The crossing of the two fitted lines is passed by its x to FindPointOnGraph
                    // with the data, and that result is stored as both lines' Intersection.
                    PointF curr = GetIntersect(eq1.SlopeIntercpt, eq2.SlopeIntercpt);
                    eq2.Intersection = curr = FindPointOnGraph(aryX, aryY, curr.X);
                    eq1.Intersection = curr;
                    #endregion
                    eq1.c = eq2.c = c;
                    // ratio is strip slope over creep slope. Example: slopes of 0.0001 and 0.0005
                    // give a ratio of 5 and a ratDif of 0.0004. Only eq2 depends on that
                    // difference exceeding 0.0002 to be valid; eq1 is always marked valid.
                    eq2.ratio = eq1.ratio = eq2.SlopeIntercpt.X / eq1.SlopeIntercpt.X;
                    eq2.ratDif = eq1.ratDif = Math.Abs(eq1.SlopeIntercpt.X - eq2.SlopeIntercpt.X);
                    if (eq2.ratDif > .0002)
                    {
                        eq2.valid = true;
                    }
                    rtnList.Add(eq1);
                    rtnList.Add(eq2);
                }
            }

            return rtnList.ToArray();
        }
    }
}
