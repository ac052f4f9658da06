/*
 * Runs Form1 with visual styles, passing the first command-line argument, or "COM1" when none is
 * given.
 */
using System;
using System.Windows.Forms;

namespace Valvizo
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new Form1(args.Length > 0 ? args[0] : "COM1"));
        }
    }
}
