/*
 * Collects debug line geometry in one shared static list of coloured vertices, where every two
 * consecutive entries form one segment, as a line list expects. Each Add method appends whole
 * pairs, so the list length stays even. Reset empties the list, and nothing here draws it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RoboMiner2
{
    static class Trace
    {
        public static void Reset()
        {
            lines.Clear();
        }

        public static List<VertexPositionColor> lines = new List<VertexPositionColor>();

        /// <summary>
        /// The segment runs from position to position plus direction, so the length of direction
        /// sets the length of the segment.
        /// </summary>
        public static void Add(Vector3 position, Vector3 direction, Color color)
        {
            lines.Add(new VertexPositionColor(position, color));
            lines.Add(new VertexPositionColor(position+direction, color));
        }

        public static void AddLine(Vector3 p1, Vector3 p2, Color color)
        {
            lines.Add(new VertexPositionColor(p1, color));
            lines.Add(new VertexPositionColor(p2, color));
        }

        static public void AddCircle(Vector3 position, Vector3 normal, float radius, Color color)
        {
            // The start vector is the normal crossed with a fixed skew axis, scaled to radius.
            normal = Vector3.Normalize(normal);
            Vector3 fwr = Vector3.Normalize(Vector3.Cross(Vector3.Normalize(new Vector3(1, -1, 0.3f)), normal)) * radius;
            // Each step turns the radius vector 20 degrees about the normal, so the loop's 18
            // steps give 18 chords that close the circle.
            Matrix rot = Matrix.CreateFromAxisAngle(normal, MathHelper.ToRadians(20));
            for (int i = 0; i < 360/20; i++)
            {
                lines.Add(new VertexPositionColor(position + fwr, color));

                fwr = Vector3.TransformNormal(fwr, rot);

                lines.Add(new VertexPositionColor(position + fwr, color));
            }

            // one more step, over the first segment again
            lines.Add(new VertexPositionColor(position + fwr, color));
            fwr = Vector3.TransformNormal(fwr, rot);
            lines.Add(new VertexPositionColor(position + fwr, color));
        }

        static public void AddBounding(BoundingBox bb, Color color)
        {
            // XNA's GetCorners returns the four corners of one face, then the matching four of the
            // opposite face. The three groups therefore draw both faces and the four edges joining
            // them: 12 segments, 24 vertices.
            Vector3[] corners = bb.GetCorners();
            AddLine(corners[0], corners[1], color);
            AddLine(corners[1], corners[2], color);
            AddLine(corners[2], corners[3], color);
            AddLine(corners[3], corners[0], color);

            AddLine(corners[4], corners[5], color);
            AddLine(corners[5], corners[6], color);
            AddLine(corners[6], corners[7], color);
            AddLine(corners[7], corners[4], color);

            AddLine(corners[0], corners[4], color);
            AddLine(corners[1], corners[5], color);
            AddLine(corners[2], corners[6], color);
            AddLine(corners[3], corners[7], color);
        }

    }
}
