/* A DLL whose .def file forwards two of its exports, for DllAnalyzer's tests. */
int Zed(void) { return 26; }
int Apple(void) { return 1; }
