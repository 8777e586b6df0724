/*
 * Stand-in for the device's coredll.dll (Windows CE's core OS library), built as libcoredll.so beside
 * the programs that import it. There is no Windows CE here: each entry point lets the calling code run
 * and reports that nothing was done where the OS would have acted.
 */
typedef struct { unsigned char op, flags, alpha, format; } BlendFunction;

/* The device's renderer blends the source DC onto the destination; there is none to blend here. */
int AlphaBlend(void *hdcDest, int xDest, int yDest, int cxDest, int cyDest, void *hdcSrc,
               int xSrc, int ySrc, int cxSrc, int cySrc, BlendFunction blend) { return 1; }
void *CreateWindowEx(unsigned int exStyle, const void *cls, const void *name, unsigned int style, int x,
                     int y, int w, int h, void *parent, void *menu, void *instance, void *param) { return 0; }
