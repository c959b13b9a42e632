/*
 * Asks IconReader for a file icon and an open-folder icon at both sizes and checks the pixel size
 * of each: 16 by 16 for Small and 32 by 32 for Large.
 */
using System.Drawing;
using Xunit;

namespace Etier.IconHelper.Tests
{
    /// <summary>
    /// Each icon has the size that its flag asks the shell for.
    /// </summary>
    public class IconReaderTests
    {
        [Theory]
        [InlineData(IconReader.IconSize.Small, 16)]
        [InlineData(IconReader.IconSize.Large, 32)]
        public void FileIconHasTheSizeAskedFor(IconReader.IconSize size, int side)
        {
            // The using block disposes each Icon once its size has been checked.
            using (Icon icon = IconReader.GetFileIcon("readme.txt", size, true))
                Assert.Equal(new Size(side, side), icon.Size);
        }

        [Theory]
        [InlineData(IconReader.IconSize.Small, 16)]
        [InlineData(IconReader.IconSize.Large, 32)]
        public void FolderIconHasTheSizeAskedFor(IconReader.IconSize size, int side)
        {
            using (Icon icon = IconReader.GetFolderIcon(size, IconReader.FolderType.Open))
                Assert.Equal(new Size(side, side), icon.Size);
        }
    }
}
