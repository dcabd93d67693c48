/* Shared helpers of the Windows stand-ins: UTF-16 strings (as Windows' W functions take them)
 * to and from UTF-8, and reading a "name=value" line. */
#ifndef HISTCLIENT_STUBS_WIDE_H
#define HISTCLIENT_STUBS_WIDE_H
#include <stddef.h>
#include <stdint.h>

/* Converts a NUL-terminated UTF-16 string to UTF-8 in out (size bytes, always terminated). */
void wide_to_utf8(const uint16_t *in, char *out, size_t size);
/* Converts UTF-8 to UTF-16 in out (size units, terminated when size > 0); returns the units
 * written, without the terminator, cut to size - 1. */
size_t utf8_to_wide(const char *in, uint16_t *out, size_t size);
/* Counts the UTF-16 units that utf8_to_wide gives for in. */
size_t utf8_wide_length(const char *in);
/* Removes white space at both ends of s, in place; returns s. */
char *trim(char *s);
#endif
