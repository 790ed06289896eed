/*
 * Stand-in for the native Milelix.Barcode1D.Encoding.bcgen1d.dll, the maker's 1D barcode encoder
 * that Milelix.Barcode1D.Encoding.BCGEN1D calls for Codabar, Code 39 and ITF 2 of 5.
 * Written from those callers. It fills the caller's buffers with:
 *   encodingResult - one character a module, '2' for a bar and '1' for a space (the form of
 *                    BCGEN1D's ZXing paths), no quiet zone, a wide element 3 modules;
 *   shownText      - the text printed under the bars.
 * Both stay within BCGEN1D.MaxBarcodeLen symbol characters (16 modules a character), and each
 * function returns the number of modules, or a negative value when the text can't be encoded:
 * -1 for a character or length the symbology doesn't take, -2 when the result is too long.
 * invalidToDefault encodes the default text "12345" instead of failing on an invalid text.
 * verifyCharType (VerifyCharType): 0 none, 1 Mod10 (digits only; weights 3,1 from the right),
 * 2 Mod43 and 3 Library (Code 39: modulo 43; Codabar: modulo 16; ITF: Mod10).
 * Codabar's start/stop letters: leadingChar/tailingChar 'A'..'D', or '0' (Auto) to keep the
 * letters the text starts and ends with, or 'A' when it has none.
 */
#include <string.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport) int __stdcall
#else
#define EXPORT __attribute__((visibility("default"))) int
#endif

#define MAX_LEN 55
#define PATTERN_CAP (MAX_LEN * 16)
#define WIDE 3
#define DEFAULT_TEXT "12345"

typedef struct { char *p; int n; } Out;

/* Appends an element of the given width: bar or space. */
static int put(Out *o, int bar, int wide)
{
    int w = wide ? WIDE : 1;
    if (o->n + w > PATTERN_CAP)
        return 0;
    while (w-- > 0)
        o->p[o->n++] = bar ? '2' : '1';
    return 1;
}

/* Appends count elements, alternating bar and space from a bar; bit (count-1) is the first. */
static int put_bits(Out *o, int bits, int count)
{
    int i;
    for (i = count - 1; i >= 0; i--)
        if (!put(o, (count - 1 - i) % 2 == 0, (bits >> i) & 1))
            return 0;
    return 1;
}

static int all_digits(const char *s)
{
    for (; *s; s++)
        if (*s < '0' || *s > '9')
            return 0;
    return 1;
}

/* Mod10 check digit of a digit string, weights 3 and 1 from the rightmost digit. */
static char mod10(const char *s)
{
    int sum = 0, i, n = (int)strlen(s);
    for (i = 0; i < n; i++)
        sum += (s[n - 1 - i] - '0') * (i % 2 == 0 ? 3 : 1);
    return (char)('0' + (10 - sum % 10) % 10);
}

static int finish(Out *o, char *encodingResult, const char *shown, char *shownText)
{
    if (strlen(shown) > MAX_LEN)
        return -2;
    o->p[o->n] = 0;
    strcpy(encodingResult, o->p);
    strcpy(shownText, shown);
    return o->n;
}

/* ---- Code 39 ---- */

static const char C39_CHARS[] = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
/* 9 elements (bar first), bit set = wide; the last entry is the start/stop '*'. */
static const int C39_BITS[] = {
    0x034, 0x121, 0x061, 0x160, 0x031, 0x130, 0x070, 0x025, 0x124, 0x064,
    0x109, 0x049, 0x148, 0x019, 0x118, 0x058, 0x00D, 0x10C, 0x04C, 0x01C,
    0x103, 0x043, 0x142, 0x013, 0x112, 0x052, 0x007, 0x106, 0x046, 0x016,
    0x181, 0x0C1, 0x1C0, 0x091, 0x190, 0x0D0, 0x085, 0x184, 0x0C4, 0x0A8,
    0x0A2, 0x08A, 0x02A, 0x094
};

static int code39(const char *text, int showStartStop, int verify, char *encodingResult, char *shownText)
{
    char data[MAX_LEN + 2], shown[MAX_LEN + 4], buf[PATTERN_CAP + 1];
    Out o = { buf, 0 };
    int i, n = (int)strlen(text), sum = 0;
    if (n == 0 || n > MAX_LEN - 3)
        return -1;
    for (i = 0; i < n; i++)
    {
        const char *c = strchr(C39_CHARS, text[i]);
        if (!c)
            return -1;
        sum += (int)(c - C39_CHARS);
    }
    strcpy(data, text);
    if (verify == 1)
    {
        if (!all_digits(text))
            return -1;
        data[n++] = mod10(text);
    }
    else if (verify >= 2)
        data[n++] = C39_CHARS[sum % 43];
    data[n] = 0;

    if (!put_bits(&o, C39_BITS[43], 9) || !put(&o, 0, 0))
        return -2;
    for (i = 0; i < n; i++)
        if (!put_bits(&o, C39_BITS[strchr(C39_CHARS, data[i]) - C39_CHARS], 9) || !put(&o, 0, 0))
            return -2;
    if (!put_bits(&o, C39_BITS[43], 9))
        return -2;
    strcpy(shown, showStartStop ? "*" : "");
    strcat(shown, data);
    strcat(shown, showStartStop ? "*" : "");
    return finish(&o, encodingResult, shown, shownText);
}

EXPORT DZ1DGenerateCode39(const char *csText, int invalidToDefault, int showStartStopChar, unsigned char verifyCharType,
                          char *encodingResult, char *shownText)
{
    int r = code39(csText, showStartStopChar, verifyCharType, encodingResult, shownText);
    if (r == -1 && invalidToDefault)
        r = code39(DEFAULT_TEXT, showStartStopChar, verifyCharType, encodingResult, shownText);
    return r;
}

/* ---- Codabar ---- */

static const char CB_CHARS[] = "0123456789-$:/.+ABCD";
/* 7 elements (bar first), bit set = wide. */
static const int CB_BITS[] = {
    0x003, 0x006, 0x009, 0x060, 0x012, 0x042, 0x021, 0x024, 0x030, 0x048,
    0x00C, 0x018, 0x045, 0x051, 0x054, 0x015, 0x01A, 0x029, 0x00B, 0x00E
};

static int is_stop_letter(char c)
{
    return (c >= 'A' && c <= 'D') || (c >= 'a' && c <= 'd');
}

static int codabar(const char *text, int showStartStop, int verify, int leading, int tailing,
                   char *encodingResult, char *shownText)
{
    char data[MAX_LEN + 4], shown[MAX_LEN + 4], buf[PATTERN_CAP + 1];
    Out o = { buf, 0 };
    int i, n = (int)strlen(text), own = 0, sum;
    char start = 'A', stop = 'A';
    if (n >= 2 && is_stop_letter(text[0]) && is_stop_letter(text[n - 1]))
    {
        own = 1;
        start = (char)(text[0] & ~0x20);
        stop = (char)(text[n - 1] & ~0x20);
    }
    if (leading >= 'A' && leading <= 'D')
        start = (char)leading;
    if (tailing >= 'A' && tailing <= 'D')
        stop = (char)tailing;
    n -= own * 2;
    if (n <= 0 || n > MAX_LEN - 3)
        return -1;

    data[0] = start;
    memcpy(data + 1, text + own, n);
    data[n + 1] = 0;
    for (i = 1; i <= n; i++)
    {
        const char *c = strchr(CB_CHARS, data[i]);
        if (!c || c - CB_CHARS >= 16)
            return -1;
    }
    if (verify == 1)
    {
        if (!all_digits(data + 1))
            return -1;
        data[++n] = mod10(data + 1);
    }
    else if (verify >= 2)
    {
        sum = (int)(strchr(CB_CHARS, start) - CB_CHARS) + (int)(strchr(CB_CHARS, stop) - CB_CHARS);
        for (i = 1; i <= n; i++)
            sum += (int)(strchr(CB_CHARS, data[i]) - CB_CHARS);
        data[++n] = CB_CHARS[(16 - sum % 16) % 16];
    }
    data[n + 1] = stop;
    data[n + 2] = 0;

    for (i = 0; data[i]; i++)
        if ((i > 0 && !put(&o, 0, 0)) || !put_bits(&o, CB_BITS[strchr(CB_CHARS, data[i]) - CB_CHARS], 7))
            return -2;
    if (showStartStop)
        strcpy(shown, data);
    else
    {
        memcpy(shown, data + 1, n);
        shown[n] = 0;
    }
    return finish(&o, encodingResult, shown, shownText);
}

EXPORT DZ1DGenerateCodabar(const char *csText, int invalidToDefault, int showStartStopChar, unsigned char verifyCharType,
                           unsigned char leadingChar, unsigned char tailingChar, char *encodingResult, char *shownText)
{
    int r = codabar(csText, showStartStopChar, verifyCharType, leadingChar, tailingChar, encodingResult, shownText);
    if (r == -1 && invalidToDefault)
        r = codabar(DEFAULT_TEXT, showStartStopChar, verifyCharType, leadingChar, tailingChar, encodingResult, shownText);
    return r;
}

/* ---- ITF 2 of 5 ---- */

/* 5 elements, bit set = wide. */
static const int ITF_BITS[] = { 0x06, 0x11, 0x09, 0x18, 0x05, 0x14, 0x0C, 0x03, 0x12, 0x0A };

static int itf25(const char *text, int padOdd, int verify, char *encodingResult, char *shownText)
{
    char data[MAX_LEN + 2], buf[PATTERN_CAP + 1];
    Out o = { buf, 0 };
    int i, k, n = (int)strlen(text), check = verify != 0;
    if (n == 0 || n > MAX_LEN - 2 || !all_digits(text))
        return -1;
    if ((n + check) % 2 != 0)
    {
        if (!padOdd)
            return -1;
        data[0] = '0';
        strcpy(data + 1, text);
        n++;
    }
    else
        strcpy(data, text);
    if (check)
    {
        data[n] = mod10(data);
        data[++n] = 0;
    }

    if (!put_bits(&o, 0x0, 4))
        return -2;
    for (i = 0; i < n; i += 2)
        for (k = 4; k >= 0; k--)
            if (!put(&o, 1, (ITF_BITS[data[i] - '0'] >> k) & 1) || !put(&o, 0, (ITF_BITS[data[i + 1] - '0'] >> k) & 1))
                return -2;
    if (!put(&o, 1, 1) || !put(&o, 0, 0) || !put(&o, 1, 0))
        return -2;
    return finish(&o, encodingResult, data, shownText);
}

EXPORT DZ1DGenerateITF25(const char *csText, int invalidToDefault, unsigned char verifyCharType,
                         char *encodingResult, char *shownText)
{
    int r = itf25(csText, invalidToDefault, verifyCharType, encodingResult, shownText);
    if (r == -1 && invalidToDefault)
        r = itf25(DEFAULT_TEXT, 1, verifyCharType, encodingResult, shownText);
    return r;
}
