/// <summary>
/// String constants for the four arrow directions, each its lowercase word.
/// </summary>
public static class NewInput {
	public const string UP = "up", DOWN = "down", LEFT = "left", RIGHT = "right";
}
