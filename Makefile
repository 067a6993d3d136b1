# Builds the program, the stand-ins in stubs/ and the tests into build/.
SHELL   := /bin/bash
BUILD   := build
NATIVE  := $(patsubst stubs/%.c,$(BUILD)/lib%.so,$(wildcard stubs/*.c))
PHONE   := $(wildcard stubs/phone/*.cs)
APPMGR  := $(wildcard stubs/appmgr/*.cs)
NUGET   := $(or $(NUGET_PACKAGES),$(HOME)/.nuget/packages)
XUNIT   := $(NUGET)/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
SOURCES := $(shell find src -name '*.cs' -o -name '*.resx' -o -name '*.config' -o -name '*.csproj')

.PHONY: all test run clean
all: $(BUILD)/Program.exe $(NATIVE) $(if $(PHONE),$(BUILD)/PhoneStub.exe) $(if $(APPMGR),$(BUILD)/ceappmgr.exe)

$(BUILD)/Program.exe: $(SOURCES)
	xbuild /nologo /verbosity:quiet /p:Configuration=Debug src/Program.csproj

$(BUILD)/lib%.so: stubs/%.c $(wildcard stubs/*.h)
	@mkdir -p $(BUILD)
	gcc -shared -fPIC -O2 -Wall -o $@ $< -ldl -lpthread

$(BUILD)/PhoneStub.exe: $(PHONE) $(BUILD)/Program.exe
	mcs -nologo -out:$@ -r:$(BUILD)/Program.exe -r:System.Drawing -r:System.Windows.Forms $(PHONE)

$(BUILD)/ceappmgr.exe: $(APPMGR)
	mcs -nologo -out:$@ $(APPMGR)

test: all
	dotnet build tests/Tests.csproj -nologo -v q
	xvfb-run -a mono $(XUNIT) $(BUILD)/Tests.dll -noshadow | tee $(BUILD)/test.log; \
	  status=$${PIPESTATUS[0]}; \
	  awk '/Total:/ { for (i = 1; i <= NF; i++) { if ($$i == "Total:") t = $$(i+1) + 0; if ($$i == "Errors:") e = $$(i+1) + 0; if ($$i == "Failed:") f = $$(i+1) + 0 } } END { print t - f - e " passed, " f + e " failed" }' $(BUILD)/test.log; \
	  exit $$status

run: all
	cd $(BUILD) && mono Program.exe

clean:
	rm -rf $(BUILD) src/obj tests/obj
