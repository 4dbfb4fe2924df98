/* Stand-in for Hikvision's HCNetSDK.dll together with one network video encoder, written
 * from the DllImports of class HCNetSDK in src/VideoSDK/VideoSDKHC.cs. No real encoder is
 * here: this one answers at 127.0.0.1 or localhost, port 8000, account admin / 12345, with
 * 4 channels from 1. Each play's thread makes its channel's stream (a header, then a packet
 * about every 40 ms with the channel and frame number); it renders nothing. */
#include <pthread.h>
#include <stdio.h>
#include <string.h>
#include <time.h>

typedef int BOOL;
#define TRUE 1
#define FALSE 0
#define MAX_HANDLES 64
#define CHANNELS 4

typedef struct
{
    int lChannel;
    int lLinkMode;
    void *hPlayWnd;
    char *sMultiCastIP;
} NET_DVR_CLIENTINFO;

typedef struct
{
    unsigned char sSerialNumber[48];
    unsigned char byAlarmInPortNum, byAlarmOutPortNum, byDiskNum, byDVRType;
    unsigned char byChanNum, byStartChan, byAudioChanNum, byIPChanNum;
    unsigned char byRes1[24];
} NET_DVR_DEVICEINFO_V30;

typedef void (*RealDataCallBack_V30)(int lRealHandle, unsigned int dwDataType, unsigned char *pBuffer,
    unsigned int dwBufSize, void *pUser);
typedef void (*DrawFun)(int lRealHandle, void *hDc, unsigned int dwUser);
typedef void (*SerialDataCallBack)(int lSerialHandle, char *pRecvDataBuffer, unsigned int dwBufSize,
    unsigned int dwUser);

typedef struct
{
    int used, stop, channel;
    unsigned int frame;
    void *wnd;
    RealDataCallBack_V30 data;
    void *pUser;
    DrawFun draw;
    unsigned int drawUser;
    FILE *record;
    pthread_t thread;
} Play;

typedef struct
{
    int used;
    SerialDataCallBack callback;
    unsigned int dwUser;
} Serial;

typedef struct
{
    char tag[4];
    unsigned int channel, frame;
} Packet;

static pthread_mutex_t mutex = PTHREAD_MUTEX_INITIALIZER;
static struct { int used; } users[MAX_HANDLES];
static Play plays[MAX_HANDLES];
static Serial serials[MAX_HANDLES];
static const char header[16] = "STUB STREAM V1\n";

/* The next free slot of a table, or -1; called with the lock held. */
#define FREE_SLOT(table, slot) \
    do { for (slot = 0; slot < MAX_HANDLES && table[slot].used; slot++); if (slot == MAX_HANDLES) slot = -1; } while (0)

static int in_range(int id, int lo, int hi)
{
    return id >= lo && id < hi;
}

static int logged_in(int user)
{
    return in_range(user, 0, MAX_HANDLES) && users[user].used;
}

/* The play of a handle that runs and isn't stopping, or NULL; called with the lock held. */
static Play *playing(int handle)
{
    return in_range(handle, 0, MAX_HANDLES) && plays[handle].used && !plays[handle].stop ? &plays[handle] : NULL;
}

/* The serial port of a handle that is started, or NULL; called with the lock held. */
static Serial *serial(int handle)
{
    return in_range(handle, 0, MAX_HANDLES) && serials[handle].used ? &serials[handle] : NULL;
}

/* Hands one block of the stream to the record file and the data callback. */
static void deliver(int handle, unsigned int type, const void *buffer, unsigned int size)
{
    Play *p = &plays[handle];
    pthread_mutex_lock(&mutex);
    if (p->record)
    {
        fwrite(buffer, 1, size, p->record);
        fflush(p->record);
    }
    RealDataCallBack_V30 data = p->data;
    void *pUser = p->pUser;
    pthread_mutex_unlock(&mutex);
    if (data) data(handle, type, (unsigned char *)buffer, size, pUser);
}

static void *play_run(void *arg)
{
    int handle = (int)(long)arg;
    Play *p = &plays[handle];
    struct timespec wait = { 0, 40 * 1000 * 1000 };
    deliver(handle, 1, header, sizeof header);
    for (;;)
    {
        pthread_mutex_lock(&mutex);
        int stop = p->stop;
        Packet packet = { "PKT", (unsigned int)p->channel, ++p->frame };
        DrawFun draw = p->draw;
        unsigned int drawUser = p->drawUser;
        void *wnd = p->wnd;
        pthread_mutex_unlock(&mutex);
        if (stop) break;
        deliver(handle, 2, &packet, sizeof packet);
        if (draw) draw(handle, wnd, drawUser);
        nanosleep(&wait, NULL);
    }
    return NULL;
}

static int start_play(int user, NET_DVR_CLIENTINFO *info, RealDataCallBack_V30 data, void *pUser)
{
    int handle;
    pthread_mutex_lock(&mutex);
    FREE_SLOT(plays, handle);
    if (!logged_in(user) || !info || !in_range(info->lChannel, 1, CHANNELS + 1)) handle = -1;
    if (handle >= 0)
    {
        Play *p = &plays[handle];
        memset(p, 0, sizeof *p);
        p->used = 1;
        p->channel = info->lChannel;
        p->wnd = info->hPlayWnd;
        p->data = data;
        p->pUser = pUser;
        if (pthread_create(&p->thread, NULL, play_run, (void *)(long)handle) != 0) p->used = 0, handle = -1;
    }
    pthread_mutex_unlock(&mutex);
    return handle;
}

BOOL NET_DVR_Init(void)
{
    return TRUE;
}

BOOL NET_DVR_Cleanup(void)
{
    return TRUE;
}

int NET_DVR_Login_V30(char *ip, unsigned short port, char *user, char *password, NET_DVR_DEVICEINFO_V30 *info)
{
    int id;
    memset(info, 0, sizeof *info);
    if (!ip || !user || !password || (strcmp(ip, "127.0.0.1") && strcmp(ip, "localhost")) || port != 8000
        || strcmp(user, "admin") || strcmp(password, "12345")) return -1;
    pthread_mutex_lock(&mutex);
    FREE_SLOT(users, id);
    if (id >= 0) users[id].used = 1;
    pthread_mutex_unlock(&mutex);
    if (id < 0) return -1;
    strcpy((char *)info->sSerialNumber, "STUB-ENCODER-0001");
    info->byChanNum = CHANNELS;
    info->byStartChan = 1;
    info->byDVRType = 3;
    return id;
}

BOOL NET_DVR_Logout_V30(int lUserID)
{
    pthread_mutex_lock(&mutex);
    BOOL ok = logged_in(lUserID);
    if (ok) users[lUserID].used = 0;
    pthread_mutex_unlock(&mutex);
    return ok;
}

int NET_DVR_RealPlay_V30(int lUserID, NET_DVR_CLIENTINFO *lpClientInfo, RealDataCallBack_V30 fRealDataCallBack_V30,
    void *pUser, BOOL bBlocked)
{
    (void)bBlocked;
    return start_play(lUserID, lpClientInfo, fRealDataCallBack_V30, pUser);
}

int NET_DVR_RealPlay(int lUserID, NET_DVR_CLIENTINFO *lpClientInfo)
{
    return start_play(lUserID, lpClientInfo, NULL, NULL);
}

BOOL NET_DVR_StopRealPlay(int lRealHandle)
{
    pthread_mutex_lock(&mutex);
    Play *p = playing(lRealHandle);
    if (p) p->stop = 1;
    pthread_mutex_unlock(&mutex);
    if (!p) return FALSE;
    pthread_join(p->thread, NULL);
    pthread_mutex_lock(&mutex);
    if (p->record) fclose(p->record);
    p->record = NULL;
    p->used = 0;
    pthread_mutex_unlock(&mutex);
    return TRUE;
}

BOOL NET_DVR_SaveRealData(int lRealHandle, char *sFileName)
{
    pthread_mutex_lock(&mutex);
    Play *p = playing(lRealHandle);
    FILE *file = p && !p->record && sFileName ? fopen(sFileName, "wb") : NULL;
    if (file)
    {
        fwrite(header, 1, sizeof header, file);
        p->record = file;
    }
    pthread_mutex_unlock(&mutex);
    return file != NULL;
}

BOOL NET_DVR_StopSaveRealData(int lRealHandle)
{
    pthread_mutex_lock(&mutex);
    Play *p = playing(lRealHandle);
    BOOL ok = p && p->record;
    if (ok)
    {
        fclose(p->record);
        p->record = NULL;
    }
    pthread_mutex_unlock(&mutex);
    return ok;
}

static void put32(unsigned char *at, unsigned int value)
{
    at[0] = value, at[1] = value >> 8, at[2] = value >> 16, at[3] = value >> 24;
}

/* Writes the current picture as an 8 x 8 24-bit BMP, its colours from the channel and frame. */
BOOL NET_DVR_CapturePicture(int lRealHandle, char *sPicFileName)
{
    enum { SIDE = 8, PIXELS = SIDE * SIDE * 3, OFFSET = 54 };
    unsigned char bmp[OFFSET + PIXELS] = { 'B', 'M' };
    pthread_mutex_lock(&mutex);
    Play *p = playing(lRealHandle);
    unsigned int channel = p ? p->channel : 0, frame = p ? p->frame : 0;
    pthread_mutex_unlock(&mutex);
    if (!p || !sPicFileName) return FALSE;
    put32(bmp + 2, sizeof bmp);
    put32(bmp + 10, OFFSET);
    put32(bmp + 14, 40);
    put32(bmp + 18, SIDE);
    put32(bmp + 22, SIDE);
    bmp[26] = 1;
    bmp[28] = 24;
    put32(bmp + 34, PIXELS);
    for (int i = 0; i < SIDE * SIDE; i++)
    {
        bmp[OFFSET + 3 * i] = (unsigned char)(frame * 8 + i);
        bmp[OFFSET + 3 * i + 1] = (unsigned char)(channel * 60);
        bmp[OFFSET + 3 * i + 2] = (unsigned char)(i * 4);
    }
    FILE *file = fopen(sPicFileName, "wb");
    if (!file) return FALSE;
    BOOL ok = fwrite(bmp, 1, sizeof bmp, file) == sizeof bmp;
    return fclose(file) == 0 && ok;
}

/* The PTZ commands of class HCNetSDK: 2 to 9, 11 to 16, 21 to 29 and 39. */
static int ptz_command(unsigned int command)
{
    return in_range(command, 2, 10) || in_range(command, 11, 17) || in_range(command, 21, 30) || command == 39;
}

/* Checks a PTZ command and prints it on stderr, with its speed where one is given. */
static BOOL ptz(int handle, unsigned int command, unsigned int stop, int withSpeed, unsigned int speed)
{
    pthread_mutex_lock(&mutex);
    BOOL ok = playing(handle) != NULL;
    pthread_mutex_unlock(&mutex);
    if (!ok || !ptz_command(command) || stop > 1 || (withSpeed && (speed < 1 || speed > 7))) return FALSE;
    fprintf(stderr, "HCNetSDK stand-in: PTZ play %d command %u %s", handle, command, stop ? "stop" : "start");
    if (withSpeed) fprintf(stderr, " speed %u", speed);
    fputc('\n', stderr);
    return TRUE;
}

BOOL NET_DVR_PTZControl(int lRealHandle, unsigned int dwPTZCommand, unsigned int dwStop)
{
    return ptz(lRealHandle, dwPTZCommand, dwStop, FALSE, 0);
}

BOOL NET_DVR_PTZControlWithSpeed(int lRealHandle, unsigned int dwPTZCommand, unsigned int dwStop, unsigned int dwSpeed)
{
    return ptz(lRealHandle, dwPTZCommand, dwStop, TRUE, dwSpeed);
}

int NET_DVR_SerialStart(int lUserID, int lSerialPort, SerialDataCallBack fSerialDataCallBack, unsigned int dwUser)
{
    int handle;
    pthread_mutex_lock(&mutex);
    FREE_SLOT(serials, handle);
    if (!logged_in(lUserID) || !in_range(lSerialPort, 1, 3)) handle = -1;
    if (handle >= 0)
    {
        serials[handle].used = 1;
        serials[handle].callback = fSerialDataCallBack;
        serials[handle].dwUser = dwUser;
    }
    pthread_mutex_unlock(&mutex);
    return handle;
}

/* The device behind the port is a loopback: it answers with the bytes it was sent. */
BOOL NET_DVR_SerialSend(int lSerialHandle, int lChannel, char *pSendBuf, unsigned int dwBufSize)
{
    pthread_mutex_lock(&mutex);
    Serial *s = in_range(lChannel, 1, CHANNELS + 1) ? serial(lSerialHandle) : NULL;
    BOOL ok = s != NULL;
    SerialDataCallBack callback = ok ? s->callback : NULL;
    unsigned int dwUser = ok ? s->dwUser : 0;
    pthread_mutex_unlock(&mutex);
    if (callback) callback(lSerialHandle, pSendBuf, dwBufSize, dwUser);
    return ok;
}

BOOL NET_DVR_SerialStop(int lSerialHandle)
{
    pthread_mutex_lock(&mutex);
    Serial *s = serial(lSerialHandle);
    if (s) s->used = 0;
    pthread_mutex_unlock(&mutex);
    return s != NULL;
}

BOOL NET_DVR_RigisterDrawFun(int lRealHandle, DrawFun fDrawFun, unsigned int dwUser)
{
    pthread_mutex_lock(&mutex);
    Play *p = playing(lRealHandle);
    if (p)
    {
        p->draw = fDrawFun;
        p->drawUser = dwUser;
    }
    pthread_mutex_unlock(&mutex);
    return p != NULL;
}
