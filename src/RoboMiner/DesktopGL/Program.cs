/*
 * Entry point: runs Game1 with gamepad vibration and disposes it afterwards.
 */
namespace RoboMiner2
{
  public static class Program
  {
    static void Main()
    {
      using (var game = new Game1())
      {
        game.Vibro = new VibrationGamePad();
        game.Run();
      }
    }
  }
}
