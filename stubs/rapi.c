/* Stand-in for ActiveSync's rapi.dll (Remote API to a Windows Mobile phone): a host this machine
 * lacks. It does the file calls for real on the phone folder, named by the environment variable
 * TALVOVIK_PHONE_DIR (read at each call), by default ../stubs/phonefs beside this library's
 * folder. A device path \A\b is <phone folder>/A/b. Strings are UTF-16, errors are Windows codes
 * kept per thread for CeGetLastError. CeCreateProcess hands the program and its arguments to the
 * phone's client by appending the line "program<TAB>arguments" to <phone folder>/.processes. */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <fnmatch.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>
#include "utf16.h"

#define INVALID_HANDLE ((intptr_t)-1)
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_NO_MORE_FILES 18
#define ERROR_GEN_FAILURE 31
#define ERROR_FILE_EXISTS 80
#define ERROR_DISK_FULL 112
#define ERROR_DIR_NOT_EMPTY 145
#define ERROR_ALREADY_EXISTS 183
#define ERROR_DIRECTORY 267
#define FILE_ATTRIBUTE_READONLY 0x01
#define FILE_ATTRIBUTE_DIRECTORY 0x10
#define FILE_ATTRIBUTE_NORMAL 0x80
#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u
#define FAF_ATTRIBUTES 0x01
#define FAF_CREATION_TIME 0x02
#define FAF_LASTACCESS_TIME 0x04
#define FAF_LASTWRITE_TIME 0x08
#define FAF_SIZE_HIGH 0x10
#define FAF_SIZE_LOW 0x20
#define FAF_OID 0x40
#define FAF_NAME 0x80
#define MAX_PATH 260

typedef uint16_t WCHAR;
typedef struct { uint32_t low, high; } FILETIME;

/* As CeBrowser.CE_FIND_DATA lays it out: 560 bytes, the name inline. */
typedef struct {
    uint32_t dwFileAttributes;
    FILETIME ftCreationTime, ftLastAccessTime, ftLastWriteTime;
    uint32_t nFileSizeHigh, nFileSizeLow, dwOID;
    WCHAR cFileName[MAX_PATH];
} CE_FIND_DATA;

typedef struct {
    void *hProcess, *hThread;
    int32_t dwProcessId, dwThreadId;
} PROCESS_INFORMATION;

/* A file handle (fd >= 0) or a find handle (the matching names of dir, read in order). */
typedef struct {
    int fd;
    char *dir;
    char **names;
    int count, next;
} HANDLE_REC;

static __thread int last_error;

static int fail(int code)
{
    last_error = code;
    return 0;
}

/* The Windows code for errno after a call on path. */
static int fail_errno(const char *path)
{
    switch (errno) {
    case ENOENT:
    case ENOTDIR: {
        /* A missing last part is "file not found", a missing folder above it "path not found". */
        char parent[4096];
        struct stat st;
        snprintf(parent, sizeof parent, "%s", path);
        char *slash = strrchr(parent, '/');
        if (slash)
            *slash = 0;
        return fail(slash && stat(parent, &st) == 0 && S_ISDIR(st.st_mode) ? ERROR_FILE_NOT_FOUND : ERROR_PATH_NOT_FOUND);
    }
    case EEXIST: return fail(ERROR_ALREADY_EXISTS);
    case ENOTEMPTY: return fail(ERROR_DIR_NOT_EMPTY);
    case EACCES: case EPERM: case EISDIR: case EROFS: return fail(ERROR_ACCESS_DENIED);
    case ENOSPC: return fail(ERROR_DISK_FULL);
    default: return fail(ERROR_GEN_FAILURE);
    }
}

/* The phone folder: TALVOVIK_PHONE_DIR, or ../stubs/phonefs from this library's folder. */
static void phone_dir(char *out, size_t n)
{
    const char *env = getenv("TALVOVIK_PHONE_DIR");
    Dl_info info;
    if (env && *env) {
        snprintf(out, n, "%s", env);
        return;
    }
    if (dladdr((void *)phone_dir, &info) && info.dli_fname && strrchr(info.dli_fname, '/'))
        snprintf(out, n, "%.*s/../stubs/phonefs", (int)(strrchr(info.dli_fname, '/') - info.dli_fname), info.dli_fname);
    else
        snprintf(out, n, "../stubs/phonefs");
}

/* UTF-16 device path to a local path below the phone folder. */
static void local_path(const WCHAR *device, char *out, size_t n)
{
    size_t len;
    phone_dir(out, n);
    len = strlen(out);
    while (device && *device == '\\')
        device++;
    snprintf(out + len, n - len, "/");
    to_utf8(device, out + len + 1, n - len - 1);
    for (char *p = out + len; *p; p++)
        if (*p == '\\')
            *p = '/';
}

static FILETIME filetime(struct timespec t)
{
    /* 100 ns units since 1601-01-01 UTC */
    uint64_t v = ((uint64_t)t.tv_sec + 11644473600ULL) * 10000000ULL + (uint64_t)t.tv_nsec / 100;
    FILETIME ft = { (uint32_t)v, (uint32_t)(v >> 32) };
    return ft;
}

/* Fills the fields flags selects of the entry dir/name; 0 when it has gone. */
static int fill(CE_FIND_DATA *data, const char *dir, const char *name, uint32_t flags)
{
    char path[4096];
    struct stat st;
    snprintf(path, sizeof path, "%s/%s", dir, name);
    if (stat(path, &st) != 0)
        return 0;
    memset(data, 0, sizeof *data);
    if (flags & FAF_ATTRIBUTES)
        data->dwFileAttributes = S_ISDIR(st.st_mode) ? FILE_ATTRIBUTE_DIRECTORY
            : (st.st_mode & S_IWUSR) ? FILE_ATTRIBUTE_NORMAL : FILE_ATTRIBUTE_READONLY;
    if (flags & FAF_CREATION_TIME)
        data->ftCreationTime = filetime(st.st_mtim);
    if (flags & FAF_LASTACCESS_TIME)
        data->ftLastAccessTime = filetime(st.st_atim);
    if (flags & FAF_LASTWRITE_TIME)
        data->ftLastWriteTime = filetime(st.st_mtim);
    if (flags & FAF_SIZE_HIGH)
        data->nFileSizeHigh = S_ISDIR(st.st_mode) ? 0 : (uint32_t)((uint64_t)st.st_size >> 32);
    if (flags & FAF_SIZE_LOW)
        data->nFileSizeLow = S_ISDIR(st.st_mode) ? 0 : (uint32_t)st.st_size;
    if (flags & FAF_OID)
        data->dwOID = (uint32_t)st.st_ino;
    if (flags & FAF_NAME)
        to_utf16(name, data->cFileName, MAX_PATH);
    return 1;
}

static int by_name(const void *a, const void *b)
{
    return strcmp(*(char *const *)a, *(char *const *)b);
}

/* The entries a device path names: with * or ? in its last part the matching entries of its
 * folder ("." and ".." never; "*.*" matches every name), otherwise that one entry. Returns a find
 * record, or NULL with last_error set. */
static HANDLE_REC *find(const WCHAR *device)
{
    char path[4096], *pattern;
    HANDLE_REC *h;
    struct stat st;
    int wild, cap = 16;
    local_path(device, path, sizeof path);
    pattern = strrchr(path, '/');
    *pattern++ = 0;
    wild = strpbrk(pattern, "*?") != NULL;
    if (stat(path, &st) != 0 || !S_ISDIR(st.st_mode)) {
        fail(ERROR_PATH_NOT_FOUND);
        return NULL;
    }
    if (!wild) {
        char entry[8192];
        snprintf(entry, sizeof entry, "%s/%s", path, pattern);
        if (*pattern == 0 || stat(entry, &st) != 0) {
            fail(ERROR_FILE_NOT_FOUND);
            return NULL;
        }
    }
    h = calloc(1, sizeof *h);
    h->fd = -1;
    h->dir = strdup(path);
    h->names = malloc(cap * sizeof(char *));
    if (!wild)
        h->names[h->count++] = strdup(pattern);
    else {
        DIR *d = opendir(path);
        struct dirent *e;
        while (d && (e = readdir(d)) != NULL) {
            if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, ".."))
                continue;
            if (strcmp(pattern, "*.*") && fnmatch(pattern, e->d_name, FNM_CASEFOLD))
                continue;
            if (h->count == cap)
                h->names = realloc(h->names, (cap *= 2) * sizeof(char *));
            h->names[h->count++] = strdup(e->d_name);
        }
        if (d)
            closedir(d);
        qsort(h->names, h->count, sizeof(char *), by_name);
    }
    return h;
}

static void free_find(HANDLE_REC *h)
{
    for (int i = 0; i < h->count; i++)
        free(h->names[i]);
    free(h->names);
    free(h->dir);
    free(h);
}

/* All entries a path such as \Windows\*.* names, as one array the caller frees with
 * CeRapiFreeBuffer. */
int CeFindAllFiles(const WCHAR *path, uint32_t flags, uint32_t *count, CE_FIND_DATA **data)
{
    HANDLE_REC *h = find(path);
    int n = 0;
    *count = 0;
    *data = NULL;
    if (!h)
        return 0;
    if (h->count > 0) {
        *data = calloc(h->count, sizeof(CE_FIND_DATA));
        for (int i = 0; i < h->count; i++)
            n += fill(*data + n, h->dir, h->names[i], flags);
    }
    *count = (uint32_t)n;
    free_find(h);
    return 1;
}

int CeRapiFreeBuffer(void *buffer)
{
    free(buffer);
    return 0;
}

intptr_t CeFindFirstFile(const WCHAR *path, CE_FIND_DATA *data)
{
    HANDLE_REC *h = find(path);
    if (!h)
        return INVALID_HANDLE;
    while (h->next < h->count)
        if (fill(data, h->dir, h->names[h->next++], 0xFF))
            return (intptr_t)h;
    free_find(h);
    fail(ERROR_NO_MORE_FILES);
    return INVALID_HANDLE;
}

int CeFindNextFile(intptr_t handle, CE_FIND_DATA *data)
{
    HANDLE_REC *h = (HANDLE_REC *)handle;
    if (handle == 0 || handle == INVALID_HANDLE || h->fd != -1)
        return fail(ERROR_INVALID_HANDLE);
    while (h->next < h->count)
        if (fill(data, h->dir, h->names[h->next++], 0xFF))
            return 1;
    return fail(ERROR_NO_MORE_FILES);
}

int CeFindClose(intptr_t handle)
{
    if (handle == 0 || handle == INVALID_HANDLE || ((HANDLE_REC *)handle)->fd != -1)
        return fail(ERROR_INVALID_HANDLE);
    free_find((HANDLE_REC *)handle);
    return 1;
}

intptr_t CeCreateFile(const WCHAR *name, uint32_t access, uint32_t share, void *security,
                      uint32_t disposition, uint32_t attributes, void *templ)
{
    static const int create[] = { 0, O_CREAT | O_EXCL, O_CREAT | O_TRUNC, 0, O_CREAT, O_TRUNC };
    char path[4096];
    struct stat st;
    int flags, fd;
    HANDLE_REC *h;
    (void)share; (void)security; (void)templ;
    if (disposition < 1 || disposition > 5) {
        fail(87); /* ERROR_INVALID_PARAMETER */
        return INVALID_HANDLE;
    }
    local_path(name, path, sizeof path);
    flags = (access & GENERIC_WRITE) ? ((access & GENERIC_READ) ? O_RDWR : O_WRONLY) : O_RDONLY;
    fd = open(path, flags | create[disposition], (attributes & FILE_ATTRIBUTE_READONLY) ? 0444 : 0666);
    if (fd < 0) {
        if (errno == EEXIST)
            fail(ERROR_FILE_EXISTS);
        else
            fail_errno(path);
        return INVALID_HANDLE;
    }
    if (fstat(fd, &st) == 0 && S_ISDIR(st.st_mode)) {
        close(fd);
        fail(ERROR_ACCESS_DENIED);
        return INVALID_HANDLE;
    }
    h = calloc(1, sizeof *h);
    h->fd = fd;
    last_error = 0;
    return (intptr_t)h;
}

static HANDLE_REC *file_handle(intptr_t handle)
{
    if (handle == 0 || handle == INVALID_HANDLE || ((HANDLE_REC *)handle)->fd < 0) {
        fail(ERROR_INVALID_HANDLE);
        return NULL;
    }
    return (HANDLE_REC *)handle;
}

int CeReadFile(intptr_t handle, void *buffer, uint32_t size, uint32_t *read_count, uint32_t overlapped)
{
    HANDLE_REC *h = file_handle(handle);
    ssize_t n;
    (void)overlapped;
    *read_count = 0;
    if (!h)
        return 0;
    do
        n = read(h->fd, buffer, size);
    while (n < 0 && errno == EINTR);
    if (n < 0)
        return fail(errno == EBADF ? ERROR_ACCESS_DENIED : ERROR_GEN_FAILURE);
    *read_count = (uint32_t)n;
    return 1;
}

int CeWriteFile(intptr_t handle, const void *buffer, uint32_t size, uint32_t *written, uint32_t overlapped)
{
    HANDLE_REC *h = file_handle(handle);
    uint32_t done = 0;
    (void)overlapped;
    *written = 0;
    if (!h)
        return 0;
    while (done < size) {
        ssize_t n = write(h->fd, (const char *)buffer + done, size - done);
        if (n < 0 && errno == EINTR)
            continue;
        if (n < 0)
            return fail(errno == EBADF ? ERROR_ACCESS_DENIED : errno == ENOSPC ? ERROR_DISK_FULL : ERROR_GEN_FAILURE);
        done += (uint32_t)n;
        *written = done;
    }
    return 1;
}

uint32_t CeGetFileSize(intptr_t handle, uint32_t *size_high)
{
    HANDLE_REC *h = file_handle(handle);
    struct stat st;
    if (!h || fstat(h->fd, &st) != 0) {
        if (h)
            fail(ERROR_GEN_FAILURE);
        return 0xFFFFFFFFu;
    }
    if (size_high)
        *size_high = (uint32_t)((uint64_t)st.st_size >> 32);
    last_error = 0;
    return (uint32_t)st.st_size;
}

int CeCloseHandle(intptr_t handle)
{
    HANDLE_REC *h = file_handle(handle);
    if (!h)
        return 0;
    close(h->fd);
    free(h);
    return 1;
}

int CeCreateDirectory(const WCHAR *name, void *security)
{
    char path[4096];
    (void)security;
    local_path(name, path, sizeof path);
    return mkdir(path, 0777) == 0 ? 1 : fail_errno(path);
}

/* Only the read-only attribute has a meaning here: it clears the owner's write permission. */
int CeSetFileAttributes(const WCHAR *name, uint32_t attributes)
{
    char path[4096];
    struct stat st;
    local_path(name, path, sizeof path);
    if (stat(path, &st) != 0)
        return fail_errno(path);
    if (chmod(path, (attributes & FILE_ATTRIBUTE_READONLY) ? (st.st_mode & ~0222) : (st.st_mode | S_IWUSR)) != 0)
        return fail_errno(path);
    return 1;
}

int CeDeleteFile(const WCHAR *name)
{
    char path[4096];
    local_path(name, path, sizeof path);
    return unlink(path) == 0 ? 1 : fail_errno(path);
}

int CeRemoveDirectory(const WCHAR *name)
{
    char path[4096];
    local_path(name, path, sizeof path);
    if (rmdir(path) == 0)
        return 1;
    return errno == ENOTDIR ? fail(ERROR_DIRECTORY) : errno == EEXIST ? fail(ERROR_DIR_NOT_EMPTY) : fail_errno(path);
}

int CeGetLastError(void)
{
    return last_error;
}

/* The phone's client picks the line up from .processes and acts on the arguments. */
int CeCreateProcess(const WCHAR *application, const WCHAR *command_line, void *process_attributes,
                    void *thread_attributes, int inherit, int creation_flags, void *environment,
                    void *current_directory, void *startup_info, PROCESS_INFORMATION *info)
{
    static int next_id = 1;
    char dir[4096], path[4200], line[8192];
    size_t len;
    int fd, ok;
    (void)process_attributes; (void)thread_attributes; (void)inherit; (void)creation_flags;
    (void)environment; (void)current_directory; (void)startup_info;
    phone_dir(dir, sizeof dir);
    snprintf(path, sizeof path, "%s/.processes", dir);
    to_utf8(application, line, 4000);
    len = strlen(line);
    line[len++] = '\t';
    to_utf8(command_line, line + len, 4000);
    len = strlen(line);
    line[len++] = '\n';
    /* One write of the whole line, so lines of several callers never mix. */
    fd = open(path, O_WRONLY | O_APPEND | O_CREAT, 0666);
    if (fd < 0)
        return fail_errno(path);
    ok = write(fd, line, len) == (ssize_t)len;
    close(fd);
    if (!ok)
        return fail(ERROR_GEN_FAILURE);
    if (info) {
        memset(info, 0, sizeof *info);
        info->dwProcessId = __sync_fetch_and_add(&next_id, 1);
    }
    return 1;
}
