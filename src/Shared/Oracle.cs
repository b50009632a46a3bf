namespace ObmeRa.Shared;

/// <summary>
/// The master's oracle. Nothing calls into it yet; the pages only need it to exist.
/// </summary>
public class Oracle
{
}
