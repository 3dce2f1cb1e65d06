using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// The tests share the process's WMI_STATE and PATH, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The machine under the tests: a copy of stubs/wmi-state.txt of each test's own, named by WMI_STATE,
/// and stubs/ first on PATH for netsh.exe.
/// </summary>
static class Machine
{
	public const string AdapterGuid = "{5D3C9A2E-7B41-4F6A-9C1D-2E8B7A4F0C13}";
	public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
	static readonly string Stubs = Path.GetFullPath( Path.Combine( Folder , "../../../../stubs" ) );

	static Machine()
	{
		Environment.SetEnvironmentVariable( "PATH" , Stubs + Path.PathSeparator + Environment.GetEnvironmentVariable( "PATH" ) );
	}

	/// <summary>A new state file from the sample, less the lines that start with one of leaveOut</summary>
	public static string NewState( params string[] leaveOut )
	{
		string path = Path.Combine( Path.GetTempPath() , Guid.NewGuid() + ".txt" );
		File.WriteAllLines( path , File.ReadAllLines( Path.Combine( Stubs , "wmi-state.txt" ) )
			.Where( line => !leaveOut.Any( line.StartsWith ) ) );
		Environment.SetEnvironmentVariable( "WMI_STATE" , path );
		return path;
	}

	/// <summary>The line of the state file that starts with start</summary>
	public static string Line( string state , string start )
	{
		return File.ReadAllLines( state ).Single( line => line.StartsWith( start ) );
	}

	/// <summary>Runs the built DhcpEnabler.exe, as a user does; the exit code as Linux shows it</summary>
	public static int RunDhcpEnabler( string args , out string output )
	{
		ProcessStartInfo info = new ProcessStartInfo( Path.Combine( Folder , "DhcpEnabler.exe" ) , args )
		{
			UseShellExecute = false ,
			RedirectStandardOutput = true ,
		};
		using ( Process process = Process.Start( info ) )
		{
			output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return process.ExitCode % 256;
		}
	}
}
