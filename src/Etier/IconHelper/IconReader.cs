using System.Drawing;
using System.Runtime.InteropServices;
using Etier.IconHelper;

namespace Etier.IconHelper
{
    /// <summary>
    /// Wraps SHGetFileInfo. Each returned Icon is a managed clone the caller owns, and the native
    /// handle is destroyed before returning.
    /// </summary>
    public class IconReader
	{
      /// <summary>
      /// Options to specify the size of icons to return.
      /// </summary>
      public enum IconSize
      {
         /// <summary>
         /// Specify large icon - 32 pixels by 32 pixels.
         /// </summary>
         Large = 0,
         /// <summary>
         /// Specify small icon - 16 pixels by 16 pixels.
         /// </summary>
         Small = 1
      }

        /// <summary>
        /// Options to specify whether folder icon is in open or closed state.
        /// </summary>
        public enum FolderType
        {
            /// <summary>
            /// Only Open adds a flag, so Closed gives the shell's default folder icon.
            /// </summary>
            Open = 0,
            Closed = 1
        }

		/// <summary>
		/// Returns an icon for a given file - indicated by the name parameter.
		/// </summary>
		/// <param name="name">Pathname for file.</param>
		/// <param name="size">Large or small</param>
		/// <param name="linkOverlay">Whether to include the link icon</param>
		/// <returns>System.Drawing.Icon</returns>
		public static System.Drawing.Icon GetFileIcon(string name, IconSize size, bool linkOverlay)
		{			
			Shell32.SHFILEINFO shfi = new Shell32.SHFILEINFO();
         // With SHGFI_USEFILEATTRIBUTES the shell uses the passed attribute instead of the file,
         // so name need not exist and the icon follows its extension.
         uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;

         // Flags are combined with +=, which equals OR only because each distinct bit is added
         // once.
         if (true == linkOverlay)
            flags += Shell32.SHGFI_LINKOVERLAY;

         /// Check the size specified for return.
         if (IconSize.Small == size)
         {
            flags += Shell32.SHGFI_SMALLICON;
         }
         else
            flags += Shell32.SHGFI_LARGEICON;

         Shell32.SHGetFileInfo(name,
                Shell32.FILE_ATTRIBUTE_NORMAL,
                ref  shfi,
                (uint) System.Runtime.InteropServices.Marshal.SizeOf(shfi),
                flags);

         // Copy (clone) the returned icon to a new object, thus allowing us to clean-up properly
         Icon icon = (System.Drawing.Icon) System.Drawing.Icon.FromHandle(shfi.hIcon).Clone();
         User32.DestroyIcon(shfi.hIcon);     // Cleanup
			return icon;
		}

      /// <summary>
      /// Used to access system folder icons.
      /// </summary>
      /// <param name="size">Specify large or small icons.</param>
      /// <param name="folderType">Specify open or closed FolderType.</param>
      /// <returns>System.Drawing.Icon</returns>
      public static System.Drawing.Icon GetFolderIcon(IconSize size, FolderType folderType)
      {
         uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;

         if (FolderType.Open == folderType)
         {
            flags += Shell32.SHGFI_OPENICON;
         }

         if (IconSize.Small == size)
         {
            flags += Shell32.SHGFI_SMALLICON;
         }
         else
            flags += Shell32.SHGFI_LARGEICON;

         // Get the folder icon
         Shell32.SHFILEINFO shfi = new Shell32.SHFILEINFO();
         // A null path with the directory attribute gives the generic folder icon.
         Shell32.SHGetFileInfo(null,
             Shell32.FILE_ATTRIBUTE_DIRECTORY,
             ref shfi,
             (uint)System.Runtime.InteropServices.Marshal.SizeOf(shfi),
               flags);
			
			// Now clone the icon, so that it can be successfully stored in an ImageList
         Icon icon = (Icon) Icon.FromHandle(shfi.hIcon).Clone();
         User32.DestroyIcon(shfi.hIcon);		// Cleanup
			return icon;
		}
	}
}
