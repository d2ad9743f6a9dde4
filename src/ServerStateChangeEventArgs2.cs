using System;

namespace com.sybeno.DSELib
{
	/// <summary>
	/// A custom EventArgs class that returns a value
	/// </summary>
	public class ServerStateChangeEventArgs2 : EventArgs
	{
		bool m_Running;

        public ServerStateChangeEventArgs2(bool state)
		{
			Running = state;
		}

		public bool Running
		{
			get { return m_Running; }
			set { m_Running = value; }
		}
	}
}
