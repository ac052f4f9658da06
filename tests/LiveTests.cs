using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CButtonLib;
using Xunit;

namespace Tests
{
    // The live-data dashboard (132).
    public class LiveTests
    {
        // 132 on gas: 2500 petrol, 3000 RPM, 3000 gas, level 255, battery 138, channels 52 and N/A, trims -5 and 3.
        static byte[] Live()
        {
            // The readings are big-endian: 0x09C4 = 2500 and 0x0BB8 = 3000. Level sits at index
            // 17, battery at 19, and the channels from 21, where 0xFF means N/A. The trims are
            // signed bytes at 29 and 30.
            return new byte[] { 0x09, 0xC4, 0x0B, 0xB8, 128, 90, 0x02, 0x0B, 0xB8, 0, 255, 0, 0x80, 0x05, 0, 0, 0, 255, 0, 138,
                0xF6, 52, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFB, 3, 200, 0x07, 0, 0 };
        }

        static Color Fill(Link link, string button)
        {
            return link.Get<CButton>(button).ColorFillBlend.iColor[1];
        }

        // Live packet on gas: readings, gas state, level text, channels, trims, watchdog cleared, marker.
        [Fact]
        public void LivePacketFillsDashboard()
        {
            using (Link link = new Link())
            {
                // The packet comes after 29 ticks. The 29 ticks after it still send no 0x07, so
                // the packet must reset the watchdog count.
                for (int n = 0; n < 29; n++) link.Tick();
                link.Send(132, Live());
                Assert.Equal("3000", link.Get<Label>("GlabelRPM").Text);
                // Injection times are divided by 250: 2500 shows as 10.00 and 3000 as 12.00.
                Assert.Equal("10.00", link.Get<Label>("GlabelBenzinInjTime").Text);
                Assert.Equal("12.00", link.Get<Label>("GlabelLPGInjTime").Text);
                Assert.Equal(Color.RoyalBlue, Fill(link, "ButtonGAS"));
                Assert.Equal(Color.DarkGray, Fill(link, "ButtonPetrol"));
                Assert.True(link.Get<PictureBox>("pictureBoxLPG").Visible);
                Assert.False(link.Get<PictureBox>("pictureBoxBENZIN").Visible);
                Assert.Equal("10.00", link.Get<Label>("labelNewPetrol").Text);
                // The level scales 0–255 to 0–5 V, and the battery is in tenths of a volt: 138
                // shows as 13.8V.
                Assert.Equal("5.00V", link.Get<Label>("labelCurrentLevelShow").Text);
                Assert.Equal("13.8V", link.Get<Label>("GlabelBatteryVoltage").Text);
                Label[] channels = link.Get<Label[]>("labelArrPT");
                // The channel value is shown in tenths: 52 shows as 5.2.
                Assert.Equal("5.2", channels[0].Text);
                Assert.Equal("N/A", channels[1].Text);
                Assert.False(channels[1].Enabled);
                Assert.Equal("-5 %", link.Get<Label>("labelOBD_STFT").Text);
                Assert.Equal("3 %", link.Get<Label>("labelOBD_LTFT").Text);

                for (int n = 0; n < 29; n++) link.Tick();
                Assert.Empty(link.Sent());

                PictureBox graph = link.Get<PictureBox>("pictureBoxGraph");
                Bitmap bmp = new Bitmap(graph.Width, graph.Height);
                graph.DrawToBitmap(bmp, new Rectangle(0, 0, graph.Width, graph.Height));
                // DrawToBitmap renders what was painted. The red marker must land on pixel (170,
                // 0) and not on (52, 8).
                Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(162 + 8, -8 + 8).ToArgb());
                Assert.NotEqual(Color.Red.ToArgb(), bmp.GetPixel(44 + 8, 0 + 8).ToArgb());
            }
        }

        // Status bits: petrol, and switching over with the gas lamp blinking on BlinkCount bit 2.
        [Fact]
        public void FuelStateFollowsStatusBits()
        {
            using (Link link = new Link())
            {
                byte[] p = Live();
                // Status byte 6 with no bits set means petrol. The old petrol time is shown and
                // the new one becomes "-".
                p[6] = 0;
                link.Send(132, p);
                Assert.Equal(Color.Gold, Fill(link, "ButtonPetrol"));
                Assert.Equal(Color.DarkGray, Fill(link, "ButtonGAS"));
                Assert.True(link.Get<PictureBox>("pictureBoxBENZIN").Visible);
                Assert.False(link.Get<PictureBox>("pictureBoxLPG").Visible);
                Assert.Equal("10.00", link.Get<Label>("labelOldPetrol").Text);
                Assert.Equal("-", link.Get<Label>("labelNewPetrol").Text);

                // Bit 0 alone means switching over. The colours stay on petrol until the blink
                // counter reaches bit 2.
                p[6] = 0x01;
                link.Send(132, p);
                Assert.Equal(Color.Gold, Fill(link, "ButtonPetrol"));
                Assert.Equal(Color.DarkGray, Fill(link, "ButtonGAS"));
                Assert.False(link.Get<PictureBox>("pictureBoxLPG").Visible);
                // Four ticks set BlinkCount bit 2, so the next packet lights the gas lamp next to
                // the petrol one.
                for (int n = 0; n < 4; n++) link.Tick();
                link.Send(132, p);
                Assert.Equal(Color.RoyalBlue, Fill(link, "ButtonGAS"));
                Assert.True(link.Get<PictureBox>("pictureBoxLPG").Visible);
                Assert.True(link.Get<PictureBox>("pictureBoxBENZIN").Visible);
            }
        }

        // RPM halved by setting 81, a short packet zeroing the OBD block, and the padding of shorter texts.
        [Fact]
        public void HalvedRpmShortPacketAndPadding()
        {
            using (Link link = new Link())
            {
                // With setting 81 at 1, the RPM is halved: 3000 shows as 1500.
                link.Send(131, 10, 0, 81, 1);
                link.Send(132, Live());
                Assert.Equal("1500", link.Get<Label>("GlabelRPM").Text);
                Assert.True(link.Get<Label>("labelOBD_STFT").Visible);

                // This packet is cut to 29 bytes, so the trim and lambda bytes are missing. They
                // show as zero and the STFT label is hidden.
                byte[] p = Live().Take(29).ToArray();
                // 61 scales to 1.196 V, shown as 1.20V. 120 is 12.0V and 50 is 5.0.
                p[17] = 61;
                p[19] = 120;
                p[21] = 50;
                link.Send(132, p);
                Assert.Equal("0 %", link.Get<Label>("labelOBD_STFT").Text);
                Assert.Equal("0 %", link.Get<Label>("labelOBD_LTFT").Text);
                Assert.Equal("0.000 V", link.Get<Label>("labelOBD_Lambda").Text);
                Assert.False(link.Get<Label>("labelOBD_STFT").Visible);
                Assert.Equal("1.20V", link.Get<Label>("labelCurrentLevelShow").Text);
                Assert.Equal("12.0V", link.Get<Label>("GlabelBatteryVoltage").Text);
                Assert.Equal("5.0", link.Get<Label[]>("labelArrPT")[0].Text);
            }
        }
    }
}
