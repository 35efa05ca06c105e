/*
 * Publishes call messages to Android callers through one static NetMQ publisher socket bound to a
 * TCP endpoint taken from configuration. InitNetMQPublisher binds the socket once, unless the port
 * already has a listener, and then starts a background thread that sends a test message every
 * minute. SendCallMessage binds on demand if no bind has succeeded yet, then publishes the topic
 * and payload. Every send goes through AbsLockNetMqAndSendMsg4Publisher, which takes a monitor
 * lock and checks the license before writing the two frames. IsPortInUse is the shared flag that
 * records a successful bind.
 */
using NetMQ;
using NetMQ.Sockets;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using NORTATRO.HWG.Server.Common;

namespace NORTATRO.HWG.Server.CallInterface
{
    /// <summary>
    /// 呼叫机制用到的NetMQ的Publisher模式的Socket对象
    /// 任何一个呼叫器接口向消息队列发送（发布）消息时，都（应该）对当前Publisher对象加锁发送，不加锁发送会丢消息。
    /// 加锁发送的消息，不是立即发送完成的，会有延迟，需要至少1毫秒，设备才能完成收到的保证
    /// </summary>
    public static class CallSocket
    {
        /// <summary>
        /// Web站点中持有的一个可用的静态PublisherSocket对象，通过它的SendMore方法，发送携带TopicID+TopicStr的消息
        /// </summary>
        public static PublisherSocket pubSocket = new PublisherSocket();
        /// <summary>
        /// 多线程获得PublisherSocket对象的锁定对象，让它锁定PublisherSocket对象，发送消息时，使用线程独占机制，防止发送消息被覆盖
        /// </summary>
        static object _LockNetMQSend = new object();

        /// <summary>
        /// 标识当前通信端口号已经在使用中标记
        /// </summary>
        public static bool IsPortInUse = false;

        /// <summary>
        /// NetMQ聋喉咙使用的tcp://xx.xx.xx.xx:n 的ip
        /// NetMQ聋喉咙使用的tcp://xx.xx.xx.xx:n 的port
        /// </summary>
        public static string tcpIp = Config.NetMQTcpIp();
        public static int tcpPort = Config.NetMQTcpPort();

        /// <summary>
        /// 测试用的线程
        /// </summary>
        private static Thread thSendTest = null;
        /// <summary>
        /// The static constructor only creates the test thread. InitNetMQPublisher starts it after
        /// a successful bind, so no test message goes out before the socket is bound.
        /// </summary>
        static CallSocket()
        {
            if (thSendTest == null)
            {
                thSendTest = new Thread(() =>
                {
                    int i = 0;
                    //测试使用的定制主题ID
                    //注意：主题ID（即动态Socket连接号）一定要与某个设备关联。
                    //呼叫流程：信发服务端通过指定主题ID，向该主题的所有订阅者发送实时的呼叫消息（因为呼叫是符合，订阅者线接收到呼叫后，可以调用PlaySound等方法触发播放消息）。
                    string topicTest = "nortatro-hwg-ixradex-test-toptic";
                    // Each pass sends one timestamped message, logs only the first ten sends and
                    // then waits 60000 ms, so test debug lines appear for about the first ten
                    // minutes.
                    while (true)
                    {
                        string msgTest = "NetMQ测试消息：当前服务端当前时间为[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]";
                        string logErrorMsg = string.Format("超时：尝试锁定NetMQ对象，但指定时间内无法获得它的锁，当前消息丢弃。主题：{0}，内容：{1}", topicTest, msgTest);

                        try
                        {
                            // The boolean result is ignored. A lock timeout only logs logErrorMsg,
                            // and the loop still sleeps until the next minute.
                            AbsLockNetMqAndSendMsg4Publisher(topicTest, msgTest, logErrorMsg);
                            if (i < 10)
                            {
                                i++;
                                Log.Debug("安卓新呼叫机制，向设备号：" + topicTest + "，发送了测试信息：" + msgTest);

                            }

                            Thread.Sleep(60000);
                        }
                        catch (Exception ex)
                        {
                            // A failure is logged and ends the test loop; an exception left
                            // unhandled on this thread would end the whole process.
                            Log.Error("安卓新呼叫机制测试信息发送异常，停止发送测试信息：" + ex.ToString());
                            return;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 使用NetMQ的Publisher的Socket对象，作为消息出口，向当前TopicID所标识的所有订阅者，发送TopicStr
        /// 1.使用To_DealWith_TXT1表的Device_ID和UID组成的INT32类型的TopicID，作为Publisher模式NetMQ对象（即安卓呼叫器上的聋喉咙）的topicId
        /// </summary>
        /// <param name="TopicID">当前的安卓呼叫器设备唯一标识Device_ID，它对应一个固定的安卓呼叫器</param>
        /// <param name="TopicStr">呼叫的消息对象（xml字符串）</param>
        public static void SendCallMessage(string TopicID, string TopicStr)
        {
            try
            {
                // IsPortInUse stays false until a bind succeeds, so each call tries the bind again
                // until one works.
                if (!IsPortInUse)
                {
                    InitNetMQPublisher(tcpIp, tcpPort);
                    Log.Debug("iis站点启动时绑定失败，重新绑定的tcp：" + string.Format("tcp://{0}:{1}", tcpIp, tcpPort));
                }
                string logErrorMsg = string.Format("超时：尝试锁定NetMQ对象，但指定时间内无法获得它的锁，当前消息丢弃。主题：{0}，内容：{1}", TopicID, TopicStr);

                try
                {
                    Log.Debug("安卓新呼叫机制主题：" + TopicID + "，内容：" + TopicStr);
                    // Each message is published twice, 10 ms apart. If either send throws, the
                    // catch makes one more attempt, and an exception from that attempt reaches the
                    // outer catch, which rethrows it to the caller.
                    AbsLockNetMqAndSendMsg4Publisher(TopicID, TopicStr, logErrorMsg);
                    System.Threading.Thread.Sleep(10);
                    AbsLockNetMqAndSendMsg4Publisher(TopicID, TopicStr, logErrorMsg);
                    System.Threading.Thread.Sleep(1);
                }
                catch (Exception ex)
                {
                    //出现异常，再发一遍
                    Log.Error("安卓新呼叫机制NetMQ消息发送异常，尝试再次发送：主题（设备ID）=" + TopicID + "，" + ex.ToString());
                    AbsLockNetMqAndSendMsg4Publisher(TopicID, TopicStr, "再次" + logErrorMsg);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 抽象公共方法：锁定NetMQ对象，并使用其发送真正send消息包（TopicID/TopicStr）的包头和包内容
        /// </summary>
        /// <param name="TopicID"></param>
        /// <param name="TopicStr"></param>
        /// <param name="LogErrorMsg">指定时间内无法锁定NetMQ对象，将这个异常作为错误信息写入日志</param>
        /// <param name="millisecondsTimeout">当前尝试锁定NetMQ对象的超时时间（毫秒），超过了这个时间，当前消息弃置不发送（上层应用视情选择再次尝试发送）</param>
        private static bool AbsLockNetMqAndSendMsg4Publisher(string TopicID, string TopicStr, string LogErrorMsg, int millisecondsTimeout = 3000)
        {
            // Waits up to millisecondsTimeout (3000 ms by default) for the lock. On timeout
            // nothing is sent, LogErrorMsg is logged and false is returned so the caller can
            // decide whether to retry.
            if (Monitor.TryEnter(_LockNetMQSend, millisecondsTimeout))
            {
                try
                {
                    string Is_Valid = MSValidate.GetValidate();
                    // A validation result of "0" skips the send and logs an error. The method
                    // still returns true in that case, so the return value does not show whether
                    // the frames were written.
                    if (Is_Valid == "0")
                    {
                        Log.Error("信发的注册授权已到期，请及时维护！");
                    }
                    else
                    {
                        // The topic goes in the first frame and the payload in the second. NetMQ
                        // subscribers match their subscriptions against the start of the first
                        // frame, so TopicStr reaches only devices subscribed to a prefix of
                        // TopicID.
                        pubSocket.SendMoreFrame(TopicID).SendFrame(TopicStr);
                    }
                    // The sleep runs while the lock is still held, so consecutive senders are
                    // spaced at least 1 ms apart.
                    System.Threading.Thread.Sleep(1);//经验：1毫秒可以保证消息发送完成
                    return true;
                }
                finally
                {
                    // Released in finally, so a validation or send that throws still frees the
                    // lock for later senders.
                    Monitor.Exit(_LockNetMQSend);
                }
            }
            else
            {
                Log.Error(LogErrorMsg);
                return false;
            }
        }

        /// <summary>
        /// 初始化呼叫机制用到的NetMQ的Publisher模式
        /// </summary>
        public static void InitNetMQPublisher(string TcpIP = "", int TcpPort = -1)
        {
            // When the new call mechanism is off, nothing is bound and IsPortInUse stays false.
            if (!Config.NewCallMechanism()) return;//是否开启安卓呼叫机制呼叫机制？
            try
            {
                //注册授权验证
                MSValidate.GetValidate();

                //如果使用的是server.config中默认ip和port的
                if (String.IsNullOrEmpty(TcpIP)) TcpIP = CallSocket.tcpIp;
                // An empty IP and a port of -1 both mean "use the configured value";
                // SendCallMessage passes the configured values explicitly.
                if (TcpPort == -1) TcpPort = CallSocket.tcpPort;

                //当前服务端口是否被其他程序占用？
                if (!PortInUse(CallSocket.tcpPort))
                {
                    //设置Publisher模式发送队列的水位线超过多少之后，type of send and receive actions becomes blocking
                    pubSocket.Options.SendHighWatermark = int.MaxValue;
                    //绑定PubSocket对象到一个终结点EndPoint上，以便能向订阅者发送消息
                    pubSocket.Bind(string.Format("tcp://{0}:{1}", TcpIP, TcpPort));
                    // Set only after Bind succeeds, so a failed bind is tried again on the next send.
                    IsPortInUse = true;
                    // After logging, the 500 ms pause gives subscribers time to connect, because a
                    // publisher drops messages for subscribers that are not connected yet.
                    Log.Debug("安卓新呼叫机制绑定的tcp：" + string.Format("tcp://{0}:{1}", TcpIP, TcpPort));
                    //PublisherSocket Wiki：https://github.com/zeromq/netmq/wiki/PublisherSocket
                    System.Threading.Thread.Sleep(500);
                    // Start is only called while the test thread is not alive.
                    if (!thSendTest.IsAlive) thSendTest.Start();//发送测试信息
                }
                else
                {
                    // After an earlier bind, the listener found on the port can be this socket
                    // itself. The message is logged only while no bind has succeeded, which is
                    // when another program holds the port.
                    if (!IsPortInUse)
                    {
                        Log.Debug("安卓新呼叫机制端口被占用：" + TcpPort.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is written to both the debug and the error log and then rethrown;
                // SendCallMessage's outer catch passes it on to its own caller.
                string strLog = "初始化Publisher模式的NetMQ对象时发生异常：" + e.ToString();
                Log.Debug(strLog);
                Log.Error(strLog);
                throw;
            }

        }


        /// <summary>
        /// 判断端口是否被其他程序占用
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public static bool PortInUse(int port)
        {
            try
            {
                bool inUse = false;
                //使用ip全局属性对象获取当前系统的网络状态
                IPGlobalProperties ipProperties = IPGlobalProperties.GetIPGlobalProperties();
                IPEndPoint[] ipEndPoints = ipProperties.GetActiveTcpListeners();// 活动的 TCP 监听器
                foreach (IPEndPoint endPoint in ipEndPoints)
                {
                    if (endPoint.Port == port)
                    {
                        inUse = true;
                        break;
                    }
                }
                return inUse;
            }
            catch (Exception ex)
            {
                // A failure while querying the system's TCP listeners is logged with the method
                // name and rethrown.
                Log.Error("判断端口是否占用方法出错==>" + MethodBase.GetCurrentMethod().Name + "():" + ex.ToString());
                throw ex;
            }
        }

    }
}
