using System;
using System.Windows.Forms;

namespace ITCrowdGame
{
    static class Program
    {
        /// <summary>
        /// Punto de entrada principal para la aplicación.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The message loop runs until the start form closes.
            ITCrowdStartForm form = new ITCrowdStartForm();
            // Under Mono a game's frame loop (Application.DoEvents) swallows the quit message that
            // closing the form posts, and the loop would wait for ever: the process ends with it.
            form.Closed += delegate { Environment.Exit(0); };
            Application.Run(form);
        }
    }
}
