# Made with Debian's mingw-w64 (gcc-mingw-w64-x86-64); the built files are committed, so CI needs no mingw.
x86_64-w64-mingw32-windres sample.rc -O coff -o sample.res && x86_64-w64-mingw32-gcc -shared -s -o sample.dll sample.c sample.res && x86_64-w64-mingw32-gcc -shared -s -o forward.dll forward.c forward.def && x86_64-w64-mingw32-gcc -s -o noexports.exe noexports.c && rm sample.res
