# make test: builds everything and runs all tests. make run: the program with the drive stand-in.
BIN = $(CURDIR)/stubs/SerialPump/bin/Debug
MONO_ENV = MONO_IOMAP=all LD_PRELOAD=$(BIN)/libptyshim.so
XUNIT = $(or $(NUGET_PACKAGES),$(HOME)/.nuget/packages)/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

build:
	dotnet build OpenGuide.slnx

test: build
	xvfb-run -a env $(MONO_ENV) mono $(XUNIT) Tests/bin/Debug/Tests.dll

.PHONY: build test
