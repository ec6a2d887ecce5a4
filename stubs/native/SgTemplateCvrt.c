/* Stand-in for SecuGen's template converter (SgTemplateCvrt.dll): turns the SDK stand-in's
 * 400-byte template (format 512) into a record of format 256 whose byte 29 is the minutiae count.
 *
 * Input (see stubs/SecuGen/FingerTemplate.cs): 0-1 "SG", 2 version 1, 3 quality, 4 minutiae
 * count, 5 grid columns, 6 grid rows, 7 block size, 8-9 valid cells, 10.. cells (2 bytes each).
 * Output: 0-3 "SGR1", 4-5 record length (big-endian), 6 source version, 7 quality, 8 grid columns,
 * 9 grid rows, 10 block size, 11-12 valid cells, 13-28 zero, 29 minutiae count, 30-31 length of the
 * cell data (big-endian), 32.. the cell data. */
#include <string.h>

#define FORMAT_SDK 512
#define FORMAT_RECORD 256
#define SDK_SIZE 400
#define SDK_HEADER 10
#define RECORD_HEADER 32
#define RECORD_SIZE (RECORD_HEADER + SDK_SIZE - SDK_HEADER)

#define ERROR_NONE 0
#define ERROR_INVALID_PARAM 3
#define ERROR_INVALID_TEMPLATE 102

static int check_input(int inFormat, int inSize, const unsigned char* in, int outFormat)
{
    if (inFormat != FORMAT_SDK || outFormat != FORMAT_RECORD || in == NULL || inSize < SDK_SIZE)
    {
        return ERROR_INVALID_PARAM;
    }
    if (in[0] != 'S' || in[1] != 'G' || in[2] != 1)
    {
        return ERROR_INVALID_TEMPLATE;
    }
    return ERROR_NONE;
}

int SGUTIL_GetOutTemplateSize(int inFormat, int inSize, const unsigned char* in, int outFormat, int* outSize)
{
    int result = check_input(inFormat, inSize, in, outFormat);
    if (outSize == NULL)
    {
        return ERROR_INVALID_PARAM;
    }
    *outSize = result == ERROR_NONE ? RECORD_SIZE : 0;
    return result;
}

int SGUTIL_ConvertTemplate(int inFormat, int inSize, const unsigned char* in, int outFormat, int outSize,
                           unsigned char* out)
{
    int result = check_input(inFormat, inSize, in, outFormat);
    if (result != ERROR_NONE)
    {
        return result;
    }
    if (out == NULL || outSize < RECORD_SIZE)
    {
        return ERROR_INVALID_PARAM;
    }
    memset(out, 0, RECORD_HEADER);
    memcpy(out, "SGR1", 4);
    out[4] = (unsigned char)(RECORD_SIZE >> 8);
    out[5] = (unsigned char)RECORD_SIZE;
    out[6] = in[2];
    out[7] = in[3];
    out[8] = in[5];
    out[9] = in[6];
    out[10] = in[7];
    out[11] = in[8];
    out[12] = in[9];
    out[29] = in[4];
    out[30] = (unsigned char)((SDK_SIZE - SDK_HEADER) >> 8);
    out[31] = (unsigned char)(SDK_SIZE - SDK_HEADER);
    memcpy(out + RECORD_HEADER, in + SDK_HEADER, SDK_SIZE - SDK_HEADER);
    return ERROR_NONE;
}
