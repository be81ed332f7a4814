/* Replacement of the two Windows profile calls of kernel32 that the script imports,
 * GetPrivateProfileString and WritePrivateProfileString, for Linux: built with gcc into
 * libkernel32.so. Strings come as UTF-16 (CharSet.Unicode); a backslash in the path is a folder
 * separator. Only the forms that the script calls are served. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t wchar;

/* A new UTF-8 copy of a UTF-16 string; NULL stays NULL. */
static char *utf8(const wchar *s) {
	if(!s) return NULL;
	size_t n = 0;
	while(s[n]) n++;
	char *out = malloc(n * 3 + 1), *p = out;
	for(size_t i = 0; i < n; i++) {
		uint32_t c = s[i];
		if(c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if(c < 0x80) {
			*p++ = c;
		} else if(c < 0x800) {
			*p++ = 0xC0 | c >> 6;
			*p++ = 0x80 | (c & 0x3F);
		} else if(c < 0x10000) {
			*p++ = 0xE0 | c >> 12;
			*p++ = 0x80 | (c >> 6 & 0x3F);
			*p++ = 0x80 | (c & 0x3F);
		} else {
			*p++ = 0xF0 | c >> 18;
			*p++ = 0x80 | (c >> 12 & 0x3F);
			*p++ = 0x80 | (c >> 6 & 0x3F);
			*p++ = 0x80 | (c & 0x3F);
		}
	}
	*p = 0;
	return out;
}

/* Writes UTF-8 text into a UTF-16 buffer of size units, cut to fit; returns the units written. */
static int utf16(const char *s, wchar *buf, int size) {
	const unsigned char *p = (const unsigned char *)s;
	int n = 0;
	while(*p) {
		uint32_t c = *p++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if(more) c &= 0x3F >> more;
		while(more-- > 0 && (*p & 0xC0) == 0x80) c = c << 6 | (*p++ & 0x3F);
		if(c >= 0x10000) {
			if(n + 2 > size - 1) break;
			buf[n++] = 0xD800 + ((c - 0x10000) >> 10);
			buf[n++] = 0xDC00 + ((c - 0x10000) & 0x3FF);
		} else {
			if(n + 1 > size - 1) break;
			buf[n++] = c;
		}
	}
	if(size > 0) buf[n] = 0;
	return n;
}

static char *trim(char *s) {
	while(*s == ' ' || *s == '\t') s++;
	size_t n = strlen(s);
	while(n > 0 && (s[n - 1] == ' ' || s[n - 1] == '\t')) s[--n] = 0;
	return s;
}

typedef struct {
	char **line;
	size_t count;
} lines;

/* The file's lines, without their line ends; none when the file is missing. */
static lines readlines(const char *path) {
	lines l = { NULL, 0 };
	FILE *f = fopen(path, "rb");
	if(!f) return l;
	char *text = NULL;
	size_t size = 0;
	FILE *mem = open_memstream(&text, &size);
	int c;
	while((c = fgetc(f)) != EOF) fputc(c, mem);
	fclose(mem);
	fclose(f);
	for(char *p = text; *p;) {
		char *end = strchr(p, '\n');
		size_t n = end ? (size_t)(end - p) : strlen(p);
		if(n > 0 && p[n - 1] == '\r') n--;
		l.line = realloc(l.line, (l.count + 1) * sizeof(char *));
		l.line[l.count++] = strndup(p, n);
		p = end ? end + 1 : p + strlen(p);
	}
	free(text);
	return l;
}

static void freelines(lines *l) {
	for(size_t i = 0; i < l->count; i++) free(l->line[i]);
	free(l->line);
}

/* Compares the section named in a "[name]" line, or the key of a "key=value" line, ignoring case. */
static int named(const char *line, int section, const char *name) {
	char *copy = strdup(line), *s = trim(copy), *end;
	int same = 0;
	if(section) {
		if(*s == '[' && (end = strchr(s, ']'))) {
			*end = 0;
			same = strcasecmp(trim(s + 1), name) == 0;
		}
	} else if(*s != '[' && (end = strchr(s, '='))) {
		*end = 0;
		same = strcasecmp(trim(s), name) == 0;
	}
	free(copy);
	return same;
}

static int issection(const char *line) {
	while(*line == ' ' || *line == '\t') line++;
	return *line == '[';
}

/* Finds the section's header line and the line after its last line; 0 when it is missing. */
static int findsection(lines *l, const char *section, size_t *start, size_t *end) {
	for(size_t i = 0; i < l->count; i++) {
		if(named(l->line[i], 1, section)) {
			*start = i;
			for(*end = i + 1; *end < l->count && !issection(l->line[*end]); (*end)++);
			return 1;
		}
	}
	return 0;
}

static long findkey(lines *l, size_t start, size_t end, const char *key) {
	for(size_t i = start + 1; i < end; i++) {
		if(named(l->line[i], 0, key)) return i;
	}
	return -1;
}

int GetPrivateProfileString(const wchar *section, const wchar *key, const wchar *def, wchar *buf, int size, const wchar *path) {
	char *s = utf8(section), *k = utf8(key), *d = utf8(def), *p = utf8(path);
	for(char *c = p; *c; c++) if(*c == '\\') *c = '/';
	lines l = readlines(p);
	size_t start, end;
	long i;
	int n;
	if(findsection(&l, s, &start, &end) && (i = findkey(&l, start, end, k)) >= 0) {
		n = utf16(trim(strchr(l.line[i], '=') + 1), buf, size);
	} else {
		n = utf16(d ? d : "", buf, size);
	}
	freelines(&l);
	free(s); free(k); free(d); free(p);
	return n;
}

int64_t WritePrivateProfileString(const wchar *section, const wchar *key, const wchar *value, const wchar *path) {
	char *s = utf8(section), *k = utf8(key), *v = utf8(value), *p = utf8(path);
	for(char *c = p; *c; c++) if(*c == '\\') *c = '/';
	lines l = readlines(p);
	size_t start, end;
	long i;
	int found = findsection(&l, s, &start, &end);
	if(!k) {
		/* a null key removes the whole section */
		if(found) {
			for(size_t j = start; j < end; j++) free(l.line[j]);
			memmove(l.line + start, l.line + end, (l.count - end) * sizeof(char *));
			l.count -= end - start;
		}
	} else if(!v) {
		/* a null value removes the key */
		if(found && (i = findkey(&l, start, end, k)) >= 0) {
			free(l.line[i]);
			memmove(l.line + i, l.line + i + 1, (l.count - i - 1) * sizeof(char *));
			l.count--;
		}
	} else {
		char *entry = malloc(strlen(k) + strlen(v) + 2);
		sprintf(entry, "%s=%s", k, v);
		if(found && (i = findkey(&l, start, end, k)) >= 0) {
			free(l.line[i]);
			l.line[i] = entry;
		} else {
			if(!found) {
				/* the section is added at the end of the file */
				start = l.count;
				l.line = realloc(l.line, (l.count + 1) * sizeof(char *));
				l.line[l.count++] = malloc(strlen(s) + 3);
				sprintf(l.line[start], "[%s]", s);
				end = l.count;
			}
			/* the key goes after the section's last line that is not blank */
			size_t at = end;
			while(at > start + 1 && l.line[at - 1][strspn(l.line[at - 1], " \t")] == 0) at--;
			l.line = realloc(l.line, (l.count + 1) * sizeof(char *));
			memmove(l.line + at + 1, l.line + at, (l.count - at) * sizeof(char *));
			l.line[at] = entry;
			l.count++;
		}
	}
	FILE *f = fopen(p, "wb");
	int written = f != NULL;
	if(f) {
		for(size_t j = 0; j < l.count; j++) fprintf(f, "%s\n", l.line[j]);
		fclose(f);
	}
	freelines(&l);
	free(s); free(k); free(v); free(p);
	return written;
}
