using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

namespace com.sybeno.DSELib
{
    /// <summary>
    /// UDPServer class
    /// </summary>
    public class UDPServer2
    {
        private bool m_IsRunning;
        private Socket m_UdpServer;

        private Thread m_DataReceiveProcThread;

        private int _Port = 8000;
        private uint _bufferSize = 1024;

        /// <summary>
        /// Constructor
        /// </summary>
        public UDPServer2()
            : this(8000, 1024)
        { }

        /// <summary>
        /// Constructs a UDPServer2
        /// </summary>
        /// <param name="port">server's port</param>
        public UDPServer2(ushort port)
            : this(port, 1024)
        {
            _Port = port;
        }

        /// <summary>
        /// Constructs a UDPServer2
        /// </summary>
        /// <param name="port">server's port</param>
        /// <param name="bufferSize">buffer size which receive data at a time</param>
        public UDPServer2(ushort port, uint bufferSize)
        {
            _Port = port;
            _bufferSize = bufferSize;
        }

        /// <summary>
        /// Gets a port number
        /// </summary>
        public ushort Port { get { return (ushort)_Port; } }

        /// <summary>
        /// Gets a buffer size
        /// </summary>
        public uint BufferSize {get{return _bufferSize;}}

        /// <summary>
        /// Gets a value indicating whether the UDPServer2 is running
        /// </summary>
        public bool IsRunning { get { return m_IsRunning; } }

        /// <summary>
        /// Represents a OnRecivedData Event Handler
        /// </summary>
        public delegate void OnReceivedDataHandler(object sender, DataReceivedEventArgs2 e);

        public event OnReceivedDataHandler OnRecivedData;

        /// <summary>
        /// Represents a OnStateChanged Event Handler
        /// </summary>
        public delegate void OnStateChangedHandler(object sender, ServerStateChangeEventArgs2 e);

        /// <summary>
        /// Is executed When the server's state is changed.
        /// </summary>
        public event OnStateChangedHandler OnStateChanged;

        /// <summary>
        /// Runs on its own thread, so OnRecivedData handlers run there, not on the thread that
        /// called Start.
        /// </summary>
        private void DataReceiveProc()
        {
            while (m_IsRunning)
            {
                try
                {
                    // A new array per datagram lets handlers keep it. Its length is always
                    // BufferSize, and the received byte count is not passed on.
                    byte[] data = new byte[BufferSize];
                    m_UdpServer.Receive(data);
                    if (OnRecivedData != null)
                    {
                        OnRecivedData(this, new DataReceivedEventArgs2(data));
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including the abort by Stop, ends the loop and reports the
                    // stopped state. It is only traced, as in Stop, since an exception left on
                    // this thread would end the process.
                    m_IsRunning = false;
                    if (OnStateChanged != null)
                    {
                        OnStateChanged(this, new ServerStateChangeEventArgs2(false));
                    }
                    Trace.WriteLine(e.Message);
                }
            }
        }

        /// <summary>
        /// Stops a server
        /// </summary>
        public void Stop()
        {
            if (m_IsRunning)
            {
                try
                {
                    // Cleared first so the loop does not retry. The thread is aborted before the
                    // socket closes, so the blocked Receive ends with the abort, which leaves the
                    // loop without rethrowing a socket error on that thread.
                    m_IsRunning = false;
                    if (OnStateChanged != null)
                    {
                        OnStateChanged(this, new ServerStateChangeEventArgs2(m_IsRunning));
                    }
                    m_DataReceiveProcThread.Abort();
                    m_UdpServer.Shutdown(SocketShutdown.Both);
                    m_UdpServer.Close();
                }
                catch (Exception e)
                {
                    // Errors while stopping are only traced, never thrown.
                    Trace.WriteLine(e.Message);
                }
            }
        }

        /// <summary>
        /// Starts a server
        /// </summary>
        public void Start()
        {
            if (!m_IsRunning)
            {
                try
                {
                    m_UdpServer = new Socket(AddressFamily.InterNetwork, SocketType.Dgram,
                         ProtocolType.Udp);
                    IPEndPoint ep = new IPEndPoint(IPAddress.Any, Port);
                    // Listens on every IPv4 interface. If binding fails, the flag stays false and
                    // the exception reaches the caller.
                    m_UdpServer.Bind(ep);
                    m_DataReceiveProcThread = new Thread(
                        new ThreadStart(DataReceiveProc));
                    // Set before the thread starts, because the loop checks this flag first and
                    // would exit at once if it were still false.
                    m_IsRunning = true;
                    m_DataReceiveProcThread.Start();
                    if (OnStateChanged != null)
                    {
                        OnStateChanged(this, new ServerStateChangeEventArgs2(m_IsRunning));
                    }
                }
                catch (Exception e)
                {
                    // A socket that failed to bind is closed before the error reaches the caller.
                    if (m_UdpServer != null)
                    {
                        m_UdpServer.Close();
                    }
                    throw e;
                }
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~UDPServer2()
        {
            Stop();
        }
    }
}
