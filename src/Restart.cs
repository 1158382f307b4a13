/*
 * Whether an error message restarts the tank screen when it is closed.
 */
public enum Restart
{
	None,
	FastRestart
}
