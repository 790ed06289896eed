/*
 * Stand-in for the native Milelix.ODBCSelector.dll, the maker's ODBC data source picker that
 * LabelEditor.ODBCSelector.SelectODBC (LabelEditor ODBCSelector.cs) calls through DZODBCSelector.
 * Written from that caller. There is no dialog: the connection string the user gives in the
 * environment variable LABEL_ODBC_CONNECTION (e.g. "DSN=labels;UID=me;PWD=secret" or
 * "Driver={PostgreSQL Unicode};Server=127.0.0.1;Database=labels;") is the one chosen.
 * It is copied, as the caller's ANSI buffer takes it, into connectionString, whose capacity is
 * the caller's 4106 characters, and 1 is returned; an unset or empty variable is a cancelled
 * choice and returns 0, as the caller reads it.
 */
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport) int __stdcall
#else
#define EXPORT __attribute__((visibility("default"))) int
#endif

#define CAPACITY 4106

EXPORT DZODBCSelector(char *connectionString)
{
    const char *chosen = getenv("LABEL_ODBC_CONNECTION");
    if (connectionString == NULL || chosen == NULL || chosen[0] == '\0')
        return 0;
    strncpy(connectionString, chosen, CAPACITY - 1);
    connectionString[CAPACITY - 1] = '\0';
    return 1;
}
