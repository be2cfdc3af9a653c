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

/* No engine holds a project: nothing is handed back. */
EXPORT int CsCppGetCurrentProject(char **pJsonProject, int *length)
{
    *pJsonProject = NULL;
    *length = 0;
    return 0;
}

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

/* The previewer's calls: the callback is kept, and input, results and the developer server are
 * accepted; no app is loaded, so nothing calls back and no form is shown (form id 0). */
static void *callback;

EXPORT int CsCppSetCallback(void *callBackDelegate)
{
    callback = callBackDelegate;
    return 0;
}

EXPORT int CsCppBinaryLoad(const char *customerCd, int activateType, const char *userId, const char *password,
                           const char *proxyHostName, int proxyPort) { return 0; }
EXPORT int CsCppBinaryUnLoad(void) { return 0; }
EXPORT int CsCppCloseDatabase(void) { return 0; }
EXPORT int CsCppFormRotate(unsigned char orientation) { return 0; }
EXPORT int CsCppPointerDown(int x, int y, int64_t time) { return 0; }
EXPORT int CsCppPointerUp(int x, int y, int64_t time) { return 0; }
EXPORT int CsCppPointerMove(int x, int y, int64_t time) { return 0; }
EXPORT int CsCppPointerLongPress(int x, int y, int64_t time) { return 0; }
EXPORT int CsCppPointerScale(int x, int y, double scale, int64_t time) { return 0; }
EXPORT int CsCppWheelScroll(int x, int y, double delta, int64_t time) { return 0; }
EXPORT int CsCppKeyPress(int keyCode, int isAltPressed, int isCtrlPressed, int isShiftPressed, int isWinPressed) { return 0; }

EXPORT int CsCppGetNowForm(int64_t *formId)
{
    *formId = 0;
    return 0;
}

EXPORT int CsCppSetFocus(int64_t llId) { return 0; }
EXPORT int CsCppGetControlInfo(int64_t uniId, void *info) { return 0; }
EXPORT int CsCppGetPrevNextControlTextInfo(int64_t uniId, void *info) { return 0; }
EXPORT int CsCppSetControlText(int64_t llId, const char *value) { return 0; }
EXPORT int CsCppSetControlDateTime(int64_t llId, int year, int month, int day, int hour, int minute, int second) { return 0; }
EXPORT int CsCppSetComboIndex(int64_t llId, int lIndex) { return 0; }
EXPORT int CsCppSetLogicResult(const char *value) { return 0; }
EXPORT int CsCppSetLogicResultInt64(int64_t value) { return 0; }
EXPORT int CsCppSetLogicResultDateTime(int year, int month, int day, int hour, int minute, int second) { return 0; }
EXPORT int CsCppPauseLogic(void) { return 0; }
EXPORT int CsCppResumeLogic(void) { return 0; }
EXPORT int CsCppAsyncExec(const char *execName) { return 0; }

/* The developer server is accepted and started by no one; it has no name to report. */
EXPORT int CsCppDevEnvStartServer(const char *pairingCode, int port) { return 0; }
EXPORT int CsCppDevEnvStop(void) { return 0; }

EXPORT int CsCppDevEnvGetName(char **pResult, int *iResultLength)
{
    *pResult = NULL;
    *iResultLength = 0;
    return 0;
}

EXPORT int CsCppFree(void *pTarget)
{
    free(pTarget);
    return 0;
}
