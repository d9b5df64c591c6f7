using Xunit;

// The game keeps static singletons (Game1.Instance, World.Current).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RoboMiner2.Tests
{
  public class StartTests
  {
    [Fact]
    public void RobotFallsOntoTheSurface()
    {
      using (var game = new Game1())
      {
        game.Vibro = new VibrationGamePad();
        // The robot falls from y = 15 to the surface at y = 1; each frame is one fixed step.
        for (int i = 0; i < 200 || (i < 900 && World.Current.robo.is_falling); i++)
        {
          game.RunOneFrame();
        }
        var robo = World.Current.robo;
        Assert.Equal(1, robo.PositionWorld.GlobalY);
        Assert.False(robo.is_falling);
        Assert.False(robo.IsDead);
      }
    }
  }
}
