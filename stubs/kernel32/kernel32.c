/* Stand-in for Windows' kernel32.dll under Mono: the LoadLibrary and FreeLibrary that
   VMConnect calls, over dlopen and dlclose. */
#include <dlfcn.h>

void *LoadLibrary(const char *name)
{
    return dlopen(name, RTLD_NOW);
}

int FreeLibrary(void *module)
{
    return module != 0 && dlclose(module) == 0;
}
