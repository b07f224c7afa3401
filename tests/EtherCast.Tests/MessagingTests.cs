/*
 * Integration tests that start several hosts in one process on a shared loopback broadcast address
 * and port, each with a TestModule of type A, over real UDP sockets. They check addressing and the
 * ready flag, the skipping of datagrams that do not decode, and that a watch gets exactly one
 * response or one timeout. Each wait for a message is limited to 5 seconds, so a lost datagram
 * fails the test instead of hanging it.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EtherCast.Core;
using EtherCastLib.Messaging;
using Xunit;

namespace EtherCast.Tests
{
    public class MessagingTests
    {
        private const string Loopback = "127.255.255.255";

        private readonly int port;

        public MessagingTests()
        {
            // Binding port 0 gets a port the system considers free, which is then released, so
            // each test instance's hosts do not hear those of other instances.
            using (UdpClient free = new UdpClient(0))
                port = ((IPEndPoint)free.Client.LocalEndPoint).Port;
        }

        private TestModule Start(out EtherCastHost host, bool ready = true)
        {
            host = new EtherCastHost(Loopback, port);
            TestModule module = new TestModule("A", ready);
            host.AddModule(module);
            return module;
        }

        private static EtherCastMessage Next(TestModule module)
        {
            EtherCastMessage msg;
            Assert.True(module.Received.TryTake(out msg, 5000), "no message came");
            return msg;
        }

        [Fact]
        public void MessagesReachTheReadyModulesOfTheOtherCopiesTheyAreFor()
        {
            EtherCastHost hostA, hostB, hostC;
            TestModule a = Start(out hostA);
            // notReady is of type A and never calls Ready. b, also of type A, is handed to
            // notReady.OnUpdateReady, and both stay in hostB's list.
            TestModule notReady = Start(out hostB, ready: false);
            TestModule b = new TestModule();
            hostB.AddModule(b);
            TestModule c = Start(out hostC);

            EtherCastMessage toB = new EtherCastMessage(a) { ReceiverInstId = hostB.InstId };
            EtherCastMessage toAll = new EtherCastMessage(a);
            // toB names hostB, so hostC drops it. c's first message must therefore be toAll.
            hostA.SendMessage(toB);
            hostA.SendMessage(toAll);

            Assert.Equal(toB.Id, Next(b).Id);
            Assert.Equal(toAll.Id, Next(b).Id);
            Assert.Equal(toAll.Id, Next(c).Id);
            // The receive loop offers each message to notReady before b, so once b has both
            // messages, notReady was offered them too and dispatched none.
            Assert.Empty(notReady.Received);

            EtherCastMessage fromB = new EtherCastMessage(b);
            hostB.SendMessage(fromB);
            // a takes fromB as its first message, which shows that hostA dropped its own two
            // broadcasts.
            Assert.Equal(fromB.Id, Next(a).Id);
        }

        [Fact]
        public void ADatagramThatIsNoMessageIsSkipped()
        {
            EtherCastHost hostA, hostB;
            TestModule a = Start(out hostA);
            TestModule b = Start(out hostB);

            using (UdpClient raw = new UdpClient { EnableBroadcast = true })
                raw.Send(new byte[] { 1, 2, 3 }, 3, new IPEndPoint(IPAddress.Parse(Loopback), port));
            EtherCastMessage msg = new EtherCastMessage(a);
            hostA.SendMessage(msg);

            Assert.Equal(msg.Id, Next(b).Id);
        }

        [Fact]
        public void AWatchGetsItsResponseOnceOrTimesOut()
        {
            EtherCastHost hostA, hostB;
            TestModule a = Start(out hostA);
            TestModule b = Start(out hostB);
            BlockingCollection<EtherCastMessage> responses = new BlockingCollection<EtherCastMessage>();
            int timeouts = 0;

            EtherCastMessage question = new EtherCastMessage(a);
            a.AddWatch(question, 1000, responses.Add, () => Interlocked.Increment(ref timeouts));
            hostA.SendMessage(question);
            // Next(b) yields the question. The answer goes only to hostA and names the question's
            // Id as ResponseTo.
            EtherCastMessage answer = new EtherCastMessage(b) { ResponseTo = Next(b).Id, ReceiverInstId = question.SenderInstId };
            hostB.SendMessage(answer);
            // The second copy finds no watch left, but HandleResponse still returns true, so
            // a.Received stays empty.
            hostB.SendMessage(answer);

            EtherCastMessage response;
            Assert.True(responses.TryTake(out response, 5000));
            Assert.Equal(answer.Id, response.Id);
            // Waiting past the 1000 ms timeout shows that the disposed timer counted no timeout
            // and no second response came.
            Thread.Sleep(1500);
            Assert.Empty(responses);
            Assert.Equal(0, timeouts);
            Assert.Empty(a.Received);

            ManualResetEventSlim timedOut = new ManualResetEventSlim();
            // No answer is ever sent, and onResponse would throw, so only the 100 ms timeout can
            // set the event.
            a.AddWatch(new EtherCastMessage(a), 100, m => { throw new InvalidOperationException(); }, timedOut.Set);
            Assert.True(timedOut.Wait(5000));
        }
    }
}
