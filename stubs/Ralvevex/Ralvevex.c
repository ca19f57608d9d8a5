/*
 * Stand-in for RalvevexFilechckZbi.dll and RalvevexFilechckKit.dll, the vendor's licensing
 * library, which can't be had here. One source, built twice with gcc. Opening it works; its
 * licence server side always refuses. It holds only the functions that the jobs call, with the
 * signatures that RalvevexZbi declares.
 *
 * Like the customer's own build of the library, it knows the security constants that MainWindow
 * passes to init (7, 777, 400): every call whose wrapper subtracts SecurityOffset returns its
 * code plus the offset that CalculateSecurityOffSet gives for the SecurityValue sent to
 * NalpLibOpen. The other calls return plain codes.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define SECURITY_X 7u
#define SECURITY_Y 777u
#define SECURITY_Z 400u

/* The stand-in's own codes; -1079 and -1080 are left alone, as the callers take them as success. */
#define ENTITLEMENT_NOT_FOUND -9001
#define SERVER_REFUSED -9002

static int32_t securityOffset;

static char *Copy(const char *text)
{
    char *copy = malloc(strlen(text) + 1);
    if (copy != NULL)
    {
        strcpy(copy, text);
    }
    return copy;
}

int32_t NalpLibOpen(const char *xmlParams)
{
    const char *value = strstr(xmlParams, "<SecurityValue>");
    uint32_t securityValue = value != NULL ? (uint32_t)strtoul(value + strlen("<SecurityValue>"), NULL, 10) : 0;
    securityOffset = (int32_t)(SECURITY_X + (securityValue * SECURITY_Y) % SECURITY_Z);
    return 0;
}

int32_t NSAValidateLibrary(int32_t customerID, int32_t productID)
{
    return 0;
}

int32_t NSLGetVersion(char **version)
{
    *version = Copy("Licensing library stand-in 1.0 (no licence server)");
    return 0;
}

int32_t NSLFree(void *memory)
{
    free(memory);
    return 0;
}

/* Reports the machine it runs on: status 1 under a hypervisor, with the product name. */
int32_t NSLGetVMInfo(uint32_t *isVM, char **vmType)
{
    char line[4096];
    char name[256] = "";
    FILE *file = fopen("/proc/cpuinfo", "r");
    *isVM = 0;
    while (file != NULL && fgets(line, sizeof line, file) != NULL)
    {
        if (strncmp(line, "flags", 5) == 0 && strstr(line, " hypervisor") != NULL)
        {
            *isVM = 1;
        }
    }
    if (file != NULL)
    {
        fclose(file);
    }
    file = fopen("/sys/class/dmi/id/product_name", "r");
    if (file != NULL)
    {
        if (fgets(name, sizeof name, file) == NULL)
        {
            name[0] = '\0';
        }
        fclose(file);
    }
    name[strcspn(name, "\r\n")] = '\0';
    *vmType = Copy(name);
    return 0 + securityOffset;
}

int32_t NSLGetTokenInfo(const char *tokenName, uint32_t *tokenMax, uint32_t *tokenAmt, int32_t *tokenStatus)
{
    return ENTITLEMENT_NOT_FOUND + securityOffset;
}

int32_t NSLReturnTokens(const char *tokenName, uint32_t tokenAmt, const char *licenseNo)
{
    return SERVER_REFUSED + securityOffset;
}

int32_t NSLReturnLicense(const char *licenseCode, int32_t *licenseStatus)
{
    return SERVER_REFUSED + securityOffset;
}

int32_t NalpGetErrorMsg(int32_t errorNumber, char **errorMessage)
{
    char text[64];
    switch (errorNumber)
    {
        case ENTITLEMENT_NOT_FOUND:
            *errorMessage = Copy("NSL entitlement not found");
            break;
        case SERVER_REFUSED:
            *errorMessage = Copy("The licence server refused the request");
            break;
        default:
            snprintf(text, sizeof text, "Unknown error %d", errorNumber);
            *errorMessage = Copy(text);
            break;
    }
    return 0;
}

int32_t NSASendCache(const char *username, uint32_t *txnID)
{
    return 0;
}

int32_t NSAAppStop(const char *username, const char *nsaClientData, uint32_t *txnID)
{
    return 0;
}

int32_t NalpLibClose(void)
{
    return 0;
}
