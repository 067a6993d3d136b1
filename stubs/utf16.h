/* UTF-8 <-> UTF-16 for the kernel32 and RAPI stand-ins: Windows passes UTF-16 names, this
 * machine's file calls take UTF-8. */
#include <stddef.h>
#include <stdint.h>

/* UTF-16 text into a UTF-8 buffer of n bytes, ended by 0. */
static inline void to_utf8(const uint16_t *s, char *out, size_t n)
{
    size_t len = 0;
    for (; s && *s && len + 5 < n; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80)
            out[len++] = (char)c;
        else if (c < 0x800) {
            out[len++] = (char)(0xC0 | c >> 6);
            out[len++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[len++] = (char)(0xE0 | c >> 12);
            out[len++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[len++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[len++] = (char)(0xF0 | c >> 18);
            out[len++] = (char)(0x80 | (c >> 12 & 0x3F));
            out[len++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[len++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[len] = 0;
}

/* UTF-8 name into a UTF-16 buffer of size units, cut to fit, ending in 0. */
static inline void to_utf16(const char *s, uint16_t *out, size_t size)
{
    const unsigned char *u = (const unsigned char *)s;
    size_t o = 0;
    while (*u && o + 1 < size) {
        uint32_t c = *u++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        for (; more && (*u & 0xC0) == 0x80; more--)
            c = c << 6 | (*u++ & 0x3F);
        if (c >= 0x10000) {
            if (o + 2 >= size)
                break;
            out[o++] = (uint16_t)(0xD800 + ((c - 0x10000) >> 10));
            c = 0xDC00 + ((c - 0x10000) & 0x3FF);
        }
        out[o++] = (uint16_t)c;
    }
    out[o] = 0;
}
