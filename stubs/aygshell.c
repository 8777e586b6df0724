/*
 * Stand-in for the device's aygshell.dll (the Windows Mobile shell), built as libaygshell.so beside the
 * programs that import it. There is no device shell here: the extra controls are reported as set.
 */
int SHInitExtraControls(void) { return 1; }
