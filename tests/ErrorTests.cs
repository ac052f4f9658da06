using System.Windows.Forms;
using Xunit;

namespace Tests
{
    // System errors list and notice, counters.
    public class ErrorTests
    {
        // 153 lists each record's first byte; 152 asks for the list again and tells the user.
        [Fact]
        public void SystemErrorsAreListedAndNewOnesAnnounced()
        {
            // Each Link starts a fresh program on its own pty pair, so no list or counter carries
            // over from another test.
            using (Link link = new Link())
            {
                ListBox list = link.Get<ListBox>("listBoxSysErrors");
                // Each record here is three bytes (7,1,2 and 12,3,4). Only its first byte is
                // listed, zero-padded to three digits, so 7 becomes "007".
                link.Send(153, 2, 3, 0, 0, 7, 1, 2, 12, 3, 4);
                Assert.Equal(new object[] { "007", "012" }, new object[] { list.Items[0], list.Items[1] });
                Assert.Equal(2, list.Items.Count);
                // Filling the list selects the first entry.
                Assert.Equal(0, list.SelectedIndex);

                // The notice is a modal MessageBox, so it has to be closed from inside
                // ClosingBoxes or Send would never return.
                Assert.Equal(new[] { "2 new system errors" }, link.ClosingBoxes(() => link.Send(152, 2)));
                // The notice also asks for the list again with a bare 0x23 command.
                Assert.Equal(new[] { new byte[] { 0x23 } }, link.Sent());
            }
        }

        // No errors clears the list and resets the details; a zero notice does nothing.
        [Fact]
        public void NoSystemErrorsResetsTheDetailsAndZeroNoticeIsSilent()
        {
            using (Link link = new Link())
            {
                link.Send(153, 1, 1, 0, 0, 5);
                // Set the details to something other than "-" first, so the reset below can be
                // seen.
                link.Get<Label>("LabelSysErrorsRPMVal").Text = "2500";
                link.Get<Label>("LabelSysErrorsRailTempVal").Text = "80";
                // A record count of zero.
                link.Send(153, 0, 1, 0, 0);
                Assert.Empty(link.Get<ListBox>("listBoxSysErrors").Items);
                Assert.Equal("No system errors", link.Get<TextBox>("textBoxSysErrorsDescription").Text);
                Assert.Equal("-", link.Get<Label>("LabelSysErrorsRPMVal").Text);
                Assert.Equal("-", link.Get<Label>("LabelSysErrorsRailTempVal").Text);

                // A count of zero opens no box and sends nothing.
                Assert.Empty(link.ClosingBoxes(() => link.Send(152, 0)));
                Assert.Empty(link.Sent());
            }
        }

        // Counters shown as hours and minutes and cycles; Cmd2A filled, not sent.
        [Fact]
        public void CountersShowWorkTimesAndInjections()
        {
            using (Link link = new Link())
            {
                // Without this the counters box would read as invisible under Mono.
                link.ShowPage("pageErrors");
                // WTP, WTG and MinGasLS are three-byte little-endian minutes, and injections take
                // four bytes. Bytes 1,0,1 make 65537 min, shown as 1092 h 17 min. Bytes 1,2,3,4
                // make 0x04030201 = 67305985.
                byte[] counters = { 125, 0, 0, 1, 0, 1, 1, 2, 3, 4, 60, 0, 0 };
                link.Send(159, counters);
                Assert.True(link.Get<GroupBox>("groupBoxCounters").Visible);
                Assert.Equal("2 h  5 min", link.Get<Label>("glabelWTPVal").Text);
                Assert.Equal("1092 h  17 min", link.Get<Label>("glabelWTGVal").Text);
                Assert.Equal("67305985 cycles", link.Get<Label>("glabelBrInjVal").Text);
                Assert.Equal("1 h  0 min", link.Get<Label>("glabelMinGasLSVal").Text);
                byte[] cmd2A = link.Get<byte[]>("Cmd2A");
                // The header is 0x2A, 14, 1, and the thirteen counter bytes follow from index 3
                // unchanged.
                Assert.Equal(new byte[] { 0x2A, 14, 1 }, new[] { cmd2A[0], cmd2A[1], cmd2A[2] });
                Assert.Equal(counters, new System.ArraySegment<byte>(cmd2A, 3, 13));
                Assert.Empty(link.Sent());
            }
        }
    }
}
