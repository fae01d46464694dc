/// <summary>
/// forceWorldIdx >= 0 makes the menu load that world directly; -1 is none.
/// </summary>
public static class DebugConsole
{
	public static int forceWorldIdx = -1;
}
