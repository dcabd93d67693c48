/* Shared helpers of the Windows stand-ins (see wide.h). */
#include <ctype.h>
#include <string.h>
#include "wide.h"

void wide_to_utf8(const uint16_t *in, char *out, size_t size)
{
    size_t n = 0;
    for (; in && *in; in++) {
        uint32_t c = *in;
        char buf[3];
        size_t len;
        if (c < 0x80) { buf[0] = (char)c; len = 1; }
        else if (c < 0x800) { buf[0] = (char)(0xC0 | (c >> 6)); buf[1] = (char)(0x80 | (c & 0x3F)); len = 2; }
        else { buf[0] = (char)(0xE0 | (c >> 12)); buf[1] = (char)(0x80 | ((c >> 6) & 0x3F)); buf[2] = (char)(0x80 | (c & 0x3F)); len = 3; }
        if (n + len >= size) break;
        memcpy(out + n, buf, len);
        n += len;
    }
    if (size > 0) out[n] = '\0';
}

/* Decodes one UTF-8 character at *p, moving *p past it. */
static uint16_t next_char(const unsigned char **p)
{
    const unsigned char *s = *p;
    uint16_t c = s[0];
    if (c >= 0xE0 && s[1] && s[2]) { c = (uint16_t)(((c & 0x0F) << 12) | ((s[1] & 0x3F) << 6) | (s[2] & 0x3F)); *p += 3; }
    else if (c >= 0xC0 && s[1]) { c = (uint16_t)(((c & 0x1F) << 6) | (s[1] & 0x3F)); *p += 2; }
    else { *p += 1; }
    return c;
}

size_t utf8_to_wide(const char *in, uint16_t *out, size_t size)
{
    const unsigned char *p = (const unsigned char *)in;
    size_t n = 0;
    if (size == 0) return 0;
    while (*p && n + 1 < size) out[n++] = next_char(&p);
    out[n] = 0;
    return n;
}

size_t utf8_wide_length(const char *in)
{
    const unsigned char *p = (const unsigned char *)in;
    size_t n = 0;
    while (*p) { next_char(&p); n++; }
    return n;
}

char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) end--;
    *end = '\0';
    return s;
}
