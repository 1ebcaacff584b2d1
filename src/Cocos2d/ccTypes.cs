/*
 * Plain value types used across the renderer: a pair of blend factors, vertex, colour and
 * texture-coordinate structs that nest into a four-vertex quad, game render states, display-mode
 * enums, and DrawingPrimitive, which draws untextured points and lines from float arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace Cocos2d
{
    struct ccBlendFunc
    {
        public uint src;
        public uint dst;
    }

    /// <summary>
    /// Sequential layout keeps fields in declared order, and with only floats there is no padding,
    /// so a ccV3F_C4F_T2F is 3 + 4 + 2 = 9 floats, 36 bytes, the stride between vertices in an
    /// array of them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct ccVertex3F
    {
        public float x, y, z;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct ccColor4F
    {
        public float r, g, b, a;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct ccTex2F
    {
        public float u, v;
    }

    /// <summary>
    /// One vertex of a TextureAtlas quad: position, colour, texture coordinate.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct ccV3F_C4F_T2F
    {
        public ccVertex3F vertices;
        public ccColor4F colors;
        public ccTex2F texCoords;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct ccV3F_C4F_Quad
    {
        /// <summary>
        /// In this order the four vertices form a triangle strip: tl, bl, tr and then bl, tr, br,
        /// which together cover the quad.
        /// </summary>
        public ccV3F_C4F_T2F tl, bl, tr, br;
    }

    enum eRenderState { eNone, eGameHelp, eGameWillBegin, eGameRunning, eTopScore, eInputName }

    // The Windows CE display-mode values that ScreenMode passes to ChangeDisplaySettingsEx.
    [Flags]
    enum DM_Fields : uint
    {
        DM_DISPLAYORIENTATION = 0x00800000
    }

    enum DM_Orient : short
    {
        DMORIENT_PORTRAIT = 1,
        DMORIENT_LANDSCAPE = 2
    }

    enum DMD : uint
    {
        DMDO_0 = 0,
        DMDO_90 = 1,
        DMDO_180 = 2,
        DMDO_270 = 4
    }

    enum CDSRet
    {
        DISP_CHANGE_SUCCESSFUL = 0,
        DISP_CHANGE_RESTART = 1,
        DISP_CHANGE_FAILED = -1,
        DISP_CHANGE_BADMODE = -2
    }

    [Flags]
    enum CDSFlags
    {
        None = 0
    }

    /// <summary>
    /// Untextured points and lines in the current colour.
    /// </summary>
    static class DrawingPrimitive
    {
        public static void DrawPoint(CGPoint point)
        {
            Draw(gl.GL_POINTS, new float[] { point.X, point.Y });
        }

        public static void DrawLine(CGPoint origin, CGPoint destination)
        {
            Draw(gl.GL_LINES, new float[] { origin.X, origin.Y, destination.X, destination.Y });
        }

        static void Draw(uint mode, float[] vertices)
        {
            // Texturing is turned off so the shapes take the current colour instead of a bound
            // texture.
            gl.Disable(gl.GL_TEXTURE_2D);
            gl.EnableClientState(gl.GL_VERTEX_ARRAY);
            gl.VertexPointer(2, gl.GL_FLOAT, 0, vertices);
            // Two floats per vertex, so one vertex for a point and two for a line.
            gl.DrawArrays(mode, 0, vertices.Length / 2);
            gl.DisableClientState(gl.GL_VERTEX_ARRAY);
        }
    }
}
