using System;
using System.Windows.Forms;

namespace EbenezerClientEditor
{
	internal static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// Arguments go to the form, so a path given on start is loaded without showing the
			// dialog.
			Application.Run(new frmMain(args));
		}
	}
}
