/* Stand-in for Windows' kernel32.dll: Windows itself is a host this machine lacks.
 * Desktop file calls done on this machine's files: CreateFile, ReadFile, WriteFile, GetFileSize,
 * CloseHandle, DeleteFile, CreateDirectory, FindFirstFile/FindNextFile/FindClose (a pattern such as
 * `folder\*.*` lists the folder, "." and ".." included, in name order; a plain path finds that one
 * entry), FileTimeToSystemTime (FILETIME: 100 ns ticks since 1601-01-01) and GetLastError.
 * `\` in a path is taken as `/`. Failures set the calling thread's last error to the Windows code.
 * Strings: DeleteFile and the finds are Unicode imports (UTF-16); CreateFile (CharSet.Auto) and
 * CreateDirectory come as UTF-8 under Mono. Share modes are not enforced. */
#define _GNU_SOURCE
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <fnmatch.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <unistd.h>
#include "utf16.h"

#define INVALID_HANDLE_VALUE ((void *)(intptr_t)-1)
#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u
#define CREATE_NEW 1
#define CREATE_ALWAYS 2
#define OPEN_EXISTING 3
#define OPEN_ALWAYS 4
#define TRUNCATE_EXISTING 5
#define FILE_ATTRIBUTE_READONLY 0x01
#define FILE_ATTRIBUTE_DIRECTORY 0x10
#define FILE_ATTRIBUTE_NORMAL 0x80

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_NO_MORE_FILES 18
#define ERROR_FILE_EXISTS 80
#define ERROR_INVALID_PARAMETER 87
#define ERROR_DISK_FULL 112
#define ERROR_ALREADY_EXISTS 183

typedef struct { uint32_t low, high; } FILETIME;

typedef struct {
    uint32_t dwFileAttributes;
    FILETIME ftCreationTime, ftLastAccessTime, ftLastWriteTime;
    uint32_t nFileSizeHigh, nFileSizeLow, dwReserved0, dwReserved1;
    uint16_t cFileName[260];
    uint16_t cAlternateFileName[14];
} WIN32_FIND_DATAW;

typedef struct {
    uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

/* An open file (names == NULL) or a find: the matching names of folder dir and the next one's index. */
typedef struct handle {
    struct handle *next;
    int fd;
    char *dir, **names;
    int count, index;
} HANDLE;

static __thread uint32_t last_error;
static HANDLE *handles;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

uint32_t GetLastError(void)
{
    return last_error;
}

static int fail(uint32_t code)
{
    last_error = code;
    return 0;
}

/* The Windows code for errno after a call on path (a missing folder on the way is
 * ERROR_PATH_NOT_FOUND, a missing last part ERROR_FILE_NOT_FOUND). */
static int fail_errno(const char *path)
{
    int e = errno;
    struct stat st;
    char *parent, *slash;
    switch (e) {
    case ENOENT:
        parent = strdup(path ? path : "");
        slash = parent ? strrchr(parent, '/') : NULL;
        if (slash)
            *(slash == parent ? slash + 1 : slash) = 0;
        e = slash && (stat(parent, &st) != 0 || !S_ISDIR(st.st_mode)) ? ERROR_PATH_NOT_FOUND : ERROR_FILE_NOT_FOUND;
        free(parent);
        return fail(e);
    case ENOTDIR: case ENAMETOOLONG: case ELOOP:
        return fail(ERROR_PATH_NOT_FOUND);
    case EEXIST:
        return fail(ERROR_ALREADY_EXISTS);
    case ENOSPC: case EDQUOT:
        return fail(ERROR_DISK_FULL);
    case EBADF:   /* a file handle used for what it was not opened for */
    default:      /* EACCES, EPERM, EROFS, EISDIR, ... */
        return fail(ERROR_ACCESS_DENIED);
    }
}

/* A copy of a UTF-8 path with `\` as `/`. */
static char *path_utf8(const char *s)
{
    char *p = strdup(s ? s : ""), *c;
    for (c = p; c && *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

/* A UTF-8 copy of a UTF-16 path, with `\` as `/`. */
static char *path_utf16(const uint16_t *s)
{
    size_t n = 0;
    char *p, *c;
    while (s && s[n])
        n++;
    p = malloc(n * 3 + 6);
    if (!p)
        return NULL;
    to_utf8(s, p, n * 3 + 6);
    for (c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

static void *add_handle(HANDLE *h)
{
    pthread_mutex_lock(&lock);
    h->next = handles;
    handles = h;
    pthread_mutex_unlock(&lock);
    return h;
}

/* The handle h of the kind asked (find or file), or NULL with ERROR_INVALID_HANDLE;
 * unlink takes it out of the list. */
static HANDLE *lookup(void *h, int find, int unlink)
{
    HANDLE **p, *found;
    pthread_mutex_lock(&lock);
    for (p = &handles; *p && (*p != h || ((*p)->names != NULL) != find); p = &(*p)->next)
        ;
    found = *p;
    if (found && unlink)
        *p = found->next;
    pthread_mutex_unlock(&lock);
    if (!found)
        fail(ERROR_INVALID_HANDLE);
    return found;
}

void *CreateFile(const char *name, uint32_t access, uint32_t share, uint32_t security, uint32_t disposition, uint32_t flags, int32_t template_file)
{
    char *path = path_utf8(name);
    int mode, existed, fd;
    struct stat st;
    HANDLE *h;
    (void)share; (void)security; (void)flags; (void)template_file;

    mode = (access & GENERIC_READ) && (access & GENERIC_WRITE) ? O_RDWR : (access & GENERIC_WRITE) ? O_WRONLY : O_RDONLY;
    switch (disposition) {
    case CREATE_NEW: mode |= O_CREAT | O_EXCL; break;
    case CREATE_ALWAYS: mode |= O_CREAT | O_TRUNC; break;
    case OPEN_EXISTING: break;
    case OPEN_ALWAYS: mode |= O_CREAT; break;
    case TRUNCATE_EXISTING: mode |= O_TRUNC; break;
    default:
        free(path);
        fail(ERROR_INVALID_PARAMETER);
        return INVALID_HANDLE_VALUE;
    }
    existed = stat(path, &st) == 0;
    fd = open(path, mode | O_CLOEXEC, 0666);
    if (fd < 0) {
        if (errno == EEXIST)
            fail(ERROR_FILE_EXISTS);
        else
            fail_errno(path);
        free(path);
        return INVALID_HANDLE_VALUE;
    }
    free(path);
    if (fstat(fd, &st) == 0 && S_ISDIR(st.st_mode)) {   /* Windows opens no folder as a file */
        close(fd);
        fail(ERROR_ACCESS_DENIED);
        return INVALID_HANDLE_VALUE;
    }
    h = calloc(1, sizeof(HANDLE));
    if (!h) {
        close(fd);
        fail(ERROR_DISK_FULL);
        return INVALID_HANDLE_VALUE;
    }
    h->fd = fd;
    /* opening over an existing file with CREATE_ALWAYS or OPEN_ALWAYS tells so, as Windows does */
    last_error = existed && (disposition == CREATE_ALWAYS || disposition == OPEN_ALWAYS) ? ERROR_ALREADY_EXISTS : 0;
    return add_handle(h);
}

int32_t ReadFile(void *file, unsigned char *buffer, uint32_t size, uint32_t *read_bytes, void *overlapped)
{
    HANDLE *h = lookup(file, 0, 0);
    ssize_t n;
    (void)overlapped;
    if (read_bytes)
        *read_bytes = 0;
    if (!h)
        return 0;
    do
        n = read(h->fd, buffer, size);
    while (n < 0 && errno == EINTR);
    if (n < 0)
        return fail_errno(NULL);
    if (read_bytes)
        *read_bytes = (uint32_t)n;
    return 1;
}

int32_t WriteFile(void *file, const unsigned char *buffer, uint32_t size, uint32_t *written, void *overlapped)
{
    HANDLE *h = lookup(file, 0, 0);
    uint32_t done = 0;
    ssize_t n;
    (void)overlapped;
    if (written)
        *written = 0;
    if (!h)
        return 0;
    while (done < size) {
        n = write(h->fd, buffer + done, size - done);
        if (n < 0 && errno == EINTR)
            continue;
        if (n < 0)
            return fail_errno(NULL);
        done += (uint32_t)n;
        if (written)
            *written = done;
    }
    return 1;
}

uint32_t GetFileSize(void *file, uint32_t *size_high)
{
    HANDLE *h = lookup(file, 0, 0);
    struct stat st;
    if (!h || fstat(h->fd, &st) != 0) {
        if (h)
            fail_errno(NULL);
        return 0xFFFFFFFFu;
    }
    if (size_high)
        *size_high = (uint32_t)((uint64_t)st.st_size >> 32);
    last_error = 0;   /* tells a size whose low part is 0xFFFFFFFF from a failure */
    return (uint32_t)st.st_size;
}

int32_t CloseHandle(void *file)
{
    HANDLE *h = lookup(file, 0, 1);
    if (!h)
        return 0;
    close(h->fd);
    free(h);
    return 1;
}

int32_t DeleteFile(const uint16_t *name)
{
    char *path = path_utf16(name);
    int ok = path && unlink(path) == 0;
    if (!ok)
        fail_errno(path);
    free(path);
    return ok;
}

int32_t CreateDirectory(const char *name, void *security)
{
    char *path = path_utf8(name);
    int ok = path && mkdir(path, 0777) == 0;
    (void)security;
    if (!ok)
        fail_errno(path);
    free(path);
    return ok;
}

/* Seconds and nanoseconds since 1970 as a FILETIME. */
static FILETIME filetime(struct timespec t)
{
    uint64_t ticks = ((uint64_t)t.tv_sec + 11644473600u) * 10000000u + (uint64_t)t.tv_nsec / 100;
    FILETIME f = { (uint32_t)ticks, (uint32_t)(ticks >> 32) };
    return f;
}

/* Fills data with the find's next entry; 0 with ERROR_NO_MORE_FILES after the last. */
static int next_entry(HANDLE *h, WIN32_FIND_DATAW *data)
{
    struct stat st;
    char *path;
    const char *name;
    if (h->index >= h->count)
        return fail(ERROR_NO_MORE_FILES);
    name = h->names[h->index++];
    memset(data, 0, sizeof *data);
    path = malloc(strlen(h->dir) + strlen(name) + 2);
    if (path) {
        strcat(strcat(strcpy(path, h->dir), "/"), name);
        if (stat(path, &st) == 0) {
            data->dwFileAttributes = S_ISDIR(st.st_mode) ? FILE_ATTRIBUTE_DIRECTORY : 0;
            if (!(st.st_mode & S_IWUSR))
                data->dwFileAttributes |= FILE_ATTRIBUTE_READONLY;
            data->ftCreationTime = filetime(st.st_mtim);   /* no creation time here: the last write */
            data->ftLastAccessTime = filetime(st.st_atim);
            data->ftLastWriteTime = filetime(st.st_mtim);
            data->nFileSizeHigh = S_ISDIR(st.st_mode) ? 0 : (uint32_t)((uint64_t)st.st_size >> 32);
            data->nFileSizeLow = S_ISDIR(st.st_mode) ? 0 : (uint32_t)st.st_size;
        }
        free(path);
    }
    if (!data->dwFileAttributes)
        data->dwFileAttributes = FILE_ATTRIBUTE_NORMAL;
    to_utf16(name, data->cFileName, 260);
    return 1;
}

static const char *pattern;   /* the last part of the path being listed, under lock */

static int matches(const struct dirent *e)
{
    return strcmp(pattern, "*.*") == 0 || fnmatch(pattern, e->d_name, FNM_CASEFOLD) == 0;
}

static int by_name(const struct dirent **a, const struct dirent **b)
{
    return strcasecmp((*a)->d_name, (*b)->d_name);
}

void *FindFirstFile(const uint16_t *name, WIN32_FIND_DATAW *data)
{
    static pthread_mutex_t scan_lock = PTHREAD_MUTEX_INITIALIZER;
    char *path = path_utf16(name), *slash, *last;
    struct dirent **entries = NULL;
    struct stat st;
    HANDLE *h;
    int i, n;

    memset(data, 0, sizeof *data);
    h = calloc(1, sizeof(HANDLE));
    if (!path || !h || !*path) {
        free(path);
        free(h);
        fail(ERROR_FILE_NOT_FOUND);
        return INVALID_HANDLE_VALUE;
    }
    slash = strrchr(path, '/');
    last = slash ? slash + 1 : path;
    h->dir = strdup(!slash ? "." : slash == path ? "/" : (*slash = 0, path));
    if (strpbrk(last, "*?")) {   /* a pattern: the folder's matching entries */
        pthread_mutex_lock(&scan_lock);
        pattern = last;
        n = scandir(h->dir, &entries, matches, by_name);
        pthread_mutex_unlock(&scan_lock);
        if (n < 0) {
            fail_errno(h->dir);
            if (last_error == ERROR_FILE_NOT_FOUND)
                last_error = ERROR_PATH_NOT_FOUND;
        } else {
            h->names = calloc((size_t)n + 1, sizeof(char *));
            for (i = 0; i < n; i++) {
                if (h->names)
                    h->names[i] = strdup(entries[i]->d_name);
                free(entries[i]);
            }
            free(entries);
            h->count = n;
            if (n == 0)
                fail(ERROR_FILE_NOT_FOUND);
        }
    } else {   /* a plain path: that one entry */
        if (slash)
            *slash = '/';
        if (stat(path, &st) != 0) {
            fail_errno(path);
        } else {
            h->names = calloc(2, sizeof(char *));
            if (h->names)
                h->names[0] = strdup(last);
            h->count = 1;
        }
    }
    free(path);
    if (!h->names || h->count == 0 || !next_entry(h, data)) {
        for (i = 0; h->names && i < h->count; i++)
            free(h->names[i]);
        free(h->names);
        free(h->dir);
        free(h);
        return INVALID_HANDLE_VALUE;
    }
    return add_handle(h);
}

int32_t FindNextFile(void *find, WIN32_FIND_DATAW *data)
{
    HANDLE *h = lookup(find, 1, 0);
    return h ? next_entry(h, data) : 0;
}

int32_t FindClose(void *find)
{
    HANDLE *h = lookup(find, 1, 1);
    int i;
    if (!h)
        return 0;
    for (i = 0; i < h->count; i++)
        free(h->names[i]);
    free(h->names);
    free(h->dir);
    free(h);
    return 1;
}

/* Days since 1601-01-01 (a Monday, the first day of a 400-year cycle) as a date. */
int32_t FileTimeToSystemTime(const FILETIME *ft, SYSTEMTIME *st)
{
    static const int month_days[2][12] = {
        { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 },
        { 31, 29, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 } };
    uint64_t ticks, ms, days;
    int64_t d, c, q, y;
    int leap, month;

    if (!ft || !st)
        return fail(ERROR_INVALID_PARAMETER);
    ticks = (uint64_t)ft->high << 32 | ft->low;
    if (ticks >> 63)
        return fail(ERROR_INVALID_PARAMETER);
    ms = ticks / 10000;
    days = ms / 86400000;
    ms %= 86400000;
    st->wDayOfWeek = (uint16_t)((days + 1) % 7);
    st->wHour = (uint16_t)(ms / 3600000);
    st->wMinute = (uint16_t)(ms / 60000 % 60);
    st->wSecond = (uint16_t)(ms / 1000 % 60);
    st->wMilliseconds = (uint16_t)(ms % 1000);

    d = (int64_t)(days % 146097);            /* day within its 400 years */
    c = d / 36524; if (c == 4) c = 3;        /* whole centuries (the 4th century is a day longer) */
    d -= c * 36524;
    q = d / 1461;                            /* whole 4-year spans */
    d -= q * 1461;
    y = d / 365; if (y == 4) y = 3;          /* whole years (the 4th year is a leap year) */
    d -= y * 365;
    y = 1601 + (int64_t)(days / 146097) * 400 + c * 100 + q * 4 + y;
    leap = (y % 4 == 0 && y % 100 != 0) || y % 400 == 0;
    for (month = 0; d >= month_days[leap][month]; month++)
        d -= month_days[leap][month];
    st->wYear = (uint16_t)y;
    st->wMonth = (uint16_t)(month + 1);
    st->wDay = (uint16_t)(d + 1);
    return 1;
}
