/* Stand-in for shell32's CommandLineToArgvW and kernel32's LocalFree, which BootstrapperCore's
   Command.GetCommandLineArgs calls. Strings are UTF-16 (Mono marshals LPWStr as UTF-16). The
   splitting follows the Windows rules: white space separates arguments, double quotes group,
   2n backslashes before a quote give n backslashes and a quote mark, 2n+1 give n backslashes
   and a literal quote. The result is one block: the pointer array followed by the strings. */
#include <stdlib.h>
#include <stdint.h>

typedef uint16_t wchar16;

static int is_space(wchar16 c) { return c == ' ' || c == '\t' || c == '\n' || c == '\r'; }

/* Splits into out (may be NULL to count); returns number of arguments, *chars the UTF-16 units needed. */
static int split(const wchar16 *s, wchar16 **argv, wchar16 *out, size_t *chars)
{
    int argc = 0;
    size_t n = 0;
    while (*s) {
        while (is_space(*s)) s++;
        if (!*s) break;
        if (argv) argv[argc] = out + n;
        int quoted = 0;
        while (*s && (quoted || !is_space(*s))) {
            if (*s == '\\') {
                size_t slashes = 0;
                while (*s == '\\') { slashes++; s++; }
                if (*s == '"') {
                    for (size_t i = 0; i < slashes / 2; i++) { if (out) out[n] = '\\'; n++; }
                    if (slashes % 2) { if (out) out[n] = '"'; n++; s++; }
                } else {
                    for (size_t i = 0; i < slashes; i++) { if (out) out[n] = '\\'; n++; }
                }
            } else if (*s == '"') {
                if (quoted && s[1] == '"') { if (out) out[n] = '"'; n++; s += 2; continue; }
                quoted = !quoted; s++;
            } else {
                if (out) out[n] = *s; n++; s++;
            }
        }
        if (out) out[n] = 0; n++;
        argc++;
    }
    *chars = n;
    return argc;
}

wchar16 **CommandLineToArgvW(const wchar16 *cmdLine, int *pNumArgs)
{
    static const wchar16 empty[] = { 0 };
    size_t chars;
    if (!cmdLine) cmdLine = empty;
    int argc = split(cmdLine, NULL, NULL, &chars);
    wchar16 **block = malloc((argc + 1) * sizeof(wchar16 *) + chars * sizeof(wchar16));
    if (!block) return NULL;
    split(cmdLine, block, (wchar16 *)(block + argc + 1), &chars);
    block[argc] = NULL;
    if (pNumArgs) *pNumArgs = argc;
    return block;
}

void *LocalFree(void *memory)
{
    free(memory);
    return NULL;
}
