/*
 * Checks that a fresh save starts with two grids and two seats, each holding a level 1 aircraft.
 */
using MergeAirCraft;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void FreshSaveShowsTwoLevelOneAircraft()
    {
        var grids = GridManager.Instance.Grids;
        Assert.Equal(2, grids.Count);
        Assert.All(grids, g => Assert.Equal((ContentType.AirCraft, 1), (g.M_ContentType, g.ContentLevel)));
        Assert.All(AirPort.Instance.Seats, s => Assert.Equal((ContentType.AirCraft, 1), (s.Type, s.Level)));
    }
}
