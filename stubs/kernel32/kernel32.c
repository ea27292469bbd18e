/*
 * Stand-in (stubs/): the two kernel32 functions that ReadWriteConfig imports with
 * [DllImport("kernel32")], for a system without Windows. The library's build compiles it
 * with gcc into libkernel32.so beside the program. Strings cross as UTF-8; sections and
 * keys are matched without regard to case; a missing file, section or key gives the default.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

/* the whole file, NUL-terminated; an empty string when it cannot be read */
static char *read_file(const char *path)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    long len = 0;
    char *buf;
    if (f && fseek(f, 0, SEEK_END) == 0) len = ftell(f);
    if (len < 0) len = 0;
    buf = calloc(len + 1, 1);
    if (f) {
        rewind(f);
        len = (long)fread(buf, 1, len, f);
        buf[len] = 0;
        fclose(f);
    }
    return buf;
}

/* [*b, *e) trimmed of white space */
static void trim(const char **b, const char **e)
{
    while (*b < *e && isspace((unsigned char)**b)) (*b)++;
    while (*e > *b && isspace((unsigned char)(*e)[-1])) (*e)--;
}

static int same(const char *b, const char *e, const char *name)
{
    return (size_t)(e - b) == strlen(name) && strncasecmp(b, name, e - b) == 0;
}

/*
 * Finds the section and the key in the text. Gives the end of the section's last line
 * (or NULL when there is no such section), and the key's line and value (NULL when none).
 */
static void find(const char *text, const char *section, const char *key, const char **section_end,
                 const char **line, const char **line_end, const char **value, const char **value_end)
{
    const char *p = text;
    int in = 0;
    *section_end = *line = *value = NULL;
    while (*p) {
        const char *next = strchr(p, '\n'), *b = p, *e;
        next = next ? next + 1 : p + strlen(p);
        e = next;
        trim(&b, &e);
        if (b < e && *b == '[') {
            const char *nb = b + 1, *ne = memchr(b, ']', e - b);
            if (ne) {
                trim(&nb, &ne);
                in = same(nb, ne, section);
                if (in) *section_end = next;
            }
        } else if (in) {
            const char *eq = b < e ? memchr(b, '=', e - b) : NULL, *kb = b, *ke = eq;
            if (b < e) *section_end = next;
            if (eq && *b != ';') {
                trim(&kb, &ke);
                if (key && same(kb, ke, key)) {
                    *line = p;
                    *line_end = next;
                    *value = eq + 1;
                    *value_end = e;
                    trim(value, value_end);
                    return;
                }
            }
        }
        p = next;
    }
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char *text = read_file(path);
    const char *section_end, *line, *line_end, *value = def ? def : "", *value_end;
    int n;
    find(text, section, key, &section_end, &line, &line_end, &value, &value_end);
    if (!line) {
        value = def ? def : "";
        value_end = value + strlen(value);
    }
    n = (int)(value_end - value);
    if (n > size - 1) {
        n = size - 1;
        while (n > 0 && ((unsigned char)value[n] & 0xC0) == 0x80) n--; /* not inside a UTF-8 character */
    }
    if (size > 0) {
        memcpy(ret, value, n);
        ret[n] = 0;
    }
    free(text);
    return n;
}

int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    char *text = read_file(path);
    const char *section_end, *line, *line_end, *old, *old_end, *at, *rest;
    FILE *f;
    size_t len = strlen(text);
    find(text, section, key, &section_end, &line, &line_end, &old, &old_end);
    if (line) {
        at = line;
        rest = line_end;
    } else {
        at = rest = section_end ? section_end : text + len;
    }
    f = path ? fopen(path, "wb") : NULL;
    if (!f) {
        free(text);
        return 0;
    }
    fwrite(text, 1, at - text, f);
    if (at > text && at[-1] != '\n') fputc('\n', f);
    if (!section_end) fprintf(f, "[%s]\n", section);
    fprintf(f, "%s=%s\n", key, value ? value : "");
    fwrite(rest, 1, text + len - rest, f);
    fclose(f);
    free(text);
    return 1;
}
