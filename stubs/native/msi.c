/* Stand-in for Windows Installer's msi.dll MsiLocateComponentW. The installed components are the
 * lines "{component id}=key path" of the file named by the environment variable
 * HISTCLIENT_MSI_COMPONENTS. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "wide.h"

#define INSTALLSTATE_MOREDATA (-3)
#define INSTALLSTATE_INVALIDARG (-2)
#define INSTALLSTATE_UNKNOWN (-1)
#define INSTALLSTATE_LOCAL 3

int32_t MsiLocateComponentW(const uint16_t *componentId, uint16_t *pathBuffer, int32_t *length)
{
    char id[256], line[2048];
    const char *table = getenv("HISTCLIENT_MSI_COMPONENTS");
    FILE *file;

    if (componentId == NULL || (pathBuffer != NULL && length == NULL))
        return INSTALLSTATE_INVALIDARG;
    if (table == NULL || (file = fopen(table, "r")) == NULL)
        return INSTALLSTATE_UNKNOWN;
    wide_to_utf8(componentId, id, sizeof id);

    while (fgets(line, sizeof line, file)) {
        char *equals = strchr(line, '=');
        if (equals == NULL) continue;
        *equals = '\0';
        if (strcasecmp(trim(line), id) == 0) {
            char *path = trim(equals + 1);
            int32_t needed = (int32_t)utf8_wide_length(path);
            fclose(file);
            if (pathBuffer == NULL || *length <= needed) {
                if (length) *length = needed;
                return INSTALLSTATE_MOREDATA;
            }
            *length = (int32_t)utf8_to_wide(path, pathBuffer, (size_t)*length);
            return INSTALLSTATE_LOCAL;
        }
    }
    fclose(file);
    return INSTALLSTATE_UNKNOWN;
}
