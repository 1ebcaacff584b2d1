/*
 * Base node for anything drawn from one texture. It keeps the texture, a tint colour, an opacity
 * and a blend setting, and sizes itself to the texture. It draws the texture at its local origin
 * with the tint and opacity applied.
 */
namespace Cocos2d
{
    //Base node of image sprite
    class TextureNode : CocosNode, CocosNodeRGBA,CocosNodeTexture
    {
        const uint GL_VERTEX_ARRAY = 32884;
        const uint GL_TEXTURE_COORD_ARRAY = 32888;
        const uint GL_TEXTURE_2D = 3553;
        const uint GL_BLEND_SRC = 3041;
        const uint GL_BLEND_DST = 3040;

        Texture2D mTexture;
        protected ccBlendFunc blendFunc;
        float opacity;
        System.Drawing.Color color;

        public TextureNode(Texture2D tex)
        {
            Texture = tex;
            opacity = 1.0f;
            color = System.Drawing.Color.White;
            // The anchor defaults to the centre, so Position marks the middle of the texture.
            AnchorPoint = new CGPoint(0.5f, 0.5f);
            blendFunc.src = GL_BLEND_SRC;
            blendFunc.dst = GL_BLEND_DST;
        }

        #region CocosNodeTexture Members

        public Texture2D Texture
        {
            get
            {
                return mTexture;
            }
            set
            {
                // ContentSize follows the texture's pixel size, so the value assigned must be
                // non-null.
                mTexture = value;
                ContentSize = new CGSize(mTexture.Width, mTexture.Height);
            }
        }

        #endregion CocosNodeTexture Members



        #region CocosNodeRGBA Members

        public override float Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                opacity = value;
            }
        }

        public System.Drawing.Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        public ccBlendFunc BlendFunc
        {
            get
            {
                return blendFunc;
            }
            set
            {
                blendFunc = value;
            }
        }

        #endregion CocosNodeRGBA Members

        #region CocosNode Overwrite Members

        public override void Draw()
        {
            gl.EnableClientState(GL_VERTEX_ARRAY);
            gl.EnableClientState(GL_TEXTURE_COORD_ARRAY);
            gl.Enable(GL_TEXTURE_2D);

            // Colour bytes are scaled to 0–1 for GL, so R 128 becomes about 0.502. Opacity is
            // passed straight through as alpha.
            gl.Color4f(color.R / 255f, color.G / 255f, color.B / 255f, opacity);

            if (mTexture != null)
            {
                mTexture.DrawAtPoint(new CGPoint(0,0));
            }

            // Resets the current colour to opaque white so the tint does not carry over into
            // whatever is drawn next.
            gl.Color4f(1, 1, 1, 1);

            gl.Disable(GL_TEXTURE_2D);
            gl.DisableClientState(GL_VERTEX_ARRAY);
            gl.DisableClientState(GL_TEXTURE_COORD_ARRAY);
        }

        /// <summary>
        /// Hands the texture back to TextureManager when the node leaves the scene.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            TextureManager.Instance.Release(this.Texture);
        }

        #endregion CocosNode Overwrite Members
    }
}
