/* Stand-in for PtPrintDll.dll, the vendor's USB transport of the PT/C-DC and T-series label printers
 * (LabelEditor's BLL/PrintInterface.cs). The printers are devices: this writes every command sent to a printer
 * to a file instead (see spool.h), in the folder of its device path (vpath), and answers reads as an
 * idle printer with nothing to report: an empty, NUL-terminated reply. Same exports and calling
 * convention (stdcall, ANSI vpath, BOOL result) as the P/Invoke declarations. */
#include "spool.h"

#ifdef _WIN32
#define API EXPORT int __stdcall
#else
#define API EXPORT int
#endif

API Send_Print_write_Cmd(const unsigned char *printDoc, const char *vpath, unsigned int len)
{
    return spool_write(vpath, "job", printDoc, len);
}

/* The pieces of splitLen bytes reach the printer back to back: the file holds them whole. */
API Send_Print_write_Cmd_SPLIT(const unsigned char *printDoc, const char *vpath, unsigned int len, unsigned int splitLen)
{
    return spool_write(vpath, "job", printDoc, len);
}

API Send_Print_write_Cmd_SPLIT_1(const unsigned char *printDoc, const char *vpath, unsigned int len,
                                 unsigned int splitLen, unsigned int theRestLen)
{
    return spool_write(vpath, "job", printDoc, len);
}

API Send_Print_read_Cmd(const unsigned char *printDoc, const char *vpath, unsigned int len, unsigned char *output)
{
    if (!spool_write(vpath, "job", printDoc, len)) return 0;
    output[0] = 0;
    return 1;
}

API Send_Print_read_Cmd1(const unsigned char *printDoc, const char *vpath, unsigned int len, unsigned char *output,
                         unsigned int overtime)
{
    return Send_Print_read_Cmd(printDoc, vpath, len, output);
}
