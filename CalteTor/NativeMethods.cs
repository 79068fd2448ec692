/*
 * Declares two Win32 calls: one gets the handle of this process's console window, and the other
 * shows or hides a window by its handle.
 */
using System;
using System.Runtime.InteropServices;

namespace CalteTor
{
	/// <summary>
	/// Win32 imports behind FullLog.ShowConsole.
	/// </summary>
	static class NativeMethods
	{
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("kernel32.dll")]
		internal static extern IntPtr GetConsoleWindow();
	}
}
