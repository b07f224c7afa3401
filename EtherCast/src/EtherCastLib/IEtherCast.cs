using System;
using EtherCastLib.Messaging;

namespace EtherCastLib
{
    /// <summary>
    /// What a module sees of the program that runs it.
    /// </summary>
    public interface IEtherCast
    {
        string InstId { get; }

        void SendMessage(EtherCastMessage msg);

        void ControlInvoke(Delegate fn);

        bool StoreValue(IEtherCastModule module, string key, object value);

        T LoadValue<T>(IEtherCastModule module, string key);
    }
}
