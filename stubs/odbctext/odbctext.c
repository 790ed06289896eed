/*
 * Stand-in for Windows' ODBC text driver, "Microsoft Text Driver (*.txt, *.csv)", which
 * DataManager.FetchDataDriver (LabelEditor) opens for a text data source: a folder is the database
 * (DefaultDir=), each comma-separated file in it a table, read through unixODBC.
 * Written from that caller. It runs the two statements the caller sends,
 *   select count(*) from "file";   and   select * from "file";
 * and reports itself as the caller tests it: server name TEXT, the folder as current catalog.
 * The first line of a file names the columns. A column whose first 25 values are all whole
 * numbers is read as Integer, any other as Char, unless schema.ini in the folder says otherwise
 * in the file's section: ColNameHeader=False (no names line; columns F1, F2, ...) and
 * ColN=name type [Width n] (type Integer, Short, Long or Byte reads as Integer, any other as
 * Char). An empty field is NULL. Files are read as bytes (UTF-8 passes through).
 * Register it with unixODBC under that driver name, e.g. in odbcinst.ini:
 *   [Microsoft Text Driver (*.txt, *.csv)]
 *   Driver=/path/to/odbctext.so
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>
#include <sql.h>
#include <sqlext.h>

#define EXPORT __attribute__((visibility("default"))) SQLRETURN SQL_API
#define SCAN_ROWS 25

typedef struct { char state[6]; char msg[256]; } Diag;
typedef struct { Diag diag; } Env;
typedef struct { Diag diag; char dir[1024]; } Dbc;
typedef struct { char *name; int integer; } Col;
typedef struct
{
    Diag diag;
    Dbc *dbc;
    char table[256];
    int ncols, nrows, cur;
    Col *cols;
    char ***rows;       /* rows[r][c], NULL for an empty field */
    SQLLEN *offset;     /* bytes of each column of the current row already handed out */
    int *done;          /* column handed out whole */
} Stmt;

static SQLRETURN fail(Diag *d, const char *state, const char *msg)
{
    snprintf(d->state, sizeof d->state, "%s", state);
    snprintf(d->msg, sizeof d->msg, "[odbctext] %s", msg);
    return SQL_ERROR;
}

/* Copies a string into an ODBC output buffer; SQL_SUCCESS_WITH_INFO when cut short. */
static SQLRETURN put_string(Diag *d, const char *s, SQLPOINTER out, SQLLEN buflen, SQLLEN *outlen)
{
    SQLLEN n = (SQLLEN)strlen(s);
    if (outlen) *outlen = n;
    if (out && buflen > 0)
    {
        SQLLEN k = n < buflen - 1 ? n : buflen - 1;
        memcpy(out, s, k);
        ((char *)out)[k] = '\0';
    }
    if (out && n >= buflen)
    {
        snprintf(d->state, sizeof d->state, "01004");
        snprintf(d->msg, sizeof d->msg, "[odbctext] String data, right truncated");
        return SQL_SUCCESS_WITH_INFO;
    }
    return SQL_SUCCESS;
}

static SQLRETURN put_short_string(Diag *d, const char *s, SQLPOINTER out, SQLSMALLINT buflen, SQLSMALLINT *outlen)
{
    SQLLEN n;
    SQLRETURN rc = put_string(d, s, out, buflen, &n);
    if (outlen) *outlen = (SQLSMALLINT)n;
    return rc;
}

static size_t text_length(SQLCHAR *text, SQLINTEGER len)
{
    return len == SQL_NTS ? strlen((char *)text) : (size_t)len;
}

/* ---- reading a file ---- */

/* Splits a comma-separated file into records of fields; quotes may hold commas, line breaks
 * and doubled quotes. Empty fields are NULL. */
static int read_records(const char *path, char ****records, int **counts)
{
    FILE *f = fopen(path, "rb");
    if (!f) return -1;
    int nrec = 0, caprec = 0, nfield = 0, capfield = 0, inquote = 0, any = 0, c;
    char **fields = NULL, *buf = NULL;
    size_t len = 0, cap = 0;
    *records = NULL; *counts = NULL;
    if (fgetc(f) != 0xEF || fgetc(f) != 0xBB || fgetc(f) != 0xBF) rewind(f);   /* a UTF-8 mark */
    for (;;)
    {
        c = fgetc(f);
        if (c != EOF && inquote)
        {
            if (c == '"')
            {
                int next = fgetc(f);
                if (next == '"') goto add_char;
                inquote = 0;
                if (next == EOF) c = EOF; else { ungetc(next, f); continue; }
            }
            else goto add_char;
        }
        if (c == '"' && len == 0) { inquote = 1; any = 1; continue; }
        if (c == '\r') continue;
        if (c == ',' || c == '\n' || c == EOF)
        {
            if (c == EOF && !any && nfield == 0) break;
            if (nfield == capfield) fields = realloc(fields, (capfield = capfield * 2 + 8) * sizeof *fields);
            fields[nfield] = NULL;
            if (len > 0) { fields[nfield] = malloc(len + 1); memcpy(fields[nfield], buf, len); fields[nfield][len] = '\0'; }
            nfield++;
            len = 0;
            if (c == ',') { any = 1; continue; }
            if (nrec == caprec)
            {
                caprec = caprec * 2 + 16;
                *records = realloc(*records, caprec * sizeof **records);
                *counts = realloc(*counts, caprec * sizeof **counts);
            }
            (*records)[nrec] = fields; (*counts)[nrec] = nfield; nrec++;
            fields = NULL; nfield = capfield = 0; any = 0;
            if (c == EOF) break;
            continue;
        }
    add_char:
        any = 1;
        if (len + 1 >= cap) buf = realloc(buf, cap = cap * 2 + 64);
        buf[len++] = (char)c;
    }
    free(buf);
    fclose(f);
    return nrec;
}

static char *trim(char *s)
{
    while (isspace((unsigned char)*s)) s++;
    char *e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = '\0';
    return s;
}

/* Reads the table's section of schema.ini: ColNameHeader, and ColN into names[N-1]/types[N-1]. */
static void read_schema(const char *dir, const char *table, int *header, char **names, int *types, int max)
{
    char path[1200], line[1024];
    snprintf(path, sizeof path, "%s/schema.ini", dir);
    FILE *f = fopen(path, "r");
    if (!f) return;
    int in = 0;
    while (fgets(line, sizeof line, f))
    {
        char *s = trim(strncmp(line, "\xEF\xBB\xBF", 3) == 0 ? line + 3 : line), *eq;   /* a UTF-8 mark */
        if (*s == '[')
        {
            char *e = strchr(s, ']');
            if (e) { *e = '\0'; in = strcasecmp(trim(s + 1), table) == 0; }
            continue;
        }
        if (!in || !(eq = strchr(s, '='))) continue;
        *eq = '\0';
        char *key = trim(s), *value = trim(eq + 1);
        if (strcasecmp(key, "ColNameHeader") == 0)
            *header = strcasecmp(value, "False") != 0;
        else if (strncasecmp(key, "Col", 3) == 0 && atoi(key + 3) >= 1 && atoi(key + 3) <= max)
        {
            int n = atoi(key + 3) - 1;
            /* name type [Width n]: the type is the last word before any Width */
            char *w = value + strlen(value);
            char *width = NULL;
            for (char *p = value; (p = strcasestr(p, "Width")) != NULL; p++) width = p;
            if (width && width > value && isspace((unsigned char)width[-1])) { *width = '\0'; w = width; }
            while (w > value && isspace((unsigned char)w[-1])) *--w = '\0';
            char *type = strrchr(value, ' ');
            if (!type) continue;
            *type++ = '\0';
            char *name = trim(value);
            size_t nl = strlen(name);
            if (nl >= 2 && name[0] == '"' && name[nl - 1] == '"') { name[nl - 1] = '\0'; name++; }
            free(names[n]);
            names[n] = strdup(name);
            types[n] = strcasecmp(type, "Integer") == 0 || strcasecmp(type, "Short") == 0
                || strcasecmp(type, "Long") == 0 || strcasecmp(type, "Byte") == 0;
        }
    }
    fclose(f);
}

static int is_whole_number(const char *s)
{
    if (*s == '+' || *s == '-') s++;
    int n = 0;
    while (isdigit((unsigned char)*s)) { s++; n++; }
    return *s == '\0' && n > 0 && n <= 9;
}

static void free_result(Stmt *st)
{
    for (int r = 0; r < st->nrows; r++)
    {
        for (int c = 0; c < st->ncols; c++) free(st->rows[r][c]);
        free(st->rows[r]);
    }
    for (int c = 0; c < st->ncols; c++) free(st->cols[c].name);
    free(st->rows); free(st->cols); free(st->offset); free(st->done);
    st->rows = NULL; st->cols = NULL; st->offset = NULL; st->done = NULL;
    st->ncols = st->nrows = 0;
    st->cur = -1;
}

static void set_columns(Stmt *st, int ncols)
{
    st->ncols = ncols;
    st->cols = calloc(ncols, sizeof *st->cols);
    st->offset = calloc(ncols, sizeof *st->offset);
    st->done = calloc(ncols, sizeof *st->done);
}

/* Loads the table as the result; with count only, its one row is the number of records. */
static SQLRETURN load_table(Stmt *st, int count)
{
    char path[1400];
    char ***records;
    int *counts;
    if (st->table[0] == '\0' || strchr(st->table, '/'))
        return fail(&st->diag, "42S02", "No such table");
    snprintf(path, sizeof path, "%s/%s", st->dbc->dir, st->table);
    int nrec = read_records(path, &records, &counts);
    if (nrec < 0)
        return fail(&st->diag, "42S02", "No such table");

    int header = 1, ncols = nrec > 0 ? counts[0] : 0;
    char **names = calloc(ncols + 1, sizeof *names);
    int *types = calloc(ncols + 1, sizeof *types);
    for (int c = 0; c < ncols; c++) types[c] = -1;
    read_schema(st->dbc->dir, st->table, &header, names, types, ncols);

    int first = header && nrec > 0 ? 1 : 0;
    if (count)
    {
        set_columns(st, 1);
        st->cols[0].name = strdup("Expr1000");
        st->cols[0].integer = 1;
        st->nrows = 1;
        st->rows = malloc(sizeof *st->rows);
        st->rows[0] = malloc(sizeof **st->rows);
        st->rows[0][0] = malloc(16);
        snprintf(st->rows[0][0], 16, "%d", nrec - first);
    }
    else
    {
        set_columns(st, ncols);
        for (int c = 0; c < ncols; c++)
        {
            char fallback[16];
            snprintf(fallback, sizeof fallback, "F%d", c + 1);
            const char *given = names[c] ? names[c] : (header && records[0][c] ? records[0][c] : fallback);
            st->cols[c].name = strdup(given);
            if (types[c] >= 0)
                st->cols[c].integer = types[c];
            else
            {
                int seen = 0, whole = 1;
                for (int r = first; r < nrec && r < first + SCAN_ROWS; r++)
                {
                    const char *v = c < counts[r] ? records[r][c] : NULL;
                    if (v) { seen = 1; whole = whole && is_whole_number(v); }
                }
                st->cols[c].integer = seen && whole;
            }
        }
        st->nrows = nrec - first;
        st->rows = calloc(st->nrows + 1, sizeof *st->rows);
        for (int r = first; r < nrec; r++)
        {
            char **row = calloc(ncols + 1, sizeof *row);
            for (int c = 0; c < ncols && c < counts[r]; c++) { row[c] = records[r][c]; records[r][c] = NULL; }
            st->rows[r - first] = row;
        }
    }
    for (int r = 0; r < nrec; r++)
    {
        for (int c = 0; c < counts[r]; c++) free(records[r][c]);
        free(records[r]);
    }
    for (int c = 0; c < ncols; c++) free(names[c]);
    free(records); free(counts); free(names); free(types);
    return SQL_SUCCESS;
}

/* ---- handles ---- */

EXPORT SQLAllocHandle(SQLSMALLINT type, SQLHANDLE input, SQLHANDLE *output)
{
    switch (type)
    {
    case SQL_HANDLE_ENV: *output = calloc(1, sizeof(Env)); return SQL_SUCCESS;
    case SQL_HANDLE_DBC: *output = calloc(1, sizeof(Dbc)); return SQL_SUCCESS;
    case SQL_HANDLE_STMT:
    {
        Stmt *st = calloc(1, sizeof(Stmt));
        st->dbc = (Dbc *)input;
        st->cur = -1;
        *output = st;
        return SQL_SUCCESS;
    }
    }
    return SQL_ERROR;
}

EXPORT SQLFreeHandle(SQLSMALLINT type, SQLHANDLE handle)
{
    if (type == SQL_HANDLE_STMT) free_result((Stmt *)handle);
    free(handle);
    return SQL_SUCCESS;
}

EXPORT SQLFreeStmt(SQLHSTMT stmt, SQLUSMALLINT option)
{
    if (option == SQL_CLOSE) free_result((Stmt *)stmt);
    else if (option == SQL_DROP) return SQLFreeHandle(SQL_HANDLE_STMT, stmt);
    return SQL_SUCCESS;
}

EXPORT SQLCloseCursor(SQLHSTMT stmt)
{
    free_result((Stmt *)stmt);
    return SQL_SUCCESS;
}

EXPORT SQLCancel(SQLHSTMT stmt) { return SQL_SUCCESS; }

EXPORT SQLSetEnvAttr(SQLHENV env, SQLINTEGER attr, SQLPOINTER value, SQLINTEGER len) { return SQL_SUCCESS; }

EXPORT SQLGetEnvAttr(SQLHENV env, SQLINTEGER attr, SQLPOINTER value, SQLINTEGER buflen, SQLINTEGER *len)
{
    if (value) *(SQLINTEGER *)value = attr == SQL_ATTR_ODBC_VERSION ? SQL_OV_ODBC3 : 0;
    return SQL_SUCCESS;
}

EXPORT SQLSetConnectAttr(SQLHDBC dbc, SQLINTEGER attr, SQLPOINTER value, SQLINTEGER len) { return SQL_SUCCESS; }

EXPORT SQLGetConnectAttr(SQLHDBC dbc, SQLINTEGER attr, SQLPOINTER value, SQLINTEGER buflen, SQLINTEGER *len)
{
    Dbc *d = (Dbc *)dbc;
    if (attr == SQL_ATTR_CURRENT_CATALOG)
    {
        SQLLEN n;
        SQLRETURN rc = put_string(&d->diag, d->dir, value, buflen, &n);
        if (len) *len = (SQLINTEGER)n;
        return rc;
    }
    SQLUINTEGER v = 0;
    switch (attr)
    {
    case SQL_ATTR_AUTOCOMMIT: v = SQL_AUTOCOMMIT_ON; break;
    case SQL_ATTR_ACCESS_MODE: v = SQL_MODE_READ_ONLY; break;
    case SQL_ATTR_CONNECTION_DEAD: v = SQL_CD_FALSE; break;
    }
    if (value) *(SQLUINTEGER *)value = v;
    if (len) *len = sizeof v;
    return SQL_SUCCESS;
}

EXPORT SQLSetStmtAttr(SQLHSTMT stmt, SQLINTEGER attr, SQLPOINTER value, SQLINTEGER len) { return SQL_SUCCESS; }

EXPORT SQLGetStmtAttr(SQLHSTMT stmt, SQLINTEGER attr, SQLPOINTER value, SQLINTEGER buflen, SQLINTEGER *len)
{
    SQLULEN v = 0;
    switch (attr)
    {
    case SQL_ATTR_ROW_ARRAY_SIZE: v = 1; break;
    case SQL_ATTR_CURSOR_TYPE: v = SQL_CURSOR_FORWARD_ONLY; break;
    case SQL_ATTR_CONCURRENCY: v = SQL_CONCUR_READ_ONLY; break;
    }
    if (value) *(SQLULEN *)value = v;
    if (len) *len = sizeof v;
    return SQL_SUCCESS;
}

EXPORT SQLEndTran(SQLSMALLINT type, SQLHANDLE handle, SQLSMALLINT completion) { return SQL_SUCCESS; }

/* ---- connecting ---- */

EXPORT SQLDriverConnect(SQLHDBC dbc, SQLHWND hwnd, SQLCHAR *in, SQLSMALLINT inlen, SQLCHAR *out,
                        SQLSMALLINT outmax, SQLSMALLINT *outlen, SQLUSMALLINT completion)
{
    Dbc *d = (Dbc *)dbc;
    size_t n = text_length(in, inlen);
    char *conn = malloc(n + 1);
    memcpy(conn, in, n);
    conn[n] = '\0';
    d->dir[0] = '\0';
    for (char *pair = strtok(conn, ";"); pair; pair = strtok(NULL, ";"))
    {
        char *eq = strchr(pair, '=');
        if (!eq) continue;
        *eq = '\0';
        char *key = trim(pair);
        if (strcasecmp(key, "DefaultDir") == 0 || strcasecmp(key, "DBQ") == 0)
            snprintf(d->dir, sizeof d->dir, "%s", trim(eq + 1));
    }
    SQLRETURN rc;
    if (d->dir[0] == '\0' || access(d->dir, R_OK) != 0)
        rc = fail(&d->diag, "08001", "DefaultDir is not a readable folder");
    else
    {
        size_t k = strlen(d->dir);
        while (k > 1 && d->dir[k - 1] == '/') d->dir[--k] = '\0';
        memcpy(conn, in, n);
        rc = put_short_string(&d->diag, conn, out, outmax, outlen);
    }
    free(conn);
    return rc;
}

EXPORT SQLDisconnect(SQLHDBC dbc) { return SQL_SUCCESS; }

EXPORT SQLGetInfo(SQLHDBC dbc, SQLUSMALLINT type, SQLPOINTER value, SQLSMALLINT buflen, SQLSMALLINT *len)
{
    Dbc *d = (Dbc *)dbc;
    const char *s = NULL;
    switch (type)
    {
    case SQL_SERVER_NAME: case SQL_DBMS_NAME: s = "TEXT"; break;
    case SQL_DRIVER_NAME: s = "odbctext.so"; break;
    case SQL_DRIVER_VER: case SQL_DBMS_VER: s = "01.00.0000"; break;
    case SQL_DRIVER_ODBC_VER: case SQL_ODBC_VER: s = "03.00"; break;
    case SQL_DATABASE_NAME: s = d->dir; break;
    case SQL_DATA_SOURCE_NAME: case SQL_USER_NAME: case SQL_CATALOG_TERM: case SQL_SCHEMA_TERM:
    case SQL_KEYWORDS: case SQL_SPECIAL_CHARACTERS: s = ""; break;
    case SQL_IDENTIFIER_QUOTE_CHAR: s = "\""; break;
    case SQL_CATALOG_NAME_SEPARATOR: s = "."; break;
    case SQL_SEARCH_PATTERN_ESCAPE: s = "\\"; break;
    case SQL_DATA_SOURCE_READ_ONLY: case SQL_ACCESSIBLE_TABLES: s = "Y"; break;
    case SQL_CATALOG_NAME: case SQL_MULT_RESULT_SETS: case SQL_NEED_LONG_DATA_LEN: s = "N"; break;
    }
    if (s) return put_short_string(&d->diag, s, value, buflen, len);

    SQLUSMALLINT small;
    switch (type)
    {
    case SQL_CURSOR_COMMIT_BEHAVIOR: case SQL_CURSOR_ROLLBACK_BEHAVIOR: small = SQL_CB_PRESERVE; break;
    case SQL_TXN_CAPABLE: small = SQL_TC_NONE; break;
    case SQL_IDENTIFIER_CASE: case SQL_QUOTED_IDENTIFIER_CASE: small = SQL_IC_MIXED; break;
    case SQL_MAX_CONCURRENT_ACTIVITIES: case SQL_MAX_DRIVER_CONNECTIONS: case SQL_MAX_COLUMN_NAME_LEN:
    case SQL_MAX_TABLE_NAME_LEN: case SQL_MAX_CATALOG_NAME_LEN: case SQL_MAX_SCHEMA_NAME_LEN: small = 0; break;
    case SQL_CATALOG_LOCATION: small = 0; break;
    case SQL_GROUP_BY: small = SQL_GB_NOT_SUPPORTED; break;
    case SQL_NULL_COLLATION: small = SQL_NC_LOW; break;
    default: small = 0xFFFF;
    }
    if (small != 0xFFFF)
    {
        if (value) *(SQLUSMALLINT *)value = small;
        if (len) *len = sizeof small;
        return SQL_SUCCESS;
    }

    SQLUINTEGER big;
    switch (type)
    {
    case SQL_GETDATA_EXTENSIONS: big = SQL_GD_ANY_COLUMN | SQL_GD_ANY_ORDER; break;
    case SQL_SQL_CONFORMANCE: big = SQL_SC_SQL92_ENTRY; break;
    case SQL_ODBC_INTERFACE_CONFORMANCE: big = SQL_OIC_CORE; break;
    case SQL_TXN_ISOLATION_OPTION: case SQL_DEFAULT_TXN_ISOLATION: case SQL_CATALOG_USAGE:
    case SQL_SCHEMA_USAGE: case SQL_DYNAMIC_CURSOR_ATTRIBUTES1: case SQL_DYNAMIC_CURSOR_ATTRIBUTES2:
    case SQL_STATIC_CURSOR_ATTRIBUTES1: case SQL_STATIC_CURSOR_ATTRIBUTES2: case SQL_KEYSET_CURSOR_ATTRIBUTES1:
    case SQL_KEYSET_CURSOR_ATTRIBUTES2: big = 0; break;
    case SQL_FORWARD_ONLY_CURSOR_ATTRIBUTES1: big = SQL_CA1_NEXT; break;
    case SQL_SCROLL_OPTIONS: big = SQL_SO_FORWARD_ONLY; break;
    default:
        return fail(&d->diag, "HY096", "Information type out of range");
    }
    if (value) *(SQLUINTEGER *)value = big;
    if (len) *len = sizeof big;
    return SQL_SUCCESS;
}

/* ---- statements ---- */

static const char *skip_word(const char *s, const char *word)
{
    while (isspace((unsigned char)*s)) s++;
    size_t n = strlen(word);
    if (strncasecmp(s, word, n) != 0) return NULL;
    return s + n;
}

EXPORT SQLExecDirect(SQLHSTMT stmt, SQLCHAR *text, SQLINTEGER len)
{
    Stmt *st = (Stmt *)stmt;
    free_result(st);
    st->diag.state[0] = '\0';
    size_t n = text_length(text, len);
    char *sql = malloc(n + 1);
    memcpy(sql, text, n);
    sql[n] = '\0';

    /* select count(*) from "name";  or  select * from "name";  (also [name] or a bare name) */
    int count = 0;
    const char *p = skip_word(sql, "select"), *q;
    if (p && (q = skip_word(p, "count(*)"))) { count = 1; p = q; }
    else if (p) p = skip_word(p, "*");
    if (p) p = skip_word(p, "from");
    SQLRETURN rc = fail(&st->diag, "42000", "Syntax error: only select * and select count(*) from a file are read");
    if (p)
    {
        while (isspace((unsigned char)*p)) p++;
        size_t k = 0;
        if (*p == '"' || *p == '[')
        {
            char close = *p == '"' ? '"' : ']';
            for (p++; *p && k < sizeof st->table - 1; p++)
            {
                if (*p == close && !(close == '"' && p[1] == '"')) { p++; break; }
                if (*p == '"' && close == '"') p++;
                st->table[k++] = *p;
            }
        }
        else
            while (*p && !isspace((unsigned char)*p) && *p != ';' && k < sizeof st->table - 1) st->table[k++] = *p++;
        st->table[k] = '\0';
        while (isspace((unsigned char)*p) || *p == ';') p++;
        if (*p == '\0') rc = load_table(st, count);
    }
    free(sql);
    return rc;
}

EXPORT SQLNumResultCols(SQLHSTMT stmt, SQLSMALLINT *count)
{
    *count = (SQLSMALLINT)((Stmt *)stmt)->ncols;
    return SQL_SUCCESS;
}

EXPORT SQLRowCount(SQLHSTMT stmt, SQLLEN *count)
{
    *count = -1;
    return SQL_SUCCESS;
}

EXPORT SQLMoreResults(SQLHSTMT stmt) { return SQL_NO_DATA; }

EXPORT SQLDescribeCol(SQLHSTMT stmt, SQLUSMALLINT col, SQLCHAR *name, SQLSMALLINT buflen, SQLSMALLINT *namelen,
                      SQLSMALLINT *type, SQLULEN *size, SQLSMALLINT *digits, SQLSMALLINT *nullable)
{
    Stmt *st = (Stmt *)stmt;
    if (col < 1 || col > st->ncols) return fail(&st->diag, "07009", "Invalid descriptor index");
    Col *c = &st->cols[col - 1];
    if (type) *type = c->integer ? SQL_INTEGER : SQL_VARCHAR;
    if (size) *size = c->integer ? 10 : 255;
    if (digits) *digits = 0;
    if (nullable) *nullable = SQL_NULLABLE;
    return put_short_string(&st->diag, c->name, name, buflen, namelen);
}

EXPORT SQLColAttribute(SQLHSTMT stmt, SQLUSMALLINT col, SQLUSMALLINT field, SQLPOINTER chars,
                       SQLSMALLINT buflen, SQLSMALLINT *strlen_, SQLLEN *number)
{
    Stmt *st = (Stmt *)stmt;
    if (field == SQL_DESC_COUNT || field == SQL_COLUMN_COUNT)
    {
        if (number) *number = st->ncols;
        return SQL_SUCCESS;
    }
    if (col < 1 || col > st->ncols) return fail(&st->diag, "07009", "Invalid descriptor index");
    Col *c = &st->cols[col - 1];
    const char *s = NULL;
    switch (field)
    {
    case SQL_DESC_NAME: case SQL_COLUMN_NAME: case SQL_DESC_LABEL: case SQL_DESC_BASE_COLUMN_NAME: s = c->name; break;
    case SQL_DESC_TABLE_NAME: case SQL_DESC_BASE_TABLE_NAME: s = st->table; break;
    case SQL_DESC_TYPE_NAME: case SQL_DESC_LOCAL_TYPE_NAME: s = c->integer ? "INTEGER" : "VARCHAR"; break;
    case SQL_DESC_CATALOG_NAME: case SQL_DESC_SCHEMA_NAME: case SQL_DESC_LITERAL_PREFIX: case SQL_DESC_LITERAL_SUFFIX: s = ""; break;
    }
    if (s) return put_short_string(&st->diag, s, chars, buflen, strlen_);

    SQLLEN v = 0;
    switch (field)
    {
    case SQL_DESC_TYPE: case SQL_DESC_CONCISE_TYPE: v = c->integer ? SQL_INTEGER : SQL_VARCHAR; break;
    case SQL_DESC_LENGTH: case SQL_DESC_OCTET_LENGTH: case SQL_DESC_DISPLAY_SIZE: case SQL_DESC_PRECISION:
    case SQL_COLUMN_LENGTH: case SQL_COLUMN_PRECISION: v = c->integer ? 10 : 255; break;
    case SQL_DESC_NULLABLE: v = SQL_NULLABLE; break;
    case SQL_DESC_SEARCHABLE: v = SQL_PRED_SEARCHABLE; break;
    case SQL_DESC_UPDATABLE: v = SQL_ATTR_READONLY; break;
    case SQL_DESC_NUM_PREC_RADIX: v = c->integer ? 10 : 0; break;
    case SQL_DESC_UNNAMED: v = SQL_NAMED; break;
    }
    if (number) *number = v;
    return SQL_SUCCESS;
}

EXPORT SQLFetch(SQLHSTMT stmt)
{
    Stmt *st = (Stmt *)stmt;
    st->diag.state[0] = '\0';
    if (st->cur + 1 >= st->nrows) { st->cur = st->nrows; return SQL_NO_DATA; }
    st->cur++;
    memset(st->offset, 0, st->ncols * sizeof *st->offset);
    memset(st->done, 0, st->ncols * sizeof *st->done);
    return SQL_SUCCESS;
}

/* UTF-8 to UTF-16 (SQLWCHAR); returns the number of units. */
static size_t to_utf16(const char *s, SQLWCHAR *out)
{
    size_t n = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p)
    {
        unsigned long cp = *p++;
        int more = cp >= 0xF0 ? 3 : cp >= 0xE0 ? 2 : cp >= 0xC0 ? 1 : 0;
        if (more) cp &= 0x3F >> more;
        while (more-- > 0 && (*p & 0xC0) == 0x80) cp = (cp << 6) | (*p++ & 0x3F);
        if (cp >= 0x10000) { cp -= 0x10000; out[n++] = (SQLWCHAR)(0xD800 + (cp >> 10)); cp = 0xDC00 + (cp & 0x3FF); }
        out[n++] = (SQLWCHAR)cp;
    }
    return n;
}

EXPORT SQLGetData(SQLHSTMT stmt, SQLUSMALLINT col, SQLSMALLINT ctype, SQLPOINTER value, SQLLEN buflen, SQLLEN *ind)
{
    Stmt *st = (Stmt *)stmt;
    if (st->cur < 0 || st->cur >= st->nrows) return fail(&st->diag, "24000", "Invalid cursor state");
    if (col < 1 || col > st->ncols) return fail(&st->diag, "07009", "Invalid descriptor index");
    int c = col - 1;
    const char *text = st->rows[st->cur][c];
    if (!text)
    {
        if (ind) *ind = SQL_NULL_DATA;
        return SQL_SUCCESS;
    }
    char number[24];
    long whole = strtol(text, NULL, 10);
    if (st->cols[c].integer) { snprintf(number, sizeof number, "%ld", whole); text = number; }

    switch (ctype)
    {
    case SQL_C_DEFAULT:
        if (!st->cols[c].integer) { ctype = SQL_C_CHAR; break; }
        /* fall through */
    case SQL_C_SLONG: case SQL_C_LONG: case SQL_C_ULONG:
        *(SQLINTEGER *)value = (SQLINTEGER)whole;
        if (ind) *ind = sizeof(SQLINTEGER);
        return SQL_SUCCESS;
    case SQL_C_SSHORT: case SQL_C_SHORT: case SQL_C_USHORT:
        *(SQLSMALLINT *)value = (SQLSMALLINT)whole;
        if (ind) *ind = sizeof(SQLSMALLINT);
        return SQL_SUCCESS;
    case SQL_C_SBIGINT: case SQL_C_UBIGINT:
        *(SQLBIGINT *)value = (SQLBIGINT)strtoll(text, NULL, 10);
        if (ind) *ind = sizeof(SQLBIGINT);
        return SQL_SUCCESS;
    case SQL_C_DOUBLE:
        *(SQLDOUBLE *)value = strtod(text, NULL);
        if (ind) *ind = sizeof(SQLDOUBLE);
        return SQL_SUCCESS;
    case SQL_C_CHAR: case SQL_C_WCHAR:
        break;
    default:
        return fail(&st->diag, "HY003", "Program type out of range");
    }

    /* Character data is handed out in pieces when the buffer is short, as ODBC does. */
    if (st->done[c]) return SQL_NO_DATA;
    size_t unit = ctype == SQL_C_WCHAR ? sizeof(SQLWCHAR) : 1, units;
    void *data;
    if (unit == 1) { data = (void *)text; units = strlen(text); }
    else { data = malloc((strlen(text) + 1) * sizeof(SQLWCHAR)); units = to_utf16(text, data); }
    SQLLEN left = (SQLLEN)(units * unit) - st->offset[c];
    if (ind) *ind = left;
    SQLRETURN rc = SQL_SUCCESS;
    if (buflen < (SQLLEN)unit)
        rc = SQL_SUCCESS_WITH_INFO;
    else
    {
        SQLLEN room = (buflen / unit - 1) * unit, k = left < room ? left : room;
        memcpy(value, (char *)data + st->offset[c], k);
        memset((char *)value + k, 0, unit);
        st->offset[c] += k;
        if (k < left) rc = SQL_SUCCESS_WITH_INFO;
        else st->done[c] = 1;
    }
    if (rc == SQL_SUCCESS_WITH_INFO)
    {
        snprintf(st->diag.state, sizeof st->diag.state, "01004");
        snprintf(st->diag.msg, sizeof st->diag.msg, "[odbctext] String data, right truncated");
    }
    if (unit != 1) free(data);
    return rc;
}

/* ---- diagnostics ---- */

/* unixODBC collects a driver's diagnostics with SQLError, which hands out each record once. */
EXPORT SQLError(SQLHENV env, SQLHDBC dbc, SQLHSTMT stmt, SQLCHAR *state, SQLINTEGER *native,
                SQLCHAR *msg, SQLSMALLINT buflen, SQLSMALLINT *msglen)
{
    Diag *d = stmt ? (Diag *)stmt : dbc ? (Diag *)dbc : (Diag *)env;   /* each handle starts with its Diag */
    if (!d || d->state[0] == '\0') return SQL_NO_DATA;
    Diag copy = *d;
    d->state[0] = '\0';
    if (state) memcpy(state, copy.state, 6);
    if (native) *native = 0;
    return put_short_string(&copy, copy.msg, msg, buflen, msglen);
}
