/*
 * Keeps a fixed-capacity array of coloured, textured quads for one texture and draws the first
 * TotalQuads of them in one indexed triangle-strip call. Callers fill slots with UpdateQuad, then
 * call DrawQuads. The index array is rebuilt whenever the capacity changes, so it covers every
 * slot.
 */
using System;

namespace Cocos2d
{
  class TextureAtlas
  {
    public TextureAtlas(string file, int capacity)
    {
      InitWithFile(file, capacity);
    }

    public Texture2D Texture { get; set; }
    public float Capacity { get; set; }
    public int TotalQuads { get; set; }

    ccV3F_C4F_Quad[] quads;
    ushort[] indices;

    public void UpdateQuad(ref ccV3F_C4F_Quad quad, int index)
    {
      // TotalQuads tracks the highest slot written plus one: writing slot 5 while it is 3 makes it
      // 6, and rewriting slot 1 then leaves it at 6.
      TotalQuads = Math.Max(index + 1, TotalQuads);
      quads[index] = quad;
    }

    public void DrawQuads()
    {
      DrawNumberOfQuads(TotalQuads);
    }

    public unsafe void DrawNumberOfQuads(int n)
    {
      gl.BindTexture(gl.GL_TEXTURE_2D, Texture.Name);

      fixed (ccV3F_C4F_Quad* quadPtr = quads)
      {
        fixed (ushort* indicesPtr = indices)
        {
          // All three pointers share one interleaved vertex stride: position at offset 0, colour
          // right after the position, and texture coordinates after both.
          gl.VertexPointer(3, gl.GL_FLOAT, sizeof(ccV3F_C4F_T2F), (IntPtr)quadPtr);
          gl.ColorPointer(4, gl.GL_FLOAT, sizeof(ccV3F_C4F_T2F), (IntPtr)((byte*)quadPtr + sizeof(ccVertex3F)));
          gl.TexCoordPointer(2, gl.GL_FLOAT, sizeof(ccV3F_C4F_T2F), (IntPtr)((byte*)quadPtr + sizeof(ccVertex3F) + sizeof(ccColor4F)));

          gl.DrawElements(gl.GL_TRIANGLE_STRIP, n * 6, gl.GL_UNSIGNED_SHORT, (IntPtr)indicesPtr);
        }
      }
    }

    public void ResizeCapacity(int newCapacity)
    {
      if (newCapacity == Capacity)
        return;

      TotalQuads = Math.Min(TotalQuads, newCapacity);

      Capacity = newCapacity;

      // update quads
      quads = new ccV3F_C4F_Quad[newCapacity];
      indices = new ushort[newCapacity * 6];
      InitIndices();
    }

    private void InitWithFile(string file, int capacity)
    {
      Texture = TextureManager.Instance.Load(file);
      Capacity = capacity;

      quads = new ccV3F_C4F_Quad[capacity];
      indices = new ushort[capacity * 6];

      InitIndices();
    }

    private void InitIndices()
    {
      for (ushort i = 0; i < Capacity; ++i)
      {
        // Each quad takes six indices with its first and last vertex repeated, so consecutive
        // quads join through degenerate triangles in one strip. For example, quad 1 gives 4, 4, 6,
        // 5, 7, 7.
        indices[i * 6 + 0] = (ushort)(i * 4 + 0);
        indices[i * 6 + 1] = (ushort)(i * 4 + 0);
        indices[i * 6 + 2] = (ushort)(i * 4 + 2);

        indices[i * 6 + 3] = (ushort)(i * 4 + 1);
        indices[i * 6 + 4] = (ushort)(i * 4 + 3);
        indices[i * 6 + 5] = (ushort)(i * 4 + 3);
      }
    }
  }
}
