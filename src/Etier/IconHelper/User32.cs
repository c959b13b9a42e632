using System;
using System.Runtime.InteropServices;

namespace Etier.IconHelper
{
	/// <summary>
	///     User32.dll interface class
	/// </summary>
	public class User32
	{
		/// <summary>
		/// Every icon handle filled in by SHGetFileInfo with SHGFI_ICON must pass through here
		/// exactly once.
		/// </summary>
		[DllImport("User32.dll")]
		public static extern int DestroyIcon(IntPtr hIcon);		// icon to destroy

	}
}
