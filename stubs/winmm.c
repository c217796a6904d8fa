/* Stand-in for the Windows sound library winmm.dll (not the real one): PlaySound prints the file
 * that it was asked to play on standard error and reports success. Mono loads it as
 * libwinmm.so for [DllImport("winmm.dll")] through LD_LIBRARY_PATH. */
#include <stdio.h>

int PlaySound(const char *name, int module, int flags)
{
    fprintf(stderr, "PlaySound: %s\n", name ? name : "");
    fflush(stderr);
    return 1;
}
