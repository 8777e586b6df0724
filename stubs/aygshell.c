/*
 * Stand-in for the device's aygshell.dll (the Windows Mobile shell), built as libaygshell.so beside the
 * programs that import it. There is no device shell here: full-screen mode and the extra controls are
 * reported as set, and the windows stay as Windows Forms made them.
 */
int SHFullScreen(void *hwnd, int state) { return 1; }
int SHInitExtraControls(void) { return 1; }
