/*
 * A test module whose TypeId is set by its constructor, A by default. Its handler lets
 * HandleResponse take responses and queues every other message in Received. Resume counts starts
 * in the static Started and calls Ready unless ready is false, and OnUpdateReady records the newer
 * instance in UpdatedTo.
 */
using System.Collections.Concurrent;
using EtherCastLib;
using EtherCastLib.Messaging;

namespace EtherCast.Tests
{
    /// <summary>
    /// A module of the tests' own: it keeps every message that is not a response.
    /// </summary>
    public class TestModule : EtherCastModule
    {
        private readonly string typeId;

        private readonly bool ready;

        public readonly BlockingCollection<EtherCastMessage> Received = new BlockingCollection<EtherCastMessage>();

        public IEtherCastModule UpdatedTo;

        public static int Started;

        public TestModule() : this("A") { }

        public TestModule(string typeId, bool ready = true)
        {
            this.typeId = typeId;
            this.ready = ready;
        }

        protected override string getName() => "test";

        public override string TypeId => typeId;

        public override void OnInit()
        {
            // Only messages whose runtime type is exactly EtherCastMessage reach this handler.
            messageHandlers.Add(typeof(EtherCastMessage), msg =>
            {
                if (!HandleResponse(msg))
                    Received.Add(msg);
            });
        }

        public override void Resume()
        {
            Started++;
            if (ready)
                Ready();
        }

        public override void Pause() { }

        public override void OnUpdateReady(IEtherCastModule newModuleInst)
        {
            UpdatedTo = newModuleInst;
        }
    }
}
