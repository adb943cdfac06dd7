/// <summary>
/// Five action kinds, valued 0 to 4 in declaration order.
/// </summary>
public enum FBActionType
{
    TRAIN,
    HIRE,
    MEDAL_RECEIVE,
    SEND,
    MOVE
}
