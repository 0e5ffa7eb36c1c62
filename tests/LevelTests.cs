using System.Linq;
using Xunit;

public class LevelTests : Launch
{
    [Fact]
    public void EveryLevelDecryptsToTimeFloorAnd36Tiles()
    {
        Assert.Equal(100, LevelData.Levels.Length);
        Assert.All(Enumerable.Range(0, 100), level => Assert.Matches("^180[0-4]([0-9]{8}){36}$", Project.GetLevelData(level)));
    }

    [Fact]
    public void P2_CreatorLogsTheNewLevelEncryptedWithHowOftenRandomPlayClearsIt()
    {
        var level = "";
        var log = Output(() => level = Find("LevelCreator").GetComponent<LevelCreator>().CreateLevelData()).Split('\n');
        Assert.Matches("^180[0-4]([0-9]{8}){36}$", level);
        Assert.Equal(level, Project.Encryption(log[0].Trim(), true));
        Assert.Matches(@"^\[RESULT\]\[36\]\[X9\]\[Y9\]\[Z5\] \d+% ", log[1]);
    }
}
