/*
 * Tests for CallSocket's NetMQ publisher and its port check. With the new call mechanism on, a bad
 * address makes InitNetMQPublisher throw and leaves IsPortInUse false. The default address binds
 * and marks the port in use. A connected subscriber then receives nothing from ProcessCall or
 * SendCallMessage, while the log gains topic lines for T1 and T2 and the registration message. The
 * second test binds a listener and checks PortInUse before and after it stops.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NetMQ;
using NetMQ.Sockets;
using NORTATRO.HWG.Model.Call;
using NORTATRO.HWG.Server.Common;
using Xunit;

namespace NORTATRO.HWG.Server.CallInterface.Tests
{
    public class CallSocketTests
    {
        [Fact]
        public void NewCallMechanism_BindsThePublisher_AndTheRefusedRegistrationPublishesNothing()
        {
            int port = Config.NetMQTcpPort();
            using (TestHelper.Setting("NewCallMechanism", "1"))
            using (SubscriberSocket subscriber = new SubscriberSocket())
            {
                // 300 is not a valid IPv4 octet, so binding fails before the port is marked in
                // use.
                Assert.ThrowsAny<Exception>(() => CallSocket.InitNetMQPublisher("300.0.0.1", port));
                Assert.False(CallSocket.IsPortInUse);

                CallSocket.InitNetMQPublisher();
                Assert.True(CallSocket.IsPortInUse);
                Assert.True(CallSocket.PortInUse(port));

                subscriber.Connect("tcp://" + Config.NetMQTcpIp() + ":" + port);
                subscriber.SubscribeToAnyTopic();
                // Gives the subscription time to reach the publisher, so a missing message means
                // nothing was published.
                Thread.Sleep(300);
                // Only log text written after this length is read, so earlier runs cannot satisfy
                // the assertions.
                long logLength = new FileInfo(TestHelper.LogFile).Length;

                new CallBLL().ProcessCall(new List<CallOrderJson> { new CallOrderJson("T1", "1", "1", "1", "1", "data", "1", 2) });
                CallSocket.SendCallMessage("T2", "text");

                string message;
                Assert.False(subscriber.TryReceiveFrameString(TimeSpan.FromMilliseconds(500), out message));
                string logged;
                // FileShare.ReadWrite allows reading while the log file is also open for writing.
                using (FileStream log = new FileStream(TestHelper.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(log))
                {
                    log.Seek(logLength, SeekOrigin.Begin);
                    logged = reader.ReadToEnd();
                }
                Assert.Contains("安卓新呼叫机制主题：T1", logged);
                Assert.Contains("安卓新呼叫机制主题：T2", logged);
                Assert.Contains("信发的注册授权已到期", logged);
            }
        }

        [Fact]
        public void PortInUse_IsTrueOnlyWhileSomethingListens()
        {
            // Port 0 has the OS pick a free port, so the test cannot clash with a fixed one.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;

            Assert.True(CallSocket.PortInUse(port));
            listener.Stop();
            Assert.False(CallSocket.PortInUse(port));
        }
    }
}
