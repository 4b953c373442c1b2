/* Stand-in for the kernel32 call the game makes: Linux paths have no short form, so
   GetShortPathNameW hands back the (UTF-8) path it is given when it exists and fits the buffer.
   Its error is left in errno, where Mono reads the last error of a SetLastError import. */
#include <errno.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

uint32_t GetShortPathNameW(const char *longPath, char *shortPath, uint32_t cchBuffer) {
	if (!longPath) { errno = 87; return 0; } /* ERROR_INVALID_PARAMETER */
	const char *p = strncmp(longPath, "\\\\?\\", 4) == 0 ? longPath + 4 : longPath;
	if (access(p, F_OK) != 0) { errno = 2; return 0; } /* ERROR_FILE_NOT_FOUND */
	size_t n = strlen(longPath);
	if (!shortPath || n + 1 > cchBuffer) { errno = 122; return 0; } /* ERROR_INSUFFICIENT_BUFFER */
	memcpy(shortPath, longPath, n + 1);
	return (uint32_t)n;
}
