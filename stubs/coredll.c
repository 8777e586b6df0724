/*
 * Stand-in for the device's coredll.dll (Windows CE's core OS library), built as libcoredll.so beside
 * the programs that import it. There is no Windows CE here: each entry point lets the calling code run
 * and reports that nothing was done where the OS would have acted (no window, no sound, no font).
 */
#include <stdint.h>

typedef struct { unsigned char op, flags, alpha, format; } BlendFunction;

/* The device's renderer blends the source DC onto the destination; there is none to blend here. */
int AlphaBlend(void *hdcDest, int xDest, int yDest, int cxDest, int cyDest, void *hdcSrc,
               int xSrc, int ySrc, int cxSrc, int cySrc, BlendFunction blend) { return 1; }
void *FindWindowW(const uint16_t *cls, const uint16_t *window) { return 0; }
void *GetForegroundWindow(void) { return 0; }
int EnableWindow(void *hwnd, int enable) { return 0; }
int ShowWindow(void *hwnd, int cmdShow) { return 0; }
int PlaySoundW(const uint16_t *path, void *module, unsigned int flags) { return 0; }
int AddFontResourceW(const uint16_t *path) { return 0; }
void *CreateWindowEx(unsigned int exStyle, const void *cls, const void *name, unsigned int style, int x,
                     int y, int w, int h, void *parent, void *menu, void *instance, void *param) { return 0; }
