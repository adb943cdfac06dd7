/// <summary>
/// Other values are sticker sprite names.
/// </summary>
public enum BankSticker
{
    NONE,
    BEST_VALUE
}
