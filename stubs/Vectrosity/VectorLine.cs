// Stand-in for Vectrosity's VectorLine: a line keeps its points, colour and settings; each line owns an
// object (its rectTransform, with a MeshRenderer) as Vectrosity's lines do. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum EndCap { Front, Both, Mirror, Back, None }
    public enum LineType { Continuous, Discrete, Points }

    public class VectorLine
    {
        GameObject lineObject;

        public List<Vector3> points3 { get; private set; }
        public bool active { get; set; } = true;
        public int drawEnd { get; set; }
        public string endCap { get; set; }
        public RectTransform rectTransform { get { return (RectTransform)lineObject.transform; } }

        VectorLine(string name, List<Vector3> points)
        {
            points3 = points;
            lineObject = new GameObject(name);
            lineObject.AddComponent<MeshRenderer>();
        }

        /// <summary>
        /// These constructors ignore the texture, width and line type, while Vectrosity uses them
        /// to set how the line is drawn and how thick it is.
        /// </summary>
        public VectorLine(string name, List<Vector3> points, Texture texture, float width) : this(name, points) { }

        public VectorLine(string name, List<Vector2> points, float width) : this(name, toPoints3(points)) { }

        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType) : this(name, toPoints3(points)) { }

        static List<Vector3> toPoints3(List<Vector2> points)
        {
            List<Vector3> p = new List<Vector3>();
            foreach (Vector2 v in points) p.Add(v);
            return p;
        }

        public static void SetCanvasCamera(Camera camera) { }
        public static void SetEndCap(string name, EndCap capType, params Texture2D[] textures) { }

        public static void Destroy(ref VectorLine line)
        {
            if (line == null) return;
            Object.Destroy(line.lineObject);
            line = null;
        }

        /// <summary>
        /// This stub ignores the colour, unlike Vectrosity, where SetColor recolours the line.
        /// </summary>
        public void SetColor(Color32 color) { }
        public void Draw() { }
        public void Draw3D() { }

        /// <summary>Sets the line's points on a circle.</summary>
        public void MakeCircle(Vector3 origin, float radius, int segments, float pointRotation)
        {
            points3.Clear();
            for (int i = 0; i <= segments; i++)
            {
                double a = (pointRotation + 360.0 * i / segments) * System.Math.PI / 180.0;
                points3.Add(new Vector3(origin.x + radius * (float)System.Math.Cos(a), origin.y + radius * (float)System.Math.Sin(a), origin.z));
            }
        }
    }
}
