/* Stand-in for kernel32's GetPrivateProfileString, which Linux lacks. Built as libkernel32.so beside
   LanvaRo.dll, where Mono finds it for IniSettingFileHandler's DllImport("kernel32"). It copies the
   value of strKey in [strSection] of the INI file, or def when that key is missing, into retVal, cut
   to intSize - 1 characters, and returns the count copied. Debian's libiniparser parses the file. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <iniparser/iniparser.h>

int64_t GetPrivateProfileString(const char *strSection, const char *strKey, const char *def,
                                char *retVal, int intSize, const char *strFilePath)
{
    const char *szValue = def != NULL ? def : "";
    char szEntry[1024];
    dictionary *objIni = iniparser_load(strFilePath);
    size_t uintLen;

    if (objIni != NULL)
    {
        snprintf(szEntry, sizeof(szEntry), "%s:%s", strSection, strKey);
        szValue = iniparser_getstring(objIni, szEntry, szValue);
    }
    uintLen = strlen(szValue);
    if (uintLen > (size_t)(intSize - 1))
    {
        uintLen = intSize - 1;
    }
    memcpy(retVal, szValue, uintLen);
    retVal[uintLen] = '\0';
    if (objIni != NULL)
    {
        iniparser_freedict(objIni);
    }
    return (int64_t)uintLen;
}
