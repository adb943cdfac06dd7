using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void FirstStartRegistersDownloadsSettingsAndSavesTheProfile()
    {
        using var game = new TestGame();
        game.Boot();

        int uid = AManager<PersistenceManager>.Instance.UserId;
        Assert.True(uid > 0);
        Assert.True(File.Exists(Path.Combine(game.DataPath, "UnitTypeData.angoria")));
        Assert.NotNull(AManager<UnitManager>.Instance);
    }
}
