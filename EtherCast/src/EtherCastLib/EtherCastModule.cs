/*
 * Base class for modules. The host calls Init, which stores the host and runs OnInit so subclasses
 * can fill messageHandlers, and then calls Resume. HandleMessage dispatches a message only after
 * the module has called Ready; Shutdown clears that flag and pauses the module. A watch links an
 * outgoing message's Id to a callback. The first message whose ResponseTo matches that Id triggers
 * the callback; otherwise a timer calls onTimeout. TakeWatch removes the entry under a lock, so
 * whichever of the response and the timer takes it first wins, and the other finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using EtherCastLib.Messaging;

namespace EtherCastLib
{
    public abstract class EtherCastModule : IEtherCastModule
    {
        protected Dictionary<Type, Action<EtherCastMessage>> messageHandlers = new Dictionary<Type, Action<EtherCastMessage>>();

        private readonly Dictionary<string, Action<EtherCastMessage>> watches = new Dictionary<string, Action<EtherCastMessage>>();

        /// <summary>
        /// Set on the host's thread and read on the receive thread, hence volatile.
        /// </summary>
        private volatile bool ready;

        public IEtherCast EtherCast { get; private set; }

        public string InstId { get; } = Guid.NewGuid().ToString("N");

        public string Name => getName();

        protected abstract string getName();

        public abstract string TypeId { get; }

        public abstract void OnInit();

        public abstract void Resume();

        public abstract void Pause();

        public virtual void OnUpdateReady(IEtherCastModule newModuleInst)
        {
        }

        public void Init(IEtherCast etherCast)
        {
            EtherCast = etherCast;
            OnInit();
        }

        protected void Ready()
        {
            ready = true;
        }

        public void Shutdown()
        {
            ready = false;
            Pause();
        }

        public void HandleMessage(EtherCastMessage msg)
        {
            Action<EtherCastMessage> handler;
            // The lookup uses the exact runtime type, so a handler for a base type does not
            // receive subclass messages.
            if (ready && messageHandlers.TryGetValue(msg.GetType(), out handler))
                handler(msg);
        }

        /// <summary>
        /// onResponse gets the first response to msg that comes within timeout ms; else onTimeout is called.
        /// </summary>
        public void AddWatch<T>(T msg, int timeout, Action<T> onResponse, Action onTimeout = null) where T : EtherCastMessage
        {
            // A Timer built with only a callback does not start, so it cannot fire before the
            // watch is stored; Change starts it afterwards.
            Timer timer = new Timer(state =>
            {
                // onTimeout runs only if no response has already taken the watch.
                if (TakeWatch(msg.Id) != null && onTimeout != null)
                    onTimeout();
            });
            lock (watches)
            {
                watches[msg.Id] = response =>
                {
                    // The timer is disposed so it stops; even if it fires anyway, TakeWatch finds
                    // nothing and onTimeout is skipped.
                    timer.Dispose();
                    onResponse((T)response);
                };
            }
            timer.Change(timeout, Timeout.Infinite);
        }

        /// <summary>
        /// Runs the watch that msg answers; true for every response, false for a new message.
        /// </summary>
        public bool HandleResponse(EtherCastMessage msg)
        {
            if (msg.ResponseTo == null)
                return false;
            Action<EtherCastMessage> watch = TakeWatch(msg.ResponseTo);
            if (watch != null)
                watch(msg);
            // Returns true even when no watch remains, as for a late or repeated answer, so
            // callers drop it instead of treating it as a new message.
            return true;
        }

        private Action<EtherCastMessage> TakeWatch(string id)
        {
            lock (watches)
            {
                Action<EtherCastMessage> watch;
                if (watches.TryGetValue(id, out watch))
                    watches.Remove(id);
                return watch;
            }
        }
    }
}
