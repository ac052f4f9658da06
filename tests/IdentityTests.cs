using System.Windows.Forms;
using Xunit;

namespace Tests
{
    // Controller identity (147) and boot announcement (0xC0).
    public class IdentityTests
    {
        /// <summary>
        /// Checks the hardware and software version labels and the cylinder tooltip on doaLabelHV.
        /// </summary>
        private static void AssertVersions(Link link, string hw, string sw, int cylinders)
        {
            Assert.Equal(hw, link.Get<Label>("LabelHV").Text);
            Assert.Equal(sw, link.Get<Label>("LabelSV").Text);
            Assert.Equal("Cylinders: " + cylinders, link.Get<ToolTip>("toolTip2").GetToolTip(link.Get<Control>("doaLabelHV")));
        }

        // Versions and cylinder count onto the window.
        [Fact]
        public void VersionsShowOnLabelsAndTooltip()
        {
            using (Link link = new Link())
            {
                // The cylinder count comes first, then four hardware bytes and four software
                // bytes, each joined with dots.
                link.Send(147, 6, 1, 2, 0, 5, 3, 1, 4, 12);
                AssertVersions(link, "1.2.0.5", "3.1.4.12", 6);
            }
        }

        // Announcement shows versions, sends Cmd69, Cmd07, Cmd1E, then pauses dispatch for three receptions.
        [Fact]
        public void BootAnnouncementAsksVersionsWhileDispatchPauses()
        {
            using (Link link = new Link())
            {
                link.Send(0xC0, 4, 2, 0, 0, 1, 3, 0, 0, 7);
                AssertVersions(link, "2.0.0.1", "3.0.0.7", 4);
                Assert.Equal(new[] { new byte[] { 0x60, 9 }, new byte[] { 0x07 }, new byte[] { 0x1E } }, link.Sent());

                // While dispatch is paused, each 147 is answered only by 0x1E and leaves the
                // labels as the announcement set them.
                for (int n = 0; n < 3; n++)
                {
                    link.Send(147, 6, 9, 9, 9, 9, 8, 8, 8, 8);
                    Assert.Equal(new[] { new byte[] { 0x1E } }, link.Sent());
                    AssertVersions(link, "2.0.0.1", "3.0.0.7", 4);
                }

                // The fourth 147 is handled normally again and sends nothing.
                link.Send(147, 6, 9, 9, 9, 9, 8, 8, 8, 8);
                Assert.Empty(link.Sent());
                AssertVersions(link, "9.9.9.9", "8.8.8.8", 6);
            }
        }
    }
}
