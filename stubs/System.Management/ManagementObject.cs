// Stand-in for the framework's System.Management (WMI) objects: a line of the WMI_STATE file, typed as
// WMI types its properties. Win32_NetworkAdapterConfiguration's methods write the line back.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace System.Management
{
	/// <summary>
	/// Named properties, typed as WMI types them.
	/// </summary>
	public class ManagementBaseObject : Component
	{
		private OrderedDictionary _properties = new OrderedDictionary( StringComparer.OrdinalIgnoreCase );

		public object this[string propertyName]
		{
			// A missing property gives null in this stub, while the real class throws a
			// ManagementException, and the setter below takes any name.
			get { return _properties[propertyName]; }
			set { _properties[propertyName] = value; }
		}

		internal string PropertiesText()
		{
			return String.Concat( _properties.Keys.Cast<string>().Select( name => "|" + name + "=" + ToText( _properties[name] ) ) );
		}

		internal static string ToText( object value )
		{
			string[] list = value as string[];
			return list != null ? String.Join( "," , list ) : Convert.ToString( value );
		}

		internal static object FromText( string name , string text )
		{
			switch ( name )
			{
				case "NetConnectionStatus":
					return UInt16.Parse( text );
				case "NetEnabled":
				case "DHCPEnabled":
					return Boolean.Parse( text );
				case "IPAddress":
				case "IPSubnet":
				case "DefaultIPGateway":
					return text.Split( new char[] { ',' } , StringSplitOptions.RemoveEmptyEntries );
				default:
					return text;
			}
		}
	}

	/// <summary>
	/// One object of the state file.
	/// </summary>
	public class ManagementObject : ManagementBaseObject
	{
		private string _line;

		internal static string StatePath
		{
			get { return Environment.GetEnvironmentVariable( "WMI_STATE" ); }
		}

		internal string ClassName { get; private set; }

		internal static ManagementObject Parse( string line )
		{
			string[] parts = line.Split( '|' );
			if ( parts[0].Trim().Length == 0 )
				return null;
			ManagementObject obj = new ManagementObject() { ClassName = parts[0] , _line = line };
			foreach ( string part in parts.Skip( 1 ) )
			{
				int eq = part.IndexOf( '=' );
				string name = part.Substring( 0 , eq );
				obj[name] = FromText( name , part.Substring( eq + 1 ) );
			}
			return obj;
		}

		public ManagementBaseObject GetMethodParameters( string methodName )
		{
			// Ignores methodName and gives an empty property bag, unlike WMI, which returns the
			// method's in-parameters and rejects an unknown method.
			return new ManagementBaseObject();
		}

		public ManagementBaseObject InvokeMethod( string methodName , ManagementBaseObject inParameters , InvokeMethodOptions options )
		{
			switch ( methodName )
			{
				case "EnableDHCP":
					this["DHCPEnabled"] = true;
					break;
				case "EnableStatic":
					this["IPAddress"] = inParameters["IPAddress"];
					this["IPSubnet"] = inParameters["SubnetMask"];
					this["DHCPEnabled"] = false;
					break;
				case "SetGateways":
					this["DefaultIPGateway"] = inParameters["DefaultIPGateway"];
					break;
				default:
					// The real class reports an unknown method with a ManagementException, not an
					// ArgumentException.
					throw new ArgumentException( "Unknown method: " + methodName );
			}

			string[] lines = File.ReadAllLines( StatePath );
			int index = Array.IndexOf( lines , _line );
			if ( index < 0 )
				throw new InvalidOperationException( "The object is no longer in " + StatePath );
			_line = ClassName + PropertiesText();
			lines[index] = _line;
			File.WriteAllLines( StatePath , lines );

			ManagementBaseObject outParameters = new ManagementBaseObject();
			outParameters["returnValue"] = 0u;
			return outParameters;
		}
	}

	/// <summary>
	/// Options of a method call; none is used here.
	/// </summary>
	public class InvokeMethodOptions
	{
	}
}
