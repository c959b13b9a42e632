/*
 * Stand-in for the Windows shell: SHGetFileInfo of Shell32.dll and DestroyIcon of User32.dll, built
 * as libShell32.so and libUser32.so for Mono. Under Mono an HICON is a libgdiplus image, so every
 * icon is a blank one of the size the flags ask for: 16x16 with SHGFI_SMALLICON, else 32x32.
 */
#include <stdint.h>

typedef struct
{
	uint32_t GdiplusVersion;
	void *DebugEventCallback;
	int SuppressBackgroundThread;
	int SuppressExternalCodecs;
} GdiplusStartupInput;

int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
int GdipCreateHICONFromBitmap(void *bitmap, void **icon);
int GdipDisposeImage(void *image);

#define SHGFI_SMALLICON 0x1
#define PixelFormat32bppARGB 0x26200A

/* Only hIcon, the first field of SHFILEINFO, is filled in. */
uintptr_t SHGetFileInfo(const char *path, uint32_t attributes, void **info, uint32_t size, uint32_t flags)
{
	uintptr_t token;
	GdiplusStartupInput input = { 1, 0, 0, 0 };
	int side = (flags & SHGFI_SMALLICON) ? 16 : 32;
	void *bitmap = 0;

	/* The stand-in may be called before System.Drawing has started libgdiplus. */
	GdiplusStartup(&token, &input, 0);
	GdipCreateBitmapFromScan0(side, side, 0, PixelFormat32bppARGB, 0, &bitmap);
	GdipCreateHICONFromBitmap(bitmap, info);
	GdipDisposeImage(bitmap);
	return 1;
}

int DestroyIcon(void *icon)
{
	return GdipDisposeImage(icon) == 0;
}
