/*
 * Changes an adapter's IPv4 addressing through WMI. Each public method looks up the
 * Win32_NetworkAdapterConfiguration instance whose SettingID equals the given guid, invokes one of
 * its methods (EnableDHCP, EnableStatic or SetGateways), and returns the WMI returnValue as a
 * uint. A guid that matches no adapter yields 1000 instead of a WMI result. No state is kept, so
 * every call repeats the lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace DhcpEnabler
{
	internal class NetAdapterManager
	{
		/// <summary>
		/// Returns the first matching configuration, or null when the query finds none, and prints
		/// the adapter's MAC address and caption as a side effect.
		/// </summary>
		private ManagementObject FindAdapter(string guid)
		{
			if (guid == null)
				throw new ArgumentNullException("guid");

			try
			{
				// Backslashes are doubled before quotes are escaped so the guid stays inside the
				// single-quoted WQL literal; in the reverse order the backslash added before each
				// quote would be doubled too.
				string escapedGuid = guid.Replace("\\", "\\\\").Replace("'", "\\'");
				string query = string.Format(@"SELECT * FROM Win32_NetworkAdapterConfiguration
												WHERE SettingID = '{0}'", escapedGuid);

				ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
				IList<ManagementObject> results = searcher.Get().Cast<ManagementObject>().ToList();
				if (results.Count == 0)
					return null;

				ManagementObject adapter = results[0];

				Console.WriteLine("Adapter found. MAC: " + adapter["MACAddress"] 
					+ " Caption: " + adapter["Caption"]);

				return adapter;
			}
			catch (Exception)
			{
				throw;
			}
		}

		public uint EnableDHCP(string guid)
		{
			if (guid == null)
				throw new ArgumentNullException("guid");

			try
			{
				ManagementObject adapter = FindAdapter(guid);
				if (adapter == null)
					return 1000u;

				ManagementBaseObject outParams = adapter.InvokeMethod("EnableDHCP", null, null);

				return (uint)outParams["returnValue"];
			}
			catch (Exception)
			{
				throw;
			}
		}

		public uint SetIP(string guid, string[] ipAddress, string[] subnetMask)
		{
			if (guid == null)
				throw new ArgumentNullException("guid");

			if (ipAddress == null)
				throw new ArgumentNullException("ipAddress");

			if (subnetMask == null)
				throw new ArgumentNullException("subnetMask");

			if (ipAddress.Length != subnetMask.Length)
				throw new ArgumentException("ipAddress.Length != subnetMask.Length");

			try
			{
				ManagementObject adapter = FindAdapter(guid);
				if (adapter == null)
					return 1000u;

				// EnableStatic takes parallel arrays in which the address at each index pairs with
				// the mask at the same index, which is why the lengths are checked above.
				ManagementBaseObject inParams = adapter.GetMethodParameters("EnableStatic");
				
				inParams["IPAddress"] = ipAddress;
				inParams["SubnetMask"] = subnetMask;

				ManagementBaseObject outParams = adapter.InvokeMethod("EnableStatic", 
					inParams, null);

				return (uint)outParams["returnValue"];
			}
			catch (Exception)
			{
				throw;
			}
		}

		public uint SetGateway(string guid, string[] gateway)
		{
			if (guid == null)
				throw new ArgumentNullException("guid");

			if (gateway == null)
				throw new ArgumentNullException("gateway");

			try
			{
				ManagementObject adapter = FindAdapter(guid);
				if (adapter == null)
					return 1000u;

				ManagementBaseObject inParams = adapter.GetMethodParameters("SetGateways");

				inParams["DefaultIPGateway"] = gateway;

				// One cost metric per gateway, all set to 1; for two gateways the array is {1, 1}.
				int[] gatewaySpeed = new int[gateway.Length];
				for (int i = 0; i < gatewaySpeed.Length; i++)
					gatewaySpeed[i] = 1;

				inParams["GatewayCostMetric"] = gatewaySpeed;

				ManagementBaseObject outParams = adapter.InvokeMethod("SetGateways", 
					inParams, null);

				return (uint)outParams["returnValue"];
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
