#!/bin/sh
# Starts the drive stand-in on the far end of a pseudo-terminal pair; the near end is linked as the
# serial port the program lists (default /dev/ttyUSB0). Extra arguments go to the stand-in.
# Usage: stubs/drive.sh [port] [--control file]
port=${1:-/dev/ttyUSB0}
[ $# -gt 0 ] && shift
exec socat pty,raw,echo=0,link="$port" EXEC:"mono $(dirname "$0")/Drive/bin/Debug/Drive.exe $*"
