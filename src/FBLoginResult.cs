/// <summary>
/// Three results, with SUCCESS as zero and so the default.
/// </summary>
public enum FBLoginResult
{
    SUCCESS,
    ERROR,
    CANCEL
}
