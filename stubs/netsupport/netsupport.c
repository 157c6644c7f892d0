/*
 * Stand-in for netsupport.dll, the native licence and network library that can't be had here.
 * It is no licence server: it reports an unlicensed evaluation copy and refuses every key.
 * Built by HurricaneView.csproj into libnetsupport.so, which Mono loads for netsupport.dll.
 */
#include <string.h>

/* Fills the status fields that Register and NetworkHandler split on '|': field 1 days left,
 * field 2 expired, field 3 licence name ("DEFAULT" when unlicensed), field 4 key. The three
 * network buffers stay empty and statusChange stays false. Returns 1, connected. */
int checkNetworkStatus(char *strResult, char *statusNetwork1, char *statusNetwork2, char *statusNetwork3, int *statusChange)
{
    strcpy(strResult, "-|10|False|DEFAULT|-");
    return 1;
}

/* Installs nothing: every name and key is refused and the status stays "DEFAULT". */
int InstallKeyCall(char *name, char *code, char *result)
{
    return 1;
}
