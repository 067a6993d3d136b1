/* Stand-in for Windows' shell32.dll: the shell is a host this machine lacks.
 * SHGetFileInfo with SHGFI_SYSICONINDEX answers a handle for the system image list and the
 * icon index of a folder (0) or of a file by its extension (1 + a small hash). */
#include <stdint.h>
#include <string.h>
#include <ctype.h>

#define SHGFI_SYSICONINDEX 0x4000
#define FILE_ATTRIBUTE_DIRECTORY 0x10

typedef struct {
    void *hIcon;
    int32_t iIcon;
    uint32_t dwAttributes;
    char szDisplayName[260];
    char szTypeName[80];
} SHFILEINFO;

intptr_t SHGetFileInfo(const char *path, uint32_t attributes, SHFILEINFO *info, uint32_t size, uint32_t flags)
{
    const char *ext = path ? strrchr(path, '.') : NULL;
    int index = 0;
    (void)size;
    if (!(flags & SHGFI_SYSICONINDEX))
        return 0;
    if (!(attributes & FILE_ATTRIBUTE_DIRECTORY) && ext && ext != path) {
        unsigned h = 0;
        for (ext++; *ext; ext++)
            h = h * 31 + (unsigned)tolower((unsigned char)*ext);
        index = 1 + (int)(h % 15);
    }
    if (info)
        info->iIcon = index;
    return 1; /* the system image list */
}
