/*
 * Draws a multi-series plot into a GDI+ bitmap and then lets callers add more marks to that same
 * bitmap using data coordinates. drawGraph or drawGraphBorder must run first. Each one clears a
 * new bitmap, calls getMaxMin to fix the axis ranges and label formats, and then draws the axes,
 * which sets origin, spX and spY. Every later overlay call (AddPoints, AddString, AddString2,
 * CirclePoint, DrawLines, GetPixel) reads those fields to map values to pixels. In the input
 * arrays, data[0] holds the X values shared by every series in data[1..n]. Overlays draw into the
 * held bitmap and return it, while UpdateBitmap draws onto a copy.
 */
using System;
using System.Linq;
using System.Drawing;

namespace AlneRel
{
    class Graph
    {
        /// <summary>
        /// Number of Y divisions. When fitData is true, getMaxMin sets it to maxY clamped to 2..15.
        /// When fitData is false, it keeps whatever value an earlier call left, starting at 15.
        /// </summary>
        int yDiv = 15;
        /// <summary>
        /// Number of X divisions. Only even interior ticks get a label, so with 20 divisions the
        /// labels fall on ticks 2, 4, …, 18 plus the two ends.
        /// </summary>
        int xDiv = 20;
        /// <summary>
        /// getMaxMin sets these to "0", or to "0.0" when the axis maximum does not divide evenly
        /// into the division count, so fractional tick labels still show.
        /// </summary>
        string yAxisFormat = "0";
        string xAxisFormat = "0";
        SizeF[] gSizes = new SizeF[4];
        /// <summary>
        /// Axis ranges set by getMaxMin. Every pixel mapping in this class reads them.
        /// </summary>
        private double maxX;
        private double minX;
        private double maxY;
        private double minY;
        /// <summary>
        /// After axis drawing, pixels per data unit on each axis. While the axes are being drawn,
        /// these hold pixels per division for a while.
        /// </summary>
        private double spX;
        private double spY;
        /// <summary>
        /// Pixel position of the axis corner, where the X and Y axes meet. drawAxis and
        /// drawAxisGridLInes set it.
        /// </summary>
        private PointF origin ;
        /// <summary>
        /// The current graph. All overlay methods draw into this bitmap and return it, or return
        /// null when it has never been made.
        /// </summary>
        private Bitmap bm = null;
        private int[][] pols;
        private double[][] values;
        /// <summary>
        /// When true, the Y axis is reversed: maxY sits at the X axis and minY at the top, and
        /// every mapping uses maxY - y - minY. The shown code only reads this flag, never changes
        /// it.
        /// </summary>
        private bool RevYaxis = true;
        /// <summary>
        /// Whether consecutive plotted points are joined by lines in plotPoints and AddPoints.
        /// </summary>
        private bool conDot=true;
        /// <summary>
        /// Fill colour used by drawGraph and drawGraphBorder when they clear the new bitmap.
        /// </summary>
        private Color bckGndClr = Color.Black;
        /// <summary>
        /// Side length in pixels of the square marker drawn for each data point.
        /// </summary>
        private int pixelWidth = 1;
        /// <summary>
        /// Source of the random bounce speeds in UpdateBitmap.
        /// </summary>
        private Random rnd = new Random();
        private float gfontSize = 14.0f;
        /// <summary>
        /// How many legend lines AddString2 has drawn since the last graph. Each new line is placed
        /// one row higher.
        /// </summary>
        private int lineIncr = 0;

        public bool getConnectDots()
        {
            return conDot;
        }
        /// <summary>
        /// Affects later AddPoints and plotPoints calls. drawGraph and drawGraphBorder overwrite it
        /// with their own connectDots argument.
        /// </summary>
        public bool setConnectDots(bool connectDots)
        {
            conDot = connectDots;
            return conDot;
        }

        /// <summary>
        /// Builds a fresh graph and returns it, or returns null when data[0] is empty or data has
        /// fewer than two arrays. titles must be non-empty, and pens and titles need an entry at
        /// each series index, because drawTitles and plotPoints index them by series number. The
        /// axes are drawn with no border fill and with grid lines.
        /// </summary>
        public Bitmap drawGraph(double[][] data, int height, int width, Pen[] pens, string[] titles, bool connectDots, bool plotData,float fontSize,double rutLimit,bool fitData)
        {
            // bm is replaced before the input check. So even when null is returned, later overlay
            // calls draw on this new blank bitmap with the previous graph's mapping.
            bm = new Bitmap(width, height);

            if (data[0].Count() < 1 || data.Count() < 2)
            {
                return null;
            }

            conDot=connectDots;
            bm.Dispose();
            bm = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bm))
            {
                g.Clear(bckGndClr);

               
            }
            // A new graph starts its legend lines at the bottom again.
            lineIncr = 0;
            // Must come before drawAxis: the axis layout measures the maxY label in yAxisFormat,
            // and both values are set here.
            getMaxMin(data, rutLimit, fitData);
            drawAxis(titles, pens, false, fontSize,true);

            if (plotData)
            {
                // plotPoints depends on the origin, spX and spY that drawAxis has just computed.
                plotPoints(data, pens);
            }
            return bm;
        }
        /// <summary>
        /// Lays out and draws the axes like drawAxis, but always with grid lines. It fills the
        /// margins in light blue unless border is White, and drawGraphBorder passes White. As a
        /// side effect it sets origin, spX and spY.
        /// </summary>
        private void drawAxisGridLInes(string[] titles, Pen[] pns,Color border,float fontSize)
        {
            using (Graphics g = Graphics.FromImage(bm))
            {
                int lSpace = 45;
                double temp = 0.0f;
                double tempd = 0.0f;
                double yAxisVal;
                Brush blk = new SolidBrush(Color.Black);
                Pen bpen = new Pen(Color.Black);

                Pen pen = new Pen(Color.LightGray);

                PointF pt = new System.Drawing.PointF();
                Font f = new Font("Arial", fontSize, FontStyle.Bold);
                SizeF size = g.MeasureString(maxY.ToString(yAxisFormat), f);
                // Left margin is 45 px plus the width of the maxY label. That label's width is
                // also used to place every other Y label.
                origin.X = lSpace + size.Width;
                // Below the X axis, the layout leaves 15 px plus one text row per title and one
                // more. Example: height 600, text height 22 and 3 titles give 600 - 15 - 88 = 497.
                origin.Y = bm.Height - 15 - (size.Height * (titles.Count()+1));
                SizeF sizedr = g.MeasureString(maxX.ToString(xAxisFormat), f);
                // pt is the top-right corner of the plot area. Its right edge leaves half the maxX
                // label width plus 5 px, so the last X label, centred on the axis end, still fits.
                pt.X = (bm.Width-5)-sizedr.Width / 2;
                pt.Y = 10;

                #region Borders
                // Fills the four margins around the plot rectangle, so only the plot area keeps
                // the background colour.
                if (!border.Equals(System.Drawing.Color.White))
                {
                    Brush lb = new SolidBrush(Color.LightBlue);

                    g.FillRectangle(lb, new Rectangle(0, 0, (int)origin.X + 1, bm.Height));
                    g.FillRectangle(lb, new Rectangle(0, 0, bm.Width, 10));
                    g.FillRectangle(lb, new Rectangle(0, (int)origin.Y, bm.Width, bm.Height));
                    g.FillRectangle(lb, new Rectangle((int)pt.X, 0, bm.Width, bm.Height));
                    lb.Dispose();
                }
                #endregion

                drawTitles(titles, pns, fontSize);

                // Pixels per Y division for now: the axis height, less 5 px, split into yDiv
                // parts.
                spY = (origin.Y - pt.Y - 5) / yDiv;


                // Data value covered by one Y division.
                tempd = (maxY - minY) / yDiv;
                StringFormat sf = new StringFormat();
                sf.FormatFlags = StringFormatFlags.DirectionVertical;

                SizeF sizerd = g.MeasureString("Rut Depth (mm)", f);
                // The caption is drawn vertically at x = 10. Its measured horizontal width is its
                // vertical extent once rotated, so subtracting half of it centres the caption on
                // the bitmap's height.
                g.DrawString("Rut Depth (mm)", f, Brushes.Black, 10, (bm.Height / 2) - (sizerd.Width / 2), sf);

                #region axis
                // Draws yDiv + 1 ticks and grid lines, from i = 0 at the X axis up to i = yDiv at
                // the top. temp is left at the top tick's Y, which the end labels use after the
                // loop.
                for (int i = 0; i < yDiv + 1; i++)
                {
                    temp = origin.Y - i * spY;
                    g.DrawLine(pen, origin.X, (float)temp, pt.X-2, (float)temp);
                    g.DrawLine(bpen, origin.X - 5, (float)temp, origin.X + 5, (float)temp);

                    // Only interior ticks are labelled here. The two end labels are drawn after
                    // the loop.
                    if ((i < yDiv) && (i > 0))
                    {
                        if (RevYaxis == true)
                        {
                            yAxisVal = maxY - i * tempd;
                        }
                        else
                        {
                            yAxisVal = minY + i * tempd;
                        }
                        g.MeasureString(yAxisVal.ToString(yAxisFormat), f);
                        // Every label starts at the same x, origin.X - 7 minus the maxY label
                        // width, so labels line up on their left edges.
                        g.DrawString(yAxisVal.ToString(yAxisFormat), f, blk, origin.X - 7 - size.Width, (float)temp - size.Height / 2);
                    }

                }
                // yaxis
                g.DrawLine(bpen, origin.X, origin.Y, origin.X, pt.Y);
                // xAxis
                g.DrawLine(bpen, origin.X, origin.Y, pt.X, origin.Y);

                if (RevYaxis == true)
                {
                    // minY goes at the top tick and maxY at the axis corner, matching the reversed
                    // mapping.
                    g.DrawString(minY.ToString(yAxisFormat), f, blk, origin.X - 7 - size.Width, (float)temp - size.Height / 2);
                    size = g.MeasureString(maxY.ToString(yAxisFormat), f);
                    g.DrawString(maxY.ToString(yAxisFormat), f, blk, origin.X - 7 - size.Width, origin.Y - ( size.Height / 2));
                }
                else
                {
                    g.DrawString(maxY.ToString(yAxisFormat), f, blk, origin.X -7- size.Width, (float)temp - size.Height / 2);
                    size = g.MeasureString(minY.ToString(yAxisFormat), f);
                    g.DrawString(minY.ToString(yAxisFormat), f, blk, origin.X - 7 - size.Width, origin.Y - (size.Height / 2));
                }

                // Turns pixels per division into pixels per data unit: yDiv * spY is the full axis
                // height, divided by the value range. Example: a 450 px axis over 0..15 gives 30
                // px per unit.
                spY = ((double)yDiv * spY) / (maxY - minY);


                // Pixels per X division, again keeping 5 px clear of the right end.
                spX = (pt.X - origin.X - 5) / xDiv;


                tempd = (maxX - minX) / xDiv;

                // The grid line at i = 0 is skipped because the Y axis is drawn there.
                for (int i = 0; i < xDiv + 1; i++)
                {
                    temp = origin.X + i * spX;
                    if (i != 0)
                    {
                        g.DrawLine(pen, (float)temp, origin.Y, (float)temp, pt.Y);
                    }
                    g.DrawLine(bpen, (float)temp, origin.Y - 5, (float)temp, origin.Y + 5);
                    if ((i < xDiv) && (i > 0) && (((i & 1) == 0)))
                    {

                        yAxisVal = minX + i * tempd;
                        sizedr = g.MeasureString(yAxisVal.ToString(xAxisFormat), f);
                        g.DrawString(yAxisVal.ToString(xAxisFormat), f, blk, (float)temp - sizedr.Width / 2, origin.Y + 7);
                    }
                }
                // Same conversion as for Y, giving pixels per X data unit.
                spX = ((double)xDiv * spX) / (maxX - minX);
                // temp still holds the X of the last tick, the right end of the axis, where the
                // maxX label goes.
                g.DrawString(maxX.ToString(xAxisFormat), f, blk, (float)temp - sizedr.Width / 2, origin.Y + 7);
                sizedr = g.MeasureString(minX.ToString(xAxisFormat), f);
                g.DrawString(minX.ToString(xAxisFormat), f, blk, origin.X - sizedr.Width / 2, origin.Y + 7);
               

                #endregion

                #region dispose
                blk.Dispose();
                bpen.Dispose();
                pen.Dispose();
                f.Dispose();
                sf.Dispose();
            }
               #endregion
        }
        /// <summary>
        /// Same as drawGraph, but the axes come from drawAxisGridLInes with White, so there is no
        /// margin fill. The input check runs before bm is replaced, so on a null return the
        /// previous graph stays current.
        /// </summary>
        public Bitmap drawGraphBorder(double[][] data, int height, int width, Pen[] pens, string[] titles, bool connectDots, bool plotData, float fontSize, double rutLimit, bool fitData)
        {
            if (data[0].Count() < 1 || data.Count() < 2)
            {
                return null;
            }

            conDot = connectDots;
            bm = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bm))
            {
                g.Clear(bckGndClr);


            }
            lineIncr = 0;
            getMaxMin(data, rutLimit, fitData);
            drawAxisGridLInes(titles, pens, Color.White, fontSize);

            if (plotData)
            {
                plotPoints(data, pens);
            }
            return bm;
        }
        /// <summary>
        /// Returns the bitmap colour under the mouse and rewrites mouseX and mouseY in place as
        /// data values. The X step inverts x = (v - minX) * spX + origin.X. The Y step inverts the
        /// reversed mapping: with origin.Y 497, spY 30, maxY 15, minY 0 and mouseY 437, the result
        /// is 15 - 60/30 = 13. For bitmaps of 10 px or less on a side, it returns White and leaves
        /// both values unchanged.
        /// </summary>
        public Color GetPixel(ref double mouseX, ref double mouseY)
        {
            Color c = Color.White;
            int x, y;
            if (bm != null)
            {
                if ((bm.Width > 10) && (bm.Height > 10))
                {
                    x = (int)mouseX;
                    y = (int)mouseY;

                    // Bitmap.GetPixel throws when (x, y) is outside the bitmap, so callers must
                    // pass a position inside it.
                    c = bm.GetPixel(x, y);
                    mouseX = (mouseX - origin.X) / spX + minX;
                    mouseY = maxY - minY - ((origin.Y - mouseY) / spY);
                }
            }
            return c;
        }

        /// <summary>
        /// Order is minX, maxX, minY, maxY.
        /// </summary>
        public double[] getMinMax()
        {
            return new double[] { minX, maxX, minY, maxY };
        }
        public double getMinX()
        {
            return minX;
        }
        public double getMaxX()
        {
            return maxX;
        }
        public double getMinY()
        {
            return minY;
        }
        public double getMaxY()
        {
            return maxY;
        }
        /// <summary>
        /// Read by plotPoints and AddPoints as the marker size on their next call.
        /// </summary>
        public void setPixelWidth(int width)
        {
            pixelWidth = width;
        }
        public int getPixelWidth()
        {
            return pixelWidth;
        }
        public void setValues(double[][] Values)
        {
            values = Values;
        }
        public void setPols(int[][] Pols)
        {
            pols = Pols;
        }
        public void setBackGroundColor(Color color)
        {
            bckGndClr = color;
        }
        /// <summary>
        /// Draws the image xp2 at (x, y) on a new copy of the graph, leaving bm itself unchanged.
        /// Repeated calls can therefore move xp2 over the same graph. If xp2 would cross an edge,
        /// the position is clamped inside and that axis's step is reset to a random magnitude of
        /// 10..49 pointing back inward; Next's upper bound is exclusive. Returns null when no graph
        /// exists.
        /// </summary>
        public Bitmap UpdateBitmap(Bitmap xp2,int x,int y, ref int stepX, ref int stepY)
        {
            Bitmap copy = null;
            if (bm != null)
            {
                // Example: bitmap width 800, image width 100, x = 750. Then x becomes 700 and
                // stepX becomes negative.
                if ((x + xp2.Width) > bm.Width)
                {
                    stepX = -1 * rnd.Next(10, 50);
                    x = bm.Width - xp2.Width;

                }
                else if (x < 0)
                {
                    stepX = rnd.Next(10, 50);
                    x = 0;
                }
                if ((y + xp2.Height) > bm.Height)
                {
                    stepY = -1 * rnd.Next(10, 50);
                    y = bm.Height - xp2.Height;
                }
                else if (y < 0)
                {
                    stepY = rnd.Next(10, 50);
                    y = 0;
                }

                // The copy gives each call a clean graph, so earlier draws of xp2 leave no trail.
                copy = new Bitmap(bm);


                using (Graphics g = Graphics.FromImage(copy))
                {
                    g.DrawImage(xp2, x, y);

                }
            }
            return copy;
        }

        /// <summary>
        /// Finds the left end of the line y = slope * (x - shift) + intercept, with slope and
        /// intercept taken from p.X and p.Y. It scans whole X values upward from minX and takes the
        /// first one whose y lies strictly between minY and maxY, then maps it with the reversed Y
        /// mapping. Example: slope 0.5, intercept -2, shift 0, minY 0: x = 4 gives 0, which is
        /// rejected, and x = 5 gives 0.5, which is the first point. If no X qualifies, it returns
        /// (-1, -1).
        /// </summary>
        private PointF GetFirstPoint(PointF p,double shift)
        {
            PointF pt = new Point(-1, -1);
            double tempd = 0.0f;
            for (double d = minX; d <= maxX; d++)
            {
                tempd = p.X*(d-shift) + p.Y;
                if ((tempd > minY)&&(tempd < maxY))
                {
                    pt.X = (float)((d - minX) * spX + origin.X);
                    pt.Y = (float)(origin.Y - ((maxY - tempd - minY) * spY));
                    break;
                }
            }
            return pt;
        }
        /// <summary>
        /// Mirror of GetFirstPoint: scans whole X values downward from maxX, so the two results
        /// bound the part of the line visible inside the Y range.
        /// </summary>
        private PointF GetSecondPoint(PointF p,double shift)
        {
            PointF pt = new Point(-1, -1);
            double tempd=0;
            for (double d = maxX; d >= minX; d--)
            {

                tempd = p.X * (d-shift) + p.Y;
                if ((tempd > minY) && (tempd < maxY))
                {
                    pt.X = (float)((d - minX) * spX + origin.X);
                    pt.Y = (float)(origin.Y - ((maxY - tempd - minY) * spY));
                    break;
                }
            }
            return pt;
        }
        /// <summary>
        /// Draws each valid line between the endpoints found by GetFirstPoint and GetSecondPoint,
        /// directly onto bm. Entries 0 and 1 use their own colour at 1 px, and every later entry is
        /// drawn lime green at 2 px.
        /// </summary>
        public Bitmap DrawLines(Form1.EQ_LINE[] eq)
        {
            if (bm != null)
            {
                using (Graphics g = Graphics.FromImage(bm))
                {
                    PointF ptsUsed0, ptsUsed1;
                    ptsUsed0 = new PointF();
                    ptsUsed1 = new PointF();

                    for(int i = 0; i < eq.Length; i++)
                    {
                        if(eq[i].valid)
                        {
                            Pen pp = new Pen(eq[i].c);

                            ptsUsed0 = GetFirstPoint(eq[i].SlopeIntercpt, eq[i].shift);
 
                            ptsUsed1 = GetSecondPoint(eq[i].SlopeIntercpt, eq[i].shift);
 
                            if (i > 1)
                            {
                                pp.Dispose();
                                pp = new Pen(Color.LimeGreen, 2);
                            }

                            g.DrawLine(pp, ptsUsed0, ptsUsed1);
                            pp.Dispose();
                        }
                    }
                }
            }
            return bm;
        }
        /// <summary>
        /// Plots the pairs (x[i], y[i]) on the current graph with the same markers and Y mapping as
        /// plotPoints, in colour clr. x needs at least as many elements as y. Points outside the
        /// axis ranges are skipped.
        /// </summary>
        public Bitmap AddPoints(double[] y, double[] x, Color clr)
        {
            PointF pt, ptLast;
            RectangleF re;
            Brush brush = new SolidBrush(clr);
            if (bm == null)
            {
                return bm;
            }
            using (Graphics g = Graphics.FromImage(bm))
            {
                int i = 0;
                float sizeW;
                pt = new PointF();
                ptLast = new PointF();
                re = new RectangleF();
                // Each marker is a pixelWidth square centred on the point; sizeW is half its side.
                re.Width = re.Height = pixelWidth;
                sizeW = re.Width / 2;
                Pen pen = new Pen(brush);
                for (i = 0; i < y.Length; i++)
                {
                    if (((y[i] < minY)) || ((y[i] > maxY)))
                    {
                        continue;
                    }
                    if ((x[i] < minX) || (x[i] > maxX))
                    {
                        continue;
                    }
                    pt.X = (float)((x[i] - minX) * spX + origin.X);
                    re.X = pt.X - sizeW;

                    if (RevYaxis == true)
                    {
                        pt.Y = (float)(origin.Y - ((maxY - y[i]-minY) * spY));
                    }
                    else
                    {
                        pt.Y = (float)(origin.Y - ((y[i] - minY) * spY));
                    }            
                    re.Y = pt.Y - sizeW;
                    g.FillRectangle(brush, re);

                    // When connecting, the segment runs from the last plotted point. If points in
                    // between were skipped, it bridges across them. ptLast stays empty until a
                    // point is plotted, as a plotted point lies right of origin.X.
                    if ((!ptLast.IsEmpty) && (conDot == true))
                        g.DrawLine(pen, ptLast, pt);
                    ptLast = pt;
                }
                pen.Dispose();
            }
            brush.Dispose();
            return bm;
        }

        /// <summary>
        /// Adds one legend line just above the X axis at the left of the plot. A whichCreepy of 3
        /// gives "Average", 4 gives "Maximum", and any other value gives "Machine". The side prefix
        /// comes first, so s "12.5" with 3 and isLeft false becomes "Right Average 12.5". A null or
        /// empty s draws nothing and uses no row.
        /// </summary>
        public Bitmap AddString2(Color color, string s, int whichCreepy, float fontSize, bool isLeft)
        {
            if (bm == null)
            {
                return bm;
            }
            if ((s == null)||(s.Length < 1))
            {
                return bm;
            }
            Brush brush = new SolidBrush(color);
            using (Graphics g = Graphics.FromImage(bm))
            {
                Font f = new Font("Courier New", fontSize, FontStyle.Bold);
                
               

                if (whichCreepy == 1)
                {
                    s = "Machine " + s;
                }
                else if (whichCreepy == 3)
                {
                    s = "Average " + s;
                }
                else if (whichCreepy == 4)
                {
                    s = "Maximum " + s;
                }
                else
                {
                    s = "Machine " + s;
                }




                if (!isLeft)
                {
                    s = "Right " + s;
                }
                else
                {
                    // Two spaces make "Left  " as long as "Right ", so the text after it lines up
                    // in the monospaced Courier New font.
                    s = "Left  " + s;
                }




                PointF pt = new PointF(0, 0);
                
                SizeF size = g.MeasureString(s, f);

                pt.X = origin.X + 5;
                pt.Y = origin.Y - size.Height-2;

                // Each earlier line pushes this one up by the text height less 3 px. Example:
                // height 20 and lineIncr 2 give origin.Y - 22 - 34.
                pt.Y -= (size.Height - 3) * lineIncr;
                ++lineIncr;
                g.DrawString(s, f, brush, pt.X, pt.Y);
                f.Dispose();
            }
            brush.Dispose();
            return bm;
        }


        /// <summary>
        /// Draws s with its top-left corner at the pixel for data point (x1, y1), moved by the
        /// pixel offsets. The font is always Arial 14 bold.
        /// </summary>
        public Bitmap AddString(float x1,float y1, System.Drawing.Color color, string s, float offsetX, float offsetY)
        {
            if (bm == null)
            {
                return bm;
            }
            float x, y;
            Brush brush = new SolidBrush(color);
            x = (float)((x1 - minX) * spX + origin.X);
            if (RevYaxis == true)
            {
                y = (float)(origin.Y - ((maxY - y1 - minY) * spY));
            }
            else
            {
                y = (float)(origin.Y - ((y1 - minY) * spY));
            }


            using (Graphics g = Graphics.FromImage(bm))
            {
                Font f = new Font("Arial", 14, FontStyle.Bold);
                g.DrawString(s, f, brush, x + offsetX, y + offsetY);
                f.Dispose();
            }
            brush.Dispose();
            return bm;
        }
        /// <summary>
        /// Same as the overload above, but with the font size given in points by size.
        /// </summary>
        public Bitmap AddString(float x1, float y1, System.Drawing.Color color, string s, float offsetX, float offsetY,int size)
        {

            float x, y;
            Brush brush = new SolidBrush(color);
            x = (float)((x1 - minX) * spX + origin.X);
            if (RevYaxis == true)
            {
                y = (float)(origin.Y - ((maxY - y1 - minY) * spY));
            }
            else
            {
                y = (float)(origin.Y - ((y1 - minY) * spY));
            }
            if (bm != null)
            {
                using (Graphics g = Graphics.FromImage(bm))
                {
                    Font f = new Font("Arial", size, FontStyle.Bold);
                    g.DrawString(s, f, brush, x + offsetX, y + offsetY);
                    f.Dispose();
                }
            }
            brush.Dispose();
            return bm;
        }

        public void SetFontSize(float size)
        {
            gfontSize = size;
        }
   
        /// <summary>
        /// Draws a circle outline of diameter width centred on data point p. No range check is
        /// made, so points outside the axes land outside the plot area. An infinite Y is replaced
        /// by 1 before mapping.
        /// </summary>
        public Bitmap CirclePoint(PointF p, Color color, float width)
        {
            PointF pt;
            float sizeW;
            RectangleF re;
            Brush brush = new SolidBrush(color);
            if (bm == null)
            {
                return null;
            }

            using (Graphics g = Graphics.FromImage(bm))
            {
                if (float.IsInfinity(p.Y))
                {
                    p.Y =1f;
                }
                pt = new PointF();


                re = new RectangleF();
                re.Width = re.Height = width;
                sizeW = re.Width / 2;
                Pen pen = new Pen(brush);

                pt.X = (float)((p.X - minX) * spX + origin.X);
                re.X = pt.X - sizeW;

                if (RevYaxis == true)
                {
                    pt.Y = (float)(origin.Y - ((maxY - p.Y - minY) * spY));
                }
                else
                {
                    pt.Y = (float)(origin.Y - ((p.Y - minY) * spY));
                }
                re.Y = pt.Y - sizeW;
               
                // If the mapped top is still infinite, re.Y takes the value of maxY, read directly
                // as a pixel coordinate.
                if (double.IsInfinity(re.Y))
                {
                    re.Y = (float)maxY;
                }

                g.DrawEllipse(pen, re);
                pen.Dispose();
            }
            brush.Dispose();
            return bm;
        }

        /// <summary>
        /// Same as the PointF overload, but with double inputs and no float narrowing before
        /// mapping.
        /// </summary>
        public Bitmap CirclePoint(double x, double y, Color color, float width)
        {
            PointF pt;
            float sizeW;
            RectangleF re;
            Brush brush = new SolidBrush(color);
            if (bm == null)
            {
                return null;
            }
            using (Graphics g = Graphics.FromImage(bm))
            {
                if (double.IsInfinity(y))
                {
                    y = 1;
                }
                pt = new PointF();
                re = new RectangleF();
                re.Width = re.Height = width;
                sizeW = re.Width / 2;
                Pen pen = new Pen(brush);

                pt.X = (float)((x - minX) * spX + origin.X);
                re.X = pt.X - sizeW;

                if (RevYaxis == true)
                {
                    pt.Y = (float)(origin.Y - ((maxY - y - minY) * spY));
                }
                else
                {
                    pt.Y = (float)(origin.Y - ((y - minY) * spY));
                }
                re.Y = pt.Y - sizeW;

                if (Double.IsInfinity(re.Y))
                {
                    re.Y = (float)maxY;
                }

                g.DrawEllipse(pen, re);
                pen.Dispose();
            }
            brush.Dispose();
            return bm;
        }

        #region private functions
        /// <summary>
        /// Draws series 1..n against data[0]. Out-of-range points are skipped, and a series is
        /// never connected to the last point of the previous series, because ptLast is emptied
        /// for each series and a line is drawn only from a point already plotted.
        /// </summary>
        private void plotPoints(double[][] data, Pen[] pns)
        {
            using (Graphics g = Graphics.FromImage(bm))
            {
                int i = 0;
                float sizeW;
                PointF pt, ptLast;
                RectangleF re;
                pt = new PointF();
                ptLast = new PointF();
                re = new RectangleF();
                // Markers are pixelWidth squares centred on each point, as in AddPoints.
                re.Width = re.Height = pixelWidth;
                sizeW = re.Width / 2;

                Font f = new Font("Arial", 14, FontStyle.Bold);


                #region
                // Series start at index 1, because data[0] holds the X values. pns needs an entry
                // at each series index.
                for (int m = 1; m < data.Count(); m++)
                {
                    // Markers take the series pen's colour, so dots and connecting lines match.
                    Brush b = new SolidBrush(pns[m].Color);
                    ptLast = new PointF();

                    for (i = 0; i < data[m].Length; i++)
                    {
                        if (((data[m][i] < minY)) || ((data[m][i] > maxY)))
                        {
                            continue;
                        }
                        // Each series is paired by index with data[0], so no series may be longer
                        // than data[0].
                        if ((data[0][i] < minX) || (data[0][i] > maxX))
                        {
                            continue;
                        }
                        pt.X = (float)((data[0][i] - minX) * spX + origin.X);
                        re.X = pt.X - sizeW;

                        if (RevYaxis == true)
                        {
                            pt.Y = (float)(origin.Y - ((maxY - data[m][i]- minY) * spY));
                        }
                        else
                        {
                            pt.Y = (float)(origin.Y - ((data[m][i] - minY) * spY));
                        }

                        re.Y = pt.Y - sizeW;
                        g.FillRectangle(b, re);

                        if ((!ptLast.IsEmpty) && (conDot == true))
                            g.DrawLine(pns[m], ptLast, pt);
                        ptLast = pt;
                    }
                    b.Dispose();
                }
                #endregion
                f.Dispose();
            }
        }

        /// <summary>
        /// Draws titles[0] centred 22 px below the X axis, shifted 20 px right. The other titles go
        /// in rows beneath it, each in its series pen's colour, all starting at one x. That x
        /// centres the widest title: for a bitmap 800 px wide and a widest title of 200 px, x = 400
        /// - 100 + 20 = 320. Row height comes from measuring "X-Axis: ".
        /// </summary>
        private void drawTitles(string[] titles, Pen[] pns, float fontSize)
        {
            using (Graphics g = Graphics.FromImage(bm))
            {

                int i = 0;

                Font f = new Font("Arial", fontSize, FontStyle.Bold);
                float width = 0.0f;


                SizeF size = g.MeasureString(titles[0], f);
                width = size.Width;
                g.DrawString(titles[0], f, Brushes.Black, (bm.Width / 2) - (size.Width / 2)+20, origin.Y + 22 + (i * size.Height));


                for (i = 1; i < titles.Count(); i++)
                {
                    size = g.MeasureString(titles[i], f);
                    if (width < size.Width)
                    {
                        width = size.Width;
                    }
                }
                width = (bm.Width / 2) -(width / 2)+ 20;
                size = g.MeasureString("X-Axis: ", f);
                for (i = 1; i < titles.Count(); i++)
                {
                    Brush b = new SolidBrush(pns[i].Color);
                    g.DrawString(titles[i], f, b, width, origin.Y + 20 + (i * size.Height));
                    b.Dispose();
                }


                f.Dispose();



            }
        }
        /// <summary>
        /// Same layout and side effects as drawAxisGridLInes, except that border switches the
        /// light-blue margin fill and gridLines switches the grey grid. drawGraph passes false and
        /// true.
        /// </summary>
        private void drawAxis(string[] titles, Pen[] pns,bool border, float fontSize,bool gridLines)
        {
            using (Graphics g = Graphics.FromImage(bm))
            {
                int lSpace = 45;
                double temp = 0.0f;
                double tempd = 0.0f;
                double yAxisVal;
                Brush blk = new SolidBrush(Color.Black);
                Pen bpen = new Pen(Color.Black);

                Pen pen = new Pen(Color.LightGray);

                PointF pt = new System.Drawing.PointF();
                Font f = new Font("Arial", fontSize, FontStyle.Bold);
                SizeF size = g.MeasureString(maxY.ToString(yAxisFormat), f);
                origin.X = lSpace + size.Width;
                origin.Y = bm.Height - 15 - (size.Height * (titles.Count()+1));
                SizeF sizedr = g.MeasureString(maxX.ToString(xAxisFormat), f);
                pt.X = (bm.Width - 5) - sizedr.Width / 2;
                pt.Y = 10;

                #region Borders
                if (border == true)
                {
                    Brush lb = new SolidBrush(Color.LightBlue);

                    // The left strip here is exactly origin.X wide; drawAxisGridLInes makes it one
                    // pixel wider.
                    g.FillRectangle(lb, new Rectangle(0, 0, (int)origin.X, bm.Height));
                    g.FillRectangle(lb, new Rectangle(0, 0, bm.Width, 10));
                    g.FillRectangle(lb, new Rectangle(0, (int)origin.Y, bm.Width, bm.Height));
                    g.FillRectangle(lb,new Rectangle((int)pt.X,0,bm.Width,bm.Height));
                    lb.Dispose();
                }
                #endregion

                drawTitles(titles, pns, fontSize);

                spY = (origin.Y - pt.Y-5) / yDiv;

                tempd = (maxY - minY) / yDiv;
                StringFormat sf = new StringFormat();
                sf.FormatFlags = StringFormatFlags.DirectionVertical;

                SizeF sizerd = g.MeasureString("Rut Depth (mm)", f);
                g.DrawString("Rut Depth (mm)", f, Brushes.Black,10, (bm.Height / 2) - (sizerd.Width / 2),sf);


                #region axis
                // As in drawAxisGridLInes, temp ends at the top tick, which the end labels at 857
                // and 863 reuse.
                for (int i = 0; i < yDiv + 1; i++)
                {
                    temp = origin.Y - i * spY;
                    if (gridLines == true)
                    {
                        g.DrawLine(pen, origin.X, (float)temp, pt.X -2, (float)temp);
                    }
                    g.DrawLine(bpen, origin.X - 5, (float)temp, origin.X + 5, (float)temp);

                    if ((i < yDiv) && (i > 0))
                    {
                        if (RevYaxis == true)
                        {
                            yAxisVal = maxY - i * tempd;
                        }
                        else
                        {
                            yAxisVal = minY + i * tempd;
                        }
                        g.MeasureString(yAxisVal.ToString(yAxisFormat), f);
                        g.DrawString(yAxisVal.ToString(yAxisFormat), f, blk, origin.X - 7 - size.Width, (float)temp - size.Height / 2);
                    }

                }
                // yaxis
                g.DrawLine(bpen, origin.X, origin.Y, origin.X, pt.Y);
                // xAxis
                g.DrawLine(bpen, origin.X, origin.Y, pt.X, origin.Y);

                if (RevYaxis == true)
                {
                    g.DrawString(minY.ToString(yAxisFormat), f, blk, origin.X - 7 - size.Width, (float)temp - size.Height / 2);
                    size = g.MeasureString(maxY.ToString(yAxisFormat), f);
                    g.DrawString(maxY.ToString(yAxisFormat), f, blk, origin.X - 7 - size.Width, origin.Y - (size.Height / 2));
                }
                else
                {
                    g.DrawString(maxY.ToString(yAxisFormat), f, blk, origin.X - 7 - size.Width, (float)temp - size.Height / 2);
                    size = g.MeasureString(minY.ToString(yAxisFormat), f);
                    g.DrawString(minY.ToString(yAxisFormat), f, blk, origin.X - 7 - size.Width, origin.Y - (size.Height / 2));
                }

                // yDiv * spY is the full axis height, so this gives pixels per Y data unit.
                spY = ((double)yDiv * spY) / (maxY - minY);


                spX = (pt.X - origin.X-5) / xDiv;


                tempd = (maxX - minX) / xDiv;

                for (int i = 0; i < xDiv + 1; i++)
                {
                    temp = origin.X + i * spX;
                    if ((i != 0) && (gridLines == true))
                    {
                        g.DrawLine(pen, (float)temp, origin.Y, (float)temp, pt.Y);
                    }
                    g.DrawLine(bpen, (float)temp, origin.Y - 5, (float)temp, origin.Y + 5);
                    if ((i < xDiv) && (i > 0) && (((i & 1) == 0)))
                    {

                        yAxisVal = minX + i * tempd;
                        sizedr = g.MeasureString(yAxisVal.ToString(xAxisFormat), f);
                        g.DrawString(yAxisVal.ToString(xAxisFormat), f, blk, (float)temp - sizedr.Width / 2, origin.Y + 7);
                    }
                }
                // Pixels per X data unit, which the X mappings in the overlay methods use.
                spX = ((double)xDiv * spX) / (maxX - minX);
                g.DrawString(maxX.ToString(xAxisFormat), f, blk, (float)temp - sizedr.Width / 2, origin.Y + 7);
                sizedr = g.MeasureString(minX.ToString(xAxisFormat), f);
                g.DrawString(minX.ToString(xAxisFormat), f, blk, origin.X - sizedr.Width / 2, origin.Y + 7);
                #endregion

                #region dispose
                blk.Dispose();
                bpen.Dispose();
                pen.Dispose();
                f.Dispose();
                sf.Dispose();
            }
            #endregion
        }
        /// <summary>
        /// Finds the X range from data[0] and the Y range over all series, then sets fixed axis
        /// starts, headroom and label formats. Each array must be non-empty, because Enumerable.Min
        /// and Max throw InvalidOperationException on an empty sequence.
        /// </summary>
        private void getMaxMin(double[][] data,double rutLimit,bool fitData)
        {
            // Reset on every call, so a "0.0" format from an earlier graph does not carry over.
            yAxisFormat = xAxisFormat = "0";
            maxX = data[0].Max();
            minX = data[0].Min();
            minY = data[1].Min();
            maxY = data[1].Max();

            for (int i = 2; i < data.Count(); i++)
            {
                if (minY > data[i].Min())
                {
                    minY = data[i].Min();
                }
                if (maxY < data[i].Max())
                {
                    maxY = data[i].Max();
                }
            }

            // A flat series would give a zero range. Widening it by 1 each way keeps maxY above
            // the data.
            if (minY == maxY)
            {
                minY = minY - 1;
                maxY = maxY + 1;
            }

            // Both axes always start at 0, so the minima found above only feed the flat-range
            // case.
            minY = 0;
            minX = 0;

            maxX = Math.Ceiling(maxX);


            // maxY gets 1 unit of headroom above the larger of the data maximum and rutLimit, then
            // is rounded up. Example: maximum 7.3 with rutLimit 10 gives 11, and with rutLimit 5
            // it gives 9.
            if (rutLimit > maxY)
            {
                maxY = rutLimit+1;
            }
            else
            {
                maxY += 1;
            }


            maxY = Math.Ceiling(maxY);
            if (fitData == false)
            {
                // Without fitting, the Y axis is always 0..15, whatever the data, and yDiv keeps
                // its last value.
                maxY = 15;
            }
            else
            {
                // Gives one division per unit while maxY is from 2 to 15. Example: maxY 9 gives
                // yDiv 9, and maxY 22 gives yDiv 15.
                yDiv = (int)maxY;
                if (yDiv > 15)
                {
                    yDiv = 15;
                }
                else if (yDiv < 2)
                {
                    yDiv = 2;
                }
                    
            }

            // Decimal labels are used when a division is not a whole number. Example: maxY 22 with
            // yDiv 15 gives "0.0". Likewise maxX 47 over 20 divisions gives "0.0", while 60 keeps
            // "0".
            if (maxY % yDiv != 0)
            {
                yAxisFormat = "0.0";
            }
            if (maxX % xDiv != 0)
            {
                xAxisFormat = "0.0";
            }
        }
        #endregion
    }
}
