/*
 * Plays a frame animation on a sprite as a timed action. The constructor sets the duration to the
 * per-frame delay times the frame count. Start saves the sprite's current frame, Update turns
 * elapsed time into a frame index, and Stop puts the saved frame back when asked to.
 */
namespace Cocos2d
{
    class Animate : IntervalAction
    {
        CocosAnimation animation;
        bool restoreOriginalFrame;

        Texture2D origFrame;
        public Animate(CocosAnimation anim, bool restore) : base(0)
        {
            restoreOriginalFrame = restore;
            animation = anim;
            // For example, a 0.1 delay with 5 frames gives 0.5.
            Duration = animation.Delay * animation.Frames.Count;
        }

        public Animate(CocosAnimation anim)
            : this(anim, true)
        {
        }

        public override void Start()
        {
            base.Start();

            origFrame = ((Sprite)Target).DisplayFrame;
        }

        public override void Stop()
        {
            if (restoreOriginalFrame)
            {
                ((Sprite)Target).DisplayFrame = origFrame;
            }

            base.Stop();
        }

        public override void Update(float time)
        {
            int index = 0;
            float d = 1.0f / animation.Frames.Count;

			// With 4 frames, d is 0.25, so a time of 0.5 gives index 2.
			if( time != 0 )
				index = (int)(time / d);

            // A time of exactly 1 gives an index of 4, which is clamped to the last frame, 3.
            if (index >= animation.Frames.Count)
                index = animation.Frames.Count - 1;

            Sprite s = (Sprite)Target;

            if (!s.DisplayFrame.Equals(animation.Frames[index]))
                s.DisplayFrame = animation.Frames[index];
        }

        public void Restore()
        {
            ((Sprite)Target).DisplayFrame = origFrame;
        }
    }
}
