/*
 * Opens EtherCast.db beside the executable and creates the host from the BroadcastAddress and Port
 * settings. It then adds Storage before loading modules from the Modules folder, and runs a
 * message loop without a form.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using EtherCast.Core;

namespace EtherCast
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            FileDbStorage.Open(Path.Combine(folder, "EtherCast.db"));
            EtherCastHost host = new EtherCastHost(ConfigurationManager.AppSettings["BroadcastAddress"],
                int.Parse(ConfigurationManager.AppSettings["Port"]));
            host.AddModule(new Storage());
            host.LoadModules(Path.Combine(folder, "Modules"));
            // The message loop on this thread is where delegates passed to ControlInvoke run.
            Application.Run();
        }
    }
}
