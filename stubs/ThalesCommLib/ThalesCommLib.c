/*
 * Stand-in for ThalesCommLib.dll, the vendor's licence server client, which can't be had here.
 * It holds the functions that ThalesCommMethods calls, with the signatures it declares; the
 * licence server behind it always refuses. Built with gcc to a shared library named
 * ThalesCommLib.dll.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

/* The size of the callers' StringBuilder buffers (BUFFERSIZES.MaxBuffDefault). */
#define MAX_BUFF 260

typedef struct
{
    const char *server;
    char lastRefusal[MAX_BUFF];
} Session;

/* C# bool arrives as a 4-byte BOOL. */
void *Initialize(int32_t isProdServer)
{
    Session *session = calloc(1, sizeof(Session));
    if (session != NULL)
    {
        session->server = isProdServer ? "production" : "development";
    }
    return session;
}

void UnInitialize(void *t)
{
    free(t);
}

static void Refuse(Session *session, const char *what)
{
    snprintf(session->lastRefusal, MAX_BUFF, "The %s licence server refused the request: %s", session->server, what);
}

void *SearchPKIDWrapper(void *t, const char *pkID, char *response, int32_t *length)
{
    char what[MAX_BUFF];
    snprintf(what, sizeof what, "no licence found for key '%s'", pkID != NULL ? pkID : "");
    Refuse(t, what);
    if (response != NULL)
    {
        response[0] = '\0';
    }
    *length = 0;
    return NULL;
}

int32_t GetLicenseTypeWrapper(void *t, char *featureName)
{
    Refuse(t, "no licence is configured");
    featureName[0] = '\0';
    return -1; /* LicenseType.Invalid */
}

int32_t GetQuantityDetailsWrapper(void *t, int32_t *total, int32_t *available)
{
    Refuse(t, "no licence is configured");
    *total = 0;
    *available = 0;
    return 0;
}

int32_t GetExpiryWrapper(void *t, char *value)
{
    value[0] = '\0';
    return 0;
}

int32_t CheckLicenseStatusWrapper(void *t, int32_t licQueryType)
{
    Refuse(t, "no licence is configured");
    return 0;
}

int32_t GetErrorDetailsWrapper(void *t, char *value)
{
    snprintf(value, MAX_BUFF, "%s", ((Session *)t)->lastRefusal);
    return 0;
}
