using System.Drawing;
using System.Windows.Forms;
using CButtonLib;
using DOALibrary;

namespace Valvizo
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private TabControl tabControl1;
        private TabPage pageMain, pageSettings, pageInstall, pageMap, pageCorr, tabPageDiagnostics, pageOBD, pageErrors;
        private ToolTip toolTip2;
        private Label LabelHV, LabelSV, labelTempECU, labelLambdaV, labelOldPetrol, labelNewPetrol, label_LowPr, labelCurrentLevelShow,
            labelOBD_STFT, labelOBD_LTFT, labelOBD_Lambda, labelShort, labelLong, labelLambda, labelMovingcoef, labelSequence,
            labelSLDelay, labelOBD, labelOBDVariant, LabelKoef0, LabelKoef5, LabelKoef10, LabelKoef15, LabelKoef20, LabelKoef25, LabelKoef31,
            LabelSysErrorsRPMVal, LabelSysErrorsPTVal, LabelSysErrorsGTVal, LabelSysErrorsDifPVal, LabelSysErrorsVacuumVal,
            LabelSysErrorsVoltageVal, LabelSysErrorsLevelVal, LabelSysErrorsReducerTempVal, LabelSysErrorsRailTempVal;
        private gLabel.gLabel GlabelRPM, GlabelBenzinInjTime, GlabelLPGInjTime, GlabelGasPr, GlabelMAP, GlabelDiffPr, GlabelTempIzp,
            GlabelTempReika, GlabelBatteryVoltage, GlabelRPMPtoG, GlabelRPMGtoP, GlabelRPMGtoPIdle, GlabelMinGASTime, GlabelMaxGASTime,
            GlabelStartPulse, GlabelMilSecPPH, GlabelHtoS, GlabelTempSwitch, GlabelIgnGAS, GlabelDcold, GlabelDwarm, GlabelPressPr,
            GlabelTimeCyl, GlabelSecPPH, GlabelPWM, GlabelSelfCleaning, GlabelTempGtoP, GlabelTempCorrSumLow, GlabelTempCorrSumHigh,
            glabelWTPVal, glabelWTGVal, glabelBrInjVal, glabelMinGasLSVal, gLabelSysErrorsMinTPVal, gLabelSysErrorsMinTGVal,
            gLabelSysErrorsMaxTPOLVal;
        private gTrackBar.gTrackBar trackBarRPMPtoG, trackBarRPMGtoP, trackBarRPMGtoPIdle, trackBarMinGASTime, trackBarMaxGASTime,
            trackBarStartPulse, trackBarMilSecPPH, trackBarHtoS, trackBarTempSwitch, trackBarIgnGAS, trackBarDcold, trackBarDwarm,
            trackBarPressSwitch, trackBarTimeCyl, trackBarSecPPH, trackBarPWM, trackBarOverlap, trackBarSLDelay, trackBarSelfCleaning,
            trackBarTempGtoP, trackBarReserve, trackBarOneFour, trackBarTwoFour, trackBarThreeFour, trackBarTempCorrSumLow,
            trackBarTempCorrSumHigh, TrackBarPressCorrLow, TrackBarPressCorrHigh, TrackBarTempCorrLow, TrackBarTempCorrHigh;
        private DOALabel doaLabelHV, doaLabelOneFour, doaLabelTwoFour, doaLabelThreeFour, doaLabelFourFour, doaLabelGASLevel,
            doaLabelBENZINLevel, LabelOneFourSE, LabelTwoFourSE, LabelThreeFourSE, LabelFourFourSE;
        private CButton ButtonPetrol, ButtonGAS, ButtonGASValve, ButtonOBD_CONNECT, ButtonOBD_READ_ERS, ButtonOBD_CLEAR_ERS, ButtonOBD_TEST;
        private RadioButton radioButton15K, radioButton47K, radioButton10K, radioButtonVPS1, radioButtonVPS2, radioButtonVPS3,
            radioButtonVPS4, radioButtonVPS5, radioButtonVPS6, radioButtonVPS7, radioButtonSL0, radioButtonSL1, radioButtonSL2,
            radioButtonSL3, radioButtonSL4, radioButtonSL5, radioButtonSL6, radioButtonSL7, radioButtonSL8, radioButtonTCC_off,
            radioButtonTCC_hand, radioButtonPCC_off, radioButtonPCC_hand, radioButtonLPG, radioButtonCNG, radioButtonLambda0,
            radioButtonLambda1, radioButtonLambda2, radioButtonLambda3, radioButtonLambda4, radioButtonCyl3, radioButtonCyl4,
            radioButtonCyl5, radioButtonCyl6, radioButtonCyl8, radioButton70hp, radioButton100hp, radioButton150hp, radioButton200hp,
            radioButton250hp, radioButton300hp, radioButton350hp, radioButtonGAMA01, radioButtonTOMASSETO, radioButtonMOTOR,
            radioButtonBRC, radioButtonROMANO, radioButtonZAVOLI, radioButtonVIKARS, radioButtonREG, radioButtonAGI, radioButtonRUNO,
            radioButtonRDUE, radioButtonRAIL3, radioButtonRAIL2, radioButtonRAIL15, radioButtonRAIL1, radioButtonMATRIX,
            radioButtonSIGMA3, radioButtonHORIZON, radioButtonDELTA3;
        private CheckBox checkBoxFG, checkBoxRPMGtoPLed, checkBoxRPMGtoPIdleLed, checkBoxUseMap, checkBoxTogether, checkBoxLowRes,
            checkBoxRPM2, checkBoxOBDAdapt, checkBoxOBDAdaptOL, checkBoxOBDAdaptINV;
        private CheckedListBox checkedListBox3, checkedListBox4;
        private ComboBox comboBoxCyl, comboBoxPower;
        private NumericUpDown numericUpDownPPH, numericUpDownWorkPress;
        private ListBox listBoxSysErrors, listBoxOBDErrors;
        private TextBox textBoxOBDErrorsDescription, textBoxOBDErrorsDescription2, textBoxOBDTestInfo, textBoxSysErrorsDescription,
            textBoxSysErrorsSolution;
        private GroupBox groupBoxCounters, groupBoxOBDAdapt;
        private PictureBox pictureBoxGraph, pictureBoxLambda, pictureBoxBENZIN, pictureBoxLPG;
        private VScrollBar vScrollBar1;
        private Panel panelKoef;
        private DataGridView dataGridViewMap, dataGridViewPress, dataGridViewTemp;
        private Button buttonWriteMap;
        private NumericUpDown[] numericUpDownArr = new NumericUpDown[32];
        private Label[] labelArr = new Label[32];
        private Label[] labelArrPT = new Label[8];
        private Label[,] labelArrD = new Label[5, 8];
        private Label[] labelArrOBD = new Label[10];
        private Label[] labelArrOBDVal = new Label[10];
        private CButton[] buttonArrOBD = new CButton[10];
        private CButton[] roundButtonArr = new CButton[8];
        private CButton[] roundButtonArr2 = new CButton[8];

        // Adds c to parent at the given place, with its text when one is given.
        private static T Place<T>(Control parent, T c, int x, int y, int w, int h, string text) where T : Control
        {
            c.Location = new Point(x, y);
            c.Size = new Size(w, h);
            if (text != null) c.Text = text;
            parent.Controls.Add(c);
            return c;
        }

        private static Label Caption(Control parent, string text, int x, int y, int w)
        {
            return Place(parent, new Label(), x, y, w, 22, text);
        }

        private static gLabel.gLabel Value(Control parent, string caption, int x, int y)
        {
            Caption(parent, caption, x, y, 150);
            gLabel.gLabel v = Place(parent, new gLabel.gLabel(), x + 155, y, 160, 22, "-");
            v.Font = new Font(v.Font, FontStyle.Bold);
            return v;
        }

        // A setting row: caption, slider and the label that shows its value.
        private static gTrackBar.gTrackBar Slider(Control parent, string caption, int x, int y, int min, int max, out gLabel.gLabel label)
        {
            gTrackBar.gTrackBar t = Slider(parent, caption, x, y, min, max);
            label = Place(parent, new gLabel.gLabel(), x + 385, y + 4, 90, 22, "-");
            return t;
        }

        private static gTrackBar.gTrackBar Slider(Control parent, string caption, int x, int y, int min, int max)
        {
            Caption(parent, caption, x, y + 4, 170);
            gTrackBar.gTrackBar t = Place(parent, new gTrackBar.gTrackBar(), x + 175, y, 200, 28, null);
            t.MinValue = min;
            t.MaxValue = max;
            return t;
        }

        // A titled group whose radio buttons sit in their own panel, stacked from (0,0).
        private static Panel Group(Control parent, string title, int x, int y, int w, int h)
        {
            GroupBox g = Place(parent, new GroupBox(), x, y, w, h, title);
            return Place(g, new Panel(), 6, 18, w - 12, h - 24, null);
        }

        private static RadioButton Radio(Panel panel, string text, int step)
        {
            return Place(panel, new RadioButton(), 0, panel.Controls.Count * step, panel.Width, step - 4, text);
        }

        private static DataGridView Grid(Control parent, int x, int y, int columns, int rows, int colWidth)
        {
            DataGridView g = Place(parent, new DataGridView(), x, y, columns * colWidth + 60, rows * 22 + 30, null);
            g.AllowUserToAddRows = false;
            g.RowHeadersWidth = 55;
            for (int c = 0; c < columns; c++)
            {
                g.Columns.Add("c" + c, (c + 1).ToString());
                g.Columns[c].Width = colWidth;
                g.Columns[c].SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            g.Rows.Add(rows);
            for (int r = 0; r < rows; r++) g.Rows[r].HeaderCell.Value = (r + 1).ToString();
            return g;
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            toolTip2 = new ToolTip(components);
            Text = "Gas injection configurator";
            ClientSize = new Size(1270, 960);
            StartPosition = FormStartPosition.CenterScreen;

            doaLabelHV = Place(this, new DOALabel(), 10, 10, 80, 22, "Hardware");
            LabelHV = Place(this, new Label(), 95, 10, 130, 22, "-");
            Caption(this, "Software", 240, 10, 70);
            LabelSV = Place(this, new Label(), 315, 10, 130, 22, "-");

            tabControl1 = Place(this, new TabControl(), 5, 40, 1260, 915, null);
            pageMain = new TabPage("Main");
            pageSettings = new TabPage("Settings");
            pageInstall = new TabPage("Installation");
            pageMap = new TabPage("Map");
            pageCorr = new TabPage("Corrections");
            tabPageDiagnostics = new TabPage("Diagnostics");
            pageOBD = new TabPage("OBD");
            pageErrors = new TabPage("System errors");
            tabControl1.TabPages.AddRange(new[] { pageMain, pageSettings, pageInstall, pageMap, pageCorr, tabPageDiagnostics, pageOBD, pageErrors });

            // Main: coefficient graph and table on the left, live data on the right.
            pictureBoxGraph = Place(pageMain, new PictureBox(), 10, 30, 360, 260, null);
            pictureBoxGraph.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBoxGraph.Image = Properties.Resources.Graph_2;
            pictureBoxGraph.Paint += pictureBoxGraph_Paint;
            vScrollBar1 = Place(pageMain, new VScrollBar(), 375, 30, 18, 260, null);
            vScrollBar1.Maximum = 255;
            labelMovingcoef = Place(pageMain, new Label(), 10, 35, 40, 18, "");
            labelMovingcoef.BackColor = Color.DodgerBlue;
            labelMovingcoef.Visible = false;
            labelMovingcoef.BringToFront();
            LabelKoef0 = Place(pageMain, new Label(), 0, 0, 36, 16, "");
            LabelKoef5 = Place(pageMain, new Label(), 0, 0, 36, 16, "");
            LabelKoef10 = Place(pageMain, new Label(), 0, 0, 36, 16, "");
            LabelKoef15 = Place(pageMain, new Label(), 0, 0, 36, 16, "");
            LabelKoef20 = Place(pageMain, new Label(), 0, 0, 36, 16, "");
            LabelKoef25 = Place(pageMain, new Label(), 0, 0, 36, 16, "");
            LabelKoef31 = Place(pageMain, new Label(), 0, 0, 36, 16, "");
            foreach (Label l in new[] { LabelKoef0, LabelKoef5, LabelKoef10, LabelKoef15, LabelKoef20, LabelKoef25, LabelKoef31 })
            {
                l.Visible = false;
                l.BackColor = Color.White;
            }
            Caption(pageMain, "Driving mode", 410, 30, 100);
            checkedListBox3 = Place(pageMain, new CheckedListBox(), 410, 55, 100, 70, null);
            checkedListBox3.Items.AddRange(new object[] { "S", "C", "E" });
            panelKoef = Place(pageMain, new Panel(), 10, 310, 500, 180, null);

            GlabelRPM = Value(pageMain, "RPM", 560, 30);
            GlabelBenzinInjTime = Value(pageMain, "Petrol injection, ms", 560, 60);
            GlabelLPGInjTime = Value(pageMain, "Gas injection, ms", 560, 90);
            Caption(pageMain, "Petrol time on petrol", 560, 120, 150);
            labelOldPetrol = Place(pageMain, new Label(), 715, 120, 100, 22, "-");
            Caption(pageMain, "Petrol time on gas", 560, 150, 150);
            labelNewPetrol = Place(pageMain, new Label(), 715, 150, 100, 22, "-");
            GlabelGasPr = Value(pageMain, "Gas pressure", 560, 180);
            GlabelMAP = Value(pageMain, "Manifold pressure", 560, 210);
            GlabelDiffPr = Value(pageMain, "Differential pressure", 560, 240);
            GlabelTempIzp = Value(pageMain, "Reducer temperature", 560, 270);
            GlabelTempReika = Value(pageMain, "Rail temperature", 560, 300);
            GlabelBatteryVoltage = Value(pageMain, "Battery", 560, 330);
            Caption(pageMain, "Controller temperature", 560, 360, 150);
            labelTempECU = Place(pageMain, new Label(), 715, 360, 100, 22, "-");
            ButtonPetrol = Place(pageMain, new CButton(), 880, 30, 100, 36, "Petrol");
            ButtonGAS = Place(pageMain, new CButton(), 990, 30, 100, 36, "Gas");
            ButtonGASValve = Place(pageMain, new CButton(), 1100, 30, 100, 36, "Gas valve");
            pictureBoxBENZIN = Place(pageMain, new PictureBox(), 880, 75, 100, 10, null);
            pictureBoxBENZIN.BackColor = Color.Gold;
            pictureBoxLPG = Place(pageMain, new PictureBox(), 990, 75, 100, 10, null);
            pictureBoxLPG.BackColor = Color.RoyalBlue;
            pictureBoxLPG.Visible = false;
            label_LowPr = Place(pageMain, new Label(), 880, 95, 250, 22, "");
            label_LowPr.ForeColor = Color.Red;
            Caption(pageMain, "Lambda, V", 880, 125, 80);
            labelLambdaV = Place(pageMain, new Label(), 965, 125, 60, 22, "-");
            pictureBoxLambda = Place(pageMain, new PictureBox(), 880, 150, 300, 170, null);
            pictureBoxLambda.Image = Properties.Resources.Lambda;
            labelShort = Caption(pageMain, "OBD short trim", 880, 330, 120);
            labelOBD_STFT = Place(pageMain, new Label(), 1005, 330, 80, 22, "-");
            labelLong = Caption(pageMain, "OBD long trim", 880, 355, 120);
            labelOBD_LTFT = Place(pageMain, new Label(), 1005, 355, 80, 22, "-");
            labelLambda = Caption(pageMain, "OBD lambda", 880, 380, 120);
            labelOBD_Lambda = Place(pageMain, new Label(), 1005, 380, 80, 22, "-");
            Caption(pageMain, "Injectors", 560, 380, 150);
            Caption(pageMain, "Level sensor", 560, 450, 100);
            labelCurrentLevelShow = Place(pageMain, new Label(), 665, 450, 80, 22, "-");
            doaLabelOneFour = Place(pageMain, new DOALabel(), 560, 475, 40, 40, "1/4");
            doaLabelTwoFour = Place(pageMain, new DOALabel(), 605, 475, 40, 40, "2/4");
            doaLabelThreeFour = Place(pageMain, new DOALabel(), 650, 475, 40, 40, "3/4");
            doaLabelFourFour = Place(pageMain, new DOALabel(), 695, 475, 40, 40, "4/4");
            doaLabelGASLevel = Place(pageMain, new DOALabel(), 760, 475, 100, 40, "Gas reserve");
            doaLabelBENZINLevel = Place(pageMain, new DOALabel(), 865, 475, 110, 40, "Petrol reserve");
            Caption(pageMain, "Driving mode", 1000, 450, 100);
            checkedListBox4 = Place(pageMain, new CheckedListBox(), 1000, 475, 100, 70, null);
            checkedListBox4.Items.AddRange(new object[] { "S", "C", "E" });
            Caption(pageMain, "Sensor values", 560, 575, 150);

            // Settings: the values of the 131 block.
            trackBarRPMPtoG = Slider(pageSettings, "Petrol to gas, RPM", 10, 10, 10, 50, out GlabelRPMPtoG);
            trackBarRPMGtoP = Slider(pageSettings, "Gas to petrol, RPM", 10, 45, 10, 80, out GlabelRPMGtoP);
            trackBarRPMGtoPIdle = Slider(pageSettings, "Gas to petrol idle, RPM", 10, 80, 10, 40, out GlabelRPMGtoPIdle);
            trackBarMinGASTime = Slider(pageSettings, "Minimum gas time, ms", 10, 115, 0, 40, out GlabelMinGASTime);
            trackBarMaxGASTime = Slider(pageSettings, "Maximum gas time, ms", 10, 150, 8, 40, out GlabelMaxGASTime);
            trackBarStartPulse = Slider(pageSettings, "Start pulse, ms", 10, 185, 10, 80, out GlabelStartPulse);
            trackBarMilSecPPH = Slider(pageSettings, "Additional petrol, ms", 10, 220, 0, 40, out GlabelMilSecPPH);
            trackBarHtoS = Slider(pageSettings, "Hold to switch", 10, 255, 0, 60, out GlabelHtoS);
            trackBarTempSwitch = Slider(pageSettings, "Switch temperature", 10, 290, 0, 70, out GlabelTempSwitch);
            trackBarIgnGAS = Slider(pageSettings, "Gas ignition temperature", 10, 325, 0, 60, out GlabelIgnGAS);
            trackBarDcold = Slider(pageSettings, "Delay cold engine", 620, 10, 1, 10, out GlabelDcold);
            trackBarDwarm = Slider(pageSettings, "Delay warm engine", 620, 45, 1, 10, out GlabelDwarm);
            trackBarPressSwitch = Slider(pageSettings, "Low pressure switch", 620, 80, 5, 60, out GlabelPressPr);
            trackBarTimeCyl = Slider(pageSettings, "Time between cylinders", 620, 115, 1, 30, out GlabelTimeCyl);
            trackBarSecPPH = Slider(pageSettings, "Additional petrol time", 620, 150, 0, 30, out GlabelSecPPH);
            trackBarPWM = Slider(pageSettings, "Valve PWM", 620, 185, 20, 80, out GlabelPWM);
            trackBarOverlap = Slider(pageSettings, "Overlap", 620, 220, 0, 250);
            gLabel.gLabel delay;
            trackBarSLDelay = Slider(pageSettings, "Level sensor delay", 620, 255, 1, 8, out delay);
            trackBarSelfCleaning = Slider(pageSettings, "Self cleaning", 620, 290, 0, 30, out GlabelSelfCleaning);
            trackBarTempGtoP = Slider(pageSettings, "Gas to petrol temperature", 620, 325, -40, 40, out GlabelTempGtoP);
            labelSLDelay = delay;
            checkBoxFG = Place(pageSettings, new CheckBox(), 10, 380, 280, 24, "Gas in cold start");
            checkBoxRPMGtoPLed = Place(pageSettings, new CheckBox(), 10, 410, 280, 24, "LED at gas to petrol RPM");
            checkBoxRPMGtoPIdleLed = Place(pageSettings, new CheckBox(), 10, 440, 280, 24, "LED at idle RPM");
            checkBoxUseMap = Place(pageSettings, new CheckBox(), 10, 470, 280, 24, "Use map");
            checkBoxTogether = Place(pageSettings, new CheckBox(), 300, 380, 280, 24, "Injectors together");
            checkBoxLowRes = Place(pageSettings, new CheckBox(), 300, 410, 280, 24, "Low resistance level sensor");
            checkBoxRPM2 = Place(pageSettings, new CheckBox(), 300, 440, 280, 24, "RPM signal halved");
            Caption(pageSettings, "Additional petrol (PPH)", 620, 380, 170);
            numericUpDownPPH = Place(pageSettings, new NumericUpDown(), 795, 378, 60, 22, null);
            numericUpDownPPH.Maximum = 7;

            // Installation: the choices of the 131 block.
            Panel p = Group(pageInstall, "Temperature sensor", 10, 10, 150, 140);
            radioButton15K = Radio(p, "15K", 36);
            radioButton47K = Radio(p, "47K", 36);
            radioButton10K = Radio(p, "10K", 36);
            p = Group(pageInstall, "Pressure sensor", 170, 10, 150, 280);
            radioButtonVPS1 = Radio(p, "VPS1", 36);
            radioButtonVPS4 = Radio(p, "VPS4", 36);
            radioButtonVPS5 = Radio(p, "VPS5", 36);
            radioButtonVPS3 = Radio(p, "VPS3", 36);
            radioButtonVPS6 = Radio(p, "VPS6", 36);
            radioButtonVPS2 = Radio(p, "VPS2", 36);
            radioButtonVPS7 = Radio(p, "VPS7", 36);
            // Controllers before software version 3 have the 47K and VPS3 sensors only; later ones say which they support.
            foreach (RadioButton r in new[] { radioButton15K, radioButton10K, radioButtonVPS1, radioButtonVPS4, radioButtonVPS5, radioButtonVPS6, radioButtonVPS2, radioButtonVPS7 })
                r.Visible = false;
            p = Group(pageInstall, "Level sensor", 330, 10, 150, 280);
            radioButtonSL0 = Radio(p, "Type 0", 28);
            radioButtonSL1 = Radio(p, "Type 1", 28);
            radioButtonSL2 = Radio(p, "Type 2", 28);
            radioButtonSL3 = Radio(p, "Type 3", 28);
            radioButtonSL4 = Radio(p, "Type 4", 28);
            radioButtonSL5 = Radio(p, "Type 5", 28);
            radioButtonSL6 = Radio(p, "Type 6", 28);
            radioButtonSL7 = Radio(p, "Type 7", 28);
            radioButtonSL8 = Radio(p, "Type 8", 28);
            trackBarReserve = Slider(pageInstall, "Level reserve", 10, 300, 0, 255);
            trackBarOneFour = Slider(pageInstall, "Level 1/4", 10, 335, 0, 255);
            trackBarTwoFour = Slider(pageInstall, "Level 2/4", 10, 370, 0, 255);
            trackBarThreeFour = Slider(pageInstall, "Level 3/4", 10, 405, 0, 255);
            p = Group(pageInstall, "Temperature correction", 490, 10, 150, 90);
            radioButtonTCC_off = Radio(p, "Off", 30);
            radioButtonTCC_hand = Radio(p, "Manual", 30);
            p = Group(pageInstall, "Pressure correction", 490, 110, 150, 90);
            radioButtonPCC_off = Radio(p, "Off", 30);
            radioButtonPCC_hand = Radio(p, "Manual", 30);
            p = Group(pageInstall, "Fuel", 490, 210, 150, 90);
            radioButtonLPG = Radio(p, "LPG", 30);
            radioButtonCNG = Radio(p, "CNG", 30);
            p = Group(pageInstall, "Lambda type", 650, 10, 150, 180);
            radioButtonLambda0 = Radio(p, "0-1 V", 30);
            radioButtonLambda1 = Radio(p, "0-5 V", 30);
            radioButtonLambda2 = Radio(p, "5-0 V", 30);
            radioButtonLambda3 = Radio(p, "0.8-1.6 V", 30);
            radioButtonLambda4 = Radio(p, "None", 30);
            p = Group(pageInstall, "Cylinders", 650, 200, 150, 180);
            radioButtonCyl3 = Radio(p, "3", 30);
            radioButtonCyl4 = Radio(p, "4", 30);
            radioButtonCyl5 = Radio(p, "5", 30);
            radioButtonCyl6 = Radio(p, "6", 30);
            radioButtonCyl8 = Radio(p, "8", 30);
            comboBoxCyl = Place(pageInstall, new ComboBox(), 650, 385, 150, 22, null);
            p = Group(pageInstall, "Power", 810, 10, 150, 240);
            radioButton70hp = Radio(p, "70 hp", 30);
            radioButton100hp = Radio(p, "100 hp", 30);
            radioButton150hp = Radio(p, "150 hp", 30);
            radioButton200hp = Radio(p, "200 hp", 30);
            radioButton250hp = Radio(p, "250 hp", 30);
            radioButton300hp = Radio(p, "300 hp", 30);
            radioButton350hp = Radio(p, "350 hp", 30);
            comboBoxPower = Place(pageInstall, new ComboBox(), 810, 255, 150, 22, null);
            p = Group(pageInstall, "Reducer", 970, 10, 150, 360);
            radioButtonGAMA01 = Radio(p, "GAMA01", 30);
            radioButtonTOMASSETO = Radio(p, "TOMASSETO", 30);
            radioButtonMOTOR = Radio(p, "MOTOR", 30);
            radioButtonBRC = Radio(p, "BRC", 30);
            radioButtonROMANO = Radio(p, "ROMANO", 30);
            radioButtonZAVOLI = Radio(p, "ZAVOLI", 30);
            radioButtonVIKARS = Radio(p, "VIKARS", 30);
            radioButtonREG = Radio(p, "REG", 30);
            radioButtonAGI = Radio(p, "AGI", 30);
            radioButtonRUNO = Radio(p, "RUNO", 30);
            radioButtonRDUE = Radio(p, "RDUE", 30);
            p = Group(pageInstall, "Rail", 490, 310, 150, 270);
            radioButtonRAIL3 = Radio(p, "RAIL 3", 30);
            radioButtonRAIL2 = Radio(p, "RAIL 2", 30);
            radioButtonRAIL15 = Radio(p, "RAIL 1.5", 30);
            radioButtonRAIL1 = Radio(p, "RAIL 1", 30);
            radioButtonMATRIX = Radio(p, "MATRIX", 30);
            radioButtonSIGMA3 = Radio(p, "SIGMA 3", 30);
            radioButtonHORIZON = Radio(p, "HORIZON", 30);
            radioButtonDELTA3 = Radio(p, "DELTA 3", 30);

            // Map: 16 rows by 12 columns; an edited cell is written at once, the button writes all.
            dataGridViewMap = Grid(pageMap, 10, 10, 12, 16, 55);
            foreach (DataGridViewColumn c in dataGridViewMap.Columns) c.ValueType = typeof(byte);
            dataGridViewMap.CellEndEdit += dataGridViewMap_CellEndEdit;
            buttonWriteMap = Place(pageMap, new Button(), 10, 410, 160, 30, "Write map");
            buttonWriteMap.Click += buttonWriteMap_Click;

            // Corrections: pressure, temperature and the temperature thresholds.
            Caption(pageCorr, "Working pressure, bar", 10, 10, 160);
            numericUpDownWorkPress = Place(pageCorr, new NumericUpDown(), 175, 8, 70, 22, null);
            numericUpDownWorkPress.DecimalPlaces = 2;
            numericUpDownWorkPress.Maximum = 10;
            TrackBarPressCorrLow = Slider(pageCorr, "Pressure corr. low", 10, 40, -128, 127);
            TrackBarPressCorrHigh = Slider(pageCorr, "Pressure corr. high", 10, 75, -128, 127);
            dataGridViewPress = Grid(pageCorr, 10, 110, 11, 1, 50);
            dataGridViewPress.ReadOnly = true;
            TrackBarTempCorrLow = Slider(pageCorr, "Temperature corr. low", 10, 190, -128, 127);
            TrackBarTempCorrHigh = Slider(pageCorr, "Temperature corr. high", 10, 225, -128, 127);
            dataGridViewTemp = Grid(pageCorr, 10, 260, 23, 1, 45);
            dataGridViewTemp.ReadOnly = true;
            trackBarTempCorrSumLow = Slider(pageCorr, "Temperature threshold low", 10, 340, 0, 40, out GlabelTempCorrSumLow);
            trackBarTempCorrSumHigh = Slider(pageCorr, "Temperature threshold high", 10, 375, 0, 40, out GlabelTempCorrSumHigh);

            // Diagnostics: the cylinder masks (built in the constructor) and the firing sequence.
            Caption(tabPageDiagnostics, "Sequence", 60, 220, 80);
            labelSequence = Place(tabPageDiagnostics, new Label(), 145, 220, 500, 22, "");

            // OBD.
            ButtonOBD_CONNECT = Place(pageOBD, new CButton(), 20, 15, 120, 36, "Connect");
            ButtonOBD_CONNECT.ClickButtonArea += ButtonOBD_CONNECT_ClickButtonArea;
            ButtonOBD_TEST = Place(pageOBD, new CButton(), 150, 15, 120, 36, "Test");
            ButtonOBD_TEST.ClickButtonArea += ButtonOBD_TEST_ClickButtonArea;
            labelOBD = Place(pageOBD, new Label(), 290, 15, 250, 22, "");
            labelOBDVariant = Place(pageOBD, new Label(), 290, 40, 250, 22, "");
            ButtonOBD_READ_ERS = Place(pageOBD, new CButton(), 420, 90, 140, 36, "Read codes");
            ButtonOBD_READ_ERS.Visible = false;
            ButtonOBD_READ_ERS.ClickButtonArea += ButtonOBD_READ_ERS_ClickButtonArea;
            ButtonOBD_CLEAR_ERS = Place(pageOBD, new CButton(), 570, 90, 140, 36, "Clear codes");
            ButtonOBD_CLEAR_ERS.Visible = false;
            ButtonOBD_CLEAR_ERS.ClickButtonArea += ButtonOBD_CLEAR_ERS_ClickButtonArea;
            listBoxOBDErrors = Place(pageOBD, new ListBox(), 420, 135, 140, 200, null);
            textBoxOBDErrorsDescription = Place(pageOBD, new TextBox(), 570, 135, 300, 22, null);
            textBoxOBDErrorsDescription2 = Place(pageOBD, new TextBox(), 570, 165, 300, 22, null);
            Caption(pageOBD, "Test", 420, 350, 100);
            textBoxOBDTestInfo = Place(pageOBD, new TextBox(), 420, 375, 300, 100, null);
            textBoxOBDTestInfo.Multiline = true;
            groupBoxOBDAdapt = Place(pageOBD, new GroupBox(), 900, 90, 250, 130, "OBD adaptation");
            groupBoxOBDAdapt.Visible = false;
            groupBoxOBDAdapt.Enabled = false;
            checkBoxOBDAdapt = Place(groupBoxOBDAdapt, new CheckBox(), 10, 25, 230, 24, "Adaptation");
            checkBoxOBDAdaptOL = Place(groupBoxOBDAdapt, new CheckBox(), 10, 55, 230, 24, "Open loop");
            checkBoxOBDAdaptINV = Place(groupBoxOBDAdapt, new CheckBox(), 10, 85, 230, 24, "Inverted");

            // System errors, their recorded values, the OBD times and the counters.
            listBoxSysErrors = Place(pageErrors, new ListBox(), 10, 10, 120, 300, null);
            textBoxSysErrorsDescription = Place(pageErrors, new TextBox(), 140, 10, 400, 22, null);
            textBoxSysErrorsSolution = Place(pageErrors, new TextBox(), 140, 40, 400, 22, null);
            string[] names = { "RPM", "Petrol time", "Gas time", "Diff. pressure", "Vacuum", "Voltage", "Level", "Reducer temp.", "Rail temp." };
            Label[] vals = new Label[9];
            for (int n = 0; n < 9; n++)
            {
                Caption(pageErrors, names[n], 140, 80 + n * 28, 120);
                vals[n] = Place(pageErrors, new Label(), 265, 80 + n * 28, 100, 22, "-");
            }
            LabelSysErrorsRPMVal = vals[0];
            LabelSysErrorsPTVal = vals[1];
            LabelSysErrorsGTVal = vals[2];
            LabelSysErrorsDifPVal = vals[3];
            LabelSysErrorsVacuumVal = vals[4];
            LabelSysErrorsVoltageVal = vals[5];
            LabelSysErrorsLevelVal = vals[6];
            LabelSysErrorsReducerTempVal = vals[7];
            LabelSysErrorsRailTempVal = vals[8];
            LabelOneFourSE = Place(pageErrors, new DOALabel(), 370, 248, 30, 22, "");
            LabelTwoFourSE = Place(pageErrors, new DOALabel(), 405, 248, 30, 22, "");
            LabelThreeFourSE = Place(pageErrors, new DOALabel(), 440, 248, 30, 22, "");
            LabelFourFourSE = Place(pageErrors, new DOALabel(), 475, 248, 30, 22, "");
            gLabelSysErrorsMinTPVal = Value(pageErrors, "Min. petrol time, ms", 600, 10);
            gLabelSysErrorsMinTGVal = Value(pageErrors, "Min. gas time, ms", 600, 40);
            gLabelSysErrorsMaxTPOLVal = Value(pageErrors, "Max. petrol time OL, ms", 600, 70);
            groupBoxCounters = Place(pageErrors, new GroupBox(), 600, 120, 340, 150, "Counters");
            groupBoxCounters.Visible = false;
            glabelWTPVal = Value(groupBoxCounters, "Work on petrol", 10, 25);
            glabelWTGVal = Value(groupBoxCounters, "Work on gas", 10, 55);
            glabelBrInjVal = Value(groupBoxCounters, "Injections", 10, 85);
            glabelMinGasLSVal = Value(groupBoxCounters, "Gas on low level", 10, 115);
        }
    }
}
