// Stand-in for the TestFlight SDK's Unity binding: checkpoints passed are recorded and printed.
using System;
using System.Collections.Generic;

public static class TestFlightUnity
{
	public static List<string> checkpoints = new List<string>();

	public static void PassCheckpoint(string checkpoint, bool once = false)
	{
		checkpoints.Add(checkpoint);
		Console.WriteLine("[TestFlight] checkpoint " + checkpoint);
	}
}
