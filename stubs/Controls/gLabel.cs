// Stand-in for the gLabel control library (no registry serves it): a plain label. Called members only.
using System.Windows.Forms;

namespace gLabel
{
    public class gLabel : Label
    {
    }
}
