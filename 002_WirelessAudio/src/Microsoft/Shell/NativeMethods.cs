/*
 * Splits a command-line string into arguments by Windows rules, using shell32's
 * CommandLineToArgvW. Each returned string is copied into managed memory, and the single native
 * block is freed afterwards. Also declares the delegate shape for window-message handlers, whose
 * return value counts only when handled is set to true.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Interop;

namespace Microsoft.Shell
{
	/// <summary>
	/// Skips the runtime's permission stack walk on every call into the native functions declared
	/// below.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	internal static class NativeMethods
	{

		#region SHELL32 Methods
		[DllImport("shell32.dll", EntryPoint = "CommandLineToArgvW", CharSet = CharSet.Unicode, SetLastError = false)]
		static extern IntPtr _CommandLineToArgvW(
			[MarshalAs(UnmanagedType.LPWStr)] string cmdLine,
			out Int32 numArgs
		);

		[DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
		static extern IntPtr _LocalFree(
			IntPtr hMem
		);

		/// <summary>
		/// Computes the command line arguments for the specified command line string using Windows command-
		/// line parsing rules.
		/// </summary>
		/// <param name="cmdLine">The command line string.</param>
		/// <returns>Array of the command line arguments.</returns>
		public static string[] CommandLineToArgvW(string cmdLine)
		{
			IntPtr argv = IntPtr.Zero;
			try
			{
				Int32 numArgs = 0;
				// On success, argv points to one allocated block holding numArgs string pointers,
				// which is why a single LocalFree releases everything.
				argv = _CommandLineToArgvW(cmdLine, out numArgs);
				if (argv == IntPtr.Zero)
				{
					throw new Win32Exception();
				}

				var result = new string[numArgs];

				for (int i = 0; i < numArgs; ++i)
				{
					// Each entry is one pointer wide, so entry i is at i times the pointer size.
					// For example, the third argument in a 64-bit process is at offset 2 * 8 = 16.
					IntPtr currArg = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));
					result[i] = Marshal.PtrToStringUni(currArg);
				}

				return result;
			}
			finally
			{
				// Runs after the copy succeeds and also when marshalling throws, so the native
				// block is not kept after the method returns.
				_LocalFree(argv);
			}

		}
		#endregion SHELL32 Methods

		#region WM Message Handling
		/// <summary>
		/// A Message Handler returns this value to indicate whether or not it handled a message.
		/// </summary>
		/// <param name="uMsg">Message to be handled.</param>
		/// <param name="wParam">WParam value for message.</param>
		/// <param name="lParam">LParam value for message.</param>
		/// <param name="handled">Handled flag.</param>
		/// <returns>In general, this should never be a 'real' return value.  This value is ignored unless
		/// handled is set to 'true'.</returns>
		public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out bool handled);

		#endregion
	}
}
