/*
 * ptyserial: part of the serial-device stand-in (a socat pseudo-terminal pair), not of the product.
 *
 * Mono's SerialPort.Open asks for the modem lines with ioctl(TIOCMGET), which a pseudo-terminal
 * refuses (ENOTTY/EINVAL), so Open fails with "Inappropriate ioctl for device". Loaded with
 * LD_PRELOAD, this library answers TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC on a pseudo-terminal
 * descriptor when the real ioctl fails: it keeps the modem lines of each descriptor itself
 * (DSR, CTS and CD always up). Every other ioctl goes to the C library unchanged.
 *
 * Build: gcc -shared -fPIC -o libptyserial.so ptyserial.c -ldl
 * Use:   socat -d -d pty,raw,echo=0,link=/tmp/ttyA pty,raw,echo=0,link=/tmp/ttyB &
 *        LD_PRELOAD=/stubs/ptyserial/libptyserial.so mono program.exe   (program opens /tmp/ttyA)
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <unistd.h>

#define MAX_FD 1024
#define FIXED_LINES (TIOCM_DSR | TIOCM_CTS | TIOCM_CD)

static int lines[MAX_FD];

static int is_pty(int fd)
{
	char name[64];
	return fd >= 0 && fd < MAX_FD && ttyname_r(fd, name, sizeof name) == 0
		&& (strncmp(name, "/dev/pts/", 9) == 0 || strcmp(name, "/dev/ptmx") == 0);
}

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, void *);
	va_list ap;
	void *arg;
	int ret, err;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, void *)) dlsym(RTLD_NEXT, "ioctl");

	ret = real_ioctl(fd, request, arg);
	if (ret == 0 || (errno != ENOTTY && errno != EINVAL))
		return ret;
	if (request != TIOCMGET && request != TIOCMSET && request != TIOCMBIS && request != TIOCMBIC)
		return ret;
	err = errno;
	if (!is_pty(fd)) {
		errno = err;
		return ret;
	}

	switch (request) {
	case TIOCMGET: *(int *) arg = lines[fd] | FIXED_LINES; break;
	case TIOCMSET: lines[fd] = *(int *) arg; break;
	case TIOCMBIS: lines[fd] |= *(int *) arg; break;
	case TIOCMBIC: lines[fd] &= ~*(int *) arg; break;
	}
	return 0;
}
