/*
 * Contracts a node type can add, none implemented here: a named animation of texture frames with a
 * delay, a display frame also settable by animation name and index, opacity with colour, and a
 * texture with a blend function.
 */
using System.Collections.Generic;

namespace Cocos2d
{
    /// <summary>
    /// A named list of frames shown Delay seconds each.
    /// </summary>
    interface CocosAnimation
    {
        string Name { get; set; }
        float Delay { get; set; }
        IList<Texture2D> Frames { get; set; }
    }

    interface CocosNodeFrames
    {
        Texture2D DisplayFrame { get; set; }
        void SetDisplayFrame(string animationName, int frameIndex);
        void AddAnimation(CocosAnimation anim);
    }

    interface CocosNodeRGBA
    {
        float Opacity { get; set; }
        System.Drawing.Color Color { get; set; }
    }

    interface CocosNodeTexture
    {
        Texture2D Texture { get; set; }
        ccBlendFunc BlendFunc { get; set; }
    }
}
