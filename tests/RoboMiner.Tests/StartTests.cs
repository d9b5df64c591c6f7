/*
 * Checks that a new game starts with the robot falling onto the surface, running the game's real
 * frame loop instead of stepping the world directly.
 */
using Xunit;

namespace RoboMiner2.Tests
{
    [Collection("game")]
    public class StartTests
    {
        GameFixture fixture;

        public StartTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void RobotFallsFromTheUfoOntoTheSurface()
        {
            World.Current.Reset(7, 1, "Robo");
            // Reset puts the robot at height 15, well above the surface.
            Assert.Equal(15, World.Current.robo.PositionWorld.GlobalY);

            // The game's own frames: input, World.Update, World.Render.
            for (int i = 0; i < 200; i++)
                fixture.Game.RunOneFrame();

            var robo = World.Current.robo;
            // After 200 frames the robot has landed at height 1 and stays alive.
            Assert.Equal(1, robo.PositionWorld.GlobalY);
            Assert.False(robo.is_falling);
            Assert.False(robo.IsDead);
        }
    }
}
