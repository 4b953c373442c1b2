    
/// <summary>
/// Three end-point modes, with explicit values 0 to 2 so integer casts map to fixed members.
/// </summary>
public enum eEndPointsMode{
    AUTO=0,
    AUTOCLOSED=1,
    EXPLICIT=2
}
