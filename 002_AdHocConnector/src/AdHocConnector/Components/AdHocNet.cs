/*
 * Connects to a wireless network by running netsh.exe for each step: it finds the SSID in the scan
 * list, adds the profile file, connects with that profile on the named interface, and then polls
 * WMI until the adapter with AdapterGuid reports connected. Each netsh run goes through NetshInfo
 * and CreateProcess, which refill the two shared buffers with that run's output. The caller reads
 * those buffers for SSID matching and error text. Disconnect reverses the profile steps, and
 * OpenUrl opens an address with the shell's default handler.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Management;
using System.Resources;
using System.Threading;

namespace AdHocConnector.Components
{
	/// <summary>
	/// AdHocネットワークの制御
	/// </summary>
	class AdHocNet
	{
		/// <summary>
		/// Supplies localized messages: errSearchWlan is formatted with the SSID, and
		/// errNotConnected is used when polling gives up.
		/// </summary>
		static private ResourceManager _res = new ResourceManager( "AdHocConnector.Resources.LanguageResources.Local.AdHocNetRes" ,
													System.Reflection.Assembly.GetExecutingAssembly() );

        
		/// <summary>
		/// Output and error lines of the latest netsh run only, because CreateProcess clears both
		/// before each start; every run on one instance shares them, so calls on one instance must
		/// not overlap.
		/// </summary>
		private StringBuilder _prcOutput = new StringBuilder();
		private StringBuilder _prcError = new StringBuilder();

        /// <summary>
        /// Defaults give three connection checks one second apart; callers may change them before
        /// Connect.
        /// </summary>
        public AdHocNet()
        {
            CheckConnectionCount = 3;
            CheckIntervalSec = 1;
        }

		/// <summary>
		/// SSID
		/// </summary>
		public string SSID { get; set; }

		/// <summary>
		/// プロファイル(XMLファイル)名
		/// </summary>
		public string ProfileName { get; set; }

		/// <summary>
		/// プロファイル(XMLファイル)のフルパス
		/// </summary>
		public string ProfileFile { get; set; }

        /// <summary>
        /// 対象となるネットワークインターフェースのID
        /// </summary>
        public string NetConnectionID { get; set; }

		/// <summary>
		/// 対象となるネットワークアダプタのガイド
		/// </summary>
		public string AdapterGuid { get; set; }

		/// <summary>
		/// アダプタの確認回数
		/// </summary>
		public int CheckConnectionCount { get; set; }

		/// <summary>
		/// アダプタの確認間隔(秒)
		/// </summary>
		public int CheckIntervalSec { get; set; }
		
		/// <summary>
		/// エラー情報
		/// </summary>
		public string Error { get; private set; }	

		
		/// <summary>
		/// Steps run in a fixed order and stop at the first failure, leaving Error set; profile add
		/// and connect failures report that netsh run's captured output. If the adapter is missing,
		/// IsAdapterConnected throws and the exception leaves Connect.
		/// </summary>
		public bool Connect()
		{
			if ( !SearchWlan() )
			{
				Error = String.Format(_res.GetString("errSearchWlan") ,SSID );
				return false;
			}
			if ( !AddWlanProfile() )
			{
				Error = _prcOutput.ToString();
				return false;
			}
			if ( !ConnectWlan() )
			{
				Error = _prcOutput.ToString();
				return false;
			}
			// With count 3 and interval 1, checks happen at about 0, 1 and 2 seconds, with no
			// sleep after the last one; a count of 0 or less skips polling and fails at once.
			for ( int i = 0; i < CheckConnectionCount; i++ ) 
			{
				if ( IsAdapterConnected() )
				{
					return true;
				}
				else
				{
					if ( i < CheckConnectionCount - 1 )
						Thread.Sleep( CheckIntervalSec * 1000 );
				}

			}
			Error = _res.GetString( "errNotConnected" );
			return false;
		}

		/// <summary>
		/// Both netsh results are ignored, so this reports true even when disconnect or profile
		/// deletion fails.
		/// </summary>
		public bool Disconnect()
		{
			DisconnectWlan();
			DeleteWlanProfile();
			return true;
		}


		/// <summary>
		/// URLを開く
		/// </summary>
		/// <param name="url">URL</param>
		/// <returns></returns>
		public bool OpenUrl( string url )
		{
			if ( url == null )
				throw new ArgumentNullException( "url" );
			// URLの妥当性を確認
			try
			{
				// Only used to validate: a relative or malformed string throws UriFormatException
				// and is reported through Error.
				Uri uri = new Uri( url );
			}
			catch ( UriFormatException e )
			{
				Error = e.Message;
				return false;
			}
			ProcessStartInfo prcInfo = new ProcessStartInfo();
			prcInfo.FileName = url ;
			// Shell execution hands the URL to its registered handler instead of starting it as a
			// program.
			prcInfo.UseShellExecute = true;
			prcInfo.RedirectStandardOutput = false;
			prcInfo.RedirectStandardError = false;
			prcInfo.CreateNoWindow = false;
			Process myProcess = new Process();
			myProcess.StartInfo = prcInfo;
			try
			{
				myProcess.Start();
				return true;
			}
			catch ( Exception e )
			{
				Error = e.Message;
				return false;
			}
		}

		/// <summary>
		/// SSIDの存在を確認する
		/// </summary>
		/// <returns></returns>
		private bool SearchWlan()
		{
			ProcessStartInfo prcInfo = NetshInfo( "wlan show networks" );
			Process prc = CreateProcess( prcInfo );
			OutputPrcResult();
			prc.Close();
			return SearchSSID( _prcOutput.ToString() );
		}

		/// <summary>
		/// ネットワークインターフェースの情報からSSIDを検索する
		/// </summary>
		/// <param name="netInfo">ネットワークインターフェースの情報</param>
		/// <returns>SSIDが存在すればtrue, 無ければfalse</returns>
		private bool SearchSSID(string netInfo)
		{
			if ( netInfo == null )
				throw new ArgumentNullException( "netInfo" );
			// A plain substring search over the joined netsh output, so the text may match
			// anywhere, including inside a longer network name; a null SSID makes IndexOf throw.
			return ( netInfo.IndexOf( SSID ) > -1 );
		}

		/// <summary>
		/// プロファイルをシステムに追加する
		/// </summary>
		/// <returns></returns>
		private bool AddWlanProfile()
		{
			// The profile is added for the current user only; quotes are stripped so the path
			// stays inside its quoted argument.
			string args = String.Format( "wlan add profile filename=\"{0}\" user=current" , SafeArg( ProfileFile ) );
			ProcessStartInfo prcInfo = NetshInfo( args );
			Process prc = CreateProcess( prcInfo );
			OutputPrcResult();
			int exitCode = prc.ExitCode;
			prc.Close();
			return ( exitCode == 0 );
		}

		/// <summary>
		/// プロファイルで対象となるSSIDに接続する
		/// </summary>
		private bool ConnectWlan()
		{
			// The profile name, SSID and interface are each quoted, after SafeArg removes embedded
			// quotes that would end the argument early.
			string args = String.Format( "wlan connect name=\"{0}\" ssid=\"{1}\" interface=\"{2}\"" ,
										SafeArg( ProfileName ) , SafeArg( SSID ) , SafeArg( NetConnectionID ) );
			ProcessStartInfo prcInfo = NetshInfo( args );
			Process prc = CreateProcess( prcInfo );
			OutputPrcResult();
			int exitCode = prc.ExitCode;
			prc.Close();
			return ( exitCode == 0 );
		}

		/// <summary>
		/// 切断
		/// </summary>
		private bool DisconnectWlan()
		{
			// No interface is named, so netsh applies the disconnect to its default choice of
			// interface.
			ProcessStartInfo prcInfo = NetshInfo( "wlan disconnect" );
			Process process = CreateProcess( prcInfo );
			OutputPrcResult();
			int exitCode = process.ExitCode;
			process.Close();
			return (exitCode == 0 );
		}

		/// <summary>
		/// プロファイルを削除する
		/// </summary>
		private bool DeleteWlanProfile()
		{
			string args = String.Format( "wlan delete profile name=\"{0}\"" , SafeArg( ProfileName ) );
			ProcessStartInfo prcInfo = NetshInfo( args );
			Process prc = CreateProcess( prcInfo );
			OutputPrcResult();
			int exitCode = prc.ExitCode;
			prc.Close();
			return ( exitCode == 0 );
		}

		/// <summary>
		/// netsh の引数に埋め込む値から引用符を取り除く
		/// </summary>
		/// <param name="value">値</param>
		/// <returns>引用符を含まない値</returns>
		private static string SafeArg( string value )
		{
			// Null becomes an empty argument, and every double quote is dropped, so "a\"b" becomes
			// "ab".
			if ( value == null )
				return "";
			return value.Replace( "\"" , "" );
		}

		/// <summary>
		/// netsh を実行するための情報を生成する
		/// </summary>
		/// <param name="arguments">コマンドライン引数</param>
		/// <returns>netshの実行情報</returns>
		private ProcessStartInfo NetshInfo( string arguments )
		{
			if ( arguments == null )
				throw new ArgumentNullException();
			// netsh writes in the console's OEM code page, so standard output is decoded with it;
			// output is redirected so the caller can parse it.
			return new ProcessStartInfo()
										{
											FileName = "netsh.exe" ,
											Arguments = arguments,
											UseShellExecute = false ,
											RedirectStandardOutput = true ,
											RedirectStandardError = true ,
											CreateNoWindow = true ,
											StandardOutputEncoding = Encoding.GetEncoding( CultureInfo.CurrentCulture.TextInfo.OEMCodePage ) ,
										};
		}

		/// <summary>
		/// プロセスを生成
		/// </summary>
		/// <param name="prcInfo"></param>
		/// <returns></returns>
		private Process CreateProcess( ProcessStartInfo prcInfo )
		{
			if ( prcInfo == null )
				throw new ArgumentNullException();
			// Clearing here keeps the buffers scoped to this single run.
			_prcOutput.Clear();
			_prcError.Clear();
			Process prc = new Process();
			prc.StartInfo = prcInfo;
			prc.OutputDataReceived += HandlePrcOutputDataReceived;
			prc.ErrorDataReceived += HandlePrcErrorDataReceived;
			prc.Start();
			prc.BeginOutputReadLine();
			prc.BeginErrorReadLine();
			// The parameterless WaitForExit also waits for the asynchronous readers to finish, so
			// the buffers are complete when this returns.
			prc.WaitForExit();
			return prc;
		}


		private void HandlePrcErrorDataReceived(object sender, DataReceivedEventArgs e)
		{
			// Empty lines are skipped and lines are appended without separators, so the buffer
			// holds all non-empty lines run together.
			if ( !String.IsNullOrEmpty(e.Data) )
				_prcError.Append( e.Data );
		}

		private void HandlePrcOutputDataReceived(object sender, DataReceivedEventArgs e)
		{
			if ( !String.IsNullOrEmpty(e.Data) )
				_prcOutput.Append( e.Data );
		}

		/// <summary>
		/// Process実行の出力(ワークウィンドウ)
		/// </summary>
		private void OutputPrcResult()
		{
			// OUTPUTタグ
			string output = _prcOutput.ToString();
			if ( !String.IsNullOrEmpty(output) )
				Console.WriteLine( "OutputData: " + output );
			// ERRORタグ
			string prcError = _prcError.ToString();
			if ( !String.IsNullOrEmpty(prcError) )
				Console.WriteLine( "ErrorData: " + prcError );
		}

		/// <summary>
		/// 指定したGUIDを持つAdapterが、接続されているか判定する
		/// </summary>
		/// <returns></returns>
		private bool IsAdapterConnected()
		{
			try
			{
				// Backslashes and single quotes are escaped so the GUID stays inside the quoted
				// WQL literal; null becomes an empty string.
				string guid = ( AdapterGuid ?? "" ).Replace( "\\" , "\\\\" ).Replace( "'" , "\\'" );
				string queryStr = String.Format( @"SELECT * FROM Win32_NetworkAdapter
													WHERE GUID = '{0}'" , guid );
     			var searcher = new ManagementObjectSearcher( queryStr );
				var adapters = searcher.Get().Cast<ManagementObject>().ToList();
				 if ( adapters.Count != 0 )
				 {
					// The first matching row decides; Win32_NetworkAdapter uses 2 for Connected.
					// The cast throws if the property is null.
					ushort status = (ushort)adapters[0]["NetConnectionStatus"];
					return ( status == 2 );
				 }
				// アダプターが見つからない
				else
				{
					// Thrown when no adapter matches, which also aborts Connect.
					string message = String.Format("Network Adapter Guid: {0} not found." ,AdapterGuid) ;
					throw new InvalidOperationException( message );
				}
			}
			catch ( Exception )
			{
				throw;
			}
		}
	}
}
