/*
 * Listens for UDP datagrams on a background thread and reports each one through events. Start
 * binds a UdpClient to ClientPort, then starts a thread that blocks for one datagram, stores its
 * byte count and text, and raises OnRecivedData, or raises OnStateChanged(false) if receiving
 * throws. Whether or not that receive succeeded, the thread starts a fresh thread for the next
 * datagram. Stop aborts the current thread and closes and clears the client, and the finalizer
 * calls Stop. The client, message, byte count and sender endpoint are shared fields written by the
 * receive threads and read through the properties.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace com.sybeno.DSELib
{
    /// <summary>
    /// Create a lopp to listen for UDP packets instead of poling it
    /// </summary>
    public class UDP_Server
    {
        /// <summary>
        /// Replaced for every datagram, so Stop only reaches the most recently started thread.
        /// </summary>
        private Thread _ThreadReceive;
        private int _ClientPort;
        private string _Message;
        private UdpClient _UDPClient;
        private int _bufferSize = 1024;
        private int _BytesReceived;
        /// <summary>
        /// Passed by ref to Receive, which overwrites it with the sender's endpoint; the Any/0
        /// start value accepts any sender.
        /// </summary>
        private IPEndPoint _Server = new IPEndPoint(IPAddress.Any, 0);

		public delegate void OnReceivedDataHandler(object sender, DataReceivedEventArgs e);
		public delegate void OnStateChangedHandler(object sender, ServerStateChangeEventArgs2 e);
		/// <summary>
		/// Handlers run on the receive thread, and the next thread is started only after they
		/// return.
		/// </summary>
		public event OnReceivedDataHandler OnRecivedData;
		public event OnStateChangedHandler OnStateChanged;

        /// <summary>
        /// get/set Buffer size
        /// </summary>
        public int BufferSize
        {
            get
            {
                return _bufferSize;
            }
            set
            {
                _bufferSize = value;
            }
        }

        /// <summary>
        /// Get the number of byte received
        /// </summary>
        public int BytesReceived
        {
            get
            {
                return _BytesReceived;
            }
        }

        /// <summary>
        /// Get the message received
        /// </summary>
        public string Message
        {
            get
            {
                return _Message;
            }
        }

        /// <summary>
        /// get the Port where the server client are connected on
        /// </summary>
        public int ClientPort
        {
            get
            {
                return _ClientPort;
            }
            set
            {
                _ClientPort = value;
            }
        }

        /// <summary>
        /// dispose the existing object
        /// </summary>
        ~UDP_Server()
        {
            Stop();
        }

        /// <summary>
        /// Main thread to listen to packet
        /// </summary>
        private void DataReceiveProc()
        {
            // Returning when the client is null ends the chain of threads that the finally block
            // below keeps starting.
            if (_UDPClient == null)
            {
                return;
            }

            _Message = "";

            byte[] data = new byte[BufferSize];

            try
            {
                try
                {
                    // Blocks until a datagram arrives and returns an array exactly its size, for
                    // example 12 bytes for a 12-byte packet.
                    data = _UDPClient.Receive(ref _Server);
                    _BytesReceived = data.Length;
                    // Decoded with the platform default encoding.
                    _Message = Encoding.Default.GetString(data);

                    if (OnRecivedData != null)
                    {
                        OnRecivedData(this, new DataReceivedEventArgs(data));
                    }
                }
                catch (Exception)
                {
                    if (OnStateChanged != null)
                    {
                        OnStateChanged(this, new ServerStateChangeEventArgs2(false));
                    }
                }
            }
            finally
            {
                // Runs after success or failure, so each datagram is handled on a new thread.
                InitializeThread();
            }
        }

        /// <summary>
        /// Initialize Client
        /// </summary>
        private void InitializeClient()
        {
            if (_UDPClient == null)
            {
                // Created only once, so changing ClientPort after Start has no effect until Stop
                // clears the client; port 0 lets the OS pick a free port.
                _UDPClient = new UdpClient(ClientPort);
            }
        }

        /// <summary>
        /// Initialize thread
        /// </summary>
        private void InitializeThread()
        {
            try
            {
                _ThreadReceive = new Thread(new ThreadStart(DataReceiveProc));
                _ThreadReceive.Start();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Start
        /// </summary>
        public void Start()
        {
            InitializeClient();
            InitializeThread();
        }

        /// <summary>
        /// Stop
        /// </summary>
        public void Stop()
        {
            try
            {
                if (_ThreadReceive != null)
                {
                    _ThreadReceive.Abort();
                }
                if (_UDPClient != null)
                {
                    // Closing makes a pending Receive throw, which raises OnStateChanged(false) in
                    // the receive thread.
                    _UDPClient.Close();
                    _UDPClient = null;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }

	/// <summary>
	/// Data Received EventArgs Class
	/// </summary>
	public class DataReceivedEventArgs : EventArgs
	{
		/// <summary>
		/// Holds the array returned by Receive, so its length is the datagram size.
		/// </summary>
		byte[] m_Data;

		public DataReceivedEventArgs(byte[] data)
		{
			this.Data = data;
		}

		public byte[] Data
		{
			get { return this.m_Data; }
			set { this.m_Data = value; }
		}
	}
}
