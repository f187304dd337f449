/// <summary>
/// Five stream colours; Source.Set stores one as a source's type.
/// </summary>
public enum StreamType
{
    Blue,
    Red,
    Green,
    Yellow,
    White
}
