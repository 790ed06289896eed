/* Stand-in for Windows' setupapi.dll, through which LabelEditor's SelectPrintDevice lists the attached USB
 * printers: the four functions it calls. The printers are devices: each sub-folder of the printer
 * stand-ins' spool folder (see spool.h) is one present device interface, its name the device path
 * (e.g. USB#VID_195F&PID_0001#1), whatever interface class is asked for. Same exports and calling
 * convention (stdcall, UTF-16 paths, BOOL results) as the P/Invoke declarations. */
#include "spool.h"
#include <stdint.h>

#ifdef _WIN32
#define API(type) EXPORT type __stdcall
#else
#define API(type) EXPORT type
#endif

/* HDEVINFO: the device paths listed when it was made. */
typedef struct { uint32_t count; char **names; } device_set;

/* SP_DEVICE_INTERFACE_DATA; Reserved holds the index of the device. */
typedef struct { uint32_t cbSize; unsigned char InterfaceClassGuid[16]; uint32_t Flags; uintptr_t Reserved; } interface_data;

static int add_device(const char *name, void *arg)
{
    device_set *set = arg;
    char **names = realloc(set->names, (set->count + 1) * sizeof *names);
    if (names == NULL) return 1;
    set->names = names;
    if ((names[set->count] = strdup(name)) != NULL) set->count++;
    return 0;
}

API(device_set *) SetupDiGetClassDevsW(const void *classGuid, const uint16_t *enumerator, void *parent, uint32_t flags)
{
    device_set *set = calloc(1, sizeof *set);
    if (set == NULL) return (device_set *)(intptr_t)-1; /* INVALID_HANDLE_VALUE */
    spool_devices(add_device, set);
    return set;
}

API(int) SetupDiEnumDeviceInterfaces(device_set *set, void *deviceInfoData, const void *classGuid, uint32_t index,
                                     interface_data *data)
{
    if (index >= set->count) return 0; /* ERROR_NO_MORE_ITEMS */
    memcpy(data->InterfaceClassGuid, classGuid, 16);
    data->Flags = 1; /* SPINT_ACTIVE */
    data->Reserved = index;
    return 1;
}

/* SP_DEVICE_INTERFACE_DETAIL_DATA_W: a DWORD cbSize, then the NUL-terminated UTF-16 path. */
API(int) SetupDiGetDeviceInterfaceDetailW(device_set *set, const interface_data *data, unsigned char *detail,
                                          uint32_t detailSize, uint32_t *requiredSize, void *deviceInfoData)
{
    const char *name = set->names[data->Reserved];
    uint32_t needed = 4 + 2 * (uint32_t)(strlen(name) + 1);
    if (requiredSize) *requiredSize = needed;
    if (detail == NULL || detailSize < needed) return 0; /* ERROR_INSUFFICIENT_BUFFER */
    for (size_t i = 0; i <= strlen(name); i++) {
        detail[4 + 2 * i] = (unsigned char)name[i];
        detail[5 + 2 * i] = 0;
    }
    return 1;
}

API(int) SetupDiDestroyDeviceInfoList(device_set *set)
{
    for (uint32_t i = 0; i < set->count; i++) free(set->names[i]);
    free(set->names);
    free(set);
    return 1;
}
