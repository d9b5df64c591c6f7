/*
 * Drives gamepad rumble from a list of millisecond durations that alternate on and off, starting
 * with on. Single and RepeatPattern reset any running vibration, then start a pattern with the
 * motors on. Update adds the frame time and toggles the motors at each boundary. Pause stops the
 * motors without losing the position in the pattern, and Reset stops the pattern entirely.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace RoboMiner2
{
  /// <summary>
  /// Vibration abstraction so the game can trigger haptics without depending on a platform API.
  /// Durations are in milliseconds.
  /// </summary>
  public interface IVibro
  {
    void Single(long duration); // milliseconds
    void RepeatPattern(long[] pattern);
    void Reset();
    void Pause(bool state);
    void Update(float seconds);
  }

  class VibrationGamePad : IVibro
  {
    long[] pattern = null;
    /// <summary>
    /// -1 (Single) ends after one pass, 0 (RepeatPattern) repeats forever, 1 ends after the current
    /// pass, and larger values are decremented at the end of each pass.
    /// </summary>
    int pattern_repeat = 0;
    int pattern_index = -1;
    long pattern_timer = 0;
    bool pattern_on = false;

    bool paused = false;
    public void Reset()
    {
      pattern = null;
      GamePad.SetVibration(PlayerIndex.One, 0, 0);
      pattern_on = false;
      paused = false;
    }

    public void Pause(bool state)
    {
      if (state)
      {
        if (!paused)
        {
          GamePad.SetVibration(PlayerIndex.One, 0, 0);
          paused = true;
        }
      }
      else if (paused)
      {
        // Resumes where the pattern stood: motors on again only in an on segment.
        if (pattern_on)
          GamePad.SetVibration(PlayerIndex.One, 1, 1);
        paused = false;
      }
    }

    public void Single(long duration) // milliseconds
    {
      // Reset also clears paused, so a new vibration starts even while paused.
      Reset();

      pattern = new long[] { duration };
      pattern_index = 0;
      pattern_repeat = -1;
      pattern_timer = 0;
      pattern_on = true;
      GamePad.SetVibration(PlayerIndex.One, 1, 1);

    }

    public void RepeatPattern(long[] pattern)
    {
      Reset();
      if (pattern != null)
      {
        pattern_repeat = 0;
        this.pattern = pattern;
        pattern_index = 0;
        pattern_timer = 0;
        pattern_on = true;
        GamePad.SetVibration(PlayerIndex.One, 1, 1);
      }
    }

    public void Update(float seconds)
    {
      if (paused)
        return;

      // Truncation drops fractions each frame: 1/60 s adds 16 ms, not 16.67.
      int ms = (int)(seconds * 1000);
      if (pattern != null)
      {
        pattern_timer += ms;

        // A loop, so one long frame can cross several segments; with pattern {100, 50} and a timer
        // of 120, 100 is subtracted, leaving 20 in the off segment.
        while (pattern_timer > pattern[pattern_index])
        {
          pattern_timer -= pattern[pattern_index];
          pattern_index++;

          if (pattern_index >= pattern.Length)
          {
            pattern_index = 0;
            // Each pass starts with vibration on, also after an odd number of durations.
            pattern_on = false;

            // Single's one-entry pattern ends here once its duration is exceeded.
            if ((pattern_repeat == 1) || (pattern_repeat < 0))
            {
              Reset();// stop
              return;
            }
            else if (pattern_repeat > 0)
            {
              pattern_repeat--;
            }
          }

          pattern_on = !pattern_on;
          if (pattern_on)
          {
            GamePad.SetVibration(PlayerIndex.One, 1, 1);
          }
          else
          {
            GamePad.SetVibration(PlayerIndex.One, 0, 0);
          }
        }
      }
    }
  }
}
