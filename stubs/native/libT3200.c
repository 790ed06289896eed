/* Stand-in for libT3200.dll, the T3200 printer's native transport used by T3200Library's T3200LabelDocument.
 * The printer is a device: a job's bytes are written to a file in the spool folder (see spool.h),
 * and a T3200 is attached while the spool folder has a sub-folder whose name (its device path)
 * holds the T3200's USB id VID_195F&PID_0001. Same exports and calling convention (cdecl, BOOL
 * result) as the P/Invoke declarations. */
#include "spool.h"

static int is_t3200(const char *name, void *arg)
{
    return strstr(name, "VID_195F&PID_0001") != NULL;
}

EXPORT int T3200_DeviceExist(void)
{
    return spool_devices(is_t3200, NULL);
}

EXPORT int T3200_Print(const unsigned char *printDoc, unsigned int len)
{
    return spool_write(NULL, "t3200", printDoc, len);
}
