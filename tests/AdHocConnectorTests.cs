/*
 * Drives AdHocNet, NetAdapterScanner, DhcpEnabler and StaticIpEnabler the way the main window's
 * view model joins them. The tests that look at the machine first call Machine.NewState, which
 * points WMI_STATE at a fresh copy of the sample. They then read that copy back with Machine.Line
 * to see what the component wrote. NewAdHocNet builds each AdHocNet from Settings.Default, with
 * the sample adapter's GUID and the test folder for the profile file.
 */
using System.IO;
using System.Linq;
using System.Resources;
using AdHocConnector.Components;
using AdHocConnector.Components.Data;
using AdHocConnector.Properties;
using Xunit;

/// <summary>
/// AdHocConnector's components as MainWndVM joins them, with the settings' values, on the WMI and netsh
/// stand-ins.
/// </summary>
public class AdHocConnectorTests
{
	/// <summary>
	/// These prefixes pick one line of the state file, and Machine.Line uses Single, so it throws
	/// if no line or more than one line starts with them.
	/// </summary>
	const string Adapter = "Win32_NetworkAdapter|";
	const string Config = "Win32_NetworkAdapterConfiguration|";

	/// <summary>As MainWndVM.InitAdHocNet and Connect set it up for the sample's adapter</summary>
	static AdHocNet NewAdHocNet()
	{
		// The profile file is looked up in the test's base directory, so it must be copied next to
		// the test assembly.
		return new AdHocNet()
		{
			CheckConnectionCount = Settings.Default.CheckConnectionCount ,
			CheckIntervalSec = Settings.Default.CheckConnectIntervalSec ,
			ProfileFile = Path.Combine( Machine.Folder , Settings.Default.ProfileFile ) ,
			ProfileName = Settings.Default.ProfileName ,
			SSID = Settings.Default.SSID ,
			NetConnectionID = "Wi-Fi" ,
			AdapterGuid = Machine.AdapterGuid ,
		};
	}

	[Fact]
	public void Scanner_RunsItsQuery()
	{
		Machine.NewState();
		NetAdapterScanner scanner = new NetAdapterScanner();
		// Mono sees no Wi-Fi interface here, so nothing joins, but the WMI query must run.
		Assert.NotNull( scanner.GetPhysicalWirelessAdapter() );
		// A null Error shows that the scan recorded no failure, even though no Wi-Fi interface
		// joins.
		Assert.Null( scanner.Error );
	}

	[Fact]
	public void Connect_ConnectsAndDisconnect_DisconnectsAndDeletesTheProfile()
	{
		string state = Machine.NewState();
		AdHocNet adHocNet = NewAdHocNet();

		// Error is passed as the assertion message, so a failed connect reports its reason.
		Assert.True( adHocNet.Connect() , adHocNet.Error );
		// The adapter status becomes 2 after connecting and 7 after disconnecting, and the pipes
		// around it stop a value such as 20 from matching.
		Assert.Contains( "|NetConnectionStatus=2|" , Machine.Line( state , Adapter ) );
		Assert.Contains( "Profile|Name=" + Settings.Default.ProfileName , File.ReadAllLines( state ) );

		Assert.True( adHocNet.Disconnect() );
		Assert.Contains( "|NetConnectionStatus=7|" , Machine.Line( state , Adapter ) );
		// Disconnect must remove every line that starts with "Profile|", not just mark the profile
		// unused.
		Assert.DoesNotContain( File.ReadAllLines( state ) , line => line.StartsWith( "Profile|" ) );
	}

	[Fact]
	public void Connect_SsidOutOfSight_FailsWithErrSearchWlan()
	{
		// Leaving out all lines that start with "Network|" removes every visible network, so the
		// SSID cannot be found.
		Machine.NewState( "Network|" );
		AdHocNet adHocNet = NewAdHocNet();
		// The expected text is built from the component assembly's own resource template,
		// formatted with the SSID, so it follows any change to the wording.
		ResourceManager res = new ResourceManager( "AdHocConnector.Resources.LanguageResources.Local.AdHocNetRes" , typeof( AdHocNet ).Assembly );

		Assert.False( adHocNet.Connect() );
		Assert.Equal( string.Format( res.GetString( "errSearchWlan" ) , Settings.Default.SSID ) , adHocNet.Error );
	}

	[Fact]
	public void Connect_NetshRefuses_ErrorIsNetshsMessage()
	{
		string state = Machine.NewState();
		AdHocNet adHocNet = NewAdHocNet();
		// With "Ethernet" as the connection name, netsh refuses. The error must carry its message
		// naming the interface, and the adapter stays at status 7.
		adHocNet.NetConnectionID = "Ethernet";

		Assert.False( adHocNet.Connect() );
		Assert.Contains( "Ethernet" , adHocNet.Error );
		Assert.Contains( "|NetConnectionStatus=7|" , Machine.Line( state , Adapter ) );
	}

	[Fact]
	public void DhcpEnabler_StartEx_SwitchesTheAdapterToDhcp()
	{
		string state = Machine.NewState();
		// DhcpEnablerPath is the folder where DhcpEnabler.exe is built, the same one that
		// RunDhcpEnabler starts it from.
		DhcpEnabler enabler = new DhcpEnabler()
		{
			AdapterGuid = Machine.AdapterGuid ,
			DhcpEnablerPath = Machine.Folder ,
			CheckNewIpCount = 1 ,
		};

		Assert.True( enabler.StartEx() , enabler.Error );
		Assert.Contains( "|DHCPEnabled=True|" , Machine.Line( state , Config ) );
	}

	[Fact]
	public void StaticIpEnabler_GivesBackTheKeptAddresses()
	{
		string state = Machine.NewState();
		// Appends a second configuration line for adapter "lo" with DHCP on, so the restore can be
		// checked on it alone.
		File.AppendAllText( state , Config + "SettingID=lo|DHCPEnabled=True\n" );
		NetAdapterStaticInfo info = new NetAdapterStaticInfo( "lo" );
		StaticIpEnabler enabler = new StaticIpEnabler( info ) { DhcpEnablerPath = Machine.Folder };

		Assert.True( enabler.Start() , enabler.Error );
		// The addresses and masks must come back in AddrList order, joined by commas, with DHCP
		// turned off.
		Assert.Equal( Config + "SettingID=lo|DHCPEnabled=False"
						+ "|IPAddress=" + string.Join( "," , info.AddrList.Select( a => a.Ip ) )
						+ "|IPSubnet=" + string.Join( "," , info.AddrList.Select( a => a.Mask ) ) ,
					Machine.Line( state , Config + "SettingID=lo|" ) );
	}

	[Fact]
	public void OpenUrl_RefusesTextThatIsNoUrl()
	{
		// No state file is needed here. Text that is not a URL makes OpenUrl return false and
		// leaves a non-empty Error.
		AdHocNet adHocNet = new AdHocNet();
		Assert.False( adHocNet.OpenUrl( "no url" ) );
		Assert.False( string.IsNullOrEmpty( adHocNet.Error ) );
	}
}
