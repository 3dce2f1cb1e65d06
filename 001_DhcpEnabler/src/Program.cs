/*
 * Command-line entry point that reads an adapter guid and optional address, mask and gateway
 * lists, then either enables DHCP or sets static addressing on that adapter. ParseArgs fills the
 * static fields by argument position, and Main must call it before any setter reads them. The exit
 * code shows the failing stage: 2000s for argument errors, and 3000, 4000 or 5000 added to a
 * nonzero result from the DHCP, address or gateway step.
 */
using System;
using System.Management;

namespace DhcpEnabler
{
	class Program
	{
		/// <summary>
		/// Set only by ParseArgs; the list fields stay null when fewer arguments are given, which
		/// is why Main chooses the action from args.Length.
		/// </summary>
		static string _guid;
		static string[] _ipList;
		static string[] _maskList;
		static string[] _gatewayList;
		
		static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.WriteLine("Please start again with adapter guid.");
				Console.WriteLine("DhcpEnabler.exe </id<guid>> [</ip<addr,...,<addr>> "+
					"</mask<subnet>,...,<subnet>> [</gw<adr>,...,<adr>>]]");

				return 2000;
			}

			int errCode = ParseArgs(args);
			if (errCode != 0)
				return errCode;

			// A single argument means DHCP; a guid that matches no adapter returns 1000 and the
			// program exits with 4000.
			if (args.Length == 1)
			{
				errCode = EnableDhcp(_guid);
				if (errCode != 0)
					errCode += 3000;

				return errCode;
			}

			// Two arguments reach none of the branches and end with 2100; with more than four,
			// only the first four are parsed, and the call is rejected here as well.
			if (args.Length == 3 || args.Length == 4)
			{
				if (_ipList.Length != _maskList.Length)
				{
					Console.WriteLine("ip list length != mask list length");
					return 2101;
				}

				// A nonzero result stops the run before any gateway change; for example, a WMI
				// result of 66 exits as 4066.
				errCode = SetIp(_guid, _ipList, _maskList);
				if (errCode != 0)
					return errCode + 4000;

				if (errCode == 0 && args.Length == 3)
					return errCode;

				errCode = SetGateway(_guid, _gatewayList);
				if (errCode != 0)
					errCode += 5000;

				return errCode;
			}

			Console.WriteLine("Invalid number of arguments.");
			return 2100;
		}

		static int ParseArgs(string[] args)
		{
			if (args == null)
				throw new ArgumentNullException("args");

			ArgParser argParser = new ArgParser();

			argParser.NormalizeArgs(args);

			// Each position must carry a fixed type: id, ip, mask, then gw. A type mismatch
			// returns the odd code for that position and a failed parse the even one, so 2001 and
			// 2002 belong to the guid and 2007 and 2008 to the gateway.
			for(int i = 0; i < args.Length; i++)
			{
				if (i == 0)
				{
					if (argParser.GetArgType(args[i]) == ArgType.id)
					{
						/// Extract an adapter guid
						if (!argParser.ParseGuid(args[i], out _guid))
						{
							Console.WriteLine("Invalid guid.");
							return 2002;
						}
					}
					else
					{
						Console.WriteLine("Invalid argument type. id expected.");
						return 2001;
					}
				}
				else if(i == 1)
				{
					if (argParser.GetArgType(args[i]) == ArgType.ip)
					{
						if (!argParser.ParseIp(args[i], out _ipList))
						{
							Console.WriteLine("Invalid ip list.");
							return 2004;
						}
					}
					else
					{
						Console.WriteLine("Invalid argument type. ip expected.");
						return 2003;
					}
				}
				else if (i == 2)
				{
					if (argParser.GetArgType(args[i]) == ArgType.mask)
					{
						if (!argParser.ParseMask(args[i], out _maskList))
						{
							Console.WriteLine("Invalid mask list.");
							return 2006;
						}
					}
					else
					{
						Console.WriteLine("Invalid argument type. mask expected.");
						return 2005;
					}
				}
				else if (i == 3)
				{
					if (argParser.GetArgType(args[i]) == ArgType.gateway)
					{
						if (!argParser.ParseGateway(args[i], out _gatewayList))
						{
							Console.WriteLine("Invalid gateway list.");
							return 2008;
						}
					}
					else
					{
						Console.WriteLine("Invalid argument type. gw expected.");
						return 2007;
					}
				}
			}

			return 0;
		}

		static int EnableDhcp(string guid)
		{
			if (guid == null)
				throw new ArgumentNullException("guid");

			NetAdapterManager adapterManager = new NetAdapterManager();

			uint ret = adapterManager.EnableDHCP(guid);
			if (ret == 0)
				Console.WriteLine("DHCP enabled successfully");
			else
				Console.WriteLine("Enable DHCP failed, Error code: {0}", ret);

			// The WMI result is cast to int so Main can add its stage offset; 0 means success.
			return (int)ret;
		}

		static int SetIp(string guid, string[] ipList, string[] maskList)
		{
			if (guid == null)
				throw new ArgumentNullException("guid");

			if (ipList == null)
				throw new ArgumentNullException("ipList");

			if (maskList == null)
				throw new ArgumentNullException("maskList");

			NetAdapterManager adapterManager = new NetAdapterManager();

			uint ret = adapterManager.SetIP(guid, ipList, maskList);
			if (ret == 0)
				Console.WriteLine("SetIp successfully");
			else
				Console.WriteLine("SetIp failed, Error code: {0}", ret);

			return (int)ret;
		}

		static int SetGateway(string guid, string[] gatewayList)
		{
			if (guid == null)
				throw new ArgumentNullException("guid");

			if (gatewayList == null)
				throw new ArgumentNullException("gatewayList");

			NetAdapterManager adapterManager = new NetAdapterManager();
			
			uint ret = adapterManager.SetGateway(guid, gatewayList);
			if (ret == 0)
				Console.WriteLine("SetGateway successfully");
			else
				Console.WriteLine("SetGateway failed, Error code: {0}", ret);

			return (int)ret;
		}
	}
}
