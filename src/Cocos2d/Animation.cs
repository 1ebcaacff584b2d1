/*
 * Named frame sequence: a delay value plus an ordered list of textures loaded through the shared
 * TextureManager, one texture per AddFrameWithFileName call.
 */
using System;
using System.Collections.Generic;

namespace Cocos2d
{
    /// An animation object that contains texture frames
    class Animation : CocosAnimation
    {
        IList<Texture2D> frames = new List<Texture2D>();

        public Animation(string n, float delay)
        {
            Name = n;
            Delay = delay;
        }

        /// <summary>
        /// Frames play in the order they are added. A null or empty name throws before anything is
        /// loaded.
        /// </summary>
        public void AddFrameWithFileName(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }
            Texture2D texture = TextureManager.Instance.Load(fileName);
            Frames.Add(texture);
        }

        #region CocosAnimation Members

        public float Delay { get; set; }

        public string Name { get; set; }

        public IList<Texture2D> Frames
        {
            get { return frames; }
            set { frames = value; }
        }

        #endregion CocosAnimation Members
    }
}
