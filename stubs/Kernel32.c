/*
 * Stand-in for the four profile calls of Windows' kernel32 that src/Kernel32.cs declares,
 * for machines without Kernel32.dll. Built by gcc as libKernel32.dll.so, which .NET on Linux
 * loads for DllImport("Kernel32.dll"). It reads and writes the INI file for real:
 * lines of [section] and key=value, names compared without regard to case.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* One line of the file: its bounds, and for a [section] or key=value line its name and value. */
typedef struct
{
	const char *start, *end, *next;
	const char *name, *value;
	size_t name_len, value_len;
	int is_section;
} Line;

/* Reads the whole file, NUL-terminated; NULL when it can't be opened. */
static char *read_file(const char *path, size_t *len)
{
	FILE *f = fopen(path, "rb");
	if (!f)
		return NULL;
	char *data = NULL;
	size_t cap = 0;
	*len = 0;
	for (;;)
	{
		if (*len + 4096 + 1 > cap)
		{
			cap = (*len + 4096 + 1) * 2;
			data = realloc(data, cap);
		}
		size_t got = fread(data + *len, 1, 4096, f);
		*len += got;
		if (got == 0)
			break;
	}
	fclose(f);
	data[*len] = '\0';
	return data;
}

static int is_blank(char c)
{
	return c == ' ' || c == '\t' || c == '\r';
}

/* Drops spaces, tabs and the CR of a CRLF line around the text from *s to *e. */
static void trim(const char **s, const char **e)
{
	while (*s < *e && is_blank(**s))
		++*s;
	while (*e > *s && is_blank((*e)[-1]))
		--*e;
}

/* Splits the line at p; returns 0 at the end of the text. */
static int next_line(const char *p, const char *text_end, Line *line)
{
	if (p >= text_end)
		return 0;
	const char *nl = memchr(p, '\n', (size_t)(text_end - p));
	line->start = p;
	line->end = nl ? nl : text_end;
	line->next = nl ? nl + 1 : text_end;
	line->name = line->value = NULL;
	line->is_section = 0;
	const char *s = line->start, *e = line->end;
	trim(&s, &e);
	if (s < e && *s == '[')
	{
		const char *close = memchr(s, ']', (size_t)(e - s));
		const char *ns = s + 1, *ne = close ? close : e;
		trim(&ns, &ne);
		line->is_section = 1;
		line->name = ns;
		line->name_len = (size_t)(ne - ns);
	}
	else if (s < e && *s != ';')
	{
		const char *eq = memchr(s, '=', (size_t)(e - s));
		if (eq)
		{
			const char *ke = eq, *vs = eq + 1, *ve = e;
			trim(&s, &ke);
			trim(&vs, &ve);
			line->name = s;
			line->name_len = (size_t)(ke - s);
			line->value = vs;
			line->value_len = (size_t)(ve - vs);
		}
	}
	return 1;
}

static int same_name(const Line *line, const char *name)
{
	return line->name && strlen(name) == line->name_len && strncasecmp(line->name, name, line->name_len) == 0;
}

/* Finds the key's line in the section; 1 when found. */
static int find_key(const char *text, size_t len, const char *app, const char *key, Line *found)
{
	Line line;
	int in_app = 0;
	for (const char *p = text; next_line(p, text + len, &line); p = line.next)
	{
		if (line.is_section)
			in_app = same_name(&line, app);
		else if (in_app && same_name(&line, key))
		{
			*found = line;
			return 1;
		}
	}
	return 0;
}

/* Copies at most size-1 bytes and a NUL; returns the bytes copied. */
static int copy_out(char *buffer, int size, const char *src, size_t len)
{
	size_t n = len < (size_t)(size - 1) ? len : (size_t)(size - 1);
	memcpy(buffer, src, n);
	buffer[n] = '\0';
	return (int)n;
}

int GetPrivateProfileString(const char *lpAppName, const char *lpKeyName, const char *lpDefault,
	char *lpReturnedString, int nSize, const char *lpFileName)
{
	size_t len;
	Line line;
	char *text = read_file(lpFileName, &len);
	const char *def = lpDefault ? lpDefault : "";
	int rc;
	if (text && find_key(text, len, lpAppName, lpKeyName, &line))
		rc = copy_out(lpReturnedString, nSize, line.value, line.value_len);
	else
		rc = copy_out(lpReturnedString, nSize, def, strlen(def));
	free(text);
	return rc;
}

int GetPrivateProfileSectionNames(char *lpSectionNames, int nSize, const char *lpFileName)
{
	size_t len;
	Line line;
	char *text = read_file(lpFileName, &len);
	int pos = 0;
	if (!text)
		return 0;
	for (const char *p = text; next_line(p, text + len, &line); p = line.next)
	{
		if (!line.is_section)
			continue;
		/* A name and its NUL, leaving room for the closing NUL; what doesn't fit is cut. */
		int room = nSize - 1 - pos;
		if (room <= 1)
			break;
		pos += copy_out(lpSectionNames + pos, room, line.name, line.name_len) + 1;
	}
	free(text);
	lpSectionNames[pos] = '\0';
	return pos;
}

int GetPrivateProfileIntA(const char *lpAppName, const char *lpKeyName, int nDefault, const char *lpFileName)
{
	size_t len;
	Line line;
	char *text = read_file(lpFileName, &len);
	int rc = nDefault;
	if (text && find_key(text, len, lpAppName, lpKeyName, &line))
	{
		/* The value is trimmed and ends at a blank or a line end, which stop strtol. */
		rc = line.value_len ? (int)strtol(line.value, NULL, 10) : 0;
	}
	free(text);
	return rc;
}

int WritePrivateProfileStringA(const char *lpAppName, const char *lpKeyName, const char *lpString,
	const char *lpFileName)
{
	size_t len = 0;
	Line line;
	char *text = read_file(lpFileName, &len);
	if (!text)
		text = calloc(1, 1);
	/* The new text goes between text[0..from) and text[to..len). */
	size_t from = len, to = len;
	int add_section = 1;
	int replace = find_key(text, len, lpAppName, lpKeyName, &line);
	if (replace)
	{
		from = (size_t)(line.start - text);
		to = (size_t)(line.end - text);
		add_section = 0;
	}
	else
	{
		int in_app = 0;
		for (const char *p = text; next_line(p, text + len, &line); p = line.next)
		{
			if (line.is_section)
				in_app = same_name(&line, lpAppName);
			if (in_app && line.name)
			{
				/* After the last entry of the section. */
				from = to = (size_t)(line.next - text);
				add_section = 0;
			}
		}
	}
	FILE *f = fopen(lpFileName, "wb");
	if (!f)
	{
		free(text);
		return 0;
	}
	fwrite(text, 1, from, f);
	if (!replace && from > 0 && text[from - 1] != '\n')
		fputc('\n', f);
	if (add_section)
		fprintf(f, "[%s]\n", lpAppName);
	fprintf(f, "%s=%s", lpKeyName, lpString);
	if (!replace)
		fputc('\n', f);
	fwrite(text + to, 1, len - to, f);
	int ok = fclose(f) == 0;
	free(text);
	return ok;
}
