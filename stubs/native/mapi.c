/* Stand-in for the mail client's MAPI32.DLL MAPISendDocuments. Instead of opening a new message,
 * each call records one message in the folder named by the environment variable
 * HISTCLIENT_MAPI_OUTBOX: a file holding a line "path<TAB>name" for each attached document. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define SUCCESS_SUCCESS 0u
#define MAPI_E_FAILURE 2u

/* Copies the next delim-separated part of *list into out and moves *list past it. */
static void next_part(const char **list, char delim, char *out, size_t size)
{
    size_t n = 0;
    const char *p = *list;
    while (p && *p && *p != delim) {
        if (n + 1 < size) out[n++] = *p;
        p++;
    }
    out[n] = '\0';
    *list = (p && *p == delim) ? p + 1 : p;
}

uint32_t MAPISendDocuments(void *uiParam, const char *delimChar, const char *fullPaths,
                           const char *fileNames, uint32_t reserved)
{
    static unsigned counter;
    const char *outbox = getenv("HISTCLIENT_MAPI_OUTBOX");
    char delim = (delimChar && *delimChar) ? *delimChar : ';';
    char message[4096], path[2048], name[1024];
    FILE *file;
    (void)uiParam;
    (void)reserved;

    if (outbox == NULL || fullPaths == NULL || *fullPaths == '\0')
        return MAPI_E_FAILURE;
    snprintf(message, sizeof message, "%s/message-%d-%u.txt", outbox, (int)getpid(), ++counter);
    if ((file = fopen(message, "w")) == NULL)
        return MAPI_E_FAILURE;
    while (*fullPaths) {
        next_part(&fullPaths, delim, path, sizeof path);
        next_part(&fileNames, delim, name, sizeof name);
        fprintf(file, "%s\t%s\n", path, name);
    }
    fclose(file);
    return SUCCESS_SUCCESS;
}
