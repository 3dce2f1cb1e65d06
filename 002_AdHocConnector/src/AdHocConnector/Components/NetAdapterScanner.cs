/*
 * Lists physical wireless adapters by joining two sources on GUID. WMI Win32_NetworkAdapter rows,
 * filtered on Manufacturer and PNPDeviceID, supply the descriptive fields. NetworkInterface
 * entries of type Wireless80211 supply the GUID and DHCP flag. Any exception yields null, with the
 * message stored in Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;

namespace AdHocConnector.Components
{
	/// <summary>
	/// ネットワークアダプタのスキャナ―
	/// </summary>
	class NetAdapterScanner
	{	
		/// <summary>
		/// Pairs a wireless NetworkInterface Id with its IPv4 DHCP setting, so that information can
		/// be matched against WMI rows.
		/// </summary>
		private class WlanAdapterInfo
		{
			public WlanAdapterInfo()
			{
				Guid = "";
				DHCPEnabled = false;
			}

			public string Guid { get; set; }

			public bool DHCPEnabled { get; set; }
		}


		/// <summary>
		/// エラー情報
		/// </summary>
		public string Error { get; private set; }

		/// <summary>
		/// 物理的な無線LANの情報取得
		/// </summary>
		/// <returns></returns>
		public Data.NetAdapterInfo[] GetPhysicalWirelessAdapter()
		{
			List<Data.NetAdapterInfo> adapterList = new List<Data.NetAdapterInfo>();
			try
			{
				// 物理的アダプタの抽出
				using ( var searcher = new ManagementObjectSearcher(@"SELECT * FROM Win32_NetworkAdapter
																			WHERE Manufacturer != 'Microsoft'
																			AND NOT PNPDeviceID LIKE 'ROOT\\%'") )
				using ( ManagementObjectCollection physicalObjects = searcher.Get() )
				{
					var physicalList = physicalObjects.Cast<ManagementObject>().ToList();
					// 無線LANアダプタのリストを取得する
					WlanAdapterInfo[] wlanList = GetWirelessAdapterID();

					// アダプターから無線LANを抽出
					foreach ( var physical in physicalList )
					{
						using ( physical )
						{
							// A row with a null GUID matches no entry, because wireless Ids start
							// as non-null strings.
							string guid = (string)physical["GUID"];
							foreach ( WlanAdapterInfo wlanAdapter in wlanList )
							{
								if ( wlanAdapter.Guid == guid )
								{
									// The casts throw if any of these WMI properties is null, and
									// the catch then turns the whole scan into a null result.
									Data.NetAdapterInfo info = new Data.NetAdapterInfo()
																{
																	DHCPEnabled = wlanAdapter.DHCPEnabled,
																	Guid = wlanAdapter.Guid,
																	MACAddress = (string)physical["MACAddress"],
																	Name = (string)physical["Name"],
																	NetConnectionID = (string)physical["NetConnectionID"],
																	NetConnectionStatus = (ushort)physical["NetConnectionStatus"],
																	NetEnabled = (bool)physical["NetEnabled"]
																};
									adapterList.Add( info );
								}
							}
						}
					}
				}
				// An empty array means no matches, while null means the scan failed.
				return adapterList.ToArray();
			}
			catch ( Exception e )
			{
				this.Error = e.Message;
				return null;
			}
		}


		/// <summary>
		/// 無線のGUIDと、DHCPの設定を調べる
		/// </summary>
		/// <returns></returns>
		private WlanAdapterInfo[] GetWirelessAdapterID()
		{
			// Uses NetworkInterface.Id as the GUID to compare with WMI; DHCP is read from the IPv4
			// properties of each wireless interface.
			List<WlanAdapterInfo> list = new List<WlanAdapterInfo>();
			NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
			foreach ( NetworkInterface ni in interfaces )
			{
				if ( ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 )
				{
					WlanAdapterInfo info = new WlanAdapterInfo()
											{
												Guid = ni.Id,
												// DHCPの有効/無効判定
												DHCPEnabled = ni.GetIPProperties().GetIPv4Properties().IsDhcpEnabled
											};
					list.Add( info );
				}
			}
			return list.ToArray();
		}
	}
}
