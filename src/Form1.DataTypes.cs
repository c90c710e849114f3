/*
 * Holds the shared data shapes of the form: an Excel interop session with its workbook and
 * worksheet handles, a line and curve-fit record, a record of one test's rut measurements, and a
 * project record that owns an array of test records. A project is built with a fixed number of
 * tests, each already initialised, and its left and right indices start at -1. Because these
 * records are structs, assigning one copies its scalar fields, but the lists inside the copy are
 * the same list objects as in the original.
 */
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using iTextSharp.text;
using MathNet.Numerics.LinearAlgebra;
using Microsoft.Office.Interop.Excel;
using SplashScreen;
using System;
using System.Collections.Generic;
using System.Data;
using System.Management;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Windows.Forms;
using DataTable = System.Data.DataTable;
using Font = System.Drawing.Font;
using Image = System.Drawing.Image;
using static AlneRel.Form1;
using ExcelApplication = Microsoft.Office.Interop.Excel.Application;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;
using System.Security.Policy;

namespace AlneRel
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// The Excel application object is created when the form is constructed, before any
        /// workbook exists, so xlWorkBook and ws stay null until they are assigned.
        /// </summary>
        private ExcelApplication xlApp = new ExcelApplication();
        private Workbook xlWorkBook;
        private Microsoft.Office.Interop.Excel.Worksheet ws;

        public struct EQ_LINE
        {
            public double shift,
            ratio,
            ratDif,
            xVal,
            yVal;
            public System.Drawing.PointF a, b, Intersection, SlopeIntercpt;
            public int index1, index2;
            public System.Drawing.Color c;
            public int window;
            public bool valid;
            public string type;                            // type = "steep", "peak", "flat", "nadir"    Not used for HWTD or Lottman but used for iGLOT                   
            public List<double> NcatFit;                   // ingoing temperatures and rut depths to this routine
            public double[] coef;                          // output three parameter fit to data
            /// <summary>
            /// Sets every field so the struct can be used at once: the lists and coefficient array
            /// are empty rather than null, index1 and index2 are -1 and valid is false.
            /// SlopeIntercpt holds the given starting slope as X, with -1 as Y.
            /// </summary>
            public EQ_LINE(float InitSlope, string Type)
            {
                shift = window = 0;
                a = new PointF(0, 0);
                b = new PointF(0, 0);
                Intersection = new PointF(0, 0);      
                SlopeIntercpt = new PointF(InitSlope, -1);
                index1 = index2 = -1;
                c = System.Drawing.Color.DarkMagenta;
                ratDif = ratio = 0;
                valid = false;
                type = Type;
                xVal = yVal = 0;
                NcatFit = new List<double>();
                coef = new double[0];
            }
        }
        public struct TEST_DATA       // two of these are kept (left & right) for displaying and printing - averages are graphed and 2 curves for slope check
        {
            public string dateTested, timeTested, lr, temp, finalRutDepth, checksum, testType, filename, Straight1, Straight2, tempUnits;
            public int passes, stripInfPnt, failPasses;
            public double ppm, stripInfValue, adjStripInfValue, RutLimit, passes2failure, target, expectedRutDepth;
            public List<double> RutDepth, adjRutDepth, RutTemp, pass;        // filtered points
            public List<double> RutDepth100, adjRutDepth100, RutTemp100, pass100;  // unfiltered points
            public uint cs;
            public System.Windows.Forms.TextBox tb;
            public bool sipFound;
            public string avgString;
            public List<double> logPasses, logAvgRut, logMaxRut;
            /// <summary>
            /// The argument is ignored and only lets a constructor run, because older C# does not
            /// allow a parameterless struct constructor. Every string and list starts empty, so no
            /// field is null except tb.
            /// </summary>
            public TEST_DATA(int notUsed)
            {
                tempUnits = Straight1 = Straight2 = dateTested = timeTested = lr = temp = finalRutDepth = checksum = testType = filename = "";
                // The chained assignment converts 0 to each field's type. stripInfPnt and
                // failPasses are ints and the rest are doubles.
                RutLimit = adjStripInfValue = stripInfValue = ppm = stripInfPnt = failPasses = 0;
                // passes is an int and takes -1 directly. target then receives -1.0 from that
                // assignment.
                target = passes = -1;
                expectedRutDepth = 12.5;        // for sipTestType
                RutDepth = new List<double>();
                adjRutDepth = new List<double>();
                RutTemp = new List<double>();
                pass = new List<double>();
                RutDepth100 = new List<double>();
                adjRutDepth100 = new List<double>();
                RutTemp100 = new List<double>();
                pass100 = new List<double>();
                cs = 0;
                passes2failure = -1;
                tb = null;
                sipFound = false;
                avgString = "";
                logPasses = new List<double>();
                logAvgRut = new List<double>();
                logMaxRut = new List<double>();
            }
        }
        public struct PROJECT_DATA
        {
            public TEST_DATA[] td;
            public int left,
              right,
              valid,
              testType;
            /// <summary>
            /// For example, new PROJECT_DATA(2) gives a td of length 2, and each element comes from
            /// TEST_DATA(0), so no element has null lists. valid starts at 1, and left and right
            /// start at -1, which is outside every td index.
            /// </summary>
            public PROJECT_DATA(int numTestData)
            {
                td = new TEST_DATA[numTestData];
                for (int i = 0; i < numTestData; i++)
                {
                    td[i] = new TEST_DATA(0);
                }
                left = -1;
                right = -1;
                valid = 1;
                testType = 0;
            }
        }
        /// <summary>
        /// end is the last member, so its value (5) equals the number of members before it.
        /// </summary>
        enum LASTRADA { maxImpPass, maxImp, creep, strip, sip, end }

        /// <summary>
        /// Here too end has the value 5, the count of the members listed before it.
        /// </summary>
        enum FitTags { Iter, Tol, Fun, Step, Init, end }
    }
}
