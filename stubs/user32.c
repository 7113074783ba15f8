/* Stand-in for the two user32 functions that WizardForm calls, for Mono on systems without user32.
   Both answer success and the window is not moved. */
int ReleaseCapture(void) { return 1; }

void *SendMessage(void *handle, int message, void *wParam, void *lParam) { return 0; }
