/*
 * Starts the editor form with the command-line arguments and runs its message loop.
 */
using System;
using System.Windows.Forms;

namespace Notepad
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new Form1(args));
        }
    }
}
