using System.Windows.Forms;
using Xunit;

namespace Tests
{
    // Frame parser and link watchdog.
    public class LinkTests
    {
        [Fact]
        public void ParserTakesDoubledSyncAndDropsBadChecksum()
        {
            using (Link link = new Link())
            {
                // The 0x55 in the hardware version goes out doubled and must come back as 85.
                link.Send(147, 4, 1, 0x55, 0, 5, 3, 1, 4, 12);
                Assert.Equal("1.85.0.5", link.Get<Label>("LabelHV").Text);

                byte[] bad = Link.Frame(147, 6, 2, 0, 0, 1, 3, 2, 0, 0);
                // With one checksum byte changed, the frame is dropped and the labels keep the
                // earlier version.
                bad[bad.Length - 1]++;
                link.Write(bad);
                link.Form.RX_ISR();
                Assert.Equal("1.85.0.5", link.Get<Label>("LabelHV").Text);
            }
        }

        [Fact]
        public void WatchdogNudgesAt30AndResynchronisesAt40()
        {
            using (Link link = new Link())
            {
                // The 30th silent tick sends one 0x07. The 40th sends 0x1E and 0x1D 0 and sets
                // Cnt_Comm back to 0.
                for (int n = 0; n < 30; n++) link.Tick();
                Assert.Equal(new[] { new byte[] { 0x07 } }, link.Sent());
                for (int n = 0; n < 10; n++) link.Tick();
                Assert.Equal(new[] { new byte[] { 0x1E }, new byte[] { 0x1D, 0 } }, link.Sent());
                Assert.Equal(0, link.Get<int>("Cnt_Comm"));
            }
        }
    }
}
