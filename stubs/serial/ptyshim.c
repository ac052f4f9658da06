/* Stand-in for a real serial port's modem lines: Mono's SerialPort asks a pseudo-terminal for
 * DTR/RTS with TIOCMGET/TIOCMSET, which a pty refuses (ENOTTY). Loaded with LD_PRELOAD, this
 * ioctl wrapper answers those calls as a port with no signals set. A real port needs none of it. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY)
    {
        if (request == TIOCMGET) { *(int *)arg = 0; return 0; }
        if (request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC) return 0;
    }
    return rc;
}
