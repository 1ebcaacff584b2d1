using Cocos2d;

namespace TowerDefense
{
    /// <summary>
    /// The life bar over a hurt enemy: a red bar with its green part at Length (0..1) of its
    /// width. It stays level whichever way the enemy faces.
    /// </summary>
    class LifeBar : CocosNode
    {
        const float BarWidth = 30;
        const float BarBottom = 18;
        const float BarTop = 22;

        float[] myVertices = new float[8];

        public float Length { get; set; }

        public override void Draw()
        {
            gl.PushMatrix();
            // Undoes the enemy's rotation and this node's own; node rotation is clockwise.
            float rotation = Rotation + (Parent != null ? Parent.Rotation : 0);
            gl.Rotatef(rotation, 0, 0, 1);

            gl.EnableClientState(gl.GL_VERTEX_ARRAY);
            DrawBar(-BarWidth / 2, BarWidth / 2, 1, 0, 0);
            DrawBar(-BarWidth / 2, -BarWidth / 2 + BarWidth * Length, 0, 1, 0);
            gl.DisableClientState(gl.GL_VERTEX_ARRAY);

            gl.PopMatrix();
            gl.Color4f(1, 1, 1, 1);
        }

        void DrawBar(float left, float right, float red, float green, float blue)
        {
            myVertices[0] = left;
            myVertices[1] = BarBottom;
            myVertices[2] = right;
            myVertices[3] = BarBottom;
            myVertices[4] = left;
            myVertices[5] = BarTop;
            myVertices[6] = right;
            myVertices[7] = BarTop;

            gl.Color4f(red, green, blue, 1);
            gl.VertexPointer(2, gl.GL_FLOAT, 0, myVertices);
            gl.DrawArrays(gl.GL_TRIANGLE_STRIP, 0, 4);
        }
    }
}
