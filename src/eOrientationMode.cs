    
/// <summary>
/// Two orientation modes with implicit values: NODE is 0 and TANGENT is 1.
/// </summary>
public enum eOrientationMode{
    NODE,
    TANGENT
}
