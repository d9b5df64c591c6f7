/*
 * Builds a sphere mesh of the given radius, starting from the 12 vertices of an icosahedron. Each
 * subdivision level splits every triangle into four and pushes the new edge midpoints out onto the
 * sphere. Init must run after the constructor to copy the finished vertices and faces into GPU
 * buffers, and Render draws those buffers, so Render depends on Init having run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RoboMiner2
{
  class IcoSphere
  {
    class Face
    {
      public int i1, i2, i3;

      public Face(int i1, int i2, int i3)
      {
        this.i1 = i1;
        this.i2 = i2;
        this.i3 = i3;
      }
    }

    VertexBuffer vb;
    IndexBuffer ib;

    List<Vector3> vertices = new List<Vector3>();
    List<Face> faces = new List<Face>();

    /// <summary>
    /// Maps an edge, as a packed pair of vertex indices, to its midpoint vertex, so two triangles
    /// sharing an edge reuse one midpoint and the mesh stays connected.
    /// </summary>
    Dictionary<long, int> cache = new Dictionary<long, int>();

    float radius = 1.0f;

    public IcoSphere(float radius, int subdivide)
    {
      this.radius = radius;
      // t is the golden ratio, about 1.618; the points (±1, ±t) in each of the three axis planes
      // are the icosahedron corners, normalized and scaled onto the sphere.
      float t = (float)(1.0f + Math.Sqrt(5.0f)) / 2.0f;

      vertices.Add(Vector3.Normalize(new Vector3(-1, t, 0)) * radius);
      vertices.Add(Vector3.Normalize(new Vector3(1, t, 0)) * radius);
      vertices.Add(Vector3.Normalize(new Vector3(-1, -t, 0)) * radius);
      vertices.Add(Vector3.Normalize(new Vector3(1, -t, 0)) * radius);

      vertices.Add(Vector3.Normalize(new Vector3(0, -1, t)) * radius);
      vertices.Add(Vector3.Normalize(new Vector3(0, 1, t)) * radius);
      vertices.Add(Vector3.Normalize(new Vector3(0, -1, -t)) * radius);
      vertices.Add(Vector3.Normalize(new Vector3(0, 1, -t)) * radius);

      vertices.Add(Vector3.Normalize(new Vector3(t, 0, -1)) * radius);
      vertices.Add(Vector3.Normalize(new Vector3(t, 0, 1)) * radius);
      vertices.Add(Vector3.Normalize(new Vector3(-t, 0, -1)) * radius);
      vertices.Add(Vector3.Normalize(new Vector3(-t, 0, 1)) * radius);

      // Twenty faces: five around vertex 0, five bordering them, five around vertex 3 and five
      // bordering those.
      faces.Add(new Face(0, 11, 5));
      faces.Add(new Face(0, 5, 1));
      faces.Add(new Face(0, 1, 7));
      faces.Add(new Face(0, 7, 10));
      faces.Add(new Face(0, 10, 11));

      faces.Add(new Face(1, 5, 9));
      faces.Add(new Face(5, 11, 4));
      faces.Add(new Face(11, 10, 2));
      faces.Add(new Face(10, 7, 6));
      faces.Add(new Face(7, 1, 8));

      faces.Add(new Face(3, 9, 4));
      faces.Add(new Face(3, 4, 2));
      faces.Add(new Face(3, 2, 6));
      faces.Add(new Face(3, 6, 8));
      faces.Add(new Face(3, 8, 9));

      faces.Add(new Face(4, 9, 5));
      faces.Add(new Face(2, 4, 11));
      faces.Add(new Face(6, 2, 10));
      faces.Add(new Face(8, 6, 7));
      faces.Add(new Face(9, 8, 1));

      // Each level quadruples the face count and adds one vertex per edge, giving 20, 80, 320
      // faces and 12, 42, 162 vertices for levels 0, 1 and 2.
      for (int i = 0; i < subdivide; i++)
      {
        List<Face> faces2 = new List<Face>();
        foreach (var tri in faces)
        {
          int a = getMiddlePoint(tri.i1, tri.i2);
          int b = getMiddlePoint(tri.i2, tri.i3);
          int c = getMiddlePoint(tri.i3, tri.i1);

          // Three corner triangles plus the centre one, each keeping the parent's winding order,
          // so all faces keep the same facing.
          faces2.Add(new Face(tri.i1, a, c));
          faces2.Add(new Face(tri.i2, b, a));
          faces2.Add(new Face(tri.i3, c, b));
          faces2.Add(new Face(a, b, c));
        }
        faces = faces2;
      }

      // The cache is only needed while subdividing, so it is emptied once the mesh is built.
      cache.Clear();
    }

    public void Init(GraphicsDevice device, ContentManager content)
    {
      VertexPosition[] vertexd = new VertexPosition[vertices.Count];
      // Indices are stored as 16-bit shorts, so every vertex index must stay below 32768; level 5
      // gives 10242 vertices.
      short[] indices = new short[faces.Count * 3];

      int cnt = 0;
      foreach (var v in vertices)
      {
        vertexd[cnt++] = new VertexPosition(v);
      }

      cnt = 0;
      foreach (var f in faces)
      {
        indices[cnt++] = (short)f.i1;
        indices[cnt++] = (short)f.i2;
        indices[cnt++] = (short)f.i3;
      }

      vb = new VertexBuffer(device, typeof(VertexPosition), vertices.Count, BufferUsage.WriteOnly);
      vb.SetData<VertexPosition>(vertexd);

      ib = new IndexBuffer(device, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
      ib.SetData<short>(indices);
    }

    public void Render(GraphicsDevice device)
    {
      device.SetVertexBuffer(vb);
      device.Indices = ib;
      // Every face contributes three indices, so the face count is the triangle count to draw.
      device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, faces.Count);
    }

    /// <summary>
    /// Orders the two indices so (5, 11) and (11, 5) share one key, with the smaller index in the
    /// high 32 bits: 5 and 11 give (5 &lt;&lt; 32) + 11.
    /// </summary>
    int getMiddlePoint(int p1, int p2)
    {
      bool firstIsSmaller = p1 < p2;
      long smallerIndex = firstIsSmaller ? p1 : p2;
      long greaterIndex = firstIsSmaller ? p2 : p1;
      long key = (smallerIndex << 32) + greaterIndex;

      int ret;
      if (this.cache.TryGetValue(key, out ret))
      {
        return ret;
      }

      Vector3 point1 = vertices[p1];
      Vector3 point2 = vertices[p2];
      Vector3 middle = new Vector3
      (
        (point1.X + point2.X) / 2.0f,
        (point1.Y + point2.Y) / 2.0f,
        (point1.Z + point2.Z) / 2.0f
      );

      // The new index is the count before adding; the plain midpoint lies inside the sphere, so it
      // is normalized and scaled back out to the radius.
      int i = vertices.Count;
      vertices.Add(Vector3.Normalize(middle) * this.radius);

      this.cache.Add(key, i);
      return i;
    }

  }
}
