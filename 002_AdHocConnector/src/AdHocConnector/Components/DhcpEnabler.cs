/*
 * Starts the external DhcpEnabler.exe with elevation for one adapter, and reports success only
 * when it exits with 0. StartEx first records the adapter's current IPv4 address in _oldIpAddress,
 * then runs Start. If Start succeeds, it polls once per second, up to CheckNewIpCount times, until
 * the address reported by GetIpAddress differs from the recorded one.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace AdHocConnector.Components
{
	/// <summary>
	/// DhcpEnablerの制御
	/// </summary>
	class DhcpEnabler
	{
		public DhcpEnabler()
		{
			// At one poll per second, the default of 30 bounds the wait in StartEx to about 30
			// seconds.
			CheckNewIpCount = 30;
		}

		/// <summary>
		/// DhcpEnabler.exe のファイルパス
		/// (無しの場合は環境変数 Path で探す)
		/// </summary>
		public string DhcpEnablerPath { get; set; }
        
		/// <summary>
		/// 対象となるネットワークアダプタのガイド
		/// </summary>
		public string AdapterGuid { get; set; }

		/// <summary>
		/// Set by StartEx before the tool runs; CheckIpAddressChanged compares against it, so it
		/// must be recorded first.
		/// </summary>
		private string _oldIpAddress = "";

		/// <summary>
		/// 新しいIPアドレスの判定回数
		/// </summary>
		public int CheckNewIpCount { get; set; }

		/// <summary>
		/// エラー情報
		/// </summary>
		public string Error { get; private set; }

		/// <summary>
		/// DhcpEnablerを実行する
		/// </summary>
		/// <returns></returns>
		public bool Start()
		{
			try
			{
				// DhcpEnabler の起動情報
                ProcessStartInfo info = new ProcessStartInfo();
                
				
				if ( String.IsNullOrEmpty( DhcpEnablerPath ) )
					// Path 環境変数からファイル検索（DhcpEnabler.exe がPathの通っている場所に置かれていなければ失敗する）
					info.FileName = "DhcpEnabler.exe";
				else
					// フルパスが指定された
					info.FileName = Path.Combine( DhcpEnablerPath , "DhcpEnabler.exe" );
                // コマンドライン引数
				info.Arguments = "/id" + AdapterGuid;
				info.UseShellExecute = true;
				info.CreateNoWindow = true;
				// 管理者権限で起動する
				info.WindowStyle = ProcessWindowStyle.Hidden;
				// The runas verb needs UseShellExecute true; a declined elevation prompt or a
				// missing executable throws and ends up in the catch below.
				info.Verb = "runas";

				Process process = new Process();
				process.StartInfo = info;
				process.Start();
				process.WaitForExit();
				int exitCode = process.ExitCode;
				process.Close();
				bool ok = ( exitCode == 0 );
				if ( !ok )
				{
					// A nonzero exit gives messages like "Error: 1".
					Error = "Error: " + exitCode.ToString();
				}
				return ok;
			}
			catch ( Exception e )
			{
				Error = e.Message;
				return false;
			}
		}


		public bool StartEx()
		{
			// 以前のIPアドレスを取得する
			_oldIpAddress = GetIpAddress();
			// ＤＨＣＰの開始
			bool result = Start();
			// ＤＨＣＰからの正当なＩＰアドレスを取得できるか、または、タイムアウトするまで待つ
			// (起動に失敗したときは待たない)
			if ( result )
				CheckIpAddressChanged();

			// The result reflects only the tool's exit code, not whether a new address appeared
			// before the wait ended.
			return result;
		}
	
		/// <summary>
		/// ＤＨＣＰから正当なＩＰアドレスを取得できるか、または、タイムアウトするまで待つ
		/// </summary>
		/// <returns></returns>
		private bool CheckIpAddressChanged()
		{
			for ( int i = 0; i < CheckNewIpCount; i++ )
			{
				string now = GetIpAddress();
				if ( now != _oldIpAddress )
					return true;
				Thread.Sleep( 1000 );
			}
			return false;
		}

		/// <summary>
		/// 対象となるネットワークアダプターのＩＰアドレスを取得する
		/// </summary>
		/// <returns></returns>
		private string GetIpAddress()
		{
			// Returns "" when the adapter is not found, is not Up, or has no IPv4 address;
			// otherwise it returns the first IPv4 unicast address in reported order.
			string ipAddress = "";
			NetworkInterface net = null;
			// ネットワーク インターフェイスを取得
			NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
			foreach ( NetworkInterface ni in interfaces )
			{
				// 対象のGUIDか確認する
				if ( ni.Id == AdapterGuid )
				{
					net = ni;
					break;
				}
			}
            
			// ネットワークが見つからないと失敗
			if ( net == null )
				return ipAddress;
			// ネットワークが起動しているか？
			if ( net.OperationalStatus != OperationalStatus.Up )
				return ipAddress;
			// IPアドレスを取得（ここではIP4に限定する）
			IPInterfaceProperties ip = net.GetIPProperties();
			UnicastIPAddressInformationCollection ipAddrs = ip.UnicastAddresses;
			int count = 0;
			foreach ( UnicastIPAddressInformation addr in ipAddrs )
			{
				if ( addr.Address.AddressFamily == AddressFamily.InterNetwork )
				{
					count++;
					if ( count == 1 )
						ipAddress = addr.Address.ToString();
				}
			}
			return ipAddress;
		}
	}
}
