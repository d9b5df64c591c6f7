/*
 * A text label that rises one unit and loses one unit of life per second of update time, starting
 * from a life of 1.
 */
using Microsoft.Xna.Framework;

namespace RoboMiner2
{
  class TextFloat
  {
    public Vector3 position;
    public float life = 1.0f;
    public string text = "";
    public TextFloat(Vector3 pos, string text)
    {
      position = pos;
      this.text = text;
      this.life = 1.0f;
    }

    public void Update(float seconds)
    {
      life -= seconds;
      position.Y += seconds;
    }
  }
}
