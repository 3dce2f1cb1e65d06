/*
 * Recognizes command-line switches by prefix and pulls out their values: a string after /id, and
 * comma-separated IPv4 lists after /ip, /mask and /gw. Prefix tests fail on leading spaces, so
 * arguments are trimmed first with NormalizeArgs. Each one is then classified with GetArgType and
 * passed to the matching Parse method, which checks the prefix again and returns false for a wrong
 * prefix, an empty value or a malformed address.
 */
using System;
using System.Management;

namespace DhcpEnabler
{
	public enum ArgType
	{
		notDef = 0,
		id,
		ip,
		mask,
		gateway
	}

	public class ArgParser
	{
		public const string ID_ARG = "/id";
		public const string IP_ARG = "/ip";
		public const string MASK_ARG = "/mask";
		public const string GATEWAY_ARG = "/gw";

		/// <summary>
		/// Trims the caller's array in place; a null element throws NullReferenceException.
		/// </summary>
		public void NormalizeArgs(string[] args)
		{
			if (args == null)
				throw new ArgumentNullException("args");

			for (int i = 0; i < args.Length; i++)
				args[i] = args[i].Trim();
		}

		public ArgType GetArgType(string arg)
		{
			if (arg == null)
				throw new ArgumentNullException("arg");

			// IndexOf equal to 0 acts as a prefix test, so "/idABC" is classed as id.
			if (arg.IndexOf(ID_ARG) == 0)
				return ArgType.id;
			if (arg.IndexOf(IP_ARG) == 0)
				return ArgType.ip;
			if (arg.IndexOf(MASK_ARG) == 0)
				return ArgType.mask;
			if (arg.IndexOf(GATEWAY_ARG) == 0)
				return ArgType.gateway;

			return ArgType.notDef;
		}

		public bool ParseGuid(string arg, out string guid)
		{
			if (arg == null)
				throw new ArgumentNullException("arg");

			guid = "";

			if (arg.IndexOf(ID_ARG) != 0)
				return false;

			// A bare switch such as "/id" has no value, so this returns false and guid stays
			// empty.
			if (arg.Length <= ID_ARG.Length)
				return false;

			guid = arg.Substring(ID_ARG.Length, arg.Length - ID_ARG.Length);

			return true;
		}

		public bool ParseIp(string arg, out string[] ipList)
		{
			if (arg == null)
				throw new ArgumentNullException("arg");

			ipList = null;

			if (arg.IndexOf(IP_ARG) != 0)
				return false;

			if (arg.Length <= IP_ARG.Length)
				return false;

			arg = arg.Substring(IP_ARG.Length, arg.Length - IP_ARG.Length);

			return ParseIpList(arg, out ipList);
		}

		public bool ParseMask(string arg, out string[] maskList)
		{
			if (arg == null)
				throw new ArgumentNullException("arg");

			maskList = null;

			if (arg.IndexOf(MASK_ARG) != 0)
				return false;

			if (arg.Length <= MASK_ARG.Length)
				return false;

			arg = arg.Substring(MASK_ARG.Length, arg.Length - MASK_ARG.Length);

			return ParseIpList(arg, out maskList);
		}

		public bool ParseGateway(string arg, out string[] gatewayList)
		{
			if (arg == null)
				throw new ArgumentNullException("arg");

			gatewayList = null;

			if (arg.IndexOf(GATEWAY_ARG) != 0)
				return false;

			if (arg.Length <= GATEWAY_ARG.Length)
				return false;

			arg = arg.Substring(GATEWAY_ARG.Length, arg.Length - GATEWAY_ARG.Length);

			return ParseIpList(arg, out gatewayList);
		}

		private bool ParseIpList(string arg, out string[] ipList)
		{
			ipList = arg.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);

			for (int i = 0; i < ipList.Length; i++)
			{
				ipList[i] = ipList[i].Trim();
				// Stops at the first bad address, leaving ipList partly trimmed.
				if (!ParseIPv4(ipList[i]))
					return false;
			}

			return true;
		}

		private bool ParseIPv4(string ip)
		{
			if (ip == null)
				throw new ArgumentNullException("ip");

			string[] strRes = ip.Split(new char[] { '.' });
			// "1.2.3" fails here because it has three parts.
			if (strRes.Length != 4)
				return false;

			byte resByte;
			for (int i = 0; i < strRes.Length; i++)
			{
				if (!Byte.TryParse(strRes[i], out resByte))
					return false;
			}

			return true;
		}
	}
}
