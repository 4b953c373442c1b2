    
/// <summary>
/// Two wrap modes; casting 0 gives ONCE and casting 1 gives LOOP.
/// </summary>
public enum eWrapMode{
    ONCE=0,
    LOOP=1
}
