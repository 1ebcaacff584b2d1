namespace Cocos2d
{
    public delegate void TimerHandler(float dt);

    /// <summary>
    /// Base of everything a node can run through the ActionManager.
    /// </summary>
    abstract class Action
    {
        public CocosNode Target { get; set; }

        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
        }

        public virtual void Step(float dt)
        {
        }

        public virtual bool IsDone()
        {
            return true;
        }

        /// <summary>
        /// t runs from 0 at the start to 1 at the end.
        /// </summary>
        public virtual void Update(float t)
        {
        }
    }

    abstract class FiniteTimeAction : Action
    {
        public float Duration { get; set; }
    }

    /// <summary>
    /// Runs over Duration seconds; each Step passes the part of it done so far to Update.
    /// </summary>
    class IntervalAction : FiniteTimeAction
    {
        float elapsed;
        bool bFirstTick;

        public IntervalAction(float duration)
        {
            Duration = duration;
        }

        public override void Start()
        {
            elapsed = 0;
            bFirstTick = true;
        }

        public override void Step(float dt)
        {
            // The frame that starts the action counts as time 0.
            if (bFirstTick)
            {
                bFirstTick = false;
            }
            else
            {
                elapsed += dt;
            }

            Update(Duration > 0 ? System.Math.Min(1.0f, elapsed / Duration) : 1.0f);
        }

        public override bool IsDone()
        {
            return elapsed >= Duration;
        }
    }

    class Delay : IntervalAction
    {
        public Delay(float duration) : base(duration)
        {
        }
    }

    delegate void CallFunctionHandler(CocosNode sender);

    /// <summary>
    /// Calls its handler once, when it starts.
    /// </summary>
    class CallFunction : IntervalAction
    {
        CallFunctionHandler handler;

        public CallFunction(CallFunctionHandler handler) : base(0)
        {
            this.handler = handler;
        }

        public override void Start()
        {
            base.Start();
            handler(Target);
        }
    }

    /// <summary>
    /// Runs its actions one after the other; its duration is theirs added up.
    /// </summary>
    class Sequence : IntervalAction
    {
        FiniteTimeAction[] actions;
        int nCurrent;

        Sequence(FiniteTimeAction[] actions) : base(0)
        {
            this.actions = actions;
            foreach (FiniteTimeAction action in actions)
            {
                Duration += action.Duration;
            }
        }

        public static FiniteTimeAction Actions(params FiniteTimeAction[] actions)
        {
            return new Sequence(actions);
        }

        public override void Start()
        {
            base.Start();
            nCurrent = -1;
        }

        public override void Update(float t)
        {
            float time = t * Duration;

            // Finds the action that covers this time; every action before it is finished first.
            int nIndex = 0;
            float fStart = 0;
            while (nIndex < actions.Length - 1 && time >= fStart + actions[nIndex].Duration)
            {
                fStart += actions[nIndex].Duration;
                nIndex++;
            }

            while (nCurrent < nIndex)
            {
                if (nCurrent >= 0)
                {
                    actions[nCurrent].Update(1);
                    actions[nCurrent].Stop();
                }
                nCurrent++;
                actions[nCurrent].Target = Target;
                actions[nCurrent].Start();
            }

            float fDuration = actions[nIndex].Duration;
            actions[nIndex].Update(fDuration > 0 ? System.Math.Min(1.0f, (time - fStart) / fDuration) : 1.0f);
        }
    }

    class ScaleTo : IntervalAction
    {
        float fEndScale;
        float fStartScaleX, fStartScaleY;

        public ScaleTo(float duration, float scale) : base(duration)
        {
            fEndScale = scale;
        }

        public override void Start()
        {
            base.Start();
            fStartScaleX = Target.ScaleX;
            fStartScaleY = Target.ScaleY;
        }

        public override void Update(float t)
        {
            Target.ScaleX = fStartScaleX + (fEndScale - fStartScaleX) * t;
            Target.ScaleY = fStartScaleY + (fEndScale - fStartScaleY) * t;
        }
    }

    /// <summary>
    /// Starts its inner action again each time it finishes, and is never done itself.
    /// </summary>
    class RepeatForever : Action
    {
        FiniteTimeAction innerAction;

        public RepeatForever(FiniteTimeAction action)
        {
            innerAction = action;
        }

        public override void Start()
        {
            innerAction.Target = Target;
            innerAction.Start();
        }

        public override void Stop()
        {
            innerAction.Stop();
        }

        public override void Step(float dt)
        {
            innerAction.Step(dt);
            if (innerAction.IsDone())
            {
                innerAction.Stop();
                innerAction.Target = Target;
                innerAction.Start();
            }
        }

        public override bool IsDone()
        {
            return false;
        }
    }
}
