using System;
using System.Windows.Forms;

namespace r2Atalasoft
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // The first argument is read as a device name, but nothing uses it after Main ends.
            String aCalledDevice = "";

            if (args.Length != 0)
            {
                aCalledDevice = args[0];
            }
            else
            {
                aCalledDevice = null;
            }
        }

    }
}
