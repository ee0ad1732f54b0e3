/*
 * NativeI2CSMBus: stand-in for the native library libNativeI2CSMBus.so that is not in the
 * repository. MelviLix.Helpers.NativeI2C.NativeI2CSMBus calls openBus, closeBus, writeBytes and
 * readBytes through P/Invoke; here they go straight to Linux i2c-dev (/dev/i2c-N).
 * Return values: openBus gives the descriptor, the others 0 or the byte count; -1 on failure
 * with errno set (read through Marshal.GetLastWin32Error).
 *
 * Build: gcc -shared -fPIC -o libNativeI2CSMBus.so NativeI2CSMBus.c
 * Use:   put libNativeI2CSMBus.so beside the program or on LD_LIBRARY_PATH.
 */
#include <fcntl.h>
#include <linux/i2c-dev.h>
#include <sys/ioctl.h>
#include <unistd.h>

int openBus(const char *busFileName)
{
	return open(busFileName, O_RDWR);
}

int closeBus(int busHandle)
{
	return close(busHandle);
}

int writeBytes(int busHandle, int addr, const unsigned char *buf, int len)
{
	if (ioctl(busHandle, I2C_SLAVE, addr) < 0)
		return -1;
	return write(busHandle, buf, len);
}

int readBytes(int busHandle, int addr, unsigned char *buf, int len)
{
	if (ioctl(busHandle, I2C_SLAVE, addr) < 0)
		return -1;
	return read(busHandle, buf, len);
}
