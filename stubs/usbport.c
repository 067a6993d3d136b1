/*
 * Stand-in for Palm's usbport.dll (PalmUsb* calls): a driver this machine lacks.
 * One Palm device is attached, named DEVICE_NAME. PalmUsbOpenPort opens a port on it for an
 * application creator id; the device sends back whatever it is sent (an echo), so the bytes of
 * PalmUsbSendBytes come back through PalmUsbReceiveBytes. Reads wait up to the read timeout
 * for the bytes asked for, writes wait up to the write timeout for room in the device's
 * buffer (timeouts in ms, 0 = no limit, set by PalmUsbSetTimeouts); closing the port ends
 * every wait. Strings are char* (UTF-8, Mono's default for StringBuilder and LPStr).
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef uint32_t DWORD;

#define UsbNoError              0x0
#define UsbErrSendTimedOut      0x2
#define UsbErrRecvTimedOut      0x3
#define UsbErrPortNotOpen       0x4
#define UsbErrPortBusy          0x6
#define UsbErrBufferTooSmall    0x8
#define UsbErrNoAttachedDevices 0x9

#define DEVICE_NAME     "PalmUSB0"
#define FRIENDLY_NAME   "Palm Treo (usbport stand-in)"
#define DEVICE_BUFFER   65536            /* bytes the device holds before it is read */
#define DBT_DEVTYP_DEVICEINTERFACE 5

typedef struct { int readTimeout; int writeTimeout; } USB_TIMEOUTS;

/* What a WM_DEVICECHANGE lParam points to for a device interface (ANSI form). */
typedef struct {
    DWORD dbcc_size, dbcc_devicetype, dbcc_reserved;
    unsigned char dbcc_classguid[16];
    char dbcc_name[1];
} DEV_BROADCAST_DEVICEINTERFACE_A;

/* The class GUID the stand-in's device announces itself with. */
static unsigned char palm_guid[16] = { 0x78, 0x4c, 0x6d, 0x78, 0x2c, 0x1b, 0xd3, 0x11,
                                       0x91, 0x3e, 0x00, 0x50, 0xda, 0x4b, 0x34, 0x2d };

/* The one port of the one device: a ring buffer of what was sent and not yet read back. */
static struct {
    pthread_mutex_t lock;
    pthread_cond_t changed;
    int open;
    DWORD creator_id;
    USB_TIMEOUTS timeouts;
    unsigned char data[DEVICE_BUFFER];
    size_t head, count;
} port = { PTHREAD_MUTEX_INITIALIZER, PTHREAD_COND_INITIALIZER };

/* The registration record PalmUsbRegisterDeviceInterface hands out. */
typedef struct { void *window; } DEV_INTERFACE;

static int is_port(void *h) { return h == (void *)&port; }

/* Waits on the port's condition up to ms milliseconds from start (0 = no limit); 0 on time-out. */
static int wait_port(const struct timespec *start, int ms)
{
    struct timespec until = *start;
    if (ms <= 0)
        return pthread_cond_wait(&port.changed, &port.lock) == 0;
    until.tv_sec += ms / 1000;
    until.tv_nsec += (long)(ms % 1000) * 1000000L;
    if (until.tv_nsec >= 1000000000L) { until.tv_sec++; until.tv_nsec -= 1000000000L; }
    return pthread_cond_timedwait(&port.changed, &port.lock, &until) != ETIMEDOUT;
}

void *PalmUsbRegisterDeviceInterface(void *winHandle)
{
    DEV_INTERFACE *d = malloc(sizeof *d);
    if (d)
        d->window = winHandle;
    return d;
}

void PalmUsbUnRegisterDeviceInterface(void *pDevInt)
{
    free(pDevInt);
}

/* Lists the attached devices as NUL-separated names ending in an empty name. */
DWORD PalmUsbGetAttachedDevices(DWORD *pDeviceCount, char *pBuffer, DWORD *pBufferSize)
{
    DWORD need = sizeof DEVICE_NAME + 1;
    *pDeviceCount = 1;
    if (!pBuffer || *pBufferSize < need) {
        *pBufferSize = need;
        return UsbErrBufferTooSmall;
    }
    memcpy(pBuffer, DEVICE_NAME "\0", need);
    *pBufferSize = need;
    return UsbNoError;
}

DWORD PalmUsbGetDeviceFriendlyName(const char *pDeviceName, char *pFriendlyName)
{
    if (!pDeviceName || strcmp(pDeviceName, DEVICE_NAME) != 0)
        return UsbErrNoAttachedDevices;
    strcpy(pFriendlyName, FRIENDLY_NAME);
    return UsbNoError;
}

/* True when lParam announces the stand-in's device; gives its port name and class GUID. */
int PalmUsbIsPalmOSDeviceNotification(intptr_t EventLPARAM, DWORD PalmAppCID, char *portName, uintptr_t *GUID)
{
    DEV_BROADCAST_DEVICEINTERFACE_A *b = (DEV_BROADCAST_DEVICEINTERFACE_A *)EventLPARAM;
    (void)PalmAppCID;
    if (!b || b->dbcc_devicetype != DBT_DEVTYP_DEVICEINTERFACE ||
        memcmp(b->dbcc_classguid, palm_guid, 16) != 0 || strcmp(b->dbcc_name, DEVICE_NAME) != 0)
        return 0;
    if (portName)
        strcpy(portName, DEVICE_NAME);
    if (GUID)
        *GUID = (uintptr_t)palm_guid;
    return 1;
}

/* Opens the device for creator id PalmAppCID; (HANDLE)-1 when no such device or already open. */
void *PalmUsbOpenPort(const char *portName, DWORD PalmAppCID)
{
    void *h = (void *)-1;
    if (!portName || strcmp(portName, DEVICE_NAME) != 0)
        return h;
    pthread_mutex_lock(&port.lock);
    if (!port.open) {
        port.open = 1;
        port.creator_id = PalmAppCID;
        port.head = port.count = 0;
        port.timeouts.readTimeout = port.timeouts.writeTimeout = 0;
        h = &port;
    }
    pthread_mutex_unlock(&port.lock);
    return h;
}

int PalmUsbClosePort(void *portHandle)
{
    int was_open;
    if (!is_port(portHandle))
        return 0;
    pthread_mutex_lock(&port.lock);
    was_open = port.open;
    port.open = 0;
    port.count = 0;
    pthread_cond_broadcast(&port.changed);
    pthread_mutex_unlock(&port.lock);
    return was_open;
}

DWORD PalmUsbSetTimeouts(void *portHandle, USB_TIMEOUTS *timeouts)
{
    DWORD rc = UsbErrPortNotOpen;
    if (!is_port(portHandle))
        return rc;
    pthread_mutex_lock(&port.lock);
    if (port.open) {
        port.timeouts = *timeouts;
        rc = UsbNoError;
    }
    pthread_mutex_unlock(&port.lock);
    return rc;
}

DWORD PalmUsbGetTimeouts(void *portHandle, USB_TIMEOUTS *timeouts)
{
    DWORD rc = UsbErrPortNotOpen;
    if (!is_port(portHandle))
        return rc;
    pthread_mutex_lock(&port.lock);
    if (port.open) {
        *timeouts = port.timeouts;
        rc = UsbNoError;
    }
    pthread_mutex_unlock(&port.lock);
    return rc;
}

/* The device takes the bytes into its buffer and sends them back; waits for room. */
DWORD PalmUsbSendBytes(void *portHandle, const unsigned char *lpBuffer, DWORD numBytesToSend, DWORD *numBytesSent)
{
    struct timespec start;
    DWORD sent = 0, rc = UsbNoError;
    *numBytesSent = 0;
    if (!is_port(portHandle))
        return UsbErrPortNotOpen;
    clock_gettime(CLOCK_REALTIME, &start);
    pthread_mutex_lock(&port.lock);
    while (sent < numBytesToSend) {
        if (!port.open) { rc = UsbErrPortNotOpen; break; }
        if (port.count == DEVICE_BUFFER) {
            if (!wait_port(&start, port.timeouts.writeTimeout)) { rc = UsbErrSendTimedOut; break; }
            continue;
        }
        port.data[(port.head + port.count) % DEVICE_BUFFER] = lpBuffer[sent++];
        port.count++;
    }
    if (sent)
        pthread_cond_broadcast(&port.changed);
    pthread_mutex_unlock(&port.lock);
    *numBytesSent = sent;
    return rc;
}

/* Waits until numBytesToRead bytes are back, the read timeout ends or the port closes. */
DWORD PalmUsbReceiveBytes(void *portHandle, unsigned char *lpBuffer, DWORD numBytesToRead, DWORD *numBytesRead)
{
    struct timespec start;
    DWORD got = 0, rc = UsbNoError;
    *numBytesRead = 0;
    if (!is_port(portHandle))
        return UsbErrPortNotOpen;
    clock_gettime(CLOCK_REALTIME, &start);
    pthread_mutex_lock(&port.lock);
    while (got < numBytesToRead) {
        if (!port.open) { rc = UsbErrPortNotOpen; break; }
        if (port.count == 0) {
            if (!wait_port(&start, port.timeouts.readTimeout)) { rc = UsbErrRecvTimedOut; break; }
            continue;
        }
        lpBuffer[got++] = port.data[port.head];
        port.head = (port.head + 1) % DEVICE_BUFFER;
        port.count--;
    }
    if (got)
        pthread_cond_broadcast(&port.changed);
    pthread_mutex_unlock(&port.lock);
    *numBytesRead = got;
    return rc;
}
