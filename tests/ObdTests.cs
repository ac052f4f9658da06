using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CButtonLib;
using Xunit;

namespace Tests
{
    // OBD connect and readings, trouble codes, tests, corrections overlay and adaptation.
    public class ObdTests
    {
        // Connect from the button, supported readings, Cmd64, values, ON/OFF toggle.
        [Fact]
        public void ConnectFindsReadingsShowsValuesAndTogglesThem()
        {
            using (Link link = new Link())
            {
                link.ShowPage("pageOBD");
                Label[] val = link.Get<Label[]>("labelArrOBDVal");
                CButton[] onOff = link.Get<CButton[]>("buttonArrOBD");
                // Connecting sends 0x60 3.
                link.Get<CButton>("ButtonOBD_CONNECT").PerformClick();
                Assert.Equal(new[] { new byte[] { 0x60, 3 } }, link.Sent());

                // Protocol reply 0x82 with status 3 names the bus and asks again with 0x60 3.
                link.Send(0xE0, 0x82, 1, 3);
                Assert.Equal("CAN Hi-Speed", link.Get<Label>("labelOBDVariant").Text);
                Assert.Equal(new[] { new byte[] { 0x60, 3 } }, link.Sent());
                // Connect reply 0x83 with status 1 answers with 0x60 2 and then 0x60 6.
                link.Send(0xE0, 0x83, 1, 1);
                Assert.Equal(new[] { new byte[] { 0x60, 2 }, new byte[] { 0x60, 6 } }, link.Sent());

                // The 0x86 list enables only the readings it names: reading 2 is on and reading 1
                // is off. The program sends the list back as 0x60 4, then a count of the bytes
                // that follow (here 5), then 1, then the list with 0x90 turned into 0x91.
                link.Send(0xE0, 0x86, 4, 0x10, 0x30, 0x90, 0xA0);
                Assert.Equal("OBD connected", link.Get<Label>("labelOBD").Text);
                Assert.Equal(Color.Green, link.Get<Label>("labelOBD").ForeColor);
                Assert.True(link.Get<CButton>("ButtonOBD_READ_ERS").Visible);
                Assert.True(onOff[2].Enabled && val[2].Enabled);
                Assert.False(onOff[1].Enabled || val[1].Enabled);
                Assert.Equal("ON", onOff[2].Text);
                Assert.Equal("OFF", onOff[1].Text);
                Assert.Equal(new[] { new byte[] { 0x60, 4, 5, 1, 0x10, 0x30, 0x91, 0xA0 } }, link.Sent());

                // The first byte counts what follows. Then comes a length and value for each
                // enabled reading, in order. For example, 192 becomes (192 − 128) / 128 = 50.0 %,
                // 130 − 40 = 90 °C, 100 × 0.005 = 0.500 V and 0x8000 × 8 / 65536 = 4.000 V.
                link.Send(0xE0, 0x84, 9, 1, 192, 1, 130, 1, 100, 2, 0x80, 0x00);
                Assert.Equal(new[] { "50.0 %", "90 °C", "0.500 V", "4.000 V" }, new[] { val[0].Text, val[2].Text, val[8].Text, val[9].Text });

                // Switching reading 2 off shows N/A and resends the list without 0x30, so the
                // count drops to 4.
                onOff[2].PerformClick();
                Assert.Equal("OFF", onOff[2].Text);
                Assert.Equal("N/A", val[2].Text);
                Assert.Equal(new[] { new byte[] { 0x60, 4, 4, 1, 0x10, 0x91, 0xA0 } }, link.Sent());
                // The values now fill only readings 0, 8 and 9. Reading 2 stays N/A.
                link.Send(0xE0, 0x84, 7, 1, 64, 1, 200, 2, 0x20, 0x00);
                Assert.Equal(new[] { "-50.0 %", "N/A", "1.000 V", "1.000 V" }, new[] { val[0].Text, val[2].Text, val[8].Text, val[9].Text });

                // Switching reading 2 back on restores the list exactly as 0x86 gave it.
                onOff[2].PerformClick();
                Assert.Equal("ON", onOff[2].Text);
                Assert.Equal(new[] { new byte[] { 0x60, 4, 5, 1, 0x10, 0x30, 0x91, 0xA0 } }, link.Sent());
            }
        }

        // Protocol and connect replies by status: rescan, not connected, connect only while disconnected.
        [Fact]
        public void ProtocolAndConnectRepliesFollowTheirStatus()
        {
            using (Link link = new Link())
            {
                Label obd = link.Get<Label>("labelOBD");
                // While disconnected, a connect reply with status 0 asks for the protocol again
                // and leaves the label blank.
                link.Send(0xE0, 0x83, 1, 0);
                Assert.Equal(new[] { new byte[] { 0x60, 2 } }, link.Sent());
                Assert.Equal("", obd.Text);
                // Protocol status 0 means not connected and sends nothing.
                link.Send(0xE0, 0x82, 1, 0);
                Assert.Equal("OBD not connected", obd.Text);
                Assert.Empty(link.Sent());
                link.Send(0xE0, 0x83, 1, 1);
                Assert.Equal(new[] { new byte[] { 0x60, 2 }, new byte[] { 0x60, 6 } }, link.Sent());
                // Once connected, status 2 only names the bus.
                link.Send(0xE0, 0x82, 1, 2);
                Assert.Equal("ISO14230", link.Get<Label>("labelOBDVariant").Text);
                Assert.Empty(link.Sent());
                // Once connected, a failed connect reply is ignored.
                link.Send(0xE0, 0x83, 1, 0);
                Assert.Empty(link.Sent());
                link.Send(0xE0, 0x82, 1, 1);
                Assert.Equal("ISO9141", link.Get<Label>("labelOBDVariant").Text);
                Assert.Equal(new[] { new byte[] { 0x60, 3 } }, link.Sent());
            }
        }

        // Read codes from the button, list them without empty codes, clear them, no codes.
        [Fact]
        public void TroubleCodesAreReadListedAndCleared()
        {
            using (Link link = new Link())
            {
                link.ShowPage("pageOBD");
                ListBox codes = link.Get<ListBox>("listBoxOBDErrors");
                CButton clear = link.Get<CButton>("ButtonOBD_CLEAR_ERS");
                // The read button appears only after an 0x86 list. The Sent call drains the 0x60 4
                // reply to it.
                link.Send(0xE0, 0x86, 1, 0x10);
                link.Sent();
                link.Get<CButton>("ButtonOBD_READ_ERS").PerformClick();
                Assert.Equal(new[] { new byte[] { 0x60, 7 } }, link.Sent());

                // The count is 4, but codes 0x0000 and 0xFFFF are skipped. Each remaining pair is
                // printed as P followed by four hex digits: 0x1A2F shows as P1A2F.
                link.Send(0xE0, 0x87, 9, 4, 0x01, 0x23, 0, 0, 0xFF, 0xFF, 0x1A, 0x2F);
                Assert.Equal(new object[] { "P0123", "P1A2F" }, codes.Items.Cast<object>());
                Assert.True(clear.Visible);
                clear.PerformClick();
                Assert.Equal(new[] { new byte[] { 0x60, 8 } }, link.Sent());

                // The 0x88 reply empties the list and hides the clear button again.
                link.Send(0xE0, 0x88, 0);
                Assert.Empty(codes.Items);
                Assert.False(clear.Visible);
                // A code count of zero gives the "No OBD errors" text.
                link.Send(0xE0, 0x87, 1, 0);
                Assert.Equal("No OBD errors", link.Get<TextBox>("textBoxOBDErrorsDescription").Text);
            }
        }

        // Negative replies: rescan, car disconnected, codes not cleared.
        [Fact]
        public void NegativeRepliesRescanOrShowTheFailure()
        {
            using (Link link = new Link())
            {
                // Negative reply 0x7F to request 0x04 with code 3 rescans with 0x60 2. Code 4
                // marks the car disconnected in red.
                link.Send(0xE0, 0x7F, 2, 0x04, 3);
                Assert.Equal(new[] { new byte[] { 0x60, 2 } }, link.Sent());
                link.Send(0xE0, 0x7F, 2, 0x04, 4);
                Assert.Equal("OBD not connected", link.Get<Label>("labelOBD").Text);
                Assert.Equal(Color.Red, link.Get<Label>("labelOBD").ForeColor);
                Assert.Equal(Color.Red, link.Get<CButton>("ButtonOBD_CONNECT").ColorFillBlend.iColor[1]);
                Assert.Equal("", link.Get<TextBox>("textBoxOBDErrorsDescription2").Text);
                // The same code 4 for request 0x08 is reported only in the second description box.
                link.Send(0xE0, 0x7F, 2, 0x08, 4);
                Assert.Equal("Codes not cleared", link.Get<TextBox>("textBoxOBDErrorsDescription2").Text);
                Assert.Empty(link.Sent());
            }
        }

        // The stepped bus test passes from the button; the controller's self-test passes.
        [Fact]
        public void SteppedTestPassesAndSelfTestReportsOk()
        {
            using (Link link = new Link())
            {
                link.ShowPage("pageOBD");
                // Starting the test sends 0x60 2 and 0x61.
                link.Get<CButton>("ButtonOBD_TEST").PerformClick();
                Assert.Equal(new[] { new byte[] { 0x60, 2 }, new byte[] { 0x61 } }, link.Sent());
                // Each protocol status 3 moves the test on a step: 0x60 2 1 1, then 0x60 2 2 3 1.
                link.Send(0xE0, 0x82, 1, 3);
                Assert.Equal(new[] { new byte[] { 0x60, 2, 1, 1 } }, link.Sent());
                link.Send(0xE0, 0x82, 1, 3);
                Assert.Equal(new[] { new byte[] { 0x60, 2, 2, 3, 1 } }, link.Sent());
                // Status 1 then leads to a connect request. A successful connect ends the test
                // with 0x60 9.
                link.Send(0xE0, 0x82, 1, 1);
                Assert.Equal(new[] { new byte[] { 0x60, 3 } }, link.Sent());
                link.Send(0xE0, 0x83, 1, 1);
                Assert.Equal("Test_OBD is OK", link.Get<Label>("labelOBD").Text);
                Assert.Equal(new[] { new byte[] { 0x60, 9 } }, link.Sent());
                // A self-test byte of zero means no fault bits.
                link.Send(0xE1, 0);
                Assert.Equal("OBD Test OK !!!", link.Get<TextBox>("textBoxOBDTestInfo").Text);
            }
        }

        // Each failing step ends the test with its text and Cmd69; self-test fault bits.
        [Fact]
        public void FailingStepsEndTheTestAndFaultBitsAreListed()
        {
            using (Link link = new Link())
            {
                link.ShowPage("pageOBD");
                // The test fails at the first, second or third protocol reply. The last case fails
                // on a connect reply of 0.
                byte[][] steps = { new byte[] { 0 }, new byte[] { 3, 0 }, new byte[] { 3, 3, 2 }, new byte[] { 3, 3, 1 } };
                string[] texts = { "Error CAN driver", "Error Flash", "Error write 9141", "Error K or L driver" };
                for (int n = 0; n < 4; n++)
                {
                    link.Get<CButton>("ButtonOBD_TEST").PerformClick();
                    foreach (byte status in steps[n]) link.Send(0xE0, 0x82, 1, status);
                    // The last case passes all three steps, so only a failed connect reply can
                    // fail it.
                    if (n == 3) link.Send(0xE0, 0x83, 1, 0);
                    Assert.Equal(texts[n], link.Get<Label>("labelOBD").Text);
                    // Every failure ends with 0x60 9 as the last frame.
                    Assert.Equal(new byte[] { 0x60, 9 }, link.Sent().Last());
                }
                // After the test ends, status 3 is handled as an ordinary protocol reply.
                link.Send(0xE0, 0x82, 1, 3);
                Assert.Equal(new[] { new byte[] { 0x60, 3 } }, link.Sent());

                // Bits 0 to 4 each add one line, in this fixed order, each ending in " \r\n".
                link.Send(0xE1, 0x1F);
                Assert.Equal("No OBD board \r\nSoftware is old version \r\nError CAN driver \r\nError K or L driver \r\nError Flash \r\n",
                    link.Get<TextBox>("textBoxOBDTestInfo").Text);
            }
        }

        /// <summary>
        /// Byte 0 is fixed and bytes 24 and 25 hold times 12 and 40. The rest are zero apart from
        /// the arguments.
        /// </summary>
        private static byte[] Corrections(sbyte first, sbyte second, sbyte last, byte b22, byte b23)
        {
            byte[] p = new byte[26];
            p[0] = 0x18;
            p[2] = (byte)first;
            p[3] = (byte)second;
            p[18] = (byte)last;
            p[22] = b22;
            p[23] = b23;
            p[24] = 12;
            p[25] = 40;
            return p;
        }

        // 148 times and overlay points (clamped, missing point beside the other), 151 flags.
        [Fact]
        public void CorrectionsOverlayTimesAndAdaptationFlags()
        {
            using (Link link = new Link())
            {
                // Bytes 2 to 33 at 128. The reply, if any, is drained so that only later frames
                // are checked.
                byte[] koef = new byte[34];
                for (int n = 2; n < 34; n++) koef[n] = 128;
                link.Send(137, koef);
                link.Sent();

                link.Send(148, Corrections(120, -128, 20, 0, 25));
                // Times are in tenths: 12 shows as 1.2, 40 as "4" with no decimals, and 25 as 2.5.
                Assert.Equal("1.2", link.Get<Label>("gLabelSysErrorsMinTPVal").Text);
                Assert.Equal("4", link.Get<Label>("gLabelSysErrorsMinTGVal").Text);
                Assert.Equal("2.5", link.Get<Label>("gLabelSysErrorsMaxTPOLVal").Text);
                PointF[] corr = link.Get<PointF[]>("ArrptOBDCorr");
                // Correction 120 lands at y 4. Correction -128 lands at y 504, well below the
                // rest.
                Assert.Equal(new PointF(68, 4), corr[0]);
                Assert.Equal(504f, corr[1].Y);
                Assert.Equal(new[] { new PointF(77, 204), new PointF(107, 204) }, link.Get<PointF[]>("ArrptOBDCorrOL"));
                // With the value in byte 22 instead of byte 23, the overlay pair sits 30 further
                // right.
                link.Send(148, Corrections(0, 0, 20, 25, 0));
                Assert.Equal(new[] { new PointF(107, 204), new PointF(137, 204) }, link.Get<PointF[]>("ArrptOBDCorrOL"));

                // The three flags map straight onto the three boxes, and Cmd22[2] becomes 1 here
                // and 2 for 0, 1, 0. Nothing is sent.
                link.Send(151, 1, 0, 1);
                Assert.True(link.Get<CheckBox>("checkBoxOBDAdapt").Checked);
                Assert.False(link.Get<CheckBox>("checkBoxOBDAdaptOL").Checked);
                Assert.True(link.Get<CheckBox>("checkBoxOBDAdaptINV").Checked);
                Assert.Equal(1, link.Get<byte[]>("Cmd22")[2]);
                link.Send(151, 0, 1, 0);
                Assert.False(link.Get<CheckBox>("checkBoxOBDAdapt").Checked);
                Assert.True(link.Get<CheckBox>("checkBoxOBDAdaptOL").Checked);
                Assert.False(link.Get<CheckBox>("checkBoxOBDAdaptINV").Checked);
                Assert.Equal(2, link.Get<byte[]>("Cmd22")[2]);
                Assert.Empty(link.Sent());
            }
        }
    }
}
