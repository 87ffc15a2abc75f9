/*
 * Stand-in for the phone's OS API (coredll.dll, aygshell.dll and wagif_ta.dll of Windows Mobile),
 * with only the functions TitaniumAlloy calls. Mono maps those libraries here through <dllmap> in
 * TitaniumAlloy.exe.config. Strings arrive as UTF-8 (the default ANSI marshalling under Mono).
 * The device's storage is the folder /windows links to; what the phone would do with the system
 * (schedule a program, reboot, reload the home screen) is recorded in /windows/Logs/os.log.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

#define OS_LOG "/windows/Logs/os.log"

typedef struct { short wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds; } SYSTEMTIME;
typedef struct { unsigned int low, high; } FILETIME;
typedef struct { int left, top, right, bottom; } RECT;
typedef struct { unsigned int data1; unsigned short data2, data3; unsigned char data4[8]; } GUID;

static void os_log(const char *line)
{
    FILE *f;
    mkdir("/windows/Logs", 0755);
    f = fopen(OS_LOG, "a");
    if (f) { fprintf(f, "%s\n", line); fclose(f); }
}

/* CSIDL_WINDOWS and CSIDL_PROGRAMS, spelt as this machine opens them */
int SHGetSpecialFolderPath(void *hwnd, char *path, int folder, int create)
{
    if (folder == 0x24) strcpy(path, "/windows");
    else if (folder == 0x02) strcpy(path, "/windows/Start Menu/Programs");
    else return 0;
    return 1;
}

/* LOGPIXELSY is the screen's DPI: 96 unless TA_DPI sets it */
int GetDeviceCaps(void *hdc, int index)
{
    const char *dpi = getenv("TA_DPI");
    if (index == 90) return dpi ? atoi(dpi) : 96;
    return 0;
}

/* 100-ns intervals since 1601-01-01 to calendar time (UTC) */
int FileTimeToSystemTime(FILETIME *ft, SYSTEMTIME *st)
{
    unsigned long long t = ((unsigned long long)ft->high << 32) | ft->low;
    time_t secs = (time_t)(t / 10000000ULL - 11644473600ULL);
    struct tm tm;
    if (!gmtime_r(&secs, &tm)) return 0;
    st->wYear = tm.tm_year + 1900; st->wMonth = tm.tm_mon + 1; st->wDayOfWeek = tm.tm_wday;
    st->wDay = tm.tm_mday; st->wHour = tm.tm_hour; st->wMinute = tm.tm_min; st->wSecond = tm.tm_sec;
    st->wMilliseconds = (short)(t / 10000ULL % 1000);
    return 1;
}

int CeRunAppAtTime(const char *app, SYSTEMTIME *st)
{
    char line[1200];
    snprintf(line, sizeof line, "CeRunAppAtTime %04d-%02d-%02d %02d:%02d:%02d %s", st->wYear, st->wMonth, st->wDay,
             st->wHour, st->wMinute, st->wSecond, app);
    os_log(line);
    return 1;
}

int ExitWindowsEx(int flags, int reserved)
{
    char line[64];
    snprintf(line, sizeof line, "ExitWindowsEx %d", flags);
    os_log(line);
    return 1;
}

int SHOnPluginDataChange(GUID *g)
{
    char line[96];
    snprintf(line, sizeof line, "SHOnPluginDataChange {%08X-%04X-%04X-%02X%02X-%02X%02X%02X%02X%02X%02X}", g->data1, g->data2,
             g->data3, g->data4[0], g->data4[1], g->data4[2], g->data4[3], g->data4[4], g->data4[5], g->data4[6], g->data4[7]);
    os_log(line);
    return 0;
}

/* The LANGID of the environment's language (LC_ALL, LC_MESSAGES or LANG, e.g. de_DE.UTF-8) */
static unsigned short langid(void)
{
    static const struct { const char *tag; unsigned short id; } ids[] = {
        {"en_US", 0x0409}, {"en_GB", 0x0809}, {"de", 0x0407}, {"fr", 0x040C}, {"it", 0x0410}, {"es", 0x0C0A},
        {"nl", 0x0413}, {"pt_BR", 0x0416}, {"pt", 0x0816}, {"ja", 0x0411}, {"zh_CN", 0x0804}, {"ru", 0x0419}, {"en", 0x0409}};
    const char *lang = getenv("LC_ALL");
    size_t i;
    if (!lang || !*lang) lang = getenv("LC_MESSAGES");
    if (!lang || !*lang) lang = getenv("LANG");
    if (!lang || !*lang || !strcmp(lang, "C") || !strncmp(lang, "C.", 2) || !strcmp(lang, "POSIX")) return 0x0409;
    for (i = 0; i < sizeof ids / sizeof ids[0]; i++)
        if (!strncmp(lang, ids[i].tag, strlen(ids[i].tag))) return ids[i].id;
    return 0x0409;
}
unsigned short GetUserDefaultUILanguage(void) { return langid(); }
unsigned short GetSystemDefaultUILanguage(void) { return langid(); }

/* DT_CALCRECT: word-wraps the text in the rectangle's width with fixed glyph metrics (8 x 16
   pixels) and moves the bottom to fit the lines; the right edge shrinks to the widest line. */
#define GLYPH_W 8
#define GLYPH_H 16
int DrawText(void *hdc, const char *text, int count, RECT *rc, int format)
{
    int width = rc->right - rc->left, perline = width / GLYPH_W, lines = 1, col = 0, widest = 0, i = 0, len;
    if (!(format & 0x400)) return GLYPH_H;
    len = (int)strlen(text);
    if (count >= 0 && count < len) len = count;
    if (perline < 1) perline = 1;
    while (i < len) {
        int word = 0;
        if (text[i] == '\n') { lines++; col = 0; i++; continue; }
        while (i + word < len && text[i + word] != ' ' && text[i + word] != '\n') word++;
        if (col > 0 && col + 1 + word > perline) { lines++; col = 0; }
        col += (col > 0 ? 1 : 0) + word;
        while (col > perline) { lines++; col -= perline; }
        if (col > widest) widest = col;
        i += word;
        while (i < len && text[i] == ' ') i++;
    }
    if (widest * GLYPH_W < width) rc->right = rc->left + widest * GLYPH_W;
    rc->bottom = rc->top + lines * GLYPH_H;
    return lines * GLYPH_H;
}

/* The phone's theme drawing (ordinals 2718 and 2719): no theme primitives exist here */
int DrawThemePrimitive(int tpt, void *hdc, RECT *rc) { return 0; }
int ThemePrimitiveExists(int tpt) { return 0; }

/* Window, scroll-bar and gesture calls: nothing on this machine acts on them */
void *SelectObject(void *hdc, void *obj) { return 0; }
int SetWindowLong(void *hwnd, int index, int value) { return 0; }
int GetWindowLong(void *hwnd, int index) { return 0; }
int SetScrollInfo(void *hwnd, int bar, void *info, int redraw) { return 0; }
int SetWindowAutoGesture(void *hwnd, void *info) { return 1; }
int GetAnimateMessageInfo(void *hwnd, void *wparam, void *lparam, void *info) { return 0; }
int InitTouchRouting(void *hwnd, void *msgwnd, unsigned int ownerdraw, unsigned int status) { return 1; }
int SHInitExtraControls(void) { return 1; }
void *CreateWindowEx(unsigned int ex, const char *cls, const char *name, unsigned int style, int x, int y, int w,
                     int h, void *parent, void *menu, void *inst, void *param) { return 0; }
