/*
 * Draws a tower's firing range as a 36-point outline. Setting FireRange fills the vertex array
 * once. Each Draw passes that array to GL as a line loop of width 2, in the public r, g, b colour.
 */
using System;
using Cocos2d;

namespace TowerDefense
{
    /// <summary>
    /// The firing-range circle of a tower, drawn in r, g, b around the node's origin, which is
    /// the tower's centre.
    /// </summary>
    class TowerRange : CocosNode
    {
        const int Segments = 36;

        public float r = 1, g = 1, b = 1;

        float myFireRange;
        float[] myVertices = new float[Segments * 2];

        public float FireRange
        {
            get { return myFireRange; }
            set
            {
                myFireRange = value;
                for (int i = 0; i < Segments; i++)
                {
                    // Points lie 10 degrees apart, starting at angle 0; with a range of 100, point
                    // 9 is (0, 100) and point 18 is (-100, 0).
                    double angle = 2 * Math.PI * i / Segments;
                    myVertices[i * 2] = (float)(Math.Cos(angle) * myFireRange);
                    myVertices[i * 2 + 1] = (float)(Math.Sin(angle) * myFireRange);
                }
            }
        }

        public override void Draw()
        {
            gl.EnableClientState(gl.GL_VERTEX_ARRAY);
            gl.VertexPointer(2, gl.GL_FLOAT, 0, myVertices);

            gl.Color4f(r, g, b, 1);
            gl.LineWidth(2);
            gl.DrawArrays(gl.GL_LINE_LOOP, 0, Segments);
            // The line width and then the colour are set back to 1 and white, so nodes drawn
            // afterwards are not thickened or tinted.
            gl.LineWidth(1);

            gl.DisableClientState(gl.GL_VERTEX_ARRAY);
            gl.Color4f(1, 1, 1, 1);
        }
    }
}
