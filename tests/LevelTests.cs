/*
 * Checks level data. Every stored level must decode to a header and 36 tile records. LevelCreator
 * must build new levels in the same form and must give no level for a grid too small for the
 * tiles.
 */
using System.Linq;
using Xunit;

public class LevelTests : Launch
{
    [Fact]
    public void EveryLevelDecryptsToTimeFloorAnd36Tiles()
    {
        Assert.Equal(100, LevelData.Levels.Length);
        Assert.All(Enumerable.Range(0, 100).Select(Project.GetLevelData), data =>
        {
            // The header is 180 followed by a floor digit from 0 to 4, then come 36 records of
            // eight digits each.
            Assert.Matches("^180[0-4]([0-9]{8}){36}$", data);
            Assert.Equal(TopFloor(data), data[3]);
        });
    }

    [Fact]
    public void P2_CreatorLogsTheNewLevelEncryptedWithHowOftenRandomPlayClearsIt()
    {
        var level = "";
        var creator = Find("LevelCreator").GetComponent<LevelCreator>();
        var log = Output(() => level = creator.CreateLevelData()).Split('\n');
        Assert.Matches("^180[0-4]([0-9]{8}){36}$", level);
        // Decoding the first log line with Encryption(..., true) must give back the level that was
        // returned.
        Assert.Equal(level, Project.Encryption(log[0].Trim(), true));
        Assert.Matches(@"^\[RESULT\]\[36\]\[X9\]\[Y9\]\[Z5\] \d+% ", log[1]);

        // The header's floor digit is the highest floor that a tile stands on.
        for (var i = 0; i < 10; i++)
        {
            Output(() => level = creator.CreateLevelData());
            Assert.Equal(TopFloor(level), level[3]);
        }

        // Tiles that don't fit the grid give no level.
        creator._xPaiCount = creator._yPaiCount = 2;
        Assert.Contains("Error", Output(() => level = creator.CreateLevelData()));
        Assert.Equal("", level);
    }

    /// <summary>
    /// The floor digit is the fifth character of each record. Digit characters compare in numeric
    /// order, so Max gives the top floor.
    /// </summary>
    static char TopFloor(string level) => Enumerable.Range(0, 36).Max(i => level[4 + 8 * i + 4]);
}
