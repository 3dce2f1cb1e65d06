/*
 * Reads descriptive attributes and the version of the entry assembly, which is resolved once in
 * the static initializer. Each text property returns the first matching attribute's value, or
 * String.Empty when there is none. Version comes from the assembly name, so it reflects
 * AssemblyVersion. GetEntryAssembly returns null when no managed entry point exists, and every
 * property would then throw.
 */
using System;
using System.Reflection;

namespace DisplayEditor.Diagnostics
{
	public static class AssemblyInformation
	{
		/// <summary>
		/// Captured once and shared by all properties, so they always describe the same assembly.
		/// </summary>
		private static Assembly _asm = Assembly.GetEntryAssembly();

		/// <summary>AssemblyTitle属性を取得する</summary>
		public static string Title
		{
			get
			{
				// Passing true also searches inherited attributes; only the first match is used.
				object[] atts =	_asm.GetCustomAttributes(
					typeof(AssemblyTitleAttribute), true);

				if ( atts.Length > 0 )
					return ((AssemblyTitleAttribute)atts[0]).Title;
				else
					return String.Empty;
			}
		}

		/// <summary>AssemblyDescription属性を取得する</summary>
		public static string Description
		{
			get
			{
				object[] atts = _asm.GetCustomAttributes(
					typeof(AssemblyDescriptionAttribute), true);

				if ( atts.Length > 0 ) 
					return ((AssemblyDescriptionAttribute)atts[0]).Description;
				else
					return String.Empty;
			}
		}

		/// <summary>AssemblyConfiguration属性を取得する</summary>
		public static string Configuration
		{
			get
			{
				object[] atts = _asm.GetCustomAttributes(
					typeof(AssemblyConfigurationAttribute), true);

				if ( atts.Length > 0 )
					return ((AssemblyConfigurationAttribute)atts[0]).Configuration;
				else
					return String.Empty;
			}
		}

		/// <summary>AssemblyCompany属性を取得する</summary>
		public static string Company
		{
			get
			{
				object[] atts = _asm.GetCustomAttributes(
					typeof(AssemblyCompanyAttribute), true);

				if ( atts.Length > 0 )
					return ((AssemblyCompanyAttribute)atts[0]).Company;
				else
					return String.Empty;
			}
		}

		/// <summary>AssemblyProduct属性を取得する</summary>
		public static string Product
		{
			get
			{
				object[] atts = _asm.GetCustomAttributes(
					typeof(AssemblyProductAttribute), true);

				if ( atts.Length > 0 )
					return ((AssemblyProductAttribute)atts[0]).Product;
				else
					return String.Empty;
			}
		}

		/// <summary>AssemblyCopyright属性を取得する</summary>
		public static string Copyright
		{
			get
			{
				object[] atts = _asm.GetCustomAttributes(
					typeof(AssemblyCopyrightAttribute), true);

				if ( atts.Length > 0 )
					return ((AssemblyCopyrightAttribute)atts[0]).Copyright;
				else
					return String.Empty;
			}
		}

		/// <summary>AssemblyTrademark属性を取得する</summary>
		public static string Trademark
		{
			get
			{
				object[] atts = _asm.GetCustomAttributes(
					typeof(AssemblyTrademarkAttribute), true);

				if ( atts.Length > 0 )
					return ((AssemblyTrademarkAttribute)atts[0]).Trademark;
				else
					return String.Empty;
			}
		}

		/// <summary>バージョンを取得する</summary>
		public static string Version
		{
			get
			{
				// Formatted as four dot-separated components of the assembly name's Version.
				return _asm.GetName().Version.ToString();
			}
		}
	}
}
