using System;
using System.Windows;

namespace DisplayEditor.Diagnostics
{
	/// <summary>
	/// Shows an unhandled exception: the application's name, the message and the details.
	/// </summary>
	public partial class ErrorWindow : Window
	{
		public ErrorWindow( Exception exception )
		{
			if ( exception == null )
				throw new ArgumentNullException( "exception" );

			InitializeComponent();
			txtMessage.Text = exception.Message;
			txtDetails.Text = exception.ToString();
		}

		/// <summary>Name of the application, shown above the message</summary>
		public string AppName
		{
			get { return txtAppName.Text; }
			set
			{
				txtAppName.Text = value;
				Title = value;
			}
		}

		private void OK_Click( object sender , RoutedEventArgs e )
		{
			Close();
		}
	}
}
