/* Stand-in for the modem lines (DTR, RTS, CTS, ...) of a real serial adapter, for Mono's
 * SerialPort on a pseudo-terminal (socat), which has none: LD_PRELOAD shim around ioctl().
 * When TIOCMGET, TIOCMSET, TIOCMBIS or TIOCMBIC fails with ENOTTY, the call succeeds as a no-op
 * (TIOCMGET reports no lines set). Every other call, and every call that works, is unchanged.
 * Build: gcc -shared -fPIC -o build/modemlines.so modemlines.c -ldl (unit-line.sh does it). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int rc, saved = errno;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        errno = saved;
        return 0;
    }
    return rc;
}
