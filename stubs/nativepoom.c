/*
 * Stand-in for the device's nativepoom.dll (the native shim over the device's Pocket Outlook store),
 * built as libnativepoom.so beside GSlidePOOM. It serves one PIM store read from the plain text file
 * named by the environment variable PIM_STORE (format in the README): sections [appointment], [task]
 * and [contact], each followed by Name=Value lines; dates are yyyy-MM-dd or yyyy-MM-dd HH:mm[:ss].
 * Every handle is a struct h; ReleaseInstance frees any of them. Dates go out as OLE
 * automation dates (days since 1899-12-30). The restriction date comes in the short date format of
 * the caller's culture, which follows LC_ALL or LANG as Mono's does.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <math.h>

#define S_OK 0
#define E_FAIL ((int)0x80004005)
#define E_INVALIDARG ((int)0x80070057)
#define E_NOTFOUND ((int)0x80070002)
#define NO_DATE 949998.0 /* 1/1/4501: POOM's "no date" */

typedef struct item { char kind[16]; int n; char **key, **val; } item;
/* one handle type for the app (store), a folder, a collection (list) and an item (it) */
typedef struct h { struct h *app; item *store; int n; int folder; item **list; item *it; } h;

static long days(long y, long m, long d) /* days since 1970-01-01 of a civil date */
{
	y -= m <= 2;
	long era = (y >= 0 ? y : y - 399) / 400, yoe = y - era * 400;
	long doy = (153 * (m + (m > 2 ? -3 : 9)) + 2) / 5 + d - 1;
	return era * 146097 + yoe * 365 + yoe / 4 - yoe / 100 + doy - 719468;
}

static int oadate(const char *s, double *out) /* yyyy-MM-dd[ HH:mm[:ss]] of the store file */
{
	int y, mo, d, hh = 0, mi = 0, ss = 0;
	if (sscanf(s, "%d-%d-%d%*[ T]%d:%d:%d", &y, &mo, &d, &hh, &mi, &ss) < 3) return 0;
	*out = days(y, mo, d) + 25569 + (hh * 3600 + mi * 60 + ss) / 86400.0;
	return 1;
}

static int shortdate(const char *s, double *out) /* DateTime.ToString("d") of the caller's culture */
{
	long a, b, c; char sep;
	if (sscanf(s, "%ld%c%ld%*c%ld", &a, &sep, &b, &c) < 4) return 0;
	const char *loc = getenv("LC_ALL");
	if (!loc || !*loc) loc = getenv("LANG");
	int us = !loc || !*loc || !strncmp(loc, "C", 1) || !strncmp(loc, "POSIX", 5) || !strncmp(loc, "en_US", 5);
	if (a > 31) *out = days(a, b, c);
	else if (sep == '/' && us) *out = days(c, a, b);
	else *out = days(c, b, a);
	*out += 25569;
	return 1;
}

static const char *prop(item *it, const char *name)
{
	for (int i = 0; i < it->n; i++) if (!strcasecmp(it->key[i], name)) return it->val[i];
	return NULL;
}

static char *trim(char *s)
{
	while (isspace((unsigned char)*s)) s++;
	char *e = s + strlen(s);
	while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
	return s;
}

static void freestore(h *a)
{
	for (int i = 0; i < a->n; i++) {
		for (int j = 0; j < a->store[i].n; j++) { free(a->store[i].key[j]); free(a->store[i].val[j]); }
		free(a->store[i].key); free(a->store[i].val);
	}
	free(a->store); a->store = NULL; a->n = 0;
}

static int load(h *a)
{
	const char *path = getenv("PIM_STORE");
	FILE *f = path ? fopen(path, "r") : NULL;
	if (!f) return E_NOTFOUND;
	freestore(a);
	char line[32768];
	while (fgets(line, sizeof line, f)) {
		char *s = trim(line), *eq;
		if (*s == '[') {
			a->store = realloc(a->store, (a->n + 1) * sizeof(item));
			item *it = &a->store[a->n++];
			memset(it, 0, sizeof *it);
			snprintf(it->kind, sizeof it->kind, "%.*s", (int)strcspn(s + 1, "]"), s + 1);
		} else if (*s != '#' && (eq = strchr(s, '=')) && a->n) {
			item *it = &a->store[a->n - 1];
			*eq = 0;
			it->key = realloc(it->key, (it->n + 1) * sizeof(char *));
			it->val = realloc(it->val, (it->n + 1) * sizeof(char *));
			it->key[it->n] = strdup(trim(s));
			it->val[it->n++] = strdup(trim(eq + 1));
		}
	}
	fclose(f);
	return S_OK;
}

static h *newh(h *app, int folder)
{
	h *x = calloc(1, sizeof(h));
	x->app = app; x->folder = folder;
	return x;
}

static int collect(h *folder, const char *restriction, void **out)
{
	h *app = folder->app, *c = newh(app, folder->folder);
	const char *kind = folder->folder == 9 ? "appointment" : "task";
	char name[64] = "", op[3] = "";
	double when = 0;
	if (restriction) {
		char value[64] = "";
		if (sscanf(restriction, " [%63[^]]] %2[<>=] %63[^\n]", name, op, value) < 3) { free(c); return E_INVALIDARG; }
		char *v = trim(value);
		if (*v == '\'' || *v == '"') { v++; v[strcspn(v, "'\"")] = 0; }
		if (!shortdate(v, &when)) { free(c); return E_INVALIDARG; }
	}
	c->list = calloc(app->n + 1, sizeof(item *));
	for (int i = 0; i < app->n; i++) {
		item *it = &app->store[i];
		if (strcmp(it->kind, kind)) continue;
		if (restriction) {
			const char *v = prop(it, name);
			double d = NO_DATE;
			if (v && !oadate(v, &d)) continue;
			d = floor(d); /* the restriction names a day */
			int keep = !strcmp(op, "=") ? d == when : !strcmp(op, "<>") ? d != when : !strcmp(op, "<") ? d < when
				: !strcmp(op, "<=") ? d <= when : !strcmp(op, ">") ? d > when : !strcmp(op, ">=") ? d >= when : 0;
			if (!keep) continue;
		}
		c->list[c->n++] = it;
	}
	*out = c;
	return S_OK;
}

static int cmp(item *a, item *b, const char *name)
{
	const char *x = prop(a, name), *y = prop(b, name);
	double dx = NO_DATE, dy = NO_DATE; /* a missing date is POOM's "no date" */
	if ((!x || oadate(x, &dx)) && (!y || oadate(y, &dy))) return dx < dy ? -1 : dx > dy;
	return strcasecmp(x ? x : "", y ? y : "");
}

static int text(h *x, const char *name, char *buf, int size)
{
	const char *v = prop(x->it, name);
	if (size > 0) snprintf(buf, size, "%s", v ? v : "");
	return S_OK;
}

static int date(h *x, const char *name, double *out)
{
	const char *v = prop(x->it, name);
	if (!v) { *out = NO_DATE; return S_OK; }
	return oadate(v, out) ? S_OK : E_FAIL;
}

static int number(h *x, const char *name, int fallback)
{
	const char *v = prop(x->it, name);
	return v ? atoi(v) : fallback;
}

int IPOutlookApp_GetInstance(void **app) { *app = newh(NULL, 0); return S_OK; }
int IPOutlookApp_ReleaseInstance(h *x)
{
	if (!x) return E_INVALIDARG;
	if (!x->app) freestore(x);
	free(x->list);
	free(x);
	return S_OK;
}
int IPOutlookApp_Logon(h *app) { return load(app); }
int IPOutlookApp_Logoff(h *app) { return S_OK; }
int IPOutlookApp_GetVersion(h *app, char *buf, int size) { snprintf(buf, size, "stand-in 1.0"); return S_OK; }
int IPOutlookApp_GetFolder(h *app, int id, void **folder)
{
	if (id != 9 && id != 13) return E_INVALIDARG;
	h *f = newh(app, id);
	*folder = f;
	return S_OK;
}

int IFolder_GetItems(h *folder, void **coll) { return collect(folder, NULL, coll); }
int IFolder_RestrictItems(h *folder, const char *restriction, void **coll) { return collect(folder, restriction, coll); }

int IPOutlookItemCollection_GetCount(h *c, int *count) { *count = c->n; return S_OK; }
int IPOutlookItemCollection_GetItem(h *c, int index, void **out) /* 1-based */
{
	if (index < 1 || index > c->n) return E_INVALIDARG;
	h *x = newh(c->app, 0);
	x->it = c->list[index - 1];
	*out = x;
	return S_OK;
}
int IPOutlookItemCollection_Sort(h *c, const char *property, short descending)
{
	char name[64];
	if (sscanf(property, " [%63[^]]]", name) != 1) snprintf(name, sizeof name, "%s", property);
	for (int i = 1; i < c->n; i++) /* stable insertion sort */
		for (int j = i; j > 0; j--) {
			int r = cmp(c->list[j - 1], c->list[j], name);
			if (descending ? r >= 0 : r <= 0) break;
			item *t = c->list[j]; c->list[j] = c->list[j - 1]; c->list[j - 1] = t;
		}
	return S_OK;
}

int IAppointment_GetSubject(h *x, char *buf, int size) { return text(x, "Subject", buf, size); }
int IAppointment_GetLocation(h *x, char *buf, int size) { return text(x, "Location", buf, size); }
int IAppointment_GetBody(h *x, char *buf, int size) { return text(x, "Body", buf, size); }
int IAppointment_GetStart(h *x, double *d) { return date(x, "Start", d); }
int IAppointment_GetEnd(h *x, double *d) { return date(x, "End", d); }

int ITask_GetSubject(h *x, char *buf, int size) { return text(x, "Subject", buf, size); }
int ITask_GetBody(h *x, char *buf, int size) { return text(x, "Body", buf, size); }
int ITask_GetStartDate(h *x, double *d) { return date(x, "StartDate", d); }
int ITask_GetDueDate(h *x, double *d) { return date(x, "DueDate", d); }
int ITask_GetDateCompleted(h *x, double *d) { return date(x, "DateCompleted", d); }
int ITask_GetComplete(h *x, short *done) { *done = number(x, "Complete", 0) ? -1 : 0; return S_OK; }
int ITask_GetImportance(h *x, int *importance) { *importance = number(x, "Importance", 1); return S_OK; }
