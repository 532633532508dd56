/* A small DLL with a few exports and a version resource, for DllAnalyzer's tests. */
__declspec(dllexport) int Alpha(int a) { return a + 1; }
__declspec(dllexport) int Gamma(int a) { return a * 2; }
__declspec(dllexport) int Beta(int a) { return a - 1; }
