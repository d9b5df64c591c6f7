/*
 * Checks three helpers on their own: the gamepad rumble's pattern state through pause and resume,
 * the points Trace builds for a circle, and how LinkedVector3 composes local turns.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;
using static RoboMiner2.Tests.Play;

namespace RoboMiner2.Tests
{
    [Collection("game")]
    public class HelperTests
    {
        [Fact]
        public void RumblePausesResumesAndRestartsEachPassOn()
        {
            var v = new VibrationGamePad();
            v.Single(100);
            v.Pause(true);
            v.Pause(false);
            v.Update(0.2f);
            Assert.Null(Field<long[]>(v, "pattern"));      // resumed, and the single pulse ended

            v.RepeatPattern(new long[] { 10, 100 });
            v.Update(0.015f);                               // in the off segment
            v.Pause(true);
            v.Update(1);
            Assert.Equal(1, Field<int>(v, "pattern_index"));

            v.RepeatPattern(new long[] { 10, 10, 10 });
            // Three 10 ms segments take 30 ms, so 35.5 ms is past one pass; the expected index 0
            // and on state means each pass restarts switched on, even with an odd segment count.
            v.Update(0.0355f);                              // one pass of an odd pattern
            Assert.Equal((0, true), (Field<int>(v, "pattern_index"), Field<bool>(v, "pattern_on")));
        }

        [Fact]
        public void TraceCircleIsClosedAndHasItsRadius()
        {
            Trace.Reset();
            var centre = new Vector3(1, 2, 3);
            Trace.AddCircle(centre, new Vector3(0, 0, 2), 1.5f, Color.Red);
            var points = Trace.lines.Select(l => l.Position).ToList();
            Trace.Reset();
            Assert.All(points, p => Assert.Equal(1.5f, (p - centre).Length(), 3));
            Assert.All(points, p => Assert.Equal(3f, p.Z, 3));
            // Point 35 must coincide with point 0, so the circle is a closed loop.
            Assert.True(Vector3.Distance(points[0], points[35]) < 0.001f);
        }

        [Fact]
        public void LocalRotationTurnsAboutTheTurnedAxis()
        {
            var node = new LinkedVector3(Vector3.Zero, null);
            node.RotateLocalY(MathHelper.PiOver2);
            node.RotateLocalX(MathHelper.PiOver2);
            // With XNA's row vectors this product applies the X turn first, then Y, which matches
            // a later local X turn made about the already turned axis.
            var expected = Matrix.CreateRotationX(MathHelper.PiOver2) * Matrix.CreateRotationY(MathHelper.PiOver2);
            var v = new Vector3(1, 2, 3);
            Assert.True(Vector3.Distance(Vector3.Transform(v, expected), Vector3.Transform(v, node.GetMatrix())) < 0.001f);
        }
    }
}
