/*
 * Stand-in for the Windows oleacc entry point the program declares: there are no browser
 * windows here, so ObjectFromLresult hands back no object (the caller gets null). It returns
 * S_OK and touches no argument: under Mono a failing HRESULT on this declaration aborts the
 * process instead of raising an exception.
 */
#include <stdint.h>

int ObjectFromLresult(uintptr_t lResult, const void *riid, intptr_t wParam, void **object)
{
    return 0;
}
