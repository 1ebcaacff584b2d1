/*
 * Runs per-frame callbacks. A CocosTimer accumulates frame time and calls its handler once its
 * interval is reached, and the singleton Scheduler fires every registered timer from Tick.
 * Schedule and unschedule requests are queued and applied at the start of the next Tick, so
 * handlers may change the set while timers are firing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cocos2d
{
	class CocosTimer
	{
		/// <summary>
		/// Without an interval, Interval stays 0, and the handler runs on every Fire, the first
		/// time with 0.
		/// </summary>
		public CocosTimer(Object target, TimerHandler handler)
		{
			Target = target;
			Handler = handler;
			Elapsed = -1;
		}

		public CocosTimer(Object target, TimerHandler handler, float interval)
		{
			Target = target;
			Handler = handler;
			Interval = interval;
			Elapsed = -1;
		}

		/// <summary>
		/// The first call only starts the clock and ignores dt. With Interval 0.5 and dt 0.2,
		/// Elapsed goes 0, 0.2, 0.4, then 0.6, at which point the handler gets 0.6 and Elapsed
		/// resets to 0.
		/// </summary>
		public void Fire(float dt)
		{
			if (Elapsed == -1)
			{
				Elapsed = 0;
			}
			else
			{
				Elapsed += dt;
			}

			if (Elapsed >= Interval)
			{
				Handler(Elapsed);

				Elapsed = 0;
			}
		}

        public Object Target { get; private set; }
        public TimerHandler Handler { get; private set; }
        public float Interval { get; private set; }
        public float Elapsed { get; private set; }
	}

	class Scheduler
	{
		List<CocosTimer> scheduledTimers = new List<CocosTimer>(50);
		List<CocosTimer> timersToRemove = new List<CocosTimer>(20);
		List<CocosTimer> timersToAdd = new List<CocosTimer>(20);

		static Scheduler instance = new Scheduler();

		float timeScale = 1;

		private Scheduler()
		{
		}

		public static Scheduler Instance
		{
			get { return instance; }
		}

		public float TimeScale
		{
			get { return timeScale; }
			set { timeScale = value; }
		}

		public void ScheduleTimer(CocosTimer t)
		{
            if (t == null)
                throw new System.ArgumentNullException("t");

			// Rescheduling a timer that is waiting for removal cancels the removal and keeps the
			// timer in the list, instead of queuing it twice.
			if (timersToRemove.Contains(t))
			{
				timersToRemove.Remove(t);

				return;
			}

			if (scheduledTimers.Contains(t) || timersToAdd.Contains(t))
			{
				throw new System.ArithmeticException("Scheduler already scheduled the timer");
			}

			timersToAdd.Add(t);
		}

		public void UnscheduleTimer(CocosTimer t)
		{
            if (t == null)
                throw new System.ArgumentNullException("t");

			// A timer still waiting to be added is just dropped from the queue; only timers
			// already in scheduledTimers get a pending removal.
			if (timersToAdd.Contains(t))
			{
				timersToAdd.Remove(t);
				return;
			}

			if (!scheduledTimers.Contains(t))
			{
				throw new System.ArgumentException("Scheduled timer is not found");
			}

			timersToRemove.Add(t);
		}

		public void UnscheduleAllTimers()
		{
			timersToAdd.Clear();
			timersToRemove.Clear();

			scheduledTimers.Clear();
		}

        public void Tick(float dt)
        {
            // With TimeScale 2, a 0.016 frame reaches every timer as 0.032.
            if (TimeScale != 1.0f)
            {
                dt *= TimeScale;
            }

            // Pending changes are applied before the firing loop, so a timer scheduled during the
            // previous frame fires already in this Tick.
            if (timersToRemove.Count > 0)
            {
                foreach (CocosTimer timer in timersToRemove)
                {
                    scheduledTimers.Remove(timer);
                }

                timersToRemove.Clear();
            }

            if (timersToAdd.Count > 0)
            {
                foreach (CocosTimer timer in timersToAdd)
                {
                    scheduledTimers.Add(timer);
                }

                timersToAdd.Clear();
            }

            for (int i = 0; i < this.scheduledTimers.Count; ++i)
            {
                scheduledTimers[i].Fire(dt);
            }
        }
	}
}
