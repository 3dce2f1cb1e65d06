/*
 * Holds one network adapter's details as plain values; the constructor sets the strings to empty,
 * both flags to false and the status to zero.
 */
using System;

namespace AdHocConnector.Components.Data
{
	class NetAdapterInfo
	{
		public NetAdapterInfo()
		{
			Name = "";
			Guid = "";
			MACAddress = "";
			NetConnectionID = "";
			NetEnabled = false;
			NetConnectionStatus = 0;
			DHCPEnabled = false;
		}

		public string Name { get; set; }

		public string Guid { get; set; }
		
		public string MACAddress{ get; set; }

        public string NetConnectionID { get; set; }

		public bool NetEnabled { get; set; }
		
		public ushort NetConnectionStatus { get; set; }

		public bool DHCPEnabled { get; set; }
	}
}
