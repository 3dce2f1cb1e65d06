/*
 * Captures the IPv4 addresses, masks and gateways of one adapter, looked up by its
 * NetworkInterface Id. All values are read once in the constructor and never refreshed. IpV4Addr
 * pairs one address with its mask, both as dotted strings. The constructor refuses an adapter that
 * is missing or that has DHCP enabled, so a built instance always describes a statically
 * configured interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace AdHocConnector.Components.Data
{
	/// <summary>
	/// IPv4アドレス、マスクリスト
	/// </summary>
	public class IpV4Addr
	{
		/// <summary>
		/// IP
		/// </summary>
		public string Ip { get; set; }

		/// <summary>
		/// マスク
		/// </summary>
		public string Mask { get; set; }
	}

	/// <summary>
	/// ネットワークアダプタの静的情報
	/// (ネットワークインターフェースの詳細情報はGetIPProperties()で取得できる）
	/// </summary>
	class NetAdapterStaticInfo
	{
		private IpV4Addr[] _addrList;
		private string[] _gatewayAddrList;


		/// <summary>
		/// The checks run in order and each can throw: ArgumentNullException for a null guid,
		/// ArgumentException when no interface has that Id, then InvalidOperationException when
		/// DHCP is on.
		/// </summary>
		public NetAdapterStaticInfo( string guid )
		{
			if ( guid == null )
				throw new ArgumentNullException( "guid" );

			Guid = guid;

			// ネットワークインターフェースを取得
			NetworkInterface netInterface = GetNetInterface( Guid );
			if ( netInterface == null )
				throw new ArgumentException( "NetworkInterface not existent" );

			if ( netInterface.GetIPProperties().GetIPv4Properties().IsDhcpEnabled )
				throw new InvalidOperationException( "Dhcp enabled on NetworkInterface" );

			_addrList = IpV4AddrList( netInterface );
			_gatewayAddrList = Gateways( netInterface );
		}

		public string Guid { get; private set; }

		/// <summary>
		/// IPアドレスとマスクのリスト
		/// </summary>
		public IpV4Addr[] AddrList { get { return _addrList; } }

		/// <summary>
		/// ゲートウェイのリスト
		/// </summary>
		public string[] GatewayList { get { return _gatewayAddrList; } }


		/// <summary>
		/// GUIDからネットワークインターフェースを取得する
		/// </summary>
		/// <param name="guid"></param>
		/// <returns></returns>
		private NetworkInterface GetNetInterface( string guid )
		{
			if ( guid == null )
				throw new ArgumentNullException( "guid" );
			NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
			foreach ( NetworkInterface ni in interfaces )
			{
				if ( ni.Id == guid )
				{
					return ni;
				}
			}
			return null;
		}

		/// <summary>
		/// IpV4アドレスのリストを取得する
		/// </summary>
		/// <param name="netInterface"></param>
		/// <returns></returns>
		private IpV4Addr[] IpV4AddrList( NetworkInterface netInterface )
		{
			if ( netInterface == null )
				throw new ArgumentNullException( "netInterface" );
			
			List<IpV4Addr> addrList = new List<IpV4Addr>();
			IPInterfaceProperties ip = netInterface.GetIPProperties();
			UnicastIPAddressInformationCollection ipAddrs = ip.UnicastAddresses;
			foreach ( UnicastIPAddressInformation addr in ipAddrs )
			{
				if ( addr.Address.AddressFamily == AddressFamily.InterNetwork )
				{
					IpV4Addr ipV4Addr = new IpV4Addr()
											{
												Ip = addr.Address.ToString(),
												Mask = addr.IPv4Mask.ToString()
											};
					addrList.Add( ipV4Addr );
				}
			}
			return addrList.ToArray();		// IPアドレスとマスクのリスト
		}

		/// <summary>
		/// ゲートウェイのリストを取得
		/// 0.0.0.0 が存在する時があるので、飛ばす
		/// </summary>
		/// <param name="netInterface"></param>
		/// <returns></returns>
		private string[] Gateways( NetworkInterface netInterface )
		{
			if ( netInterface == null )
				throw new ArgumentNullException( "netInterface" );
			List<string> gwList = new List<string>();
			IPInterfaceProperties ip = netInterface.GetIPProperties();
			foreach ( GatewayIPAddressInformation gateway in ip.GatewayAddresses )
			{
				if ( gateway.Address.AddressFamily == AddressFamily.InterNetwork )
				{
					string addrString = gateway.Address.ToString();
					if ( addrString == "0.0.0.0" )		// 展開しない
						continue;
					gwList.Add( addrString );
				}
			}
			return gwList.ToArray();
		}

		/// <summary>
		/// DNSサーバーのリストを取得する
		/// </summary>
		/// <param name="netInterface"></param>
		/// <returns></returns>
		private string[] DNSServers( NetworkInterface netInterface )
		{
			if ( netInterface == null )
				throw new ArgumentNullException( "netInterface" );
			List<string> dnsList = new List<string>();
			IPInterfaceProperties ip = netInterface.GetIPProperties();
			foreach ( IPAddress dns in ip.DnsAddresses )
			{
				if ( dns.AddressFamily == AddressFamily.InterNetwork )
				{
					dnsList.Add( dns.ToString() );
				}
			}
			return dnsList.ToArray();
		}

		/// <summary>
		/// WINSサーバーのリストを取得する
		/// </summary>
		/// <param name="netInterface"></param>
		/// <returns></returns>
		private string[] WinsServers( NetworkInterface netInterface )
		{
			if ( netInterface == null )
				throw new ArgumentNullException( "netInterface" );
			List<string> listWins = new List<string>();
			IPInterfaceProperties ip = netInterface.GetIPProperties();
			// IPv4アドレスのWINSサーバーアドレスを列挙する。
			foreach ( IPAddress winsAddress in ip.WinsServersAddresses )
			{
				if ( winsAddress.AddressFamily == AddressFamily.InterNetwork )
				{
					listWins.Add( winsAddress.ToString() );
				}
			}
			return listWins.ToArray();
		}
		
	}
}
