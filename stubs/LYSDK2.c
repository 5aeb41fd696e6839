/* Stand-in for the LYSDK2.dll sign-in SDK, not the SDK: it signs in with no dialog and no server.
   Built with `gcc -shared -fPIC` into libLYSDK2.so beside getEvritraToken.exe, where Mono finds it for
   DllImport("LYSDK2.dll"). Each run is a process of its own, so the session (its token, or no file when
   signed out) lasts in the file that LYSDK2_SESSION names, by default /tmp/lysdk2-session. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef void (*LYSDK_LOGIN_CALLBACK)(const char *loginInfo);
typedef void (*LYSDK_LOGOUT_CALLBACK)(int32_t errorCode);

static LYSDK_LOGIN_CALLBACK loginCallback;

static const char *sessionFile(void)
{
    const char *path = getenv("LYSDK2_SESSION");
    return path ? path : "/tmp/lysdk2-session";
}

/* The logout callback is for implicit logouts only, which the stand-in never has. */
int LYSDK_LidInit(const char *loginInfo, LYSDK_LOGIN_CALLBACK onLogin, LYSDK_LOGOUT_CALLBACK onLogout)
{
    loginCallback = onLogin;
    return 0;
}

int LYSDK_LidGetLoginStatus(char *sbInfo, int bufLen)
{
    char token[64] = "";
    FILE *f = fopen(sessionFile(), "r");
    if (f)
    {
        if (!fgets(token, sizeof token, f))
            token[0] = '\0';
        fclose(f);
    }
    snprintf(sbInfo, bufLen, "{\"loginInfo\":{\"loginstatus\":%s,\"token\":\"%s\"}}",
             token[0] ? "true" : "false", token);
    return 0;
}

/* Stands in for the login dialog: signs in at once with a fresh random token. */
int LYSDK_LidLogin(intptr_t hwnd)
{
    unsigned char bytes[16];
    char loginInfo[128];
    FILE *random = fopen("/dev/urandom", "rb");
    FILE *f = fopen(sessionFile(), "w");
    if (!random || fread(bytes, 1, sizeof bytes, random) != sizeof bytes || !f)
        return -1;
    for (int i = 0; i < (int)sizeof bytes; i++)
        fprintf(f, "%02x", bytes[i]);
    fclose(random);
    fclose(f);
    LYSDK_LidGetLoginStatus(loginInfo, sizeof loginInfo);
    loginCallback(loginInfo);
    return 0;
}

int LYSDK_LidLogout(void)
{
    remove(sessionFile());
    return 0;
}
