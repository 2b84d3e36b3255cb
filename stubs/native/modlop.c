/*
 * Stand-in for the licence library modlop.dll. It always refuses: GetData is non-zero for every
 * key, and no days remain (ProcessData and ProcessDataEx give 0 days, an evaluation code, no IPs).
 */
#include <stdint.h>

int GetData(const uint16_t *key) { return 1; }

int ProcessData(const uint16_t *key, int *days)
{
    if (days != 0)
        *days = 0;
    return 1;
}

int ProcessDataEx(const uint16_t *key, int *evaluation, int *days, int *ips, int *edition)
{
    if (evaluation != 0)
        *evaluation = 1;
    if (days != 0)
        *days = 0;
    if (ips != 0)
        *ips = 0;
    if (edition != 0)
        *edition = 0;
    return 1;
}

int Initialize(const uint16_t *key) { return 0; }
void Uninitialize(int handle) { }
