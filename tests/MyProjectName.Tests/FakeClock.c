/* For the tests only: preloaded by .ci/run, it moves the wall clock (CLOCK_REALTIME, which DateTime.Now
   reads) by FAKECLOCK_OFFSET seconds, and leaves the monotonic clock that waits and timeouts use. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdlib.h>
#include <time.h>

int clock_gettime(clockid_t clock, struct timespec *ts)
{
    static int (*real)(clockid_t, struct timespec *);
    if (!real) real = (int (*)(clockid_t, struct timespec *))dlsym(RTLD_NEXT, "clock_gettime");
    int result = real(clock, ts);
    if (result == 0 && (clock == CLOCK_REALTIME || clock == CLOCK_REALTIME_COARSE))
        ts->tv_sec += atol(getenv("FAKECLOCK_OFFSET") ? getenv("FAKECLOCK_OFFSET") : "0");
    return result;
}
