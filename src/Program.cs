using System;
using System.Windows.Forms;

namespace ITCrowdGame
{
    static class Program
    {
        /// <summary>
        /// Punto de entrada principal para la aplicación.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // The message loop runs until the start form closes.
            Application.Run(new ITCrowdStartForm());
        }
    }
}
