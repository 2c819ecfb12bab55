/*
 * Stand-in for the Windows registry read of advapi32 (RegOpenKeyEx, RegQueryValueEx) that
 * CmSdkScope calls through DllImport("advapi32"). Built into libadvapi32.so by the build.
 *
 * Values come from a plain settings file: the file named by the environment variable
 * BRIMEREL_REGISTRY_FILE, else "registry.ini" beside this library. The file has sections named
 * by the full key path and "name=value" lines:
 *
 *   [HKEY_LOCAL_MACHINE\Software\Vendor\Product]
 *   InstDir=/opt/product
 *
 * Only HKEY_LOCAL_MACHINE and string values (REG_SZ) are answered. Strings are UTF-8 (Mono passes
 * them so for CharSet.Auto); sizes are in bytes and count the terminating zero.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_MORE_DATA 234
#define REG_SZ 1
#define HKEY_LOCAL_MACHINE ((uintptr_t)0x80000002u)

static const char *root_name = "HKEY_LOCAL_MACHINE";

static void settings_path(char *path, size_t size)
{
    const char *named = getenv("BRIMEREL_REGISTRY_FILE");
    if (named && *named) {
        snprintf(path, size, "%s", named);
        return;
    }
    Dl_info info;
    path[0] = '\0';
    if (dladdr((void *)&settings_path, &info) && info.dli_fname) {
        const char *slash = strrchr(info.dli_fname, '/');
        if (slash)
            snprintf(path, size, "%.*s/registry.ini", (int)(slash - info.dli_fname), info.dli_fname);
        else
            snprintf(path, size, "registry.ini");
    }
}

static void trim(char *s)
{
    size_t n = strlen(s);
    while (n > 0 && (s[n - 1] == '\n' || s[n - 1] == '\r' || s[n - 1] == ' ' || s[n - 1] == '\t'))
        s[--n] = '\0';
    size_t lead = strspn(s, " \t");
    if (lead)
        memmove(s, s + lead, n - lead + 1);
}

/* Key names compare case-insensitively, with '/' and '\' alike. */
static int same_key(const char *a, const char *b)
{
    for (; *a && *b; a++, b++) {
        char ca = *a == '/' ? '\\' : *a, cb = *b == '/' ? '\\' : *b;
        if (ca >= 'A' && ca <= 'Z') ca += 'a' - 'A';
        if (cb >= 'A' && cb <= 'Z') cb += 'a' - 'A';
        if (ca != cb)
            return 0;
    }
    return *a == *b;
}

/*
 * Looks the key up; with a value name, copies the value into a new buffer. Returns 1 when the key
 * (and the value, if one is asked for) exists.
 */
static int lookup(const char *key, const char *value_name, char **value)
{
    char path[4096], line[8192];
    settings_path(path, sizeof path);
    FILE *file = fopen(path, "r");
    if (!file)
        return 0;
    int in_key = 0, found = 0;
    while (fgets(line, sizeof line, file)) {
        trim(line);
        if (line[0] == '\0' || line[0] == ';' || line[0] == '#')
            continue;
        if (line[0] == '[') {
            char *end = strrchr(line, ']');
            if (end)
                *end = '\0';
            in_key = same_key(line + 1, key);
            if (in_key && !value_name) {
                found = 1;
                break;
            }
            continue;
        }
        if (!in_key || !value_name)
            continue;
        char *eq = strchr(line, '=');
        if (!eq)
            continue;
        *eq = '\0';
        trim(line);
        if (strcasecmp(line, value_name) == 0) {
            char *text = eq + 1;
            trim(text);
            *value = strdup(text);
            found = 1;
            break;
        }
    }
    fclose(file);
    return found;
}

int RegOpenKeyEx(uintptr_t hKey, const char *subKey, uint32_t options, int32_t sam, void **phkResult)
{
    (void)options;
    (void)sam;
    if (hKey != HKEY_LOCAL_MACHINE || !subKey || !phkResult)
        return ERROR_FILE_NOT_FOUND;
    size_t size = strlen(root_name) + strlen(subKey) + 2;
    char *key = malloc(size);
    snprintf(key, size, "%s\\%s", root_name, subKey);
    if (!lookup(key, NULL, NULL)) {
        free(key);
        return ERROR_FILE_NOT_FOUND;
    }
    *phkResult = key; /* the handle is the full key name */
    return ERROR_SUCCESS;
}

int RegQueryValueEx(void *hKey, const char *valueName, int32_t reserved, uint32_t *type, char *data, uint32_t *cbData)
{
    (void)reserved;
    char *value = NULL;
    if (!hKey || !cbData || !lookup((const char *)hKey, valueName ? valueName : "", &value))
        return ERROR_FILE_NOT_FOUND;
    uint32_t needed = (uint32_t)strlen(value) + 1;
    if (type)
        *type = REG_SZ;
    int result = ERROR_SUCCESS;
    if (data) {
        if (*cbData < needed) {
            result = ERROR_MORE_DATA;
        } else {
            memcpy(data, value, needed);
        }
    }
    *cbData = needed;
    free(value);
    return result;
}

int RegCloseKey(void *hKey)
{
    free(hKey);
    return ERROR_SUCCESS;
}
