/*
 * A textured node that can also hold named animations. Each CocosAnimation is stored by name in a
 * dictionary created on first use, and SetDisplayFrame swaps the sprite's texture to one frame of
 * one of them.
 */
using System;
using System.Collections.Generic;

namespace Cocos2d
{
    /// Sprite node associated with some animations
    class Sprite : TextureNode, CocosNodeFrames
    {
        Dictionary<string, CocosAnimation> animations;

        public Sprite(Texture2D texture):base(texture)
        {
        }

        /// Get a Sprite using a path
        public static Sprite SpriteWithFile(string imageFile)
        {
            Texture2D texture=TextureManager.Instance.Load(imageFile);
            return new Sprite(texture);
        }

        #region CocosNodeFrames Members

        public Texture2D DisplayFrame
        {
            get
            {
                return Texture;
            }
            set
            {
                Texture = value;
            }
        }

        /// <summary>
        /// The name must have been added through AddAnimation, and frameIndex must be within that
        /// animation's Frames; otherwise the dictionary or list lookup throws.
        /// </summary>
        public void SetDisplayFrame(string animationName, int frameIndex)
        {
            if (animations == null)
            {
                InitAnimationDictionary();
            }
            CocosAnimation animation = animations[animationName];
            Texture2D texture = animation.Frames[frameIndex];
            Texture = texture;
        }

        public void AddAnimation(CocosAnimation anim)
        {
            if (anim == null)
            {
                throw new ArgumentNullException("anim");
            }
            if (animations == null)
            {
                InitAnimationDictionary();
            }
            // A second animation with the same name replaces the first.
            animations[anim.Name] = anim;
        }

        #endregion CocosNodeFrames Members

        public bool IsFrameDisplayed(Texture2D frame)
        {
            return Texture == frame;
        }

        public override void OnExit()
        {
            base.OnExit();
            if (Texture != null)
            {
                TextureManager.Instance.Release(Texture);
            }
        }

        private void InitAnimationDictionary()
        {
            animations = new Dictionary<string, CocosAnimation>();
        }
    }
}
