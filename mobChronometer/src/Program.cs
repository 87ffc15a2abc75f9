using System;
using System.Windows.Forms;

namespace mobChronometer
{
    static class Program
    {
        /// <summary>
        /// Punto di ingresso principale dell'applicazione.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // Runs the main form and blocks until that form closes and the application exits.
            Application.Run(new Form1());
        }
    }
}
