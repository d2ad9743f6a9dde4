using System;

namespace com.sybeno.DSELib
{
    /// <summary>
    /// DataReceived event arguments that has original byte data
    /// </summary>
    public class DataReceivedEventArgs2 : EventArgs
    {
        private byte[] m_Data;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">original byte data</param>
        public DataReceivedEventArgs2(byte[] data)
        {
            // Stores the array itself. From UDPServer2 its length is the buffer size, so bytes
            // after the datagram stay zero.
            Data = data;
        }

        /// <summary>
        /// Gets original byte data
        /// </summary>
        public byte[] Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                m_Data = value;
            }
        }
    }
}
