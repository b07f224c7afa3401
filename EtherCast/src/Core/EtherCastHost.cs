/*
 * Runs modules and carries EtherCastMessage objects between copies of the program, each serialized
 * with BinaryFormatter into one UDP broadcast datagram. The constructor binds the broadcast port
 * and starts a background thread. That thread decodes each datagram, drops the program's own
 * datagrams and those addressed to another copy, and passes the rest to every module in turn.
 * AddModule and the receive thread share the modules list under a lock. StoreValue and LoadValue
 * go to the most recently added Storage module, so one must be added before they are called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using EtherCastLib;
using EtherCastLib.Messaging;

namespace EtherCast.Core
{
    /// <summary>
    /// Runs the modules and casts their messages to the other copies of the program.
    /// </summary>
    public class EtherCastHost : IEtherCast
    {
        private readonly Control control = new Control();

        private readonly List<EtherCastModule> modules = new List<EtherCastModule>();

        private readonly UdpClient udp = new UdpClient();

        private readonly IPEndPoint broadcast;

        private Storage storage;

        public string InstId { get; } = Guid.NewGuid().ToString("N");

        public EtherCastHost(string broadcastAddress, int port)
        {
            // Creating the control here ties its handle to the thread that builds the host, so
            // ControlInvoke later runs delegates on that thread, which must pump messages.
            control.CreateControl();
            broadcast = new IPEndPoint(IPAddress.Parse(broadcastAddress), port);
            // ReuseAddress has to be set before Bind; it lets several hosts on one machine, such
            // as the tests' hosts, listen on the same port.
            udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp.EnableBroadcast = true;
            udp.Client.Bind(new IPEndPoint(IPAddress.Any, port));
            new Thread(Receive) { IsBackground = true }.Start();
        }

        public void AddModule(EtherCastModule module)
        {
            // Init runs before the module joins the list, so its handlers are registered before
            // any message can reach it.
            module.Init(this);
            EtherCastModule running;
            lock (modules)
            {
                // The search runs before Add, so the new module never finds itself. For example, a
                // second module of type A is handed to the first module's OnUpdateReady. The older
                // module is not removed, and both keep receiving messages.
                running = modules.LastOrDefault(a => a.TypeId == module.TypeId);
                modules.Add(module);
            }
            if (running != null)
                running.OnUpdateReady(module);
            // Each Storage that is added replaces the previous one for StoreValue and LoadValue.
            if (module is Storage)
                storage = (Storage)module;
            module.Resume();
        }

        public void LoadModules(string folder)
        {
            if (!Directory.Exists(folder))
                return;
            // Every non-abstract EtherCastModule subclass in every dll is created through its
            // parameterless constructor and added. A missing folder simply returns.
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
                foreach (Type type in Assembly.LoadFrom(file).GetTypes())
                    if (!type.IsAbstract && type.IsSubclassOf(typeof(EtherCastModule)))
                        AddModule((EtherCastModule)Activator.CreateInstance(type));
        }

        public void SendMessage(EtherCastMessage msg)
        {
            MemoryStream mstream = new MemoryStream();
            // The whole message goes into one datagram, so its serialized size must fit in a
            // single UDP datagram, or Send throws.
            new BinaryFormatter().Serialize(mstream, msg);
            udp.Send(mstream.ToArray(), (int)mstream.Length, broadcast);
        }

        private void Receive()
        {
            IPEndPoint from = null;
            while (true)
            {
                byte[] data = udp.Receive(ref from);
                EtherCastMessage msg;
                try
                {
                    // Bytes that fail to deserialize are skipped, and an object of any other type
                    // becomes null through as and is dropped on the next check.
                    msg = new BinaryFormatter().Deserialize(new MemoryStream(data)) as EtherCastMessage;
                }
                catch (Exception)
                {
                    continue;
                }
                // The socket listens on the port it broadcasts to, so its own datagrams come back
                // and are dropped by SenderInstId. A null ReceiverInstId means every copy.
                if (msg == null || msg.SenderInstId == InstId || (msg.ReceiverInstId != null && msg.ReceiverInstId != InstId))
                    continue;
                EtherCastModule[] receivers;
                lock (modules)
                {
                    // A snapshot lets the handlers run outside the lock, on this receive thread,
                    // while AddModule can still add modules.
                    receivers = modules.ToArray();
                }
                foreach (EtherCastModule module in receivers)
                    module.HandleMessage(msg);
            }
        }

        public void ControlInvoke(Delegate fn)
        {
            // Invoke blocks until the delegate has run on the control's thread.
            control.Invoke(fn);
        }

        public bool StoreValue(IEtherCastModule module, string key, object value)
        {
            // storage is null until a Storage module has been added.
            return storage.StoreValue(module, key, value);
        }

        public T LoadValue<T>(IEtherCastModule module, string key)
        {
            return storage.LoadValue<T>(module, key);
        }
    }
}
