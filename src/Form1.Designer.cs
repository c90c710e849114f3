using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace AlneRel
{
    partial class Form1
    {
        public Form1()
        {
            InitializeComponent();
            // ClearAll and GraphData read pd before any file is loaded.
            pd = new PROJECT_DATA(2);
        }

        private Bitmap MemoryImage;
        private bool PRINT_SINGLE_PAGE = false;
        private bool USETABPAGE3 = true;
        private bool DATASELECTIONCHANGE;
        private bool doNotGraph;
        private string[] axis = new string[3];
        private Pen[] pns = new Pen[] { new Pen(Color.Black), new Pen(Color.Blue), new Pen(Color.Red) };
        private CultureInfo cultureInfoUs = new CultureInfo("en-US");

        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem, openToolStripMenuItem, saveAsPDFToolStripMenuItem,
            print1PageReportToolStripMenuItem, printCoverPageToolStripMenuItem, importPDFLogoToolStripMenuItem, exitToolStripMenuItem;
        private OpenFileDialog openFileDialog1;
        private System.Drawing.Printing.PrintDocument printDocCoverPage;
        private TabPage tabPage2, tabPage3, tabPage4;
        private Panel pnlPrnt, panel1, panel2, panel3, panel4, pnlSpec, pnlCalBtn, PnlWindow, PnlFit;
        private Label lblSmarTrac, lblDateSampled, lblTopLog, lblBottomLog, labelAverageTop, labelAverageBottom;
        private Label label1, label4, label5, label6, label8, label9, label10, label11, label12, label13, label15, label16,
            label17, label18, label23, label31, label32, label33, label34, label46, label48;
        private TextBox txBxRutLimitL1, txBxRutLimitR1, txBxLeftTarget1, txBxRightTarget1, txBxFinRutL1, txBxFinRutR1,
            txBxTotPassesL1, txBxTotPassesR1, txBxPassesToFailL1, txBxPassesToFailR1, txBxRutDepthPfL1, txBxRutDepthPfR1,
            txBxCreapyL1, txBxCreapyR1, txBxStrSlopeL1, txBxStrSlopeR1, txBxStripInfPtL1, txBxStripInfPtR1;
        private TextBox tbCreepWindow, tbStripWindow, TxtBxNCAT;
        private PictureBox pictureBox4;
        private DataGridView dataGridView1, dataGridView2, dataGridView3;
        private DataGridViewTextBoxColumn colPassL, colRutDepthL, colAdjRutDepthL, colTempL, colPassR, colRutDepthR,
            colAdjRutDepthR, colTempR, colDiff;
        private CheckBox ckBxSIP, ckBxShowBiLines, ckBoxAddLogAvg, ckBxAddLogMax, ckBxAddMachineCalc, ckBxConDots, ckBxGraphNthPass;
        private ComboBox cmBxNthPass;
        private RadioButton rdBtnBilinear, rdBtnWindow, rdBtnBoth, RdBtnUseNcatMethod, RdBtnLeven, RdBtnNelder;
        private GroupBox grpMethod;
        private Button btnCalculate, btnAvgCalc, BtnFitDefaults, button3, button4, button5, btnAbout;

        private void InitializeComponent()
        {
            T Put<T>(Control parent, T c, int x, int y, int w, int h, string text = null) where T : Control
            {
                c.SetBounds(x, y, w, h);
                if (text != null) c.Text = text;
                parent.Controls.Add(c);
                return c;
            }
            void Mirror(TextBox source, TextBox copy)
            {
                copy.Text = source.Text;
                source.TextChanged += (s, e) => copy.Text = source.Text;
            }
            components = new System.ComponentModel.Container();
            SuspendLayout();
            Text = "HWT-Report";
            ClientSize = new Size(1200, 860);

            // menu
            menuStrip1 = new MenuStrip();
            openToolStripMenuItem = new ToolStripMenuItem("Open...", null, openToolStripMenuItem_Click);
            saveAsPDFToolStripMenuItem = new ToolStripMenuItem("Save as PDF...", null, saveAsPDFToolStripMenuItem_Click);
            print1PageReportToolStripMenuItem = new ToolStripMenuItem("Save 1-page report...", null, print1PageReportToolStripMenuItem_Click);
            printCoverPageToolStripMenuItem = new ToolStripMenuItem("Print cover page...", null, printCoverPageToolStripMenuItem_Click);
            importPDFLogoToolStripMenuItem = new ToolStripMenuItem("Import PDF logo...", null, importPDFLogoToolStripMenuItem_Click);
            exitToolStripMenuItem = new ToolStripMenuItem("Exit", null, (s, e) => Close());
            fileToolStripMenuItem = new ToolStripMenuItem("File", null, openToolStripMenuItem, saveAsPDFToolStripMenuItem,
                print1PageReportToolStripMenuItem, printCoverPageToolStripMenuItem, importPDFLogoToolStripMenuItem, exitToolStripMenuItem);
            menuStrip1.Items.Add(fileToolStripMenuItem);

            openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Multiselect = true;
            openFileDialog1.Filter = "Test files (*.txt)|*.txt|Workbooks (*.xls;*.xlsx)|*.xls;*.xlsx";
            saveFileDialog1 = new SaveFileDialog();
            folderBrowserDialog1 = new FolderBrowserDialog();
            printDocCoverPage = new System.Drawing.Printing.PrintDocument();
            printDocCoverPage.PrintPage += printDocCoverPage_PrintPage;
            timer1 = new Timer(components);
            timer1.Interval = 100;
            timer1.Tick += timer1_Tick;

            tabControl1 = new TabControl();
            tabControl1.SetBounds(0, 26, 1200, 810);
            tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabPage1 = new TabPage("Report");
            tabPage2 = new TabPage("Data");
            tabPage3 = new TabPage("Profile Logs");
            tabPage4 = new TabPage("Analysis");
            tabControl1.TabPages.AddRange(new TabPage[] { tabPage1, tabPage2, tabPage3, tabPage4 });
            progressBar1 = Put(this, new ProgressBar(), 0, 838, 1200, 20);
            progressBar1.Visible = false;

            // report tab: the panel that the cover page prints
            pnlPrnt = Put(tabPage1, new Panel(), 0, 0, 790, 1040);
            tabPage1.AutoScroll = true;
            pnlPrnt.BackColor = Color.FromArgb(35, 64, 142);
            lblSmarTrac = Put(pnlPrnt, new Label(), 10, 8, 280, 30, "HWT-Report");
            lblSmarTrac.Font = new Font("Arial", 16F, FontStyle.Bold);
            cmBxAASH = Put(pnlPrnt, new ComboBox(), 290, 10, 170, 24);
            cmBxAASH.DropDownStyle = ComboBoxStyle.DropDownList;
            cmBxAASH.BackColor = pnlPrnt.BackColor;
            cmBxAASH.Items.AddRange(new object[] { "None", "AASHTO T 324" });
            cmBxAASH.SelectedIndex = 0;
            cmBxAASH.SelectedIndexChanged += cmBxAASH_SelectedIndexChanged;

            panel1 = Put(pnlPrnt, new Panel(), 5, 45, 780, 190);
            panel1.BackColor = pnlPrnt.BackColor;
            label1 = Put(panel1, new Label(), 5, 8, 110, 20, "Project:");
            txBxProjName = Put(panel1, new TextBox(), 120, 5, 260, 22);
            label4 = Put(panel1, new Label(), 395, 8, 110, 20, "Technician:");
            txBxTechnician = Put(panel1, new TextBox(), 510, 5, 260, 22);
            label5 = Put(panel1, new Label(), 5, 35, 110, 20, "Mix:");
            txBxMix = Put(panel1, new TextBox(), 120, 32, 260, 22);
            lblDateSampled = Put(panel1, new Label(), 395, 35, 110, 20, "Date Sampled:");
            txBxDateSamp = Put(panel1, new TextBox(), 510, 32, 260, 22);
            lblDateTested = Put(panel1, new Label(), 5, 62, 770, 20, "Date Tested: ");
            lblPPM = Put(panel1, new Label(), 5, 84, 770, 20, " Passes Per Minute (PPM): ");
            lblWaterTemp = Put(panel1, new Label(), 5, 106, 770, 20, "Water Temperature: ");
            label6 = Put(panel1, new Label(), 5, 132, 110, 20, "Notes:");
            TxBxCustNotes = Put(panel1, new TextBox(), 120, 130, 650, 55);
            TxBxCustNotes.Multiline = true;
            TxBxCustNotes.ScrollBars = ScrollBars.Vertical;

            // results: captions on panel4, left wheel on panel3, right wheel on panel2; the graph below
            panel4 = Put(pnlPrnt, new Panel(), 5, 240, 780, 450);
            panel3 = Put(panel4, new Panel(), 250, 0, 260, 450);
            panel2 = Put(panel4, new Panel(), 515, 0, 260, 450);
            panel3.BackColor = panel2.BackColor = pnlPrnt.BackColor;
            lblLeft = Put(panel3, new Label(), 0, 2, 260, 20, "Left");
            lblFileNameL = Put(panel3, new Label(), 0, 24, 260, 20, "Left: ");
            lblRight = Put(panel2, new Label(), 0, 2, 260, 20, "Right");
            lblFileNameR = Put(panel2, new Label(), 0, 24, 260, 20, "Right: ");
            string[] captions = { "Rut Limit (mm):", "Target Passes:", "Final Rut Depth (mm):", "Total Passes:",
                "Passes to Failure:", "Result:", "Creep Slope:", "Strip Slope:", "Strip Inflection Point:",
                "Average Depth (mm):", "Max Depth (mm):", "Middle Depth (mm):", "Wheel Diam./Width/Weight:",
                "", "Sample ID:", "Thickness (mm) / Air Voids (%):" };
            Label[] captionLabels = { label8 = new Label(), label9 = new Label(), label10 = new Label(), label11 = new Label(),
                label12 = new Label(), label13 = new Label(), label15 = new Label(), label16 = new Label(), label17 = new Label(),
                label31 = new Label(), label32 = new Label(), label33 = new Label(), label18 = new Label(), null,
                label23 = new Label(), label34 = new Label() };
            for (int i = 0; i < captions.Length; i++)
                if (captionLabels[i] != null)
                    Put(panel4, captionLabels[i], 5, 50 + 23 * i, 240, i == 15 ? 44 : 20, captions[i]);
            TextBox[][] sides = new TextBox[2][];
            for (int side = 0; side < 2; side++)
            {
                sides[side] = new TextBox[21];
                for (int i = 0; i < sides[side].Length; i++)
                    sides[side][i] = new TextBox();
            }
            TextBox[] l = sides[0], r = sides[1];
            TextBox[][] rows = {
                new[] { txBxRutLimitL = l[0], txBxRutLimitR = r[0] }, new[] { txBxLeftTarget = l[1], txBxRightTarget = r[1] },
                new[] { txBxFinRutL = l[2], txBxFinRutR = r[2] }, new[] { txBxTotPassesL = l[3], txBxTotPassesR = r[3] },
                new[] { txBxPassesToFailL = l[4], txBxPassesToFailR = r[4] }, new[] { txBxRutDepthPfL = l[5], txBxRutDepthPfR = r[5] },
                new[] { txBxCreapyL = l[6], txBxCreapyR = r[6] }, new[] { txBxStrSlopeL = l[7], txBxStrSlopeR = r[7] },
                new[] { txBxStripInfPtL = l[8], txBxStripInfPtR = r[8] }, new[] { txBxAvgL = l[9], txBxAvgR = r[9] },
                new[] { txBxMaxL = l[10], txBxMaxR = r[10] }, new[] { txBxMidL = l[11], txBxMidR = r[11] } };
            for (int i = 0; i < rows.Length; i++)
            {
                Put(panel3, rows[i][0], 0, 48 + 23 * i, 255, 22);
                Put(panel2, rows[i][1], 0, 48 + 23 * i, 255, 22);
            }
            TextBox[][] triples = {
                new[] { txBxWheelDiamL = l[12], txBxWheelWidthL = l[13], txBxWheelWeightL = l[14] },
                new[] { txBxWheelDiamR = r[12], txBxWheelWidthR = r[13], txBxWheelWeightR = r[14] } };
            TextBox[][] samples = {
                new[] { txBxSampIdLf = l[15], txBxSampIdLb = l[16], txBxThicknessLf = l[17], txBxThicknessLb = l[18], txBxAirVoidLf = l[19], txBxAirVoidLb = l[20] },
                new[] { txBxSampIdRf = r[15], txBxSampIdRb = r[16], txBxThicknessRf = r[17], txBxThicknessRb = r[18], txBxAirVoidRf = r[19], txBxAirVoidRb = r[20] } };
            Panel[] sidePanels = { panel3, panel2 };
            for (int side = 0; side < 2; side++)
            {
                for (int i = 0; i < 3; i++)
                    Put(sidePanels[side], triples[side][i], 87 * i, 48 + 23 * 12, 81, 22);
                for (int i = 0; i < 6; i++)
                    Put(sidePanels[side], samples[side][i], 130 * (i % 2), 48 + 23 * (14 + i / 2), 125, 22);
            }
            lblLeftFront = Put(panel3, new Label(), 0, 50 + 23 * 13, 125, 20, "Left-Front");
            lblLeftBack = Put(panel3, new Label(), 130, 50 + 23 * 13, 125, 20, "Left-Back");
            lblRightFront = Put(panel2, new Label(), 0, 50 + 23 * 13, 125, 20, "Right-Back");
            lblRightBack = Put(panel2, new Label(), 130, 50 + 23 * 13, 125, 20, "Right-Front");
            txBxRutLimitL.Text = txBxRutLimitR.Text = "12.5";

            pictureBox1 = Put(pnlPrnt, new PictureBox(), 5, 695, 780, 340);
            pictureBox1.BackColor = Color.White;
            pnlSpec = Put(pnlPrnt, new Panel(), 470, 8, 200, 28);
            Put(pnlSpec, new Label(), 0, 5, 80, 20, "Spec Pass:");
            txBxSpec = Put(pnlSpec, new TextBox(), 80, 2, 110, 22, "10000");
            pnlCalBtn = Put(pnlPrnt, new Panel(), 680, 6, 105, 30);
            btnCalculate = Put(pnlCalBtn, new Button(), 0, 0, 100, 28, "Calculate");
            btnCalculate.ForeColor = Color.Black;
            btnCalculate.BackColor = SystemColors.Control;
            btnCalculate.Click += (s, e) => RedrawGraph();

            foreach (Panel p in new[] { pnlPrnt, panel3, panel4, panel1, panel2, pnlSpec })
                foreach (Control c in p.Controls)
                    if (c is Label || c is ComboBox)
                        c.ForeColor = Color.White;

            // data tab
            Put(tabPage2, new Label(), 10, 12, 90, 20, "Show every:");
            cmBxNthPass = Put(tabPage2, new ComboBox(), 100, 8, 80, 24);
            cmBxNthPass.DropDownStyle = ComboBoxStyle.DropDownList;
            cmBxNthPass.Items.AddRange(new object[] { "ALL", "10", "20", "50", "100", "500", "1000", "5000" });
            cmBxNthPass.SelectedIndex = 0;
            cmBxNthPass.SelectedIndexChanged += (s, e) => RedrawGraph();
            ckBxForceIncreasingData = Put(tabPage2, new CheckBox(), 200, 8, 200, 24, "Force increasing data");
            ckBxGraphNthPass = Put(tabPage2, new CheckBox(), 410, 8, 260, 24, "Graph only every Nth pass");
            dataGridView1 = Put(tabPage2, new DataGridView(), 10, 40, 760, 560);
            string[] colNames = { "colPassL", "colRutDepthL", "colAdjRutDepthL", "colTempL", "colPassR", "colRutDepthR", "colAdjRutDepthR", "colTempR", "colDiff" };
            string[] colHeaders = { "Left Pass", "Left Rut Depth", "Left Increasing Rut Depth", "Left Temp.", "Right Pass", "Right Rut Depth", "Right Increasing Rut Depth", "Right Temp.", "Difference" };
            DataGridViewTextBoxColumn[] cols = new DataGridViewTextBoxColumn[9];
            for (int i = 0; i < cols.Length; i++)
            {
                cols[i] = new DataGridViewTextBoxColumn { Name = colNames[i], HeaderText = colHeaders[i], ReadOnly = true, SortMode = DataGridViewColumnSortMode.NotSortable };
                dataGridView1.Columns.Add(cols[i]);
            }
            colPassL = cols[0]; colRutDepthL = cols[1]; colAdjRutDepthL = cols[2]; colTempL = cols[3];
            colPassR = cols[4]; colRutDepthR = cols[5]; colAdjRutDepthR = cols[6]; colTempR = cols[7]; colDiff = cols[8];
            dataGridView4 = Put(tabPage2, new DataGridView(), 780, 40, 400, 560);
            string[] d4Names = { "d4lp", "d4lrd", "d4lird", "d4lt", "d4rp", "d4rrd", "d4rird", "d4rt", "d4dif" };
            DataGridViewTextBoxColumn[] d4 = new DataGridViewTextBoxColumn[9];
            for (int i = 0; i < d4.Length; i++)
            {
                d4[i] = new DataGridViewTextBoxColumn { Name = d4Names[i], HeaderText = colHeaders[i], ReadOnly = true, SortMode = DataGridViewColumnSortMode.NotSortable };
                dataGridView4.Columns.Add(d4[i]);
            }
            d4lp = d4[0]; d4lrd = d4[1]; d4lird = d4[2]; d4lt = d4[3]; d4rp = d4[4]; d4rrd = d4[5]; d4rird = d4[6]; d4rt = d4[7]; d4dif = d4[8];
            dataGridView1.AllowUserToAddRows = dataGridView4.AllowUserToAddRows = false;
            dataGridView4.Rows.Add(20);

            // the result boxes again beside the grids, following the report's boxes
            label48 = Put(tabPage2, new Label(), 10, 615, 60, 20, "Left");
            label46 = Put(tabPage2, new Label(), 10, 645, 60, 20, "Right");
            TextBox[] mirrorL = { txBxRutLimitL1 = new TextBox(), txBxLeftTarget1 = new TextBox(), txBxFinRutL1 = new TextBox(),
                txBxTotPassesL1 = new TextBox(), txBxPassesToFailL1 = new TextBox(), txBxRutDepthPfL1 = new TextBox(),
                txBxCreapyL1 = new TextBox(), txBxStrSlopeL1 = new TextBox(), txBxStripInfPtL1 = new TextBox() };
            TextBox[] mirrorR = { txBxRutLimitR1 = new TextBox(), txBxRightTarget1 = new TextBox(), txBxFinRutR1 = new TextBox(),
                txBxTotPassesR1 = new TextBox(), txBxPassesToFailR1 = new TextBox(), txBxRutDepthPfR1 = new TextBox(),
                txBxCreapyR1 = new TextBox(), txBxStrSlopeR1 = new TextBox(), txBxStripInfPtR1 = new TextBox() };
            for (int i = 0; i < mirrorL.Length; i++)
            {
                Put(tabPage2, new Label(), 80 + 122 * i, 595, 120, 18, captions[i].TrimEnd(':'));
                Put(tabPage2, mirrorL[i], 80 + 122 * i, 612, 118, 22).ReadOnly = true;
                Put(tabPage2, mirrorR[i], 80 + 122 * i, 642, 118, 22).ReadOnly = true;
                Mirror(l[i], mirrorL[i]);
                Mirror(r[i], mirrorR[i]);
            }

            // profile logs tab
            lblTopLog = Put(tabPage3, new Label(), 10, 5, 200, 20);
            labelAverageTop = Put(tabPage3, new Label(), 220, 5, 500, 20);
            btnAvgCalc = Put(tabPage3, new Button(), 1000, 2, 170, 26, "Recalculate Average");
            btnAvgCalc.Click += btnAvgCalc_Click;
            dataGridView2 = Put(tabPage3, new DataGridView(), 10, 30, 1165, 350);
            lblBottomLog = Put(tabPage3, new Label(), 10, 390, 200, 20);
            labelAverageBottom = Put(tabPage3, new Label(), 220, 390, 500, 20);
            dataGridView3 = Put(tabPage3, new DataGridView(), 10, 415, 1165, 350);
            dataGridView2.Tag = "top";
            dataGridView3.Tag = "bottom";
            foreach (DataGridView dv in new[] { dataGridView2, dataGridView3 })
            {
                dv.AllowUserToAddRows = false;
                dv.SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;
                dv.MultiSelect = true;
            }
            dataGridView2.SelectionChanged += dataGridView2_SelectionChanged;
            dataGridView3.SelectionChanged += dataGridView3_SelectionChanged;

            // analysis tab
            CheckBox[] options = {
                CkBxFitData = new CheckBox { Text = "Fit graph to data", Checked = true },
                ckBxSIP = new CheckBox { Text = "Show strip inflection point", Checked = true },
                ckBxShowBiLines = new CheckBox { Text = "Show creep and strip lines", Checked = true },
                ckBoxAddLogAvg = new CheckBox { Text = "Add log averages" },
                ckBxAddLogMax = new CheckBox { Text = "Add log maxima" },
                ckBxAddMachineCalc = new CheckBox { Text = "Add machine values", Checked = true },
                ckBxConDots = new CheckBox { Text = "Connect the dots", Checked = true } };
            for (int i = 0; i < options.Length; i++)
                Put(tabPage4, options[i], 10, 10 + 26 * i, 260, 24);
            foreach (CheckBox ck in new[] { ckBxForceIncreasingData, ckBxGraphNthPass, CkBxFitData, ckBxSIP, ckBxShowBiLines, ckBoxAddLogAvg, ckBxAddLogMax, ckBxAddMachineCalc, ckBxConDots })
                ck.Click += (s, e) => RedrawGraph();

            grpMethod = Put(tabPage4, new GroupBox(), 10, 200, 260, 130, "Creep and strip method");
            rdBtnBilinear = Put(grpMethod, new RadioButton(), 10, 20, 240, 24, "Bilinear");
            rdBtnWindow = Put(grpMethod, new RadioButton(), 10, 46, 240, 24, "Window");
            rdBtnBoth = Put(grpMethod, new RadioButton(), 10, 72, 240, 24, "Both (average)");
            RdBtnUseNcatMethod = Put(grpMethod, new RadioButton(), 10, 98, 240, 24, "NCAT model fit");
            rdBtnBilinear.Checked = true;
            foreach (RadioButton rb in new[] { rdBtnBilinear, rdBtnWindow, rdBtnBoth, RdBtnUseNcatMethod })
                rb.CheckedChanged += rdBtnWindow_CheckedChanged;

            PnlWindow = Put(tabPage4, new Panel(), 10, 340, 260, 60);
            PnlWindow.Visible = false;
            Put(PnlWindow, new Label(), 0, 4, 150, 20, "Creep window:");
            tbCreepWindow = Put(PnlWindow, new TextBox(), 150, 2, 100, 22, "4000");
            Put(PnlWindow, new Label(), 0, 32, 150, 20, "Strip window:");
            tbStripWindow = Put(PnlWindow, new TextBox(), 150, 30, 100, 22, "2000");

            PnlFit = Put(tabPage4, new Panel(), 10, 410, 260, 360);
            PnlFit.Visible = false;
            RdBtnLeven = Put(PnlFit, new RadioButton(), 0, 0, 250, 24, "Levenberg-Marquardt");
            RdBtnNelder = Put(PnlFit, new RadioButton(), 0, 26, 250, 24, "Nelder-Mead simplex");
            RdBtnLeven.Checked = true;
            RdBtnLeven.CheckedChanged += RadioButton1_CheckedChanged;
            RdBtnNelder.CheckedChanged += RadioButton1_CheckedChanged;
            BtnFitDefaults = Put(PnlFit, new Button(), 0, 54, 160, 26, "Fit settings...");
            BtnFitDefaults.Click += BtnFitDefaults_Click;
            TxtBxNCAT = Put(PnlFit, new TextBox(), 0, 84, 255, 270);
            TxtBxNCAT.Multiline = true;
            TxtBxNCAT.ScrollBars = ScrollBars.Vertical;

            pictureBox4 = Put(tabPage4, new PictureBox(), 280, 10, 895, 640);
            pictureBox4.SizeMode = PictureBoxSizeMode.Zoom;
            button3 = Put(tabPage4, new Button(), 280, 660, 150, 28, "Save graph...");
            button3.Click += button3_Click;
            button4 = Put(tabPage4, new Button(), 440, 660, 150, 28, "Animate logo");
            button4.Click += button4_Click;
            btnAbout = Put(tabPage4, new Button(), 600, 660, 150, 28, "About");
            btnAbout.Click += btnAbout_Click;
            button5 = Put(tabPage4, new Button(), 280, 700, 150, 28, "Browse folder...");
            button5.Click += button5_Click;
            cmBxAllFiles = Put(tabPage4, new ComboBox(), 440, 702, 735, 24);
            cmBxAllFiles.DropDownStyle = ComboBoxStyle.DropDownList;
            cmBxAllFiles.SelectedIndexChanged += cmBxAllFiles_SelectedIndexChanged;

            foreach (Control c in new Control[] { tabPage1, tabPage2, tabPage3, tabPage4 })
                c.BackColor = SystemColors.Control;
            Controls.Add(tabControl1);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Load += Form1_Load;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
