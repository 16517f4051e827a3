/* Stand-in for the Windows DLLs that sxJni calls (msvcrt.dll, oleaut32, user32.dll),
 * built into libwinapi.so for Mono on Linux: only the members whose libc namesakes
 * are missing or differ. malloc, free and strlen come from libc through this
 * library's own link. */
#include <errno.h>
#include <iconv.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

void *malloc(size_t size);
void free(void *p);

int _getpid(void)
{
	return getpid();
}

/* msvcrt's mbstowcs writes 16-bit wide characters: UTF-8 to UTF-16. */
uint32_t mbstowcs(uint16_t *wide, const char *s, uint32_t count)
{
	iconv_t cd = iconv_open("UTF-16LE", "UTF-8");
	char *in = (char *)s, *out = (char *)wide;
	size_t inLeft = strlen(s) + 1, outLeft = (size_t)count * 2;
	size_t r = iconv(cd, &in, &inLeft, &out, &outLeft);
	iconv_close(cd);
	if (r == (size_t)-1 && errno != E2BIG)
		return (uint32_t)-1;
	uint32_t written = (uint32_t)((out - (char *)wide) / 2);
	return inLeft == 0 ? written - 1 : written;
}

/* Sets the variant's vt to VT_EMPTY and returns S_OK. */
int32_t VariantClear(uint16_t *variant)
{
	*variant = 0;
	return 0;
}

/* A string handle is a copy of the string. */
void *DdeCreateStringHandleW(uint32_t inst, const uint16_t *s, int32_t codePage)
{
	size_t n = 0;
	while (s[n])
		n++;
	uint16_t *copy = malloc((n + 1) * 2);
	return memcpy(copy, s, (n + 1) * 2);
}

int32_t DdeFreeStringHandle(uint32_t inst, void *hsz)
{
	if (!hsz)
		return 0;
	free(hsz);
	return 1;
}
