/*
 * Runs DhcpEnabler.exe with elevation, passing the adapter GUID, addresses, masks and gateways
 * taken from a NetAdapterStaticInfo snapshot. Success means exit code 0; any other code, or a
 * failure to start, is reported through Error. The command line is built from the snapshot
 * captured when NetAdapterStaticInfo was constructed, not from live settings.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Resources;
using System.IO;
using AdHocConnector.Components.Data;

namespace AdHocConnector.Components
{
	/// <summary>
	/// 固定ＩＰの設定を行う
	/// </summary>
	class StaticIpEnabler
	{
		/// <summary>
		/// Required by the constructor and never null afterwards; every argument list is built from
		/// it.
		/// </summary>
		private NetAdapterStaticInfo _netAdapterInfo;

		public StaticIpEnabler( NetAdapterStaticInfo netAdapterInfo )
		{
			if ( netAdapterInfo == null )
				throw new ArgumentNullException( "netAdapterInfo" );
			_netAdapterInfo = netAdapterInfo;
		}

		/// <summary>
		/// DhcpEnabler.exe のファイルパス
		/// (無しの場合は環境変数 Path で探す)
		/// </summary>
		public string DhcpEnablerPath { get; set; }
		
		/// <summary>
		/// エラー情報
		/// </summary>
		public string Error { get; private set; }

		/// <summary>
		/// Launching works as in DhcpEnabler.Start, using runas with shell execute; when
		/// DhcpEnablerPath is empty, the executable is looked up by file name alone.
		/// </summary>
		public bool Start()
		{
			try
			{
				ProcessStartInfo info = new ProcessStartInfo();
				if ( String.IsNullOrEmpty( DhcpEnablerPath ) )
					info.FileName = "DhcpEnabler.exe";
				else
					info.FileName = Path.Combine( DhcpEnablerPath , "DhcpEnabler.exe" );
				info.Arguments = ArgumentList();
				info.UseShellExecute = true;
				info.CreateNoWindow = true;
				// 管理者権限で起動する
				info.WindowStyle = ProcessWindowStyle.Hidden;
				info.Verb = "runas";

				Process process = new Process();
				process.StartInfo = info;
				process.Start();
				process.WaitForExit();
				int exitCode = process.ExitCode;
				process.Close();
				bool ok = (exitCode == 0);
				if ( !ok )
					Error = "Error: " + exitCode.ToString();
				return ok;
			}
			catch ( Exception e )
			{
				Error = e.Message;
				return false;
			}	
		}

		/// <summary>
		/// DhcpEnablerの引数文字列を作る
		/// </summary>
		/// <returns></returns>
		private string ArgumentList()
		{
			StringBuilder args = new StringBuilder();
			// ID
			args.Append( "/id" );
			args.Append( _netAdapterInfo.Guid );
			args.Append( " " );
			// IP + MASK
			args.Append( IpV4ArgList() );
			// GW
			string gateway = GatewayList();
			if ( gateway != "" )
			{
				args.Append( " " );
				args.Append( gateway );
			}
			return args.ToString();
		}

		/// <summary>
		/// ＩＰ、マスクの引数文字列の作成
		/// </summary>
		/// <returns></returns>
		private string IpV4ArgList()
		{
			// IPs and masks are built in parallel so their positions line up; an empty list gives
			// "/ip /mask".
			StringBuilder ipArgs = new StringBuilder();
			StringBuilder maskArgs = new StringBuilder();
			IpV4Addr[] list = _netAdapterInfo.AddrList;
			ipArgs.Append( "/ip" );
			maskArgs.Append( "/mask" );
			for ( int i = 0; i < list.Length; i++ )
			{
				ipArgs.Append(list[i].Ip);
				maskArgs.Append(list[i].Mask);
				if ( i < list.Length - 1 )
				{
					ipArgs.Append(",");
					maskArgs.Append(",");
				}
			}
			StringBuilder address = new StringBuilder( ipArgs.ToString() );
			address.Append( " " );
			address.Append( maskArgs.ToString() );
			return address.ToString();
		}

		/// <summary>
		/// ゲートウェイの引数文字列の作成
		/// </summary>
		/// <returns></returns>
		private string GatewayList()
		{
			// Returns "" when there are no gateways, so ArgumentList leaves out /gw entirely.
			StringBuilder gwArgs = new StringBuilder();
			string[] list = _netAdapterInfo.GatewayList;
			if ( list.Length == 0 )
				return gwArgs.ToString();
			gwArgs.Append( "/gw" );
			for ( int i = 0; i < list.Length; i++ )
			{
				gwArgs.Append( list[i] );
				if ( i < list.Length - 1 )
				{
					gwArgs.Append( "," );
				}
			}
			return gwArgs.ToString();
		}
	}
}
