/*
 * Starts the built DhcpEnabler.exe as a separate process through Machine.RunDhcpEnabler, as a user
 * would. Each test then checks the exit code, the printed output and the configuration line of a
 * fresh state file. Expected codes are reduced modulo 256 because RunDhcpEnabler returns the exit
 * code as Linux shows it. For example, 2000 becomes 208 and 4000 becomes 160.
 */
using System.IO;
using Xunit;

/// <summary>
/// DhcpEnabler.exe's jobs, run as a user runs it, on the WMI stand-in's state file.
/// </summary>
public class DhcpEnablerTests
{
	const string Config = "Win32_NetworkAdapterConfiguration|";
	/// <summary>
	/// "/id" is followed by the GUID with no space between them, and this GUID names the sample's
	/// adapter.
	/// </summary>
	const string Id = "/id" + Machine.AdapterGuid;

	[Fact]
	public void NoArguments_PrintsUsageAndExits2000()
	{
		string output;
		// An empty argument string must print the usage line and give 2000, seen as 208.
		Assert.Equal( 2000 % 256 , Machine.RunDhcpEnabler( "" , out output ) );
		Assert.Contains( "DhcpEnabler.exe </id<guid>>" , output );
	}

	[Fact]
	public void Id_EnablesDhcp()
	{
		string state = Machine.NewState();
		string output;
		Assert.Equal( 0 , Machine.RunDhcpEnabler( Id , out output ) );
		Assert.Contains( "DHCP enabled successfully" , output );
		Assert.Contains( "|DHCPEnabled=True|" , Machine.Line( state , Config ) );
	}

	[Fact]
	public void AdapterNotThere_Exits4000()
	{
		string state = Machine.NewState();
		string output;
		// A GUID that no adapter in the sample has gives 4000, seen as 160, and DHCP on the sample
		// adapter stays off.
		Assert.Equal( 4000 % 256 , Machine.RunDhcpEnabler( "/id{00000000-0000-0000-0000-000000000000}" , out output ) );
		Assert.Contains( "|DHCPEnabled=False|" , Machine.Line( state , Config ) );
	}

	[Fact]
	public void IpAndMask_SetsStaticAddresses()
	{
		string state = Machine.NewState();
		string output;
		// The first run turns DHCP on, so the second run's switch to static addresses shows as
		// DHCPEnabled=False.
		Machine.RunDhcpEnabler( Id , out output );
		Assert.Equal( 0 , Machine.RunDhcpEnabler( Id + " /ip192.0.2.20,192.0.2.21 /mask255.255.255.0,255.255.0.0" , out output ) );
		string line = Machine.Line( state , Config );
		Assert.Contains( "|DHCPEnabled=False|IPAddress=192.0.2.20,192.0.2.21|IPSubnet=255.255.255.0,255.255.0.0|DefaultIPGateway=192.0.2.1" , line );
	}

	[Fact]
	public void Gateways_AreSetToo()
	{
		string state = Machine.NewState();
		string output;
		Assert.Equal( 0 , Machine.RunDhcpEnabler( Id + " /ip192.0.2.30 /mask255.255.255.0 /gw192.0.2.254,192.0.2.253" , out output ) );
		// Given gateways replace the sample's gateway, in the order they were given.
		Assert.EndsWith( "|IPAddress=192.0.2.30|IPSubnet=255.255.255.0|DefaultIPGateway=192.0.2.254,192.0.2.253" , Machine.Line( state , Config ) );
	}

	/// <summary>
	/// Each row pairs a faulty argument string with its expected code. The rows cover a missing or
	/// empty /id, a mask or gateway without its prerequisite, malformed addresses, repeated
	/// switches, and address and mask lists of different lengths.
	/// </summary>
	[Theory]
	[InlineData( "/ip192.0.2.1" , 2001 )]
	[InlineData( "/id" , 2002 )]
	[InlineData( Id + " /mask255.0.0.0" , 2003 )]
	[InlineData( Id + " /ip192.0.2" , 2004 )]
	[InlineData( Id + " /ip192.0.2.1 /gw192.0.2.254" , 2005 )]
	[InlineData( Id + " /ip192.0.2.1 /mask255.255.255.256" , 2006 )]
	[InlineData( Id + " /ip192.0.2.1 /mask255.0.0.0 /ip192.0.2.2" , 2007 )]
	[InlineData( Id + " /ip192.0.2.1 /mask255.0.0.0 /gwgateway" , 2008 )]
	[InlineData( Id + " /ip192.0.2.1" , 2100 )]
	[InlineData( Id + " /ip192.0.2.1 /mask255.0.0.0 /gw192.0.2.254 /gw192.0.2.253" , 2100 )]
	[InlineData( Id + " /ip192.0.2.1,192.0.2.2 /mask255.0.0.0" , 2101 )]
	public void WrongArguments_AreRejectedAndNothingChanges( string args , int exitCode )
	{
		string state = Machine.NewState();
		// The whole file is read beforehand, so any write by a rejected run fails the comparison,
		// not only a change to the configuration line.
		string before = File.ReadAllText( state );
		string output;
		Assert.Equal( exitCode % 256 , Machine.RunDhcpEnabler( args , out output ) );
		Assert.Equal( before , File.ReadAllText( state ) );
	}
}
