/* ptyshim.c: LD_PRELOAD library for the ГМ2 panel stand-in. It wraps ioctl so that the modem-control
 * requests Mono's SerialPort makes (DTR/RTS, serial info), which a pseudo-terminal refuses, succeed
 * on a pty; everything else passes through untouched.
 * Build: gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <linux/serial.h>

static int (*real_ioctl)(int, unsigned long, ...);
static int modem = TIOCM_DTR | TIOCM_RTS;   /* the lines the program has set */

static int is_pty(int fd)   /* Unix98 pty slave (majors 136..143) or the master (5:2 ptmx, 128..135) */
{
    struct stat st;
    if (fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode)) return 0;
    unsigned ma = major(st.st_rdev);
    return (ma >= 128 && ma <= 143) || (ma == 5 && minor(st.st_rdev) == 2);
}

int ioctl(int fd, unsigned long req, ...)
{
    va_list ap;
    va_start(ap, req);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl) real_ioctl = (int (*)(int, unsigned long, ...)) dlsym(RTLD_NEXT, "ioctl");
    int r = real_ioctl(fd, req, arg);
    if (r == 0 || !is_pty(fd)) return r;
    switch (req) {
    case TIOCMGET: *(int *) arg = modem | TIOCM_DSR | TIOCM_CTS | TIOCM_CAR; return 0;
    case TIOCMSET: modem = *(int *) arg; return 0;
    case TIOCMBIS: modem |= *(int *) arg; return 0;
    case TIOCMBIC: modem &= ~*(int *) arg; return 0;
    case TIOCGSERIAL: memset(arg, 0, sizeof(struct serial_struct)); return 0;
    case TIOCSSERIAL: return 0;
    default: return r;
    }
}
