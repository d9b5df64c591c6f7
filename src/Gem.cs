/*
 * A coloured gem placed on a grid cell, with its 3D position derived from that cell and a noise
 * value sampled once at creation.
 */
using Microsoft.Xna.Framework;

namespace RoboMiner2
{
  class Gem
  {
    public WorldPosition PositionWorld;
    public Vector3 Position;
    public float random;
    public bool Static { get; set; } = true;    

    public Color color = Color.Transparent;

    public Gem(int x, int y, Color color)
    {
      this.color = color;
      // Cell coordinates are scaled by 1000 before sampling, so neighbouring cells sample points
      // far apart.
      random = World.Current.noise.GetWhiteNoise(x * 1000.0f, y * 1000.0f);
      SetGlobalPosition(x, y);
    }

    public void SetGlobalPosition(int x, int y)
    {
      PositionWorld = new WorldPosition(x, y);
      Position = PositionWorld.ToWorldCoordinates();
    }

    public void Update()
    {
    }
  }
}
