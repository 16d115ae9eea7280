/* Stand-in for VisualBGLibExe, the native library that drives a Bluegiga BLED112 Bluetooth dongle and one
 * Bluetooth sensor (footpod, power meter, FTMS trainer, band, ...). The dongle and the device are simulated:
 * the exported w* and getw* functions are the ones the game imports; the sim_* functions are extra, for the
 * host and tests to plug the dongle in, put the device in range and set its readings.
 * Build: gcc -shared -fPIC -O2 -o libVisualBGLibExe.so VisualBGLibExe.c -lpthread */
#include <pthread.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

/* States reported by getwEtat. */
enum { STATE_IDLE = 0, STATE_NO_DONGLE = 1, STATE_SCANNING = 2, STATE_CONNECTED = 3 };

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static int dongle_present;
static int device_in_range;
static int detected_type = 7;      /* what a device created as type 7 (general) turns out to be */
static int created_type = -1;
static char created_address[128];
static long started_services;      /* services started so far; each waits until stopped_services reaches it */
static long stopped_services;
static int running_services;

static float speed;
static int cadence, heart_rate, direction;
static int moonrun_found, moonrun_jump, moonrun_squats, moonrun_rturn, moonrun_lturn;
static int resistance = -1;
static char comment[256];

/* Connected: a service is running, the dongle is in and the device is in range. Call with lock held. */
static int connected(void)
{
    return running_services > 0 && dongle_present && device_in_range && created_type >= 0;
}

static int state(void)
{
    if (running_services == 0)
        return STATE_IDLE;
    if (!dongle_present)
        return STATE_NO_DONGLE;
    return connected() ? STATE_CONNECTED : STATE_SCANNING;
}

#define GETTER(type, name, expr) \
    type name(void) { type v; pthread_mutex_lock(&lock); v = (expr); pthread_mutex_unlock(&lock); return v; }
#define SETTER(name, type, var) \
    void name(type v) { pthread_mutex_lock(&lock); var = v; pthread_mutex_unlock(&lock); }

void wcreateInstance(int strideType, const char *btleAddress)
{
    pthread_mutex_lock(&lock);
    created_type = strideType;
    snprintf(created_address, sizeof created_address, "%s", btleAddress ? btleAddress : "");
    pthread_mutex_unlock(&lock);
}

/* Blocks until wstopBandService is called (from another thread). */
void wstartBandService(void)
{
    pthread_mutex_lock(&lock);
    long me = ++started_services;
    running_services++;
    pthread_mutex_unlock(&lock);
    for (;;) {
        pthread_mutex_lock(&lock);
        int stop = stopped_services >= me;
        pthread_mutex_unlock(&lock);
        if (stop)
            break;
        usleep(10000);
    }
    pthread_mutex_lock(&lock);
    running_services--;
    pthread_mutex_unlock(&lock);
}

/* Stops every service started so far. */
void wstopBandService(void)
{
    pthread_mutex_lock(&lock);
    stopped_services = started_services;
    pthread_mutex_unlock(&lock);
}

/* The device keeps no distance of its own to report, so there is nothing to reset. */
void wresetDst(void)
{
}

GETTER(int, getwStrideConnected, connected())
GETTER(float, getwvaleurSpeed, connected() ? speed : 0.0f)
GETTER(int, getwvaleurCad, connected() ? cadence : 0)
GETTER(int, getwvaleurHR, connected() ? heart_rate : 0)
GETTER(int, getwvaleurDirection, connected() ? direction : 0)
GETTER(int, getwmoonRunTrouve, connected() && moonrun_found)
GETTER(int, getwvaleurMoonRunJump, moonrun_jump)
GETTER(int, getwvaleurMoonRunSquats, moonrun_squats)
GETTER(int, getwvaleurMoonRunRTurn, moonrun_rturn)
GETTER(int, getwvaleurMoonRunLTurn, moonrun_lturn)
GETTER(int, getwEtat, state())
/* 1 when the BLED112 dongle is found, -1 when it is not. */
GETTER(int, getwBlueGigaDeviceFound, dongle_present ? 1 : -1)
/* The type given to wcreateInstance; a general (7) device reports what it turned out to be once connected. */
GETTER(int, getwStrideType, created_type == 7 && connected() ? detected_type : created_type)

const char *getwCommentaire(void)
{
    pthread_mutex_lock(&lock);
    switch (state()) {
    case STATE_IDLE:
        snprintf(comment, sizeof comment, "Service stopped");
        break;
    case STATE_NO_DONGLE:
        snprintf(comment, sizeof comment, "BLED112 dongle not found");
        break;
    case STATE_SCANNING:
        snprintf(comment, sizeof comment, "Scanning for device type %d %s", created_type, created_address);
        break;
    default:
        snprintf(comment, sizeof comment, "Connected to device type %d %s", created_type, created_address);
        break;
    }
    pthread_mutex_unlock(&lock);
    return comment;
}

/* Resistance for a trainer; returns 1 when a connected device takes it, 0 otherwise (the value is kept). */
int setwvaleurResistanceTrainer(int val)
{
    pthread_mutex_lock(&lock);
    resistance = val;
    int sent = connected();
    pthread_mutex_unlock(&lock);
    return sent;
}

/* Simulation control, for the host and tests. */
SETTER(sim_setDonglePresent, int, dongle_present)
SETTER(sim_setDeviceInRange, int, device_in_range)
SETTER(sim_setDetectedType, int, detected_type)
SETTER(sim_setSpeed, float, speed)
SETTER(sim_setCadence, int, cadence)
SETTER(sim_setHR, int, heart_rate)
SETTER(sim_setDirection, int, direction)

void sim_setMoonRun(int found, int jumps, int squats, int rightTurns, int leftTurns)
{
    pthread_mutex_lock(&lock);
    moonrun_found = found;
    moonrun_jump = jumps;
    moonrun_squats = squats;
    moonrun_rturn = rightTurns;
    moonrun_lturn = leftTurns;
    pthread_mutex_unlock(&lock);
}

/* The last value given to setwvaleurResistanceTrainer, or -1. */
GETTER(int, sim_getResistanceTrainer, resistance)

/* Back to nothing: no dongle, no device, no readings; running services are stopped. */
void sim_reset(void)
{
    pthread_mutex_lock(&lock);
    stopped_services = started_services;
    dongle_present = device_in_range = 0;
    detected_type = 7;
    created_type = -1;
    created_address[0] = 0;
    speed = 0;
    cadence = heart_rate = direction = 0;
    moonrun_found = moonrun_jump = moonrun_squats = moonrun_rturn = moonrun_lturn = 0;
    resistance = -1;
    pthread_mutex_unlock(&lock);
}
