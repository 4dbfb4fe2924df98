/* Stand-in for RtlMoveMemory of Windows' kernel32.dll, which Linux lacks: it moves the bytes
 * as memmove does. */
#include <string.h>

void RtlMoveMemory(void *dest, const void *src, unsigned int size)
{
    memmove(dest, src, size);
}
