/* Stand-in for the receiver firmware library "devupdate" of _dorbeTo. It holds no firmware:
   its version comes from the "firmware X.YY" line of the scenario file named by DORBETO_SCENARIO
   (1.11 without one), and flashing writes the progress into *percent during the call, then leaves
   "<scenario>.flashed" with that version for the simulated receiver (a "flashfail N" line makes
   flashing stop at N percent with an error). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static unsigned scenario_value(const char *key, unsigned fallback, int bcd)
{
    const char *file = getenv("DORBETO_SCENARIO");
    char line[256], word[64], value[64];
    FILE *f = file ? fopen(file, "r") : NULL;
    unsigned result = fallback;
    if (!f) return fallback;
    while (fgets(line, sizeof line, f))
        if (sscanf(line, "%63s %63s", word, value) == 2 && strcmp(word, key) == 0) {
            unsigned major = 0, minor = 0;
            if (bcd && sscanf(value, "%x.%x", &major, &minor) == 2) result = (major << 8) | minor;
            else if (!bcd) result = (unsigned)atoi(value);
        }
    fclose(f);
    return result;
}

unsigned GetFirmwareVersion(int devType, unsigned short *bcd)
{
    *bcd = (unsigned short)scenario_value("firmware", 0x0111, 1);
    return 0;
}

unsigned FlashDevice(const unsigned short *devPath, int devType, unsigned *percent)
{
    unsigned fail = scenario_value("flashfail", 101, 0), version = scenario_value("firmware", 0x0111, 1);
    const char *file = getenv("DORBETO_SCENARIO");
    char flashed[512];
    FILE *f;
    for (unsigned p = 5; p <= 95; p += 5) {
        if (p > fail) return 1;
        *percent = p;
        usleep(100000);
    }
    if (!file) return 2;
    snprintf(flashed, sizeof flashed, "%s.flashed", file);
    f = fopen(flashed, "w");
    if (!f) return 3;
    fprintf(f, "%x.%02x\n", version >> 8, version & 0xff);
    fclose(f);
    return 0;
}
