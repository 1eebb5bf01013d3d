/*
 * Starts the application by running FormMain's message loop until it closes.
 */
using System;
using System.Windows.Forms;

namespace DriverPackBuilder
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new FormMain());
		}
	}
}
