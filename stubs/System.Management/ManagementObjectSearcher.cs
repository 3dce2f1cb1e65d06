// Stand-in for the framework's System.Management (WMI), which Mono only has as NotImplementedException.
// It keeps the machine's objects in the plain text file named by the environment variable WMI_STATE,
// one object a line: Class|Prop=Value|Prop=Value, lists comma-separated. Get reads the file anew.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
	/// <summary>
	/// Runs WQL on the state file: SELECT * FROM class [WHERE cond [AND cond]...], where cond is
	/// Prop = 'v', Prop != 'v' or NOT Prop LIKE 'pattern'.
	/// </summary>
	public class ManagementObjectSearcher : Component
	{
		private static readonly Regex _select = new Regex( @"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(.*?))?\s*$" ,
													RegexOptions.IgnoreCase | RegexOptions.Singleline );
		private static readonly Regex _condition = new Regex( @"\G\s*(AND\s+)?(NOT\s+)?(\w+)\s*(!=|=|LIKE)\s*'((?:[^'\\]|\\.)*)'\s*" ,
													RegexOptions.IgnoreCase );

		private string _query;

		public ManagementObjectSearcher( string query )
		{
			_query = query;
		}

		public ManagementObjectCollection Get()
		{
			Match select = _select.Match( _query );
			if ( !select.Success )
				throw new ArgumentException( "Invalid query: " + _query );
			string className = select.Groups[1].Value;
			string where = select.Groups[2].Value;

			List<Match> conditions = new List<Match>();
			for ( Match m = _condition.Match( where ); m.Success && m.Length > 0; m = m.NextMatch() )
			{
				if ( m.Groups[1].Success == ( conditions.Count == 0 ) )
					break;
				conditions.Add( m );
			}
			if ( conditions.Sum( m => m.Length ) != where.Length )
				throw new ArgumentException( "Invalid query: " + _query );

			List<ManagementObject> found = new List<ManagementObject>();
			foreach ( string line in File.ReadAllLines( ManagementObject.StatePath ) )
			{
				ManagementObject obj = ManagementObject.Parse( line );
				if ( obj != null && String.Equals( obj.ClassName , className , StringComparison.OrdinalIgnoreCase )
					&& conditions.All( m => IsTrue( obj , m ) ) )
					found.Add( obj );
			}
			return new ManagementObjectCollection( found );
		}

		/// <summary>
		/// A property that the object lacks is NULL, and no condition on NULL is true.
		/// </summary>
		private static bool IsTrue( ManagementObject obj , Match condition )
		{
			object value = obj[condition.Groups[3].Value];
			if ( value == null )
				return false;
			string text = ManagementBaseObject.ToText( value );
			string operand = Regex.Replace( condition.Groups[5].Value , @"\\(.)" , "$1" );
			string op = condition.Groups[4].Value.ToUpperInvariant();
			bool result;
			if ( op == "LIKE" )
				result = Regex.IsMatch( text , "^" + Regex.Escape( operand ).Replace( "%" , ".*" ) + "$" ,
										RegexOptions.IgnoreCase | RegexOptions.Singleline );
			else
				result = String.Equals( text , operand , StringComparison.OrdinalIgnoreCase ) == ( op == "=" );
			return condition.Groups[2].Success ? !result : result;
		}
	}

	/// <summary>
	/// The objects that a query found.
	/// </summary>
	public class ManagementObjectCollection : IEnumerable, IDisposable
	{
		private List<ManagementObject> _objects;

		internal ManagementObjectCollection( List<ManagementObject> objects )
		{
			_objects = objects;
		}

		public IEnumerator GetEnumerator()
		{
			return _objects.GetEnumerator();
		}

		// Holds no handle: the objects are lines read from the file.
		public void Dispose()
		{
		}
	}
}
