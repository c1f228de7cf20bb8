using System;
using System.Runtime.InteropServices;

namespace ElveZo.Views
{
	/// <summary>P/Invoke-Deklarationen für Windows-APIs</summary>
	internal static class NativeMethods
	{
		/// <summary>Löscht ein GDI-Objekt (z.B. Bitmap, Brush) und gibt Speicher frei</summary>
		[DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool DeleteObject(nint hObject);
	}
}
