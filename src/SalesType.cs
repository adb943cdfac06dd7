/// <summary>
/// Two kinds of sale: BUNDLE is zero and MODIFICATOR is one.
/// </summary>
public enum SalesType
{
    BUNDLE,
    MODIFICATOR
};
