/*
 * Keeps an entity's grid cell and its 3D position together: Set derives the position from the cell
 * through WorldPosition.ToWorldCoordinates. Save2Stream and LoadFromStream store and restore both
 * as one 20-byte record. Update does nothing here and is left for subclasses to override.
 */
using Microsoft.Xna.Framework;
using System.IO;

namespace RoboMiner2
{
  class Entity
  {
    public WorldPosition PositionWorld;
    public Vector3 Position;
    public bool Static { get; set; } = true;

    public Entity(int globalx, int globaly)
    {
      Set(globalx, globaly);
    }
    public Entity(WorldPosition position)
    {
      Set(position);
    }

    public virtual void Update(float seconds)
    {
    }

    /// <summary>
    /// The record holds GlobalX and GlobalY as 4-byte ints, then Position X, Y and Z as 4-byte
    /// floats, all in BitConverter's machine byte order; LoadFromStream reads them back at offsets
    /// 0, 4, 8, 12 and 16.
    /// </summary>
    public virtual void Save2Stream(Stream fs)
    {
      fs.Write(System.BitConverter.GetBytes(PositionWorld.GlobalX), 0, 4);
      fs.Write(System.BitConverter.GetBytes(PositionWorld.GlobalY), 0, 4);
      fs.Write(System.BitConverter.GetBytes(Position.X), 0, 4);
      fs.Write(System.BitConverter.GetBytes(Position.Y), 0, 4);
      fs.Write(System.BitConverter.GetBytes(Position.Z), 0, 4);
    }

    public virtual void LoadFromStream(Stream fs)
    {
      byte[] buffer = new byte[20];
      fs.Read(buffer, 0, buffer.Length);

      var globalx = System.BitConverter.ToInt32(buffer, 0);
      var globaly = System.BitConverter.ToInt32(buffer, 4);
      var posx = System.BitConverter.ToSingle(buffer, 8);
      var posy = System.BitConverter.ToSingle(buffer, 12);
      var posz = System.BitConverter.ToSingle(buffer, 16);

      // Position is taken as stored and not recomputed from the cell, so a position that differs
      // from ToWorldCoordinates survives a reload.
      PositionWorld = new WorldPosition(globalx, globaly);
      Position = new Vector3(posx, posy, posz);
    }

    public void Set(int globalx, int globaly)
    {
      PositionWorld = new WorldPosition(globalx, globaly);
      Position = PositionWorld.ToWorldCoordinates();
    }

    public void Set(WorldPosition position)
    {
      this.PositionWorld = position;
      Position = PositionWorld.ToWorldCoordinates();
    }
  }
}
