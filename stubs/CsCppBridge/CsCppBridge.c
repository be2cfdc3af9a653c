/*
 * Stand-in for CsCppBridge.dll, the product's native engine, which is not rebuilt here.
 * It exports the functions that the program's jobs reach, does no hidden work, and answers
 * what lets the managed code go on: success, the caller's own bytes handed back, or nothing
 * written. Built with gcc into a library named CsCppBridge.dll so that
 * DllImport("CsCppBridge.dll") finds it beside the assemblies.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

/* The drawing target the managed side rebinds: its own pixel buffer, 32 bits a pixel. */
static uint32_t *pixels;
static int pixel_width;
static int pixel_height;

EXPORT int CsCppCreate(const char *path, const char *osVersion, int appType) { return 0; }
EXPORT int CsCppSetMode(unsigned char mode, int isOutputDebugLog, int maxStackCount) { return 0; }
EXPORT int CsCppSetRootDirectory(const char *sqlitePath, const char *objectPath, const char *iconPath,
                                 const char *dirPath, const char *projName) { return 0; }
EXPORT int CsCppCreateSystemTable(void) { return 0; }

EXPORT int CsCppRebind(void *pixelArray, int width, int height, double density)
{
    pixels = (uint32_t *)pixelArray;
    pixel_width = width;
    pixel_height = height;
    return 0;
}

/* No engine draws the form: the bound buffer is filled plain white. */
EXPORT int CsCppDraw(int64_t interval)
{
    if (pixels != NULL && pixel_width > 0 && pixel_height > 0) {
        for (long i = 0; i < (long)pixel_width * pixel_height; i++) {
            pixels[i] = 0xFFFFFFFFu;
        }
    }
    return 0;
}

EXPORT int CsCppImportFormBinary(int64_t formId, const unsigned char *b, int size) { return 0; }

/* The header is the 64 bytes the managed side wrote at the start of the .uap. */
EXPORT int CsCppGetAppHeader(const unsigned char *buff, void *info)
{
    if (buff != NULL && info != NULL) {
        memcpy(info, buff, 64);
    }
    return 0;
}

EXPORT int CsCppEncodeXid(const unsigned char *id, unsigned char *s) { return 0; }
EXPORT int CsCppDecodeXid(const unsigned char *s, unsigned char *id) { return 0; }

/* No encryption: a copy of the bytes as they are, freed by CsCppFree. */
EXPORT int CsCppUapEncrypt(const unsigned char *src, int dataLen, unsigned char **dest)
{
    *dest = (unsigned char *)malloc(dataLen > 0 ? dataLen : 1);
    if (*dest == NULL) {
        return 0;
    }
    memcpy(*dest, src, dataLen);
    return dataLen;
}

EXPORT int CsCppFree(void *pTarget)
{
    free(pTarget);
    return 0;
}
