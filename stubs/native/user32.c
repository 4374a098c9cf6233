/*
 * Stand-in for the user32 functions the parts call that Mono lacks (Mono maps user32.dll to
 * libMonoSupportW, which has none of these). Enterprise.dll.config maps user32.dll here.
 * - Caret: Mono draws its own caret; these keep the one caret's owner and position.
 * - MessageBox: there is no Windows dialog here; the text goes to stderr and the box counts as
 *   answered with its first button (IDOK).
 * - Menus: popup menus are kept in memory (items with text, id and flags); TrackPopupMenuEx cannot
 *   show a native menu here and returns 0 (nothing chosen).
 * - SetLastError: sets the error that Marshal.GetLastWin32Error reads next.
 * - Icons (shell32 ExtractIconEx, user32 DestroyIcon): there are no Windows icon handles here, so no icon
 *   is extracted (0) and the caller keeps its default icon.
 * - keybd_event: there is no system input queue to synthesize a key into; the call is accepted and
 *   no key reaches any window. VkKeyScanW maps a typed character to its key on a US layout.
 * - SendMessage: EM_FORMATRANGE lays the whole range out on one page (returns its end); the rich-edit
 *   layout and drawing engine is Windows' own, so nothing is drawn. Other messages return 0.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int BOOL;

static void *caret_owner;
static int caret_x, caret_y, caret_shown;

BOOL CreateCaret(void *hwnd, void *bitmap, int w, int h) { caret_owner = hwnd; caret_shown = 0; return 1; }
BOOL SetCaretPos(int x, int y) { if (!caret_owner) return 0; caret_x = x; caret_y = y; return 1; }
BOOL ShowCaret(void *hwnd) { if (!caret_owner || (hwnd && hwnd != caret_owner)) return 0; caret_shown = 1; return 1; }
BOOL DestroyCaret(void) { if (!caret_owner) return 0; caret_owner = NULL; caret_shown = 0; return 1; }

unsigned MessageBox(void *hwnd, const char *text, const char *caption, int type)
{
	fprintf(stderr, "[%s] %s\n", caption ? caption : "", text ? text : "");
	fflush(stderr);
	return 1;
}

#define MF_BYPOSITION 0x400
#define MF_SEPARATOR 0x800

typedef struct { char *text; uintptr_t id; unsigned flags; } item;
typedef struct { int count; item items[64]; } menu;

void *CreatePopupMenu(void) { return calloc(1, sizeof(menu)); }

static int find(menu *m, unsigned pos, unsigned flags)
{
	int i;
	if (flags & MF_BYPOSITION) return pos < (unsigned)m->count ? (int)pos : -1;
	for (i = 0; i < m->count; i++) if (m->items[i].id == pos) return i;
	return -1;
}

BOOL InsertMenuA(menu *m, unsigned pos, unsigned flags, uintptr_t id, const char *text)
{
	int i = (flags & MF_BYPOSITION) && pos < (unsigned)m->count ? (int)pos : m->count;
	if (m->count == 64) return 0;
	memmove(&m->items[i + 1], &m->items[i], (m->count - i) * sizeof(item));
	m->items[i].text = text ? strdup(text) : NULL;
	m->items[i].id = id;
	m->items[i].flags = flags & MF_SEPARATOR;
	m->count++;
	return 1;
}

int GetMenuItemCount(menu *m) { return m ? m->count : -1; }

unsigned GetMenuState(menu *m, unsigned id, unsigned flags)
{
	int i = find(m, id, flags);
	return i < 0 ? 0xFFFFFFFFu : m->items[i].flags;
}

int GetMenuStringA(menu *m, unsigned id, char *buf, int max, unsigned flags)
{
	int i = find(m, id, flags);
	const char *t = i < 0 || !m->items[i].text ? "" : m->items[i].text;
	if (i < 0) return 0;
	if (buf && max > 0) { strncpy(buf, t, max - 1); buf[max - 1] = 0; return (int)strlen(buf); }
	return (int)strlen(t);
}

BOOL DeleteMenu(menu *m, unsigned id, unsigned flags)
{
	int i = find(m, id, flags);
	if (i < 0) return 0;
	free(m->items[i].text);
	memmove(&m->items[i], &m->items[i + 1], (m->count - i - 1) * sizeof(item));
	m->count--;
	return 1;
}

BOOL DestroyMenu(menu *m) { int i; if (!m) return 0; for (i = 0; i < m->count; i++) free(m->items[i].text); free(m); return 1; }

unsigned TrackPopupMenuEx(menu *m, unsigned flags, int x, int y, void *hwnd, void *params) { return 0; }

#define EM_FORMATRANGE (0x400 + 57)

typedef struct { int left, top, right, bottom; } rect;
typedef struct { void *hdc, *hdcTarget; rect rc, rcPage; struct { int cpMin, cpMax; } chrg; } formatrange;

intptr_t SendMessage(void *hwnd, int msg, intptr_t wp, intptr_t lp)
{
	if (msg == EM_FORMATRANGE && lp) return ((formatrange *)lp)->chrg.cpMax;
	return 0;
}

/* kernel32 SetLastError: Mono reads errno after a call marked SetLastError, so this sets the last error. */
void SetLastError(unsigned code) { errno = (int)code; }
unsigned ExtractIconEx(const char *file, int index, void **large, void **small, unsigned n) { return 0; }
BOOL DestroyIcon(void *icon) { return icon != NULL; }
void keybd_event(unsigned char vk, unsigned char scan, unsigned flags, uintptr_t extra) { }

/* The virtual key of a typed character on a US layout, with the shift state (0x100) in the high byte; -1 if none. */
short VkKeyScanW(unsigned short ch)
{
	static const char punct[] = ";=,-./`", punctVk[] = { 0xBA, 0xBB, 0xBC, 0xBD, 0xBE, 0xBF, 0xC0 };
	const char *p;
	if (ch >= 'a' && ch <= 'z') return (short)(ch - 'a' + 'A');
	if (ch >= 'A' && ch <= 'Z') return (short)(0x100 | ch);
	if ((ch >= '0' && ch <= '9') || ch == ' ') return (short)ch;
	if (ch && ch < 0x80 && (p = strchr(punct, (char)ch)) != NULL) return (short)(unsigned char)punctVk[p - punct];
	return -1;
}
