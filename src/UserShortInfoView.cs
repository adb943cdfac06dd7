namespace Assets.Scripts.UI.Pvp
{
    /// <summary>
    /// Header of the user team dialog: league, name and medals, shown as EnemyInfo shows them.
    /// </summary>
    public class UserShortInfoView : EnemyInfo
    {
    }
}
