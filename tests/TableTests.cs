using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    // Coefficient table, map read and write chains, corrections.
    public class TableTests
    {
        static void Coefs(Link link, byte mode, byte value)
        {
            link.Send(137, new byte[] { 0, mode }.Concat(Enumerable.Repeat(value, 32)).ToArray());
        }

        static byte[] Column(int col)
        {
            return Enumerable.Range(0, 16).Select(r => (byte)(col * 16 + r)).ToArray();
        }

        static byte[] WithColumn(byte cmd, int col, byte[] rows)
        {
            return new[] { cmd, (byte)col }.Concat(rows).ToArray();
        }

        static int Coef(Link link, int mode, int index)
        {
            return link.Get<byte[,]>("akoefArr")[mode, index];
        }

        // 137 fills the 32 coefficients, scroll bar, mode and labels; the 141 chain reads the map into the grid.
        [Fact]
        public void CoefficientsThenMapAreRead()
        {
            using (Link link = new Link())
            {
                byte[] coefs = Enumerable.Range(0, 32).Select(n => (byte)(64 + 4 * n)).ToArray();
                link.Send(137, new byte[] { 0, 2 }.Concat(coefs).ToArray());
                NumericUpDown[] values = link.Get<NumericUpDown[]>("numericUpDownArr");
                for (int n = 0; n < 32; n++) Assert.Equal(coefs[n], values[n].Value * 128);
                Assert.Equal(191, link.Get<VScrollBar>("vScrollBar1").Value);
                Assert.True(link.Get<CheckedListBox>("checkedListBox3").GetItemChecked(2));
                Assert.True(link.Get<CheckedListBox>("checkedListBox4").GetItemChecked(2));
                Assert.True(link.Get<Label>("LabelKoef0").Visible);
                Assert.Equal("0.66", link.Get<Label>("LabelKoef5").Text);
                Assert.Equal(new[] { new byte[] { 0x18, 0 } }, link.Sent());

                for (int c = 0; c < 11; c++)
                {
                    link.Send(141, new[] { (byte)c }.Concat(Column(c)).ToArray());
                    Assert.Equal(new[] { new byte[] { 0x18, (byte)(c + 1) } }, link.Sent());
                }
                link.Send(141, new byte[] { 11 }.Concat(Column(11)).ToArray());
                Assert.Equal(new[] { new byte[] { 0x06 }, new byte[] { 0x60, 3 }, new byte[] { 0x1F, 0x18, 0 }, new byte[] { 0x22, 0 } },
                    link.Sent());
                DataGridView grid = link.Get<DataGridView>("dataGridViewMap");
                for (int c = 0; c < 12; c++)
                    for (int r = 0; r < 16; r++) Assert.Equal((byte)(c * 16 + r), grid[c, r].Value);
            }
        }

        // Edges: a mode above 2 is read as 1, coefficients above 191 are capped, a column outside the map asks for nothing.
        [Fact]
        public void CoefficientReadEdges()
        {
            using (Link link = new Link())
            {
                Coefs(link, 9, 250);
                Assert.True(link.Get<CheckedListBox>("checkedListBox3").GetItemChecked(1));
                Assert.Equal(191, Math.Round(link.Get<NumericUpDown[]>("numericUpDownArr")[31].Value * 128));
                Assert.Equal(64, link.Get<VScrollBar>("vScrollBar1").Value);
                link.Sent();
                link.Send(141, new byte[] { 12 }.Concat(Column(0)).ToArray());
                Assert.Empty(link.Sent());
            }
        }

        // An edited coefficient is sent (Cmd14), chained to the other modes, redrawn; focus swaps its colours.
        [Fact]
        public void EditedCoefficientIsSentAndRedrawn()
        {
            using (Link link = new Link())
            {
                Coefs(link, 0, 128);
                link.Sent();
                NumericUpDown[] values = link.Get<NumericUpDown[]>("numericUpDownArr");
                Image before = link.Get<PictureBox>("pictureBoxGraph").Image;
                values[5].Value = 0.25m;
                Assert.Equal(new[] { new byte[] { 0x14, 5, 32 } }, link.Sent());
                Assert.Equal(new[] { 32, 40, 48 }, new[] { Coef(link, 0, 5), Coef(link, 1, 5), Coef(link, 2, 5) });
                Assert.Equal("0.25", link.Get<Label>("LabelKoef5").Text);
                Bitmap graph = (Bitmap)link.Get<PictureBox>("pictureBoxGraph").Image;
                Assert.NotSame(before, graph);
                Assert.Equal(Color.Blue.ToArgb(), graph.GetPixel(166, 446).ToArgb());
                Assert.NotEqual(Color.Blue.ToArgb(), graph.GetPixel(166, 254).ToArgb());

                link.Form.Activate();
                values[5].Focus();
                Application.DoEvents();
                Assert.Equal(Color.Yellow, values[5].BackColor);
                Assert.Equal(Color.Black, values[5].ForeColor);
                values[6].Focus();
                Application.DoEvents();
                Assert.Equal(Color.Black, values[5].BackColor);
                Assert.Equal(Color.Yellow, values[5].ForeColor);
            }
        }

        // Rules: nothing sent or chained before a 137; the mode chain clamps to 0..191 in each driving mode.
        [Fact]
        public void ModeChainClampsInEachMode()
        {
            using (Link link = new Link())
            {
                NumericUpDown[] values = link.Get<NumericUpDown[]>("numericUpDownArr");
                values[0].Value = 1m;
                Assert.Empty(link.Sent());
                Assert.Equal(0, Coef(link, 1, 0));

                Coefs(link, 0, 128);
                values[1].Value = 190 / 128m;
                Assert.Equal(new[] { 190, 191, 191 }, new[] { Coef(link, 0, 1), Coef(link, 1, 1), Coef(link, 2, 1) });

                Coefs(link, 1, 128);
                values[2].Value = 4 / 128m;
                values[3].Value = 188 / 128m;
                Assert.Equal(new[] { 0, 4, 12 }, new[] { Coef(link, 0, 2), Coef(link, 1, 2), Coef(link, 2, 2) });
                Assert.Equal(new[] { 180, 188, 191 }, new[] { Coef(link, 0, 3), Coef(link, 1, 3), Coef(link, 2, 3) });

                Coefs(link, 2, 128);
                values[4].Value = 10 / 128m;
                Assert.Equal(new[] { 0, 2, 10 }, new[] { Coef(link, 0, 4), Coef(link, 1, 4), Coef(link, 2, 4) });
            }
        }

        // A grid edit writes columns 0..its column (142 chain); the write button writes all 12 (143 chain).
        [Fact]
        public void MapWriteChains()
        {
            using (Link link = new Link())
            {
                for (int c = 0; c < 12; c++) link.Send(141, new[] { (byte)c }.Concat(Column(c)).ToArray());
                link.Sent();
                link.Get<TabControl>("tabControl1").SelectedIndex = 3;
                DataGridView grid = link.Get<DataGridView>("dataGridViewMap");
                grid.CurrentCell = grid[3, 5];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "7";
                grid.EndEdit();
                Assert.Equal(new[] { WithColumn(0x19, 0, Column(0)) }, link.Sent());
                byte[] edited = Column(3);
                edited[5] = 7;
                for (int c = 0; c < 3; c++)
                {
                    link.Send(142, (byte)c);
                    Assert.Equal(new[] { WithColumn(0x19, c + 1, c == 2 ? edited : Column(c + 1)) }, link.Sent());
                }
                link.Send(142, 3);
                Assert.Empty(link.Sent());

                link.Get<Button>("buttonWriteMap").PerformClick();
                Assert.Equal(new[] { WithColumn(0x1A, 0, Column(0)) }, link.Sent());
                for (int c = 0; c < 11; c++)
                {
                    link.Send(143, (byte)c);
                    Assert.Equal(new[] { WithColumn(0x1A, c + 1, c == 2 ? edited : Column(c + 1)) }, link.Sent());
                }
                link.Set("FL_Load", true);
                Assert.Equal(new[] { "Load finished" }, link.ClosingBoxes(() => link.Send(143, 11)));
                Assert.Empty(link.Sent());
            }
        }

        // Pressure (144) and temperature (145) corrections, thresholds (146, time label) completing the link.
        [Fact]
        public void CorrectionsAreShown()
        {
            using (Link link = new Link())
            {
                link.Send(144, 60, 2, 0xFB, 1, 2, 3, 4, 5, 6, 7, 8, 9, 7);
                Assert.Equal(-5, link.Get<gTrackBar.gTrackBar>("TrackBarPressCorrLow").Value);
                Assert.Equal(7, link.Get<gTrackBar.gTrackBar>("TrackBarPressCorrHigh").Value);
                DataGridView press = link.Get<DataGridView>("dataGridViewPress");
                Assert.Equal((sbyte)-5, press[0, 0].Value);
                Assert.Equal((sbyte)5, press[5, 0].Value);
                Assert.Equal(3m, link.Get<NumericUpDown>("numericUpDownWorkPress").Value);

                link.Send(145, Enumerable.Range(0, 23).Select(n => (byte)(n - 10)).ToArray());
                Assert.Equal(-10, link.Get<gTrackBar.gTrackBar>("TrackBarTempCorrLow").Value);
                Assert.Equal(12, link.Get<gTrackBar.gTrackBar>("TrackBarTempCorrHigh").Value);
                DataGridView temp = link.Get<DataGridView>("dataGridViewTemp");
                for (int n = 0; n < 23; n++) Assert.Equal((sbyte)(n - 10), temp[n, 0].Value);

                Assert.False(link.Get<Label>("labelMovingcoef").Visible);
                link.Send(146, 0, 250, 1, 244);
                Assert.Equal(10, link.Get<gTrackBar.gTrackBar>("trackBarTempCorrSumLow").Value);
                Assert.Equal("1.0", link.Get<Label>("GlabelTempCorrSumLow").Text);
                Assert.Equal(20, link.Get<gTrackBar.gTrackBar>("trackBarTempCorrSumHigh").Value);
                Assert.Equal("2.0", link.Get<Label>("GlabelTempCorrSumHigh").Text);
                Assert.True(link.Get<Label>("labelMovingcoef").Visible);
                Assert.Equal(new[] { new byte[] { 0x0A, 100, 0, 0x10 } }, link.Sent());
            }
        }

        // Edges: working pressure out of range or step above 4; threshold zero, and the clamping branches.
        [Fact]
        public void CorrectionEdges()
        {
            using (Link link = new Link())
            {
                byte[] corr = new byte[11];
                NumericUpDown work = link.Get<NumericUpDown>("numericUpDownWorkPress");
                link.Send(144, new byte[] { 60, 2 }.Concat(corr).ToArray());
                link.Send(144, new byte[] { 120, 2 }.Concat(corr).ToArray());
                link.Send(144, new byte[] { 10, 2 }.Concat(corr).ToArray());
                Assert.Equal(3m, work.Value);
                link.Send(144, new byte[] { 80, 9 }.Concat(corr).ToArray());
                Assert.Equal(2m, work.Value);

                gTrackBar.gTrackBar low = link.Get<gTrackBar.gTrackBar>("trackBarTempCorrSumLow");
                gTrackBar.gTrackBar high = link.Get<gTrackBar.gTrackBar>("trackBarTempCorrSumHigh");
                Label lowText = link.Get<Label>("GlabelTempCorrSumLow");
                Label highText = link.Get<Label>("GlabelTempCorrSumHigh");
                link.Send(146, 0xFF, 0x00, 1, 244);
                Assert.Equal(40, low.Value);
                Assert.Equal("4.0", lowText.Text);
                link.Send(146, 0, 0, 0x07, 0xD0);
                Assert.Equal("Off", lowText.Text);
                Assert.Equal(40, low.Value);
                Assert.Equal("Off", highText.Text);
                Assert.Equal(20, high.Value);
                link.Send(146, 0x07, 0xD0, 0xFF, 0x00);
                Assert.Equal("4.0", lowText.Text);
                Assert.Equal("Off", highText.Text);
            }
        }
    }
}
