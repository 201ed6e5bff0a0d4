/*
 * Small Windows helpers: the WINDOWPLACEMENT layout passed by reference to user32
 * GetWindowPlacement, an enum of IDE kinds and a wait cursor accessor.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	internal enum IdeKind
	{
		Unknown,
		Studio,
		Borland
	}

	internal class NativeMethods
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct WINDOWPLACEMENT
		{
			/// <summary>
			/// Windows requires this to hold the struct's size before the call; the flattened point
			/// and rectangle fields keep the native order.
			/// </summary>
			public int length;
			public int flags;
			public int showCmd;
			public int ptMinPosition_x;
			public int ptMinPosition_y;
			public int ptMaxPosition_x;
			public int ptMaxPosition_y;
			public int rcNormalPosition_left;
			public int rcNormalPosition_top;
			public int rcNormalPosition_right;
			public int rcNormalPosition_bottom;
		}
	}

	internal class UnsafeNativeMethods
	{
		[DllImport("user32.dll")]
		public static extern bool GetWindowPlacement(IntPtr hWnd, ref NativeMethods.WINDOWPLACEMENT placement);
	}

	internal class SqlCursors
	{
		public static Cursor WaitCursor
		{
			get { return Cursors.WaitCursor; }
		}
	}
}
