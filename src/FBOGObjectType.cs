/// <summary>
/// Single-value enum, in which MAGIC_GIFT is zero and also the default.
/// </summary>
public enum FBOGObjectType
{
    MAGIC_GIFT
}
