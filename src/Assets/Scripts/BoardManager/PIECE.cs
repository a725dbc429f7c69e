/// <summary>
/// Declares one member, EMPTY, with the value -1.
/// </summary>
public enum PIECE {
	EMPTY = -1
}
