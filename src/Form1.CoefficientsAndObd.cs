/*
 * Handles the coefficient editors and OBD parameter buttons of the form. A changed spinner, found
 * by its Tag index, converts its value with OnetoHex and stores it for the current DrivingMode. It
 * can then derive the other two modes' rows from ModeTable and send the value through TX_ISR with
 * Cmd14, and it redraws the 32-point curve on pictureBoxGraph. The OBD buttons keep
 * OBD_AV_SET_Mask, OBD_AV_SET_Mask_Old and Mask_OBD_config in step with each button's colour and
 * text, then rebuild the Cmd64 list of active entries and send it. Set_OBD_Param applies
 * Mask_OBD_config to ten buttons at once, while a click toggles one bit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Ports;
using CButtonLib;

//Local Namespace
namespace Valvizo
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Tag must hold a boxed int, since it is unboxed to int before being narrowed to byte.
        /// </summary>
        private void numericUpDownArr_ValueChanged(object sender, EventArgs e)
        {
            // The Tag holds the position of the control in numericUpDownArr.
            byte index = (byte)(int)((NumericUpDown)sender).Tag;
            double tmp;

            //Koef arrotondato
            akoefWork[index] = OnetoHex(numericUpDownArr[index].Value);
            // Only the row of the current DrivingMode is written here, and the other two rows
            // change only in the block below.
            akoefArr[DrivingMode,index] = akoefWork[index];

            // The three rows are chained: row 1 is row 0 plus ModeTable[0], and row 2 is row 1
            // plus ModeTable[1]. Whichever row was edited, the other two are recomputed to keep
            // this chain, and each result is clamped to 0..191.
            if (FL_MustCalcKoef)
            {
                switch (DrivingMode)
                {
                    case 0: //S

                        // Example: with the edited value 100 and ModeTable entries 10 and 5, row 1
                        // becomes 110 and row 2 becomes 115. An edited value of 190 gives 200 for
                        // row 1, which is clamped to 191.
                        tmp = akoefWork[index] + ModeTable[0,index];
                        if (tmp > 191) tmp = 191;
                        if (tmp < 0) tmp = 0;
                        akoefArr[1, index] = (byte)tmp;

                        tmp = akoefArr[1, index] + ModeTable[1, index];
                        if (tmp > 191) tmp = 191;
                        if (tmp < 0) tmp = 0;
                        akoefArr[2, index] = (byte)tmp;
                        break;
                    // Mode 1 is the middle row, so row 0 subtracts ModeTable[0] from the edited
                    // value and row 2 adds ModeTable[1] to it.
                    case 1: //C

                        tmp = akoefWork[index] - ModeTable[0, index];
                        if (tmp > 191) tmp = 191;
                        if (tmp < 0) tmp = 0;
                        akoefArr[0, index] = (byte)tmp;

                        tmp = akoefWork[index] + ModeTable[1, index];
                        if (tmp > 191) tmp = 191;
                        if (tmp < 0) tmp = 0;
                        akoefArr[2, index] = (byte)tmp;
                        break;
                    // Mode 2 works backwards: row 1 is computed first and row 0 is taken from it,
                    // so any clamping of row 1 carries into row 0.
                    case 2: //E

                        tmp = akoefWork[index] - ModeTable[1, index];
                        if (tmp > 191) tmp = 191;
                        if (tmp < 0) tmp = 0;
                        akoefArr[1, index] = (byte)tmp;

                        tmp = akoefArr[1, index] - ModeTable[0, index];
                        if (tmp > 191) tmp = 191;
                        if (tmp < 0) tmp = 0;
                        akoefArr[0, index] = (byte)tmp;
                        break;
                }
            }
 
            if (FL_MustSendKoef)
            {
                // Byte 2 carries the coefficient index and byte 3 the new value, while the other
                // bytes of Cmd14 keep what they already hold.
                Cmd14[2] = index;
                Cmd14[3] = akoefWork[index];
                TX_ISR(Cmd14);
            }

            // All 32 points are recomputed, not just the edited one. X steps by 9.8 from 34,
            // doubled, so i = 0 gives 68 and i = 31 gives 675.6. Y is inverted, so 255 plots at 0
            // and 0 at 510, and larger coefficients sit higher.
            for (int i = 0; i < 32; i++)
            {
                aptkoef[i].X = (((i * 9.8f) + 34) * 2);
                aptkoef[i].Y = ((255 - akoefWork[i]) * 2);
            }

            //GRAPH DATA POINTS
            if (FL_ReadEE_Koef == false)
            {
                // While FL_ReadEE_Koef is set the points are still updated, but the graph and
                // labels are not redrawn.
                SetLabelKoefLocation();

                // Each redraw starts from a fresh background resource, so the old curve is not
                // kept, and the old picture is disposed.
                pictureBoxGraph.Image.Dispose();
                pictureBoxGraph.Image = Valvizo.Properties.Resources.Graph_2;
                Graphics g2 = Graphics.FromImage(pictureBoxGraph.Image);
                // Draw  Linear course connecting points 
                g2.DrawLines(pen3, aptkoef);
                // DrawOBDGraphCorr runs before g2 is disposed, and the Refresh afterwards shows
                // both drawings.
                DrawOBDGraphCorr();
                g2.Dispose();
                pictureBoxGraph.Refresh();
            }

        }

        /// <summary>
        /// Focus swaps the spinner to black on yellow, and LostFocus restores yellow on black.
        /// </summary>
        private void numericUpDownArr_GotFocus(object sender, EventArgs e)
        {
            byte index = (byte)(int)((NumericUpDown)sender).Tag;
            numericUpDownArr[index].BackColor = Color.Yellow;
            numericUpDownArr[index].ForeColor = Color.Black;
        }

        private void numericUpDownArr_LostFocus(object sender, EventArgs e)
        {
            byte index = (byte)(int)((NumericUpDown)sender).Tag;
            numericUpDownArr[index].BackColor = Color.Black;
            numericUpDownArr[index].ForeColor = Color.Yellow;
        }

        /// <summary>
        /// Rebuilds the button states and active masks from Mask_OBD_config, then sends the active
        /// list.
        /// </summary>
        public void Set_OBD_Param()
        {
            byte index;
            byte nr_of_active;
            byte i;

            // Only bits 0..9 are taken from Mask_OBD_config, so higher bits of the active masks
            // stay as they were.
            for (index = 0; index < 10; index++)
            {
                //The parameter is not set to OBD capability
                if ((Mask_OBD_config & (1 << index)) == 0)
                {
                    // The button and value show OFF, as in the click handler, and the active
                    // masks are cleared. Mask_OBD_config itself is left unchanged.
                    buttonArrOBD[index].ColorFillBlend = new cBlendItems(RedColor, new float[] { 0, 0.5F, 1 });
                    buttonArrOBD[index].Text = Languages[SelLang, 167];
                    labelArrOBDVal[index].Text = "N/A";
                    OBD_AV_SET_Mask &= (ushort)~(1 << index);
                    OBD_AV_SET_Mask_Old &= (ushort)~(1 << index);

                    //PID 6
                    if (index == 0) { labelOBD_STFT.Visible = false; labelShort.Visible = false; }
                    if (index == 1) { labelOBD_LTFT.Visible = false; labelLong.Visible = false; }
                    //PID 94
                    if (index == 8) { labelOBD_Lambda.Visible = false; }
                }
                else
                {
                    buttonArrOBD[index].ColorFillBlend = new cBlendItems(GreenColor, new float[] { 0, 0.5F, 1 });
                    buttonArrOBD[index].Text = Languages[SelLang, 166];

                    OBD_AV_SET_Mask |= (ushort)(1 << index);
                    OBD_AV_SET_Mask_Old |= (ushort)(1 << index);

                    //PID 6
                    if (index == 0) { labelOBD_STFT.Visible = true; labelShort.Visible = true; }
                    if (index == 1) { labelOBD_LTFT.Visible = true; labelLong.Visible = true; } 
                    //PID 94
                    if (index == 8) { labelOBD_Lambda.Visible = true; }
                }
            }

            nr_of_active = 0;
            // Entries are packed from Cmd64[5], one per set bit 0..14, each holding the bit number
            // plus one in the high nibble, and bit 8 also sets the low bit. Example: bits 0 and 8
            // give 0x10 and 0x91, a count of 2, Cmd64[1] = 5 and Cmd64[3] = 3.
            for (i = 0; i < 15; i++)
            {
                if ((OBD_AV_SET_Mask & (1 << i)) != 0)
                {
                    nr_of_active++;
                    Cmd64[nr_of_active + 4] = (byte)((i + 1) * 16);
                    //PID 94
                    if (i == 8) { Cmd64[nr_of_active + 4] |= 0x01; /*PID 96*/ }
                }
            }

            // Both length bytes follow the count, and entries beyond the count left from an
            // earlier, longer list are not cleared.
            Cmd64[1] = (byte)(nr_of_active + 3);
            Cmd64[3] = (byte)(nr_of_active + 1);

            TX_ISR(Cmd64);
        }

        /// <summary>
        /// Toggles one OBD parameter, makes it persistent in Mask_OBD_config and Mask_OBD_config_W,
        /// and sends the new active list.
        /// </summary>
        public void buttonArrOBD_ClickButtonArea(Object sender, EventArgs e)
        {
            byte index = (byte)(int)((CButtonLib.CButton)sender).Tag;
            byte nr_of_active;
            byte i;

            // The bit is toggled first, and the new state then decides the branch.
            OBD_AV_SET_Mask ^= (ushort)( 0x0001 << index );

            if ((OBD_AV_SET_Mask & (1 << index)) == 0)
            {
                buttonArrOBD[index].ColorFillBlend = new cBlendItems(RedColor, new float[] { 0, 0.5F, 1 });
                buttonArrOBD[index].Text = Languages[SelLang, 167];
                labelArrOBDVal[index].Text = "N/A";

                // Each branch also writes the bit explicitly into both active masks and both
                // config masks, so a later Set_OBD_Param shows the same state.
                OBD_AV_SET_Mask &= (ushort)~(1 << index);
                OBD_AV_SET_Mask_Old &= (ushort)~(1 << index);

                Mask_OBD_config &= (ushort)~(1 << index);
                Mask_OBD_config_W &= (ushort)~(1 << index);

                if (index == 0) { labelOBD_STFT.Visible = false; labelShort.Visible = false; }
                if (index == 1) { labelOBD_LTFT.Visible = false; labelLong.Visible = false; } 
                if (index == 8) { labelOBD_Lambda.Visible = false; }
            }
            else
            {
                buttonArrOBD[index].ColorFillBlend = new cBlendItems(GreenColor, new float[] { 0, 0.5F, 1 });
                buttonArrOBD[index].Text = Languages[SelLang, 166]; 
                
                OBD_AV_SET_Mask |= (ushort)( 0x0001 << index);
                OBD_AV_SET_Mask_Old |= (ushort)(0x0001 << index);
                
                Mask_OBD_config |= (ushort)(0x0001 << index);
                Mask_OBD_config_W |= (ushort)(0x0001 << index);

                if (index == 0) { labelOBD_STFT.Visible = true; labelShort.Visible = true; }
                if (index == 1) { labelOBD_LTFT.Visible = true; labelLong.Visible = true; } 
                if (index == 8) { labelOBD_Lambda.Visible = true; }
            }

            // The list is built exactly as in Set_OBD_Param, from all 15 bits of OBD_AV_SET_Mask.
            nr_of_active = 0;
            for (i = 0; i < 15; i++)
            {
                if ((OBD_AV_SET_Mask & (1 << i)) != 0)
                {
                    nr_of_active++;
                    Cmd64[nr_of_active + 4] = (byte)((i + 1) * 16);
                    //PID 94
                    if (i == 8) { Cmd64[nr_of_active + 4] |= 0x01; /*PID 96*/ }
                }
            }

            Cmd64[1] = (byte)(nr_of_active + 3);
            Cmd64[3] = (byte)(nr_of_active + 1);

            TX_ISR(Cmd64);
        }

    }
}
