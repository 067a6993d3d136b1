/* Stand-in for Windows' gdi32.dll: Windows' graphics device interface is a host this machine lacks.
 * CreateDIBSection makes a device-independent bitmap in memory (1 plane, BI_RGB, 16 bpp 5-5-5,
 * 24 or 32 bpp; bottom-up when biHeight > 0) and hands back its pixel bits; DeleteObject frees it.
 * Image.FromHbitmap under Mono calls libgdiplus' GdipCreateBitmapFromHBITMAP, which knows no DIBs:
 * when this library loads it asks the Mono runtime to send that one gdiplus call here, and
 * GdipCreateBitmapFromHBITMAP below turns the DIB into a 32 bpp libgdiplus bitmap, right side up.
 * Any other handle goes on to libgdiplus' own GdipCreateBitmapFromHBITMAP. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>

#define GDIPLUS "libgdiplus.so.0"
#define PixelFormat32bppRGB 0x00022009
#define InvalidParameter 2
#define OutOfMemory 3

typedef struct {
    int32_t biSize, biWidth, biHeight;
    int16_t biPlanes, biBitCount;
    int32_t biCompression, biSizeImage, biXPelsPerMeter, biYPelsPerMeter, biClrUsed, biClrImportant;
} BITMAPINFOHEADER;

typedef struct dib {
    struct dib *next;
    int32_t width, height, bpp, stride;
    unsigned char bits[];
} DIB;

static DIB *dibs;   /* the DIBs not yet deleted */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

void *CreateDIBSection(void *hdc, const BITMAPINFOHEADER *bmi, uint32_t usage, void **bits, void *section, uint32_t offset)
{
    DIB *d;
    int32_t stride;
    int64_t height;
    (void)hdc; (void)usage; (void)section; (void)offset;
    if (bits)
        *bits = NULL;
    if (!bmi || bmi->biWidth <= 0 || bmi->biHeight == 0 || bmi->biPlanes != 1 || bmi->biCompression != 0
        || (bmi->biBitCount != 16 && bmi->biBitCount != 24 && bmi->biBitCount != 32))
        return NULL;
    stride = (int32_t)(((int64_t)bmi->biWidth * bmi->biBitCount + 31) / 32 * 4);
    height = bmi->biHeight < 0 ? -(int64_t)bmi->biHeight : bmi->biHeight;
    d = calloc(1, sizeof(DIB) + (size_t)stride * (size_t)height);
    if (!d)
        return NULL;
    d->width = bmi->biWidth;
    d->height = bmi->biHeight;
    d->bpp = bmi->biBitCount;
    d->stride = stride;
    pthread_mutex_lock(&lock);
    d->next = dibs;
    dibs = d;
    pthread_mutex_unlock(&lock);
    if (bits)
        *bits = d->bits;
    return d;
}

/* The DIB behind handle h, or NULL; unlink takes it out of the list. */
static DIB *lookup(void *h, int unlink)
{
    DIB **p, *d;
    pthread_mutex_lock(&lock);
    for (p = &dibs; *p && *p != h; p = &(*p)->next)
        ;
    d = *p;
    if (d && unlink)
        *p = d->next;
    pthread_mutex_unlock(&lock);
    return d;
}

int32_t DeleteObject(void *h)
{
    DIB *d = lookup(h, 1);
    free(d);
    return d != NULL;
}

static void *gdiplus(const char *name)
{
    static void *lib;
    if (!lib)
        lib = dlopen(GDIPLUS, RTLD_NOW);
    return lib ? dlsym(lib, name) : NULL;
}

int32_t GdipCreateBitmapFromHBITMAP(void *hbm, void *hpal, void **bitmap)
{
    int32_t (*from_hbitmap)(void *, void *, void **);
    int32_t (*from_scan0)(int32_t, int32_t, int32_t, int32_t, void *, void **);
    int32_t (*clone)(void *, void **);
    int32_t (*dispose)(void *);
    DIB *d = lookup(hbm, 0);
    uint32_t *pixels;
    void *scan0_bitmap = NULL;
    int32_t x, y, w, h, status;

    if (!d) {
        from_hbitmap = (int32_t (*)(void *, void *, void **))gdiplus("GdipCreateBitmapFromHBITMAP");
        return from_hbitmap ? from_hbitmap(hbm, hpal, bitmap) : InvalidParameter;
    }
    from_scan0 = (int32_t (*)(int32_t, int32_t, int32_t, int32_t, void *, void **))gdiplus("GdipCreateBitmapFromScan0");
    clone = (int32_t (*)(void *, void **))gdiplus("GdipCloneImage");
    dispose = (int32_t (*)(void *))gdiplus("GdipDisposeImage");
    if (!from_scan0 || !clone || !dispose || !bitmap)
        return InvalidParameter;

    w = d->width;
    h = d->height < 0 ? -d->height : d->height;
    pixels = malloc((size_t)w * (size_t)h * 4);
    if (!pixels)
        return OutOfMemory;
    for (y = 0; y < h; y++) {
        /* row y from the top: the last row in memory when the DIB is bottom-up */
        const unsigned char *row = d->bits + (size_t)(d->height > 0 ? h - 1 - y : y) * (size_t)d->stride;
        uint32_t *out = pixels + (size_t)y * (size_t)w;
        for (x = 0; x < w; x++) {
            uint32_t r, g, b;
            if (d->bpp == 16) {
                uint32_t v = row[2 * x] | (uint32_t)row[2 * x + 1] << 8;   /* 0rrrrrgg gggbbbbb */
                r = (v >> 10) & 31; g = (v >> 5) & 31; b = v & 31;
                r = r << 3 | r >> 2; g = g << 3 | g >> 2; b = b << 3 | b >> 2;
            } else {
                const unsigned char *px = row + x * (d->bpp / 8);   /* blue, green, red */
                b = px[0]; g = px[1]; r = px[2];
            }
            out[x] = 0xFF000000u | r << 16 | g << 8 | b;
        }
    }
    status = from_scan0(w, h, w * 4, PixelFormat32bppRGB, pixels, &scan0_bitmap);
    if (status == 0) {
        status = clone(scan0_bitmap, bitmap);   /* the clone owns a copy of the pixels */
        dispose(scan0_bitmap);
    }
    free(pixels);
    return status;
}

/* Runs when Mono loads this library (at the first CreateDIBSection, before any FromHbitmap):
 * maps gdiplus' GdipCreateBitmapFromHBITMAP to this file, then every other gdiplus call back to
 * libgdiplus (Mono takes the newest entry for a library unless an entry names the function). */
__attribute__((constructor)) static void redirect_from_hbitmap(void)
{
    void (*insert)(void *, const char *, const char *, const char *, const char *);
    char path[PATH_MAX];
    Dl_info info;

    insert = (void (*)(void *, const char *, const char *, const char *, const char *))dlsym(RTLD_DEFAULT, "mono_dllmap_insert");
    if (!insert || !dladdr((void *)redirect_from_hbitmap, &info) || !realpath(info.dli_fname, path))
        return;
    insert(NULL, "gdiplus", "GdipCreateBitmapFromHBITMAP", path, "GdipCreateBitmapFromHBITMAP");
    insert(NULL, "gdiplus", NULL, GDIPLUS, NULL);
}
