/* A program with no export directory, for DllAnalyzer's tests. */
int main(void) { return 0; }
