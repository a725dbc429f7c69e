/// <summary>
/// Exposes CMD.VERSION as the client's version constant.
/// </summary>
public class Version
{
	public const int versionFromClient = CMD.VERSION;
}
