/// <summary>
/// Five pipe kinds, numbered 0 to 4 in declaration order.
/// </summary>
public enum PipeTypeEnum
{
    TypeA,
    TypeB,
    TypeC,
    TypeD,
    TypeE
}
