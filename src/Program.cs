/*
 * Runs the converter window's message loop until that window closes.
 */
using System;
using System.Windows.Forms;

namespace bravonex
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new ConvertForm());
        }
    }
}
