/*
 * Stand-in for the Windows print spooler (winspool.drv) on Linux under Mono. It exports the
 * functions that RawPrinter imports and, instead of sending a document to a printer, writes its
 * bytes unchanged to a file in the folder named by WINSPOOL_STUB_DIR (default: $TMPDIR/winspool,
 * or /tmp/winspool). Each document gets its own file, "<printer>.<document>.<n>.prn", where <n>
 * is the first free number from 0001; characters other than ASCII letters, digits, '-' and '.'
 * become '_'. A printer opens only if CUPS knows a queue of that name (the list Mono shows as
 * installed printers). Failures set errno to the Windows error code, which Mono returns from
 * Marshal.GetLastWin32Error. Built and installed as libwinspool.drv.so by setup.sh.
 */
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_WRITE_FAULT 29
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INVALID_LEVEL 124
#define ERROR_INVALID_PRINTER_NAME 1801
#define ERROR_SPL_NO_STARTDOC 3003

typedef int BOOL;
typedef uint16_t WCHAR;

/* DOC_INFO_1W: three UTF-16 string pointers, as laid out by RawPrinter's DOCINFO. */
typedef struct
{
    const WCHAR *pDocName;
    const WCHAR *pOutputFile;
    const WCHAR *pDataType;
} DOC_INFO_1W;

typedef struct
{
    char nombre[256];      /* printer name, made safe for a file name */
    char documento[256];   /* current document name, made safe */
    char temporal[4096];   /* file being written, renamed when the document ends */
    int fd;                /* -1 outside a document */
} Impresora;

static void fallo(int codigo)
{
    errno = codigo;
}

/* Converts a UTF-16 string to UTF-8 (unpaired surrogates become '?'). */
static char *utf8(const WCHAR *s)
{
    size_t n = 0;
    while (s[n]) n++;
    char *r = malloc(n * 3 + 1), *p = r;
    if (!r) return NULL;
    for (size_t i = 0; i < n; i++)
    {
        uint32_t c = s[i];
        if (c >= 0xD800 && c <= 0xDBFF && s[i + 1] >= 0xDC00 && s[i + 1] <= 0xDFFF)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        else if (c >= 0xD800 && c <= 0xDFFF)
            c = '?';
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = (char)(0xC0 | c >> 6); *p++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { *p++ = (char)(0xE0 | c >> 12); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
        else { *p++ = (char)(0xF0 | c >> 18); *p++ = (char)(0x80 | (c >> 12 & 0x3F)); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
    }
    *p = 0;
    return r;
}

/* Keeps ASCII letters, digits, '-' and '.'; every other UTF-16 unit becomes '_'. */
static void seguro(const WCHAR *s, char *destino, size_t tamano)
{
    size_t j = 0;
    for (; s && *s && j + 1 < tamano; s++)
    {
        WCHAR c = *s;
        int valido = (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.';
        destino[j++] = valido ? (char)c : '_';
    }
    destino[j] = 0;
}

/* True when CUPS has a queue of that name; false also when libcups cannot be loaded. */
static int existe_en_cups(const char *nombre)
{
    static void *cups;
    static void *(*get_named_dest)(void *, const char *, const char *);
    static void (*free_dests)(int, void *);
    if (!cups)
    {
        cups = dlopen("libcups.so.2", RTLD_NOW);
        if (!cups) return 0;
        get_named_dest = (void *(*)(void *, const char *, const char *))dlsym(cups, "cupsGetNamedDest");
        free_dests = (void (*)(int, void *))dlsym(cups, "cupsFreeDests");
    }
    if (!get_named_dest || !free_dests) return 0;
    void *destino = get_named_dest(NULL, nombre, NULL);
    if (!destino) return 0;
    free_dests(1, destino);
    return 1;
}

/* Output folder from WINSPOOL_STUB_DIR, else "winspool" under TMPDIR or /tmp; created if missing. */
static int carpeta(char *destino, size_t tamano)
{
    const char *dir = getenv("WINSPOOL_STUB_DIR");
    if (dir && *dir) snprintf(destino, tamano, "%s", dir);
    else
    {
        const char *tmp = getenv("TMPDIR");
        snprintf(destino, tamano, "%s/winspool", tmp && *tmp ? tmp : "/tmp");
    }
    for (char *p = destino + 1; *p; p++)
    {
        if (*p != '/') continue;
        *p = 0;
        mkdir(destino, 0777);
        *p = '/';
    }
    return mkdir(destino, 0777) == 0 || errno == EEXIST;
}

BOOL OpenPrinterW(const WCHAR *pPrinterName, void **phPrinter, void *pDefault)
{
    (void)pDefault;
    if (!pPrinterName || !phPrinter) { fallo(ERROR_INVALID_PARAMETER); return 0; }
    *phPrinter = NULL;
    char *nombre = utf8(pPrinterName);
    if (!nombre) { fallo(ERROR_NOT_ENOUGH_MEMORY); return 0; }
    int existe = existe_en_cups(nombre);
    free(nombre);
    if (!existe) { fallo(ERROR_INVALID_PRINTER_NAME); return 0; }
    Impresora *impresora = calloc(1, sizeof(Impresora));
    if (!impresora) { fallo(ERROR_NOT_ENOUGH_MEMORY); return 0; }
    seguro(pPrinterName, impresora->nombre, sizeof impresora->nombre);
    impresora->fd = -1;
    *phPrinter = impresora;
    return 1;
}

/* Returns the job number (1) for a level-1 document; the data type and output file are not used. */
int StartDocPrinterW(void *hPrinter, uint32_t Level, const DOC_INFO_1W *pDocInfo)
{
    Impresora *impresora = hPrinter;
    if (!impresora) { fallo(ERROR_INVALID_HANDLE); return 0; }
    if (Level != 1) { fallo(ERROR_INVALID_LEVEL); return 0; }
    if (!pDocInfo || impresora->fd >= 0) { fallo(ERROR_INVALID_PARAMETER); return 0; }
    char dir[3072];
    if (!carpeta(dir, sizeof dir)) { fallo(ERROR_WRITE_FAULT); return 0; }
    seguro(pDocInfo->pDocName, impresora->documento, sizeof impresora->documento);
    snprintf(impresora->temporal, sizeof impresora->temporal, "%s/.%s.XXXXXX", dir, impresora->nombre);
    impresora->fd = mkstemp(impresora->temporal);
    if (impresora->fd < 0) { fallo(ERROR_WRITE_FAULT); return 0; }
    fchmod(impresora->fd, 0644);
    return 1;
}

BOOL StartPagePrinter(void *hPrinter)
{
    Impresora *impresora = hPrinter;
    if (!impresora) { fallo(ERROR_INVALID_HANDLE); return 0; }
    if (impresora->fd < 0) { fallo(ERROR_SPL_NO_STARTDOC); return 0; }
    return 1;
}

BOOL WritePrinter(void *hPrinter, const void *pBuf, uint32_t cbBuf, uint32_t *pcWritten)
{
    Impresora *impresora = hPrinter;
    if (pcWritten) *pcWritten = 0;
    if (!impresora) { fallo(ERROR_INVALID_HANDLE); return 0; }
    if (impresora->fd < 0) { fallo(ERROR_SPL_NO_STARTDOC); return 0; }
    if (!pBuf && cbBuf) { fallo(ERROR_INVALID_PARAMETER); return 0; }
    uint32_t escritos = 0;
    while (escritos < cbBuf)
    {
        ssize_t n = write(impresora->fd, (const char *)pBuf + escritos, cbBuf - escritos);
        if (n < 0 && errno == EINTR) continue;
        if (n <= 0) break;
        escritos += (uint32_t)n;
    }
    if (pcWritten) *pcWritten = escritos;
    if (escritos < cbBuf) { fallo(ERROR_WRITE_FAULT); return 0; }
    return 1;
}

BOOL EndPagePrinter(void *hPrinter)
{
    Impresora *impresora = hPrinter;
    if (!impresora) { fallo(ERROR_INVALID_HANDLE); return 0; }
    if (impresora->fd < 0) { fallo(ERROR_SPL_NO_STARTDOC); return 0; }
    return 1;
}

/* Gives the finished document its final name: the first free number, taken atomically by link. */
BOOL EndDocPrinter(void *hPrinter)
{
    Impresora *impresora = hPrinter;
    if (!impresora) { fallo(ERROR_INVALID_HANDLE); return 0; }
    if (impresora->fd < 0) { fallo(ERROR_SPL_NO_STARTDOC); return 0; }
    int ok = close(impresora->fd) == 0;
    impresora->fd = -1;
    char dir[4096];
    snprintf(dir, sizeof dir, "%s", impresora->temporal);
    *strrchr(dir, '/') = 0;
    char final[8192];
    int enlazado = 0;
    for (unsigned n = 1; ok && !enlazado && n < 1000000; n++)
    {
        snprintf(final, sizeof final, "%s/%s.%s.%04u.prn", dir, impresora->nombre, impresora->documento, n);
        if (link(impresora->temporal, final) == 0) enlazado = 1;
        else if (errno != EEXIST) ok = 0;
    }
    unlink(impresora->temporal);
    if (!enlazado) { fallo(ERROR_WRITE_FAULT); return 0; }
    return 1;
}

BOOL ClosePrinter(void *hPrinter)
{
    Impresora *impresora = hPrinter;
    if (!impresora) { fallo(ERROR_INVALID_HANDLE); return 0; }
    if (impresora->fd >= 0)
    {
        close(impresora->fd);
        unlink(impresora->temporal);
    }
    free(impresora);
    return 1;
}
