/*
 * Owns the sessions of one network endpoint, either listening or dialling out over TCP, WebSocket
 * or HTTP(S). Connect, AutoConnect and StartListen each store the receive, connect and close
 * callbacks, pick a service by protocol, then start either a connection task or the accept loop;
 * every resulting channel becomes a Session kept in m_kAllSessions under its Id and started with
 * the receive callback. Update must be called regularly: it calls the service's Update, every
 * m_iReconnectTime ticks disconnects invalid sessions and redials the auto-connect endpoint, then
 * removes sessions queued by RemoveLater.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Common
{
    /// <summary>
    /// Single auto-reconnect target: IP holds the endpoint text last passed to ConnectAsync, ID the
    /// Id of the session it last produced (0 until one succeeds), and IsNeedCheck, set by
    /// AutoConnect, turns periodic redialling on.
    /// </summary>
    public class NetWorkAutoConnector
    {
        public String IP
        {
            set;
            get;
        } = "";

        public Boolean IsNeedCheck
        {
            set;
            get;
        } = false;


        public Int64 ID
        {
            set;
            get;
        } = 0;
    }

    public class Network : Disposer
    {
        /// <summary>
        /// Minimum TimerManager tick gap between health checks, 15000; static, so every Network
        /// shares it.
        /// </summary>
        public static Int32 m_iReconnectTime = 15 * 1000;

        private AService Service;

        public Action<Session> m_kOnConnectFunc = null;
        public Action<Session> m_kOnCloseFunc = null;
        public Action m_kOnErrorFunc = null;
        /// <summary>
        /// Ids queued by RemoveLater and removed at the end of the next Update; a repeated id is
        /// harmless because Remove ignores ids it cannot find.
        /// </summary>
        private List<Int64> m_kRemoveSessions = new List<Int64>();

        public AppType m_kFromAppType
        {
            set;
            get;
        }

        public AppType m_kToAppType
        {
            set;
            get;
        }

        private readonly Dictionary<Int64, Session> m_kAllSessions  = new Dictionary<Int64, Session>();
        private readonly NetWorkAutoConnector m_kAutoConnector = new NetWorkAutoConnector();

        private Action<Session, AppType, AppType, Int16, Byte[], Int32, Int32> m_kOnReceive = null;

        public NetworkProtocol CurrentNetworkProtocol
        {
            set;
            get;
        } = NetworkProtocol.NONE;

        public Boolean CurrentShortConnectionFlag
        {
            set;
            get;
        } = false;

        /// <summary>
        /// Tracks the dictionary size: raised in Accept and ConnectAsync, lowered only when Remove
        /// finds the id.
        /// </summary>
        public Int32 SessionCount
        {
            set;
            get;
        } = 0;

        /// <summary>
        /// Returns the live dictionary, so changes made through it bypass SessionCount.
        /// </summary>
        public Dictionary<Int64, Session> GetAllSession()
        {
            return m_kAllSessions;
        }

        public Session GetSession(Int64 kSessionID)
        {
            Session kSession = null;
            if (false == m_kAllSessions.TryGetValue(kSessionID, out kSession))
            {
                return kSession;
            }
            return kSession;
        }

        /// <summary>
        /// Tick of the last health check; at 0 the first check runs once the tick reaches
        /// m_iReconnectTime.
        /// </summary>
        private long m_iStartTime = 0;

        /// <summary>
        /// Requires exactly three dots before parsing, so IPv6 text and shortened forms such as
        /// "1.2.3" that IPAddress.TryParse alone accepts are refused.
        /// </summary>
        public static bool ValidateIPv4(string ipString)
        {
            if (ipString.Count(c => c == '.') != 3)
            {
                return false;
            }

            return IPAddress.TryParse(ipString, out _);
        }

        /// <summary>
        /// Returns null when no outbound session has been recorded, when its Id is no longer in the
        /// map, or when the session reports itself invalid.
        /// </summary>
        public Session GetAutoConnectedSession()
        {
            Session kSession = null;
            if (0 >= m_kAutoConnector.ID)
            {
                return kSession;
            }

            if(!m_kAllSessions.TryGetValue(m_kAutoConnector.ID, out kSession))
            {
                return kSession;
            }

            if (false == kSession.IsValid())
            {
                kSession = null;
            }

            return kSession;
        }

        /// <summary>
        /// Stores the callbacks, protocol and flag, creates an outbound service (HTTP and HTTPS
        /// both use HService) and starts ConnectAsync without awaiting it, so this returns before
        /// the connection exists; the error callback is left as it was.
        /// </summary>
        public void Connect(AppType kFromAppType, AppType kToAppType, NetworkProtocol protocol, IPEndPoint ipEndPoint, 
            Action<Session, AppType, AppType, Int16, Byte[], Int32, Int32> OnReceive, Action<Session> OnConnectFunc, 
            Action<Session> OnCloseFunc, Boolean bShortConnectionFlag = false)
		{
            try
            {
                this.m_kFromAppType = kFromAppType;
                this.m_kToAppType = kToAppType;

                m_kOnConnectFunc = OnConnectFunc;
                m_kOnCloseFunc = OnCloseFunc;

                m_kOnReceive = OnReceive;

                this.CurrentNetworkProtocol = protocol;
                this.CurrentShortConnectionFlag = bShortConnectionFlag;

			    switch (protocol)
			    {
				    case NetworkProtocol.TCP:
					    Service = new TService();
					    break;
				    case NetworkProtocol.WEBSOCKET:
					    Service = new WService();
					    break;
                    case NetworkProtocol.HTTP:
                        Service = new HService();
                        break;
                    case NetworkProtocol.HTTPS:
                        Service = new HService();
                        break;
                    default:
					    throw new ArgumentOutOfRangeException();
			    }
                _ = ConnectAsync(ipEndPoint);
            }
            catch (Exception e)
            {
                // Setup failures, such as an unknown protocol, are rethrown wrapped with the
                // endpoint text; ConnectAsync logs its own failures, so they never reach this
                // catch.
                throw new Exception($"{ipEndPoint}", e);
            }
        }

        /// <summary>
        /// Same as Connect, plus the error callback and the periodic redial done by
        /// checkAutoConnectSessionState.
        /// </summary>
        public void AutoConnect(AppType kFromAppType, AppType kToAppType, NetworkProtocol protocol, IPEndPoint ipEndPoint,
            Action<Session, AppType, AppType, Int16, Byte[], Int32, Int32> OnReceive, Action<Session> OnConnectFunc, Action<Session> OnCloseFunc, 
            Action OnErrorFunc = null, Boolean bShortConnectionFlag = false)
        {
            try
            {
                this.m_kFromAppType = kFromAppType;
                this.m_kToAppType = kToAppType;

                m_kOnConnectFunc = OnConnectFunc;
                m_kOnCloseFunc = OnCloseFunc;
                m_kOnErrorFunc = OnErrorFunc;

                m_kOnReceive = OnReceive;

                this.CurrentNetworkProtocol = protocol;
                this.CurrentShortConnectionFlag = bShortConnectionFlag;

                if (m_kAutoConnector.IP == ipEndPoint.ToString())
                {
                    LoggerLib.Error("Some connect request");
                    return;
                }
                m_kAutoConnector.IsNeedCheck = true;

                switch (protocol)
                {
                    case NetworkProtocol.TCP:
                        Service = new TService();
                        break;
                    case NetworkProtocol.WEBSOCKET:
                        Service = new WService();
                        break;
                    case NetworkProtocol.HTTP:
                        Service = new HService();
                        break;
                    case NetworkProtocol.HTTPS:
                        Service = new HService();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                _ = ConnectAsync(ipEndPoint);
            }
            catch (Exception e)
            {
                throw new Exception($"{ipEndPoint}", e);
            }
		}

		/// <summary>
		/// Creates a listening service on the endpoint with the optional CanConnectFunc, then
		/// starts the accept loop; the receive callback stored here is passed to every accepted
		/// session.
		/// </summary>
		public void StartListen(AppType kFromAppType, AppType kToAppType, NetworkProtocol protocol, 
            IPEndPoint ipEndPoint, Action<Session, AppType, AppType, Int16, Byte[], Int32, Int32> OnReceive, Action<Session> OnConnectFunc, 
            Action<Session> OnCloseFunc, Boolean bShortConnectionFlag = false, Func<String,bool> CanConnectFunc = null)
        {
            LoggerLib.Core("App network listen on:" + ipEndPoint.ToString() + " for apptype: " + kFromAppType.ToString());
            try
            {
                this.m_kFromAppType = kFromAppType;
                this.m_kToAppType = kToAppType;

                m_kOnConnectFunc = OnConnectFunc;
                m_kOnCloseFunc = OnCloseFunc;

                m_kOnReceive = OnReceive;

                this.CurrentNetworkProtocol = protocol;
                this.CurrentShortConnectionFlag = bShortConnectionFlag;

                switch (protocol)
                {
                    case NetworkProtocol.TCP:
                        Service = new TService(ipEndPoint, CanConnectFunc);
                        break;
                    case NetworkProtocol.WEBSOCKET:
                        Service = new WService(ipEndPoint, CanConnectFunc);
                        break;
                    case NetworkProtocol.HTTP:
                        Service = new HService(ipEndPoint, CanConnectFunc);
                        break;
                    case NetworkProtocol.HTTPS:
                        Service = new HService(ipEndPoint, CanConnectFunc);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                StartAccept();
            }
            catch (Exception e)
            {
                throw new Exception($"{ipEndPoint}", e);
            }
		}

        /// <summary>
        /// Fire-and-forget loop that awaits one Accept at a time and stops once Id reads 0 before
        /// the next accept; Accept logs its own exceptions, so a failed accept does not end the
        /// loop.
        /// </summary>
        private async void StartAccept()
        {
            while (true)
            {
                if (0 == Id)
                {
                    return;
                }
                await Accept();
            }
        }

		public virtual async Task Accept()
		{
			try
			{
				var channel = await Service.AcceptChannel();

                // The session is registered and counted before Start, so it can be found by Id as
                // soon as it runs.
                Session session = ObjectFactory.Create<Session, Network, AChannel>(this, channel);

                m_kAllSessions.Add(session.Id, session);
                SessionCount++;

                session.Start(this, channel, m_kOnReceive);
            }
			catch (Exception e)
			{
                LoggerLib.Error(e.Message);
            }
		}

		/// <summary>
		/// Unknown ids are ignored; a found session leaves the map and the count before it is
		/// disposed.
		/// </summary>
		public virtual void Remove(long id)
		{
            if (false == m_kAllSessions.TryGetValue(id, out Session kSession))
            {
                return;
            }
            m_kAllSessions.Remove(id);
            SessionCount--;
            kSession.Dispose();
        }

        public Session Get(long id)
        {
            this.m_kAllSessions.TryGetValue(id, out Session kSession);
            return kSession;
        }

        /// <summary>
        /// Records the endpoint before dialling, so auto-reconnect retries this address even if the
        /// attempt fails. A null channel fires the error callback and yields null; a success makes
        /// this session the auto-connect target, replacing any earlier one, even when reached
        /// through Connect. Exceptions are logged and give null.
        /// </summary>
        public virtual async Task<Session> ConnectAsync(IPEndPoint ipEndPoint)
		{
            try
            {
                m_kAutoConnector.IP = ipEndPoint.ToString();
                var channel = await Service.ConnectChannel(ipEndPoint);

                if (null == channel)
                {
                    m_kOnErrorFunc?.Invoke();
                    return null;
                }

                Session session = ObjectFactory.Create<Session, Network, AChannel>(this, channel);

                m_kAutoConnector.ID = session.Id;
                m_kAllSessions.Add(session.Id, session);
                SessionCount++;
                
                session.Start(this, channel, m_kOnReceive);
                return session;
            }
            catch (Exception e)
            {
                LoggerLib.Error(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Does nothing until Connect, AutoConnect or StartListen has created the service; deferred
        /// removals run last, so ids queued earlier in this call are removed before it returns.
        /// </summary>
        public void Update()
        {
            if (null == this.Service)
            {
                return;
            }

            this.Service.Update();
            checkConnectedSession();
            checkRemoveSessionList();
        }

		/// <summary>
		/// Queues the id instead of removing at once; the session stays in the map until the next
		/// Update.
		/// </summary>
		public virtual void RemoveLater(long id)
		{
            this.m_kRemoveSessions.Add(id);
		}

        // 延迟删除
        private void checkRemoveSessionList()
        {
            // Each queued id goes through Remove, which disposes the session, and the list is then
            // emptied.
            if(0 >= m_kRemoveSessions.Count)
            {
                return;
            }

            foreach(Int64 lSessionID in m_kRemoveSessions)
            {
                Remove(lSessionID);
            }
            m_kRemoveSessions.Clear();
        }

        // 自动重连
        private void checkConnectedSession()
        {
            // Runs the checks at most once per m_iReconnectTime ticks; e.g. after a check at
            // 20000, ticks up to 34999 are skipped and 35000 runs them.
            Int64 lCurTime = TimerManager.Instance.Tick;
            // A tick behind the last check returns without resetting it, so no check runs until
            // the tick catches up.
            if (lCurTime < m_iStartTime)
            {
                return;
            }

            Int64 milli = lCurTime - m_iStartTime;
            if (m_iReconnectTime > milli)
            {
                return;
            }

            m_iStartTime = lCurTime;

            checkAllSessionState();
            checkAutoConnectSessionState();
        }

        // 判断所有Session状态
        private void checkAllSessionState()
        {
            // Loops over a copy of the keys, so changes to the map while sessions disconnect do
            // not break the enumeration.
            Int64[] kAllSessionKeys = m_kAllSessions.Keys.ToArray();
            foreach(Int64 lKey in kAllSessionKeys)
            {
                Session kSession = null;
                if (!m_kAllSessions.TryGetValue(lKey, out kSession))
                {
                    LoggerLib.Error("Logic Error!");
                    continue;
                }


                if (kSession.IsValid())
                {
                    continue;
                }

                // Invalid sessions are only disconnected here; they stay in the map until removed
                // elsewhere.
                kSession.Disconnect();
            }
        }

        // 自动重连Session
        private void checkAutoConnectSessionState()
        {
            // Nothing is redialled until AutoConnect has enabled checking.
            if (false == m_kAutoConnector.IsNeedCheck)
            {
                return;
            }

            Session kTempSession = null;
            if (m_kAllSessions.TryGetValue(m_kAutoConnector.ID, out kTempSession))
            {
                // The tracked id must belong to an outbound session; otherwise the error is logged
                // and no redial happens.
                if (ChannelType.Connect != kTempSession.ChannelType)
                {
                    LoggerLib.Error("Logic Error!");
                    return;
                }

                if (kTempSession.IsValid())
                {
                    return;
                }
                kTempSession.Disconnect();
            }
            // Reached when the tracked session is missing, including ID 0 before any success, or
            // was invalid and has just been disconnected; the stored endpoint text is turned back
            // into an IPEndPoint and dialled again.
            _ = ConnectAsync(Common.NetworkHelper.ToIPEndPoint(m_kAutoConnector.IP));
        }

        public void ResetOnConnectAndCloseFunction( Action<Session> OnConnect, Action<Session> OnClose )
        {
            m_kOnConnectFunc = OnConnect;
            m_kOnCloseFunc = OnClose;
        }

        /// <summary>
        /// Rejects null, then stores the callback for future sessions and pushes it to every
        /// session already in the map.
        /// </summary>
        public void ResetOnReceiveFunction( Action<Session, AppType, AppType, Int16, Byte[], Int32, Int32> OnReceive)
        {
            if(null == OnReceive)
            {
                LoggerLib.Error("Logic Error!");
                return;
            }

            m_kOnReceive = OnReceive;

            if (0 >= this.m_kAllSessions.Count)
            {
                return;
            }

            foreach(KeyValuePair<Int64,Session> kPair in m_kAllSessions)
            {
                Session kSession = kPair.Value;
                if(null == kSession)
                {
                    LoggerLib.Error("Logic Error!");
                    continue;
                }
                kSession.ResetOnReceiveFunction(OnReceive);
            }
        }

		/// <summary>
		/// Returns at once if Id is already 0; otherwise the base disposal runs first, then every
		/// session is disposed from a snapshot of the values, then the service.
		/// </summary>
		public override void Dispose()
		{
			if (this.Id == 0)
			{
				return;
			}
			
            base.Dispose();

			// 提前断开
			foreach (Session kSession in this.m_kAllSessions.Values.ToArray())
			{
                kSession.Dispose();
			}

            if (this.Service != null)
			{
				this.Service.Dispose();
			}
		}

        /// <summary>
        /// Disconnects every session from a snapshot without disposing them or the service; does
        /// nothing once Id is 0.
        /// </summary>
        public void DisconnectAll()
        {
			if (this.Id == 0)
			{
				return;
			}

			// 提前断开
			foreach (Session kSession in this.m_kAllSessions.Values.ToArray())
			{
                kSession.Disconnect();
			}
        }
    }
}
