/*
 * Runs the example scene for set frame counts and checks report lines: nicknames are baked at
 * frame 0, labels appear after 1, and knockbacks, a soul split and hits appear after 2. The second
 * test moves one soul by hand.
 */
using Xunit;

public class JobTests
{
  [Theory]
  [InlineData(0, "Baked: Vex, Noob\n")]
  [InlineData(1, "Over the players: Vex, Noob\nIn the UI: Vex, Noob\n")]
  [InlineData(2, """
    Knockbacks: ghost 0 by <0, 0, 15>, ghost 1 by <0, 0, 22>
    Souls/pointing: 5/5, 2/2, 3/3
    VFX prefab and hits at: <0, 0, 0>, <0, 0, 2>
    """)]
  public void BakingNicknamesAndAnAttackShowAfterTheirFrames(int frames, string shown) => Assert.Contains(shown, new Scene("Vex").Run(frames));

  [Fact]
  public void ChangeSoulGroupMovesTheSoulOrThrowsLeavingItWhenTheTargetHasNoBuffer()
  {
    var scene = new Scene();
    var manager = scene.World.EntityManager;
    var soul = manager.GetBuffer<SoulBufferElement>(scene.SoulGroups[0])[0].Soul;
    // The soul itself has no soul buffer, so the update throws and Run(0) still shows 5/5, 5/5.
    manager.AddComponent(soul, new ChangeSoulGroup { SoulGroupToMoveTo = soul });
    Assert.Throws<System.Exception>(scene.World.Update);
    Assert.Contains("pointing: 5/5, 5/5\n", scene.Run(0));
    manager.AddComponent(soul, new ChangeSoulGroup { SoulGroupToMoveTo = scene.SoulGroups[1] });
    Assert.Contains("pointing: 4/4, 6/6\n", scene.Run(1));
  }
}
