using System.Drawing;

namespace Valvizo.Properties
{
    // The program's pictures, embedded from this folder. Each access gives a new Bitmap, so drawing
    // on one never changes the next.
    internal static class Resources
    {
        internal static Bitmap Graph_2
        {
            get { return Load("Graph_2.png"); }
        }

        internal static Bitmap Lambda
        {
            get { return Load("Lambda.png"); }
        }

        private static Bitmap Load(string name)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("Valvizo.Properties." + name))
            using (var image = new Bitmap(stream))
                return new Bitmap(image);
        }
    }
}
