# make test: builds everything and runs all tests. make run: the program with the drive stand-in.
BIN = $(CURDIR)/stubs/SerialPump/bin/Debug
MONO_ENV = MONO_IOMAP=all LD_PRELOAD=$(BIN)/libptyshim.so
XUNIT = $(or $(NUGET_PACKAGES),$(HOME)/.nuget/packages)/xunit.runner.console/2.9.3/tools/net48
TESTBIN = Tests/bin/Debug

build:
	dotnet build OpenGuide.slnx

# The runner sits beside the tests, so Application.StartupPath is the folder with the program's data.
test: build
	cp $(XUNIT)/xunit.* $(TESTBIN)/
	cp -r OpenGuide/bin/Debug/Tool $(TESTBIN)/
	xvfb-run -a env $(MONO_ENV) sh Tests/run-tests.sh mono $(TESTBIN)/xunit.console.exe $(TESTBIN)/Tests.dll -noappdomain

# The drive stand-in on /dev/ttyUSB0 (socat + stubs/Drive), then the program through its launcher.
# The firmware loader takes the last port the system lists: in the program's own mount namespace
# that port is the drive's link too.
run: build
	stubs/drive.sh /dev/ttyUSB0 & trap 'kill $$!' EXIT; sleep 1; \
	last=/dev/$$(ls -U /dev | grep -E '^tty(S|USB|ACM)' | tail -n 1); \
	cd OpenGuide/bin/Debug && unshare -m sh -c \
	"[ $$last = /dev/ttyUSB0 ] || mount --bind /dev/ttyUSB0 $$last; exec env $(MONO_ENV) mono OpenGuideLauncher.exe"

.PHONY: build test run
