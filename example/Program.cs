// The host: does the Unity player's part for the game's scripts (filled by the issue on the start).
public static class Program
{
	public static void Main()
	{
	}
}
