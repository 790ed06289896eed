/* Stand-in for libT3200.dll, the T3200 printer's native transport used by 008 T3200LabelDocument.
 * The printer is a device: a job's bytes are written to a file in the spool folder (see spool.h),
 * and the printer counts as present while that folder can be had. Same exports and calling
 * convention (cdecl, BOOL result) as the P/Invoke declarations. */
#include "spool.h"

EXPORT int T3200_DeviceExist(void)
{
    char dir[SPOOL_MAX];
    return spool_folder(dir, NULL);
}

EXPORT int T3200_Print(const unsigned char *printDoc, unsigned int len)
{
    return spool_write(NULL, "t3200", printDoc, len);
}
