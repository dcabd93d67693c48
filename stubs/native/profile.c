/* Stand-in for Windows' kernel32 GetProfileStringW, which reads the per-user profile (win.ini).
 * Here the profile is the INI file named by the environment variable HISTCLIENT_PROFILE; section
 * and key names are compared without case, as Windows does. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "wide.h"

/* Copies value into the caller's buffer as Windows does: cut to size - 1, always terminated. */
static uint32_t copy_out(const char *value, uint16_t *buffer, uint32_t size)
{
    if (buffer == NULL || size == 0) return 0;
    return (uint32_t)utf8_to_wide(value, buffer, size);
}

uint32_t GetProfileStringW(const uint16_t *app, const uint16_t *key, const uint16_t *def,
                           uint16_t *buffer, uint32_t size)
{
    char section[256], name[256], fallback[1024], line[2048];
    const char *path = getenv("HISTCLIENT_PROFILE");
    int inSection = 0;
    FILE *file;

    wide_to_utf8(def, fallback, sizeof fallback);
    trim(fallback);
    if (app == NULL || key == NULL || path == NULL || (file = fopen(path, "r")) == NULL)
        return copy_out(fallback, buffer, size);
    wide_to_utf8(app, section, sizeof section);
    wide_to_utf8(key, name, sizeof name);

    while (fgets(line, sizeof line, file)) {
        char *text = trim(line), *equals;
        if (*text == '[') {
            char *close = strchr(text, ']');
            if (close) *close = '\0';
            inSection = strcasecmp(trim(text + 1), section) == 0;
        } else if (inSection && (equals = strchr(text, '=')) != NULL) {
            *equals = '\0';
            if (strcasecmp(trim(text), name) == 0) {
                fclose(file);
                return copy_out(trim(equals + 1), buffer, size);
            }
        }
    }
    fclose(file);
    return copy_out(fallback, buffer, size);
}
