/* Shared by the printer stand-ins PtPrintDll.c, libT3200.c and setupapi.c: where a job's bytes go
 * and which printers are attached. The spool folder is the environment variable LABELPRINTER_SPOOL,
 * or else "spool" beside this library (which sits beside the program). Each send is written whole
 * to the next free file <prefix>-NNNNNN.bin of the device's folder; each sub-folder of the spool
 * folder is an attached printer, named by its device path. */
#ifndef SPOOL_H
#define SPOOL_H
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <dirent.h>
#ifdef _WIN32
#include <windows.h>
#include <direct.h>
#define EXPORT __declspec(dllexport)
#define MKDIR(p) _mkdir(p)
#else
#include <dlfcn.h>
#define EXPORT __attribute__((visibility("default")))
#define MKDIR(p) mkdir(p, 0777)
#endif

#define SPOOL_MAX 1024

/* Fills dir with the folder of the device (the spool folder itself when device is empty), ending
 * in a separator, and creates it when missing. Returns 0 when the folder cannot be had. */
static int spool_folder(char *dir, const char *device)
{
    const char *env = getenv("LABELPRINTER_SPOOL");
    struct stat st;
    size_t n;
    if (env && *env) {
        snprintf(dir, SPOOL_MAX, "%s", env);
    } else {
        char *end, *back;
#ifdef _WIN32
        HMODULE self = NULL;
        GetModuleHandleExA(GET_MODULE_HANDLE_EX_FLAG_FROM_ADDRESS | GET_MODULE_HANDLE_EX_FLAG_UNCHANGED_REFCOUNT,
                           (LPCSTR)(void *)&spool_folder, &self);
        if (!GetModuleFileNameA(self, dir, SPOOL_MAX - 8)) strcpy(dir, "x");
#else
        Dl_info info;
        if (!dladdr((void *)&spool_folder, &info) || !info.dli_fname) info.dli_fname = "x";
        snprintf(dir, SPOOL_MAX - 8, "%s", info.dli_fname);
#endif
        end = strrchr(dir, '/');
        back = strrchr(dir, '\\');
        if (back > end) end = back;
        strcpy(end ? end + 1 : dir, "spool");
    }
    MKDIR(dir);
    if (device && *device) {
        n = strlen(dir);
        snprintf(dir + n, SPOOL_MAX - n, "/%s", device);
        /* A device path may hold characters a file name cannot: they become '_'. */
        for (char *c = dir + n + 1; *c; c++)
            if (strchr("\\/:*?\"<>|", *c)) *c = '_';
        MKDIR(dir);
    }
    if (stat(dir, &st) != 0 || !S_ISDIR(st.st_mode) || strlen(dir) + 1 >= SPOOL_MAX) return 0;
    strcat(dir, "/");
    return 1;
}

/* Calls found(name, arg) for each sub-folder (attached printer) of the spool folder until one
 * gives non-zero, and returns that; 0 when none does or the folder cannot be read. */
static int spool_devices(int (*found)(const char *name, void *arg), void *arg)
{
    char dir[SPOOL_MAX], path[2 * SPOOL_MAX];
    struct dirent *entry;
    struct stat st;
    int result = 0;
    DIR *d;
    if (!spool_folder(dir, NULL) || (d = opendir(dir)) == NULL) return 0;
    while (!result && (entry = readdir(d)) != NULL) {
        snprintf(path, sizeof path, "%s%s", dir, entry->d_name);
        if (entry->d_name[0] != '.' && stat(path, &st) == 0 && S_ISDIR(st.st_mode))
            result = found(entry->d_name, arg);
    }
    closedir(d);
    return result;
}

/* Writes len bytes of doc to the next free <prefix>-NNNNNN.bin of the device's folder. */
static int spool_write(const char *device, const char *prefix, const unsigned char *doc, unsigned int len)
{
    static unsigned int next = 1;
    char dir[SPOOL_MAX], path[SPOOL_MAX + 32];
    FILE *f;
    size_t written;
    if (!spool_folder(dir, device) || (doc == NULL && len > 0)) return 0;
    for (;; next++) {
        snprintf(path, sizeof path, "%s%s-%06u.bin", dir, prefix, next);
        if ((f = fopen(path, "rb")) == NULL) break;
        fclose(f);
    }
    if ((f = fopen(path, "wb")) == NULL) return 0;
    written = len ? fwrite(doc, 1, len, f) : 0;
    return fclose(f) == 0 && written == len;
}
#endif
