/// <summary>
/// LOADING is 0, so it is the value of any unset field.
/// </summary>
public enum GameState
{
    LOADING,
    LOADED
}
