// Stand-ins for the Vectrosity line renderer, the Swift Shadows component and the UIGradient effect: they hold values, draw nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public class VectorLine
    {
        private readonly List<Vector3> points;

        /// <summary>The line uses the given list as its points; the name and width are not kept.</summary>
        public VectorLine(string name, List<Vector3> points, float width)
        {
            this.points = points;
        }

        public Color32 color { get; set; }

        /// <summary>
        /// Replaces the points with the 12 edges of the box of that size centred on pos, two points an edge.
        /// </summary>
        public void MakeCube(Vector3 pos, float xSize, float ySize, float zSize)
        {
            float x = xSize / 2f;
            float y = ySize / 2f;
            float z = zSize / 2f;
            points.Clear();
            for (int a = -1; a <= 1; a += 2)
            {
                for (int b = -1; b <= 1; b += 2)
                {
                    points.Add(new Vector3(pos.x - x, pos.y + a * y, pos.z + b * z));
                    points.Add(new Vector3(pos.x + x, pos.y + a * y, pos.z + b * z));
                    points.Add(new Vector3(pos.x + a * x, pos.y - y, pos.z + b * z));
                    points.Add(new Vector3(pos.x + a * x, pos.y + y, pos.z + b * z));
                    points.Add(new Vector3(pos.x + a * x, pos.y + b * y, pos.z - z));
                    points.Add(new Vector3(pos.x + a * x, pos.y + b * y, pos.z + z));
                }
            }
        }

        public void Draw3D()
        {
        }

        public void Draw3DAuto()
        {
        }

        public void StopDrawing3DAuto()
        {
        }

        public static void Destroy(ref VectorLine line)
        {
            line = null;
        }
    }
}

namespace LostPolygon.SwiftShadows
{
    public class SwiftShadow : MonoBehaviour
    {
    }
}

public class UIGradient : MonoBehaviour
{
    public Color m_color1;
    public Color m_color2;
}
