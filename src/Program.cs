using System;
using System.Windows.Forms;

namespace ResidentEvilWindowsMobile
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            ResidentEvilWM winForm = new ResidentEvilWM();
            // run is called before Application.Run, so it executes before the form's message loop
            // starts.
            winForm.run();
            Application.Run(winForm);
        }
    }

}
