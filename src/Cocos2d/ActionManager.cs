/*
 * Runs timed actions against scene nodes. One shared ActionManager, held in a static field,
 * registers its Tick with the Scheduler and keeps one ActionElement per target, holding that
 * target's actions and a paused flag. AddAction files an action under its target, points the
 * action at that target and starts it. Each tick then steps every action of every unpaused target,
 * stopping and discarding finished actions and dropping targets left with none. Targets are found
 * by a linear Equals scan, and the removal calls here discard actions without calling their Stop.
 */
using System;
using System.Collections.Generic;

namespace Cocos2d
{
    /// <summary>
    /// Per-target bucket: the target, its actions in the order they were added, and a paused flag
    /// that makes Tick skip the whole bucket.
    /// </summary>
    class ActionElement
    {
        public List<Action> actions;
        public CocosNode target;
        public bool paused;

        public ActionElement()
        {
        }
    }
    class ActionManager
    {
        /// <summary>
        /// Holds one entry per distinct target. GetActionElement returns positions into this list,
        /// so an index is only valid until the next add or removal.
        /// </summary>
        List<ActionElement> actionElements = new List<ActionElement>(30);

        private ActionManager()
        {
            // Hooks Tick into the scheduler once, when the singleton is built; nothing here
            // unregisters it.
            Scheduler.Instance.ScheduleTimer(new CocosTimer(this, Tick));
        }

        private static ActionManager instance = new ActionManager();
        public static ActionManager Instance { get { return instance; } }


        /// <summary>
        /// Only flips the bucket's flag, so the actions keep their state and carry on from it
        /// later. A target with no actions is ignored, which means pausing before any action is
        /// added has no lasting effect.
        /// </summary>
        public void PauseAllActionsForTarget(CocosNode target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            int i = GetActionElement(target);
            if (i != -1)
            {
                actionElements[i].paused = true;
            }
        }

        public void ResumeAllActionsForTarget(CocosNode target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            int i = GetActionElement(target);
            if (i != -1)
            {
                actionElements[i].paused = false;
            }
        }

        public void AddAction(Action action, CocosNode target, bool paused)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            // The paused argument only applies when this call creates the target's bucket; an
            // existing bucket keeps its current flag.
            ActionElement element;
            int elementIndex = GetActionElement(target);
            if (elementIndex == -1)
            {
                element = new ActionElement();
                element.actions = new List<Action>();
                element.target = target;
                element.paused = paused;
                actionElements.Add(element);
            }
            else
            {
                element = actionElements[elementIndex];
            }

            //action add behaviour
            element.actions.Add(action);

            action.Target = target;
            // The action is started immediately here, and its first Step happens on the next Tick.
            action.Start();
        }

        /// <summary>
        /// Drops every bucket at once, and none of the actions is stopped.
        /// </summary>
        public void RemoveAllActions()
        {
            actionElements.Clear();
        }

        /// <summary>
        /// A null target is silently ignored here rather than rejected, unlike the pause, resume
        /// and add calls.
        /// </summary>
        public void RemoveAllActionsFromTarget(CocosNode target)
        {
            if (target == null)
            {
                return;
            }
            int i = GetActionElement(target);
            if (i != -1)
            {
                //can do this in ticking?
                actionElements.RemoveAt(i);
            }
        }

        public void RemoveAction(Action action)
        {
            if (action == null)
            {
                return;
            }

            ActionElement element;
            // The bucket is found through action.Target, so an action whose Target matches no
            // bucket is left alone. The action is not stopped either way.
            int elementIndex = GetActionElement(action.Target);
            if (elementIndex != -1)
            {
                element = actionElements[elementIndex];
                element.actions.Remove(action);
            }
        }

        public void RemoveActionByTag(int tag,CocosNode target)
        {
        }

        public Action GetActionByTag(int tag,CocosNode target)
        {
            return null;
        }

        /// <summary>
        /// Counts the actions still held for the target, paused or not; Tick has already removed
        /// finished ones. An unknown target gives 0.
        /// </summary>
        public int NumberOfRunningActionsInTarget(CocosNode target)
        {
            int elementIndex = GetActionElement(target);
            if (elementIndex != -1)
            {
                return actionElements[elementIndex].actions.Count;
            }
            return 0;
        }

        /// <summary>
        /// Scans linearly, comparing with Equals, and returns the list index, or -1 when the target
        /// is absent.
        /// </summary>
        int GetActionElement(CocosNode target)
        {
            for (int i = 0; i < actionElements.Count; i++)
            {
                if (actionElements[i].target.Equals(target))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Done actions are stopped and removed in place and the index steps back; a target whose
        /// list empties is dropped and i steps back too.
        /// </summary>
        void Tick(float dt)
        {
            for (int i = 0; i < actionElements.Count; i++)
            {
                ActionElement element = actionElements[i];
                if (element.paused)
                {
                    continue;
                }
                for (int j = 0; j < element.actions.Count; j++)
                {
                    // IsDone is checked straight after Step, so an action that finishes during
                    // this step is removed in the same tick.
                    element.actions[j].Step(dt);

                    //action done, do the clean up
                    if (element.actions[j].IsDone())
                    {
                        //if action is done, then stop and remove it
                        element.actions[j].Stop();
                        element.actions.RemoveAt(j);
                        j--;
                        // Once the last action is removed, the inner loop ends on its own because
                        // Count is 0, so dropping the bucket here leaves nothing further to step.
                        if (element.actions.Count == 0)
                        {
                            //if all elements are done, the remove it
                            actionElements.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }
        }
    }
}
