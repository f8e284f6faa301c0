/*
 * Stand-in for the vendor's APR-DRG grouper library (aprlim.dll), a licensed classification
 * engine that no package registry serves. It lets the program's grouper code run: open checks
 * that the two control files can be read (3: APR ROT file, 4: mapping file), group returns a
 * result computed plainly from its arguments (no classification tables), close frees the handle.
 * Mono loads it in place of aprlim.dll through the dllmap in QUALANIX.exe.config.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

struct apr_handle { int groups; };

/* The program passes Windows paths (program folder, a backslash, "gapr.ctl"): a backslash is a separator, as there. */
static int readable(const char *path)
{
	char name[4096];
	FILE *f;
	size_t i;
	if (!path || strlen(path) >= sizeof name)
		return 0;
	for (i = 0; path[i]; i++)
		name[i] = path[i] == '\\' ? '/' : path[i];
	name[i] = '\0';
	f = fopen(name, "r");
	if (!f)
		return 0;
	fclose(f);
	return 1;
}

int AprLimOpen(const char *aprrot, const char *maprot, void **handle)
{
	if (!readable(aprrot))
		return 3;
	if (!readable(maprot))
		return 4;
	*handle = calloc(1, sizeof(struct apr_handle));
	return 0;
}

void AprLimClose(void *handle)
{
	free(handle);
}

/* 0 when grouped; 50 when the library was not opened; 11 when there is no principal diagnosis. */
int AprLimGroup(void *handle, int codeYear, int codeQtr, int grprVer, int icdVer,
	int dxCount, int dxWidth, const char *diagnoses, int prCount, int prWidth, const char *procedures,
	int ageYears, int ageDaysAdmit, int ageDaysDisch, int sex, int dischStatus,
	int birthWgtOption, int birthWeight, int DMV, int *DRG, int *SOI, int *ROM)
{
	int i, sum = 0;
	if (!handle)
		return 50;
	if (!diagnoses || dxCount < 1 || diagnoses[0] == '\0' || diagnoses[0] == ' ')
		return 11;
	for (i = 0; i < dxWidth && diagnoses[i] != '\0' && diagnoses[i] != ' '; i++)
		sum += (unsigned char)diagnoses[i];
	((struct apr_handle *)handle)->groups++;
	/* APR-DRG from the principal diagnosis, severity from the number of diagnoses, mortality
	   risk one higher than severity from age 65, each kept to its range. */
	*DRG = 1 + sum % 999;
	*SOI = dxCount < 2 ? 1 : dxCount < 4 ? 2 : dxCount < 6 ? 3 : 4;
	*ROM = *SOI < 4 && ageYears >= 65 ? *SOI + 1 : *SOI;
	return 0;
}

/* Stand-in for kernel32's SetDllDirectoryW, which the grouper code calls first: nothing to do here. */
int SetDllDirectoryW(const void *path)
{
	return 1;
}
