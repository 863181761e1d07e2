/* Stand-in for the phone (a device): the TAPI line functions that Windows Mobile keeps in coredll.dll and
 * lineGetGeneralInfo from Cellcore.dll, built as libcoredll.so and libCellcore.so so that Mono loads them
 * for those DllImport names. The serial number comes from the environment variable PHONE_SERIAL:
 * a fixed 15-digit serial where it is unset, none where it is set empty. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define LINEERR_INVALAPPHANDLE	0x80000015
#define LINEERR_BADDEVICEID	0x80000002
#define LINEERR_INVALLINEHANDLE	0x8000002B
#define LINEERR_STRUCTURETOOSMALL	0x8000004D

#define NUM_DEVS	1
#define GENERALINFO_SIZE	52	/* fixed part of LINEGENERALINFO: 13 DWORDs */

/* handles are plain numbers, the same in both libraries */
#define LINEAPP	((void *)0x7a00)
#define LINE(dev)	((void *)(0x7b00 + (uintptr_t)(dev)))

int32_t lineInitializeEx(void **lphLineApp, void *hInstance, void *lpfnCallback, const void *lpszFriendlyAppName,
	uint32_t *lpdwNumDevs, uint32_t *lpdwAPIVersion, void *lpLineInitializeExParams)
{
	*lphLineApp = LINEAPP;
	*lpdwNumDevs = NUM_DEVS;
	return 0;
}

int32_t lineOpen(void *hLineApp, uint32_t dwDeviceID, void **lphLine, uint32_t dwAPIVersion, uint32_t dwExtVersion,
	void *dwCallbackInstance, uint32_t dwPrivileges, uint32_t dwMediaModes, void *lpCallParams)
{
	if (hLineApp != LINEAPP)
		return LINEERR_INVALAPPHANDLE;
	if (dwDeviceID >= NUM_DEVS)
		return LINEERR_BADDEVICEID;
	*lphLine = LINE(dwDeviceID);
	return 0;
}

int32_t lineClose(void *hLine)
{
	return 0;
}

int32_t lineShutdown(void *hLineApp)
{
	return hLineApp == LINEAPP ? 0 : LINEERR_INVALAPPHANDLE;
}

static void put(uint8_t *p, uint32_t v)
{
	memcpy(p, &v, 4);
}

int32_t lineGetGeneralInfo(void *hLine, uint8_t *lpLineGeneralInfo)
{
	const char *serial = getenv("PHONE_SERIAL");
	uint32_t total, size, i;

	if (hLine < LINE(0) || hLine >= LINE(NUM_DEVS))
		return LINEERR_INVALLINEHANDLE;
	if (serial == NULL)
		serial = "356938035643809";

	memcpy(&total, lpLineGeneralInfo, 4);
	size = 2 * strlen(serial);
	if (GENERALINFO_SIZE + size > total)
		return LINEERR_STRUCTURETOOSMALL;
	memset(lpLineGeneralInfo + 4, 0, GENERALINFO_SIZE - 4);

	/* the serial number in UTF-16 right after the fixed part */
	for (i = 0; i < size / 2; i++)
	{
		lpLineGeneralInfo[GENERALINFO_SIZE + 2 * i] = (uint8_t)serial[i];
		lpLineGeneralInfo[GENERALINFO_SIZE + 2 * i + 1] = 0;
	}
	put(lpLineGeneralInfo + 4, GENERALINFO_SIZE + size);
	put(lpLineGeneralInfo + 8, GENERALINFO_SIZE + size);
	put(lpLineGeneralInfo + 36, size);
	put(lpLineGeneralInfo + 40, GENERALINFO_SIZE);
	return 0;
}
