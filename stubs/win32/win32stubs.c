/*
 * Stand-in for the Windows API (user32, gdi32, uxtheme, shell32, shlwapi, comctl32, kernel32)
 * off Windows. The program and SeldaZa P/Invoke these entry points; under Mono the <dllmap>s of
 * ImageViewer.exe.config and SeldaZa.dll.config send them to this library, built by
 * 002_ImageViewer/ImageViewer.csproj with gcc. Mono's windows and menus are no Win32 objects, so
 * a call that only decorates (theme, redraw, menu colours, icons, tooltip placement) does nothing
 * and reports failure or 0. SHFileOperationW deletes for real: with FOF_ALLOWUNDO it moves the
 * files to the desktop trash (freedesktop.org Trash: $XDG_DATA_HOME/Trash, default
 * ~/.local/share/Trash), else it removes them.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define E_NOTIMPL ((int32_t)0x80004001)

/* A call with no effect here: arguments are ignored (x86-64 and arm64 callers clean up). */
#define NO_EFFECT(name) intptr_t name(void) { return 0; }
#define NOT_IMPLEMENTED(name) int32_t name(void) { return E_NOTIMPL; }

/* user32: messages, windows, menus, scroll bars, device contexts, icons */
NO_EFFECT(SendMessage)            /* returns 0 (no result for any message) */
NO_EFFECT(SendMessageItemCount)
NO_EFFECT(GetWindowLong)
NO_EFFECT(FindWindowEx)           /* no such window */
NO_EFFECT(WindowFromPoint)
NO_EFFECT(GetClientRect)          /* FALSE */
NO_EFFECT(GetWindowRect)          /* FALSE */
NO_EFFECT(GetMenuItemRect)        /* FALSE: no tooltip placement */
NO_EFFECT(SetMenuInfo)            /* FALSE: menu keeps its colours */
NO_EFFECT(GetSystemMenu)
NO_EFFECT(EnableMenuItem)
NO_EFFECT(TrackPopupMenuEx)
NO_EFFECT(GetScrollInfo)          /* FALSE */
NO_EFFECT(SetScrollInfo)
NO_EFFECT(GetScrollPos)
NO_EFFECT(RedrawWindow)
NO_EFFECT(GetDC)
NO_EFFECT(GetWindowDC)
NO_EFFECT(ReleaseDC)
NO_EFFECT(LoadImage)
NO_EFFECT(PrivateExtractIcons)    /* no icon extracted */
NO_EFFECT(DestroyIcon)
int MessageBeep(unsigned type) { return 1; }

/* gdi32 (Mono maps gdi32 to libgdiplus, which holds none of these) */
NO_EFFECT(CreateSolidBrush)       /* no brush */
NO_EFFECT(ExcludeClipRect)        /* ERROR (0) */
NO_EFFECT(GetDeviceCaps)          /* 0: callers fall back to 96 dpi */

/* uxtheme: visual styles and dark mode, exported by name and by ordinal */
NO_EFFECT(SetWindowTheme)
NOT_IMPLEMENTED(GetThemeMargins)
__attribute__((used)) static intptr_t uxtheme_ordinal(void) { return 0; }
__asm__(".globl \"#104\"\n.set \"#104\", uxtheme_ordinal\n"   /* RefreshImmersiveColorPolicyState */
	".globl \"#132\"\n.set \"#132\", uxtheme_ordinal\n"   /* ShouldAppsUseDarkMode: FALSE */
	".globl \"#133\"\n.set \"#133\", uxtheme_ordinal\n"   /* AllowDarkModeForWindow: FALSE */
	".globl \"#135\"\n.set \"#135\", uxtheme_ordinal\n"   /* AllowDarkModeForApp: FALSE */
	".globl \"#136\"\n.set \"#136\", uxtheme_ordinal\n"   /* FlushMenuThemes */
	".globl \"#137\"\n.set \"#137\", uxtheme_ordinal\n"); /* IsDarkModeAllowedForWindow: FALSE */

/* comctl32 */
NOT_IMPLEMENTED(LoadIconWithScaleDown)
NOT_IMPLEMENTED(TaskDialogIndirect)

/* shell32 and shlwapi: icons and Explorer */
NO_EFFECT(SHGetFileInfo)          /* 0: no file info */
NO_EFFECT(SHGetFileInfoW)
NO_EFFECT(ExtractIconEx)          /* 0 icons */
NO_EFFECT(ILCreateFromPath)       /* no item list */
NO_EFFECT(ILFree)
NOT_IMPLEMENTED(SHOpenFolderAndSelectItems)
NOT_IMPLEMENTED(SHLoadIndirectString)
NOT_IMPLEMENTED(AssocQueryStringW) /* no association: the length stays 0 */
int32_t SHGetFolderLocation(void *hwnd, int folder, void *token, uint32_t reserved, void **ppidl)
{
	*ppidl = NULL;
	return E_NOTIMPL;
}

/* kernel32 */
NO_EFFECT(CreateActCtx)           /* NULL handle */
NO_EFFECT(ActivateActCtx)         /* FALSE */
NO_EFFECT(DeactivateActCtx)
NO_EFFECT(OpenFileMapping)        /* no such mapping */
NO_EFFECT(GetVolumeInformation)   /* FALSE */
NO_EFFECT(SetErrorMode)           /* previous mode 0 */
NO_EFFECT(SetThreadErrorMode)     /* FALSE */

/* SYSTEM_INFO as GetNativeSystemInfo fills it. */
typedef struct {
	uint16_t wProcessorArchitecture, wReserved;
	uint32_t dwPageSize;
	void *lpMinimumApplicationAddress, *lpMaximumApplicationAddress;
	uintptr_t dwActiveProcessorMask;
	uint32_t dwNumberOfProcessors, dwProcessorType, dwAllocationGranularity;
	uint16_t wProcessorLevel, wProcessorRevision;
} SYSTEM_INFO;

void GetNativeSystemInfo(SYSTEM_INFO *si)
{
	memset(si, 0, sizeof *si);
#if defined(__x86_64__)
	si->wProcessorArchitecture = 9;   /* PROCESSOR_ARCHITECTURE_AMD64 */
#elif defined(__aarch64__)
	si->wProcessorArchitecture = 12;  /* PROCESSOR_ARCHITECTURE_ARM64 */
#endif
	si->dwPageSize = si->dwAllocationGranularity = (uint32_t)sysconf(_SC_PAGESIZE);
	si->dwNumberOfProcessors = (uint32_t)sysconf(_SC_NPROCESSORS_ONLN);
}

/* ---- SHFileOperationW ---- */

typedef struct {
	void *hwnd;
	uint32_t wFunc;
	const uint16_t *pFrom;            /* names, each ended by 0, the list by one more 0 */
	const uint16_t *pTo;
	uint16_t fFlags;
	int32_t fAnyOperationsAborted;
	void *hNameMappings;
	const uint16_t *lpszProgressTitle;
} SHFILEOPSTRUCTW;

#define FO_DELETE 3
#define FOF_ALLOWUNDO 0x40
#define DE_INVALIDFILES 0x7C          /* a source is missing */
#define DE_ACCESSDENIEDSRC 0x78
#define ERROR_CALL_NOT_IMPLEMENTED 120

/* UTF-16 to UTF-8; returns the end of the string read (its 0) or NULL when out does not fit. */
static const uint16_t *utf16_to_utf8(const uint16_t *s, char *out, size_t size)
{
	size_t n = 0;
	for (; *s; s++) {
		uint32_t c = *s;
		if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
		if (n + 5 > size)
			return NULL;
		if (c < 0x80) out[n++] = (char)c;
		else if (c < 0x800) { out[n++] = 0xC0 | c >> 6; out[n++] = 0x80 | (c & 0x3F); }
		else if (c < 0x10000) { out[n++] = 0xE0 | c >> 12; out[n++] = 0x80 | (c >> 6 & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
		else { out[n++] = 0xF0 | c >> 18; out[n++] = 0x80 | (c >> 12 & 0x3F); out[n++] = 0x80 | (c >> 6 & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
	}
	out[n] = 0;
	return s;
}

static int mkdirs(char *path)
{
	for (char *p = path + 1; *p; p++)
		if (*p == '/') {
			*p = 0;
			int r = mkdir(path, 0700);
			*p = '/';
			if (r != 0 && errno != EEXIST)
				return -1;
		}
	return mkdir(path, 0700) != 0 && errno != EEXIST ? -1 : 0;
}

/* Copies a regular file (the trash is on another file system), then removes the source. */
static int copy_and_unlink(const char *from, const char *to)
{
	char buf[65536];
	ssize_t r = 0;
	int in = open(from, O_RDONLY), out = in < 0 ? -1 : open(to, O_WRONLY | O_CREAT | O_EXCL, 0600);
	if (out >= 0)
		while ((r = read(in, buf, sizeof buf)) > 0 && write(out, buf, (size_t)r) == r)
			;
	if (in >= 0) close(in);
	if (out < 0 || close(out) != 0 || r != 0) {
		if (out >= 0) unlink(to);
		return -1;
	}
	return unlink(from);
}

/* Moves one file or folder to the trash, with its .trashinfo (original path, deletion date). */
static int move_to_trash(const char *path)
{
	char abs[PATH_MAX], trash[PATH_MAX], info[PATH_MAX + 64], dest[PATH_MAX + 64], url[3 * PATH_MAX];
	const char *home = getenv("HOME"), *data = getenv("XDG_DATA_HOME");
	struct stat st;
	if (lstat(path, &st) != 0 || !realpath(path, abs))
		return DE_INVALIDFILES;
	if (data && *data)
		snprintf(trash, sizeof trash, "%s/Trash", data);
	else
		snprintf(trash, sizeof trash, "%s/.local/share/Trash", home ? home : "");
	snprintf(info, sizeof info, "%s/info", trash);
	snprintf(dest, sizeof dest, "%s/files", trash);
	if (mkdirs(info) != 0 || mkdirs(dest) != 0)
		return DE_ACCESSDENIEDSRC;

	/* Path= is the absolute path, %-escaped as a URL path. */
	char *u = url;
	for (const unsigned char *p = (const unsigned char *)abs; *p; p++)
		if ((*p >= 'a' && *p <= 'z') || (*p >= 'A' && *p <= 'Z') || (*p >= '0' && *p <= '9') || strchr("/-_.~", *p))
			*u++ = (char)*p;
		else
			u += sprintf(u, "%%%02X", *p);
	*u = 0;
	char stamp[32];
	time_t now = time(NULL);
	strftime(stamp, sizeof stamp, "%Y-%m-%dT%H:%M:%S", localtime(&now));

	/* The name is reserved by creating its .trashinfo exclusively: "name", "name.2", ... */
	const char *base = strrchr(abs, '/') + 1;
	for (int n = 1; n < 10000; n++) {
		char name[NAME_MAX + 16], infofile[2 * PATH_MAX], destfile[2 * PATH_MAX];
		if (n == 1) snprintf(name, sizeof name, "%s", base);
		else snprintf(name, sizeof name, "%s.%d", base, n);
		snprintf(infofile, sizeof infofile, "%s/%s.trashinfo", info, name);
		snprintf(destfile, sizeof destfile, "%s/%s", dest, name);
		int fd = open(infofile, O_WRONLY | O_CREAT | O_EXCL, 0600);
		if (fd < 0) {
			if (errno == EEXIST) continue;
			return DE_ACCESSDENIEDSRC;
		}
		if (access(destfile, F_OK) == 0) { close(fd); unlink(infofile); continue; }
		dprintf(fd, "[Trash Info]\nPath=%s\nDeletionDate=%s\n", url, stamp);
		close(fd);
		if (rename(abs, destfile) == 0
			|| (errno == EXDEV && S_ISREG(st.st_mode) && copy_and_unlink(abs, destfile) == 0))
			return 0;
		unlink(infofile);
		return DE_ACCESSDENIEDSRC;
	}
	return DE_ACCESSDENIEDSRC;
}

/* Only FO_DELETE is done: the program deletes (to the trash) and never copies or moves this way. */
int32_t SHFileOperationW(SHFILEOPSTRUCTW *op)
{
	char path[PATH_MAX];
	int32_t result = 0;
	op->fAnyOperationsAborted = 0;
	if (op->wFunc != FO_DELETE)
		return ERROR_CALL_NOT_IMPLEMENTED;
	for (const uint16_t *s = op->pFrom; s && *s && result == 0; s++) {
		if (!(s = utf16_to_utf8(s, path, sizeof path)))
			return DE_INVALIDFILES;
		if (op->fFlags & FOF_ALLOWUNDO)
			result = move_to_trash(path);
		else if (remove(path) != 0)
			result = errno == ENOENT ? DE_INVALIDFILES : DE_ACCESSDENIEDSRC;
	}
	return result;
}
