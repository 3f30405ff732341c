using System.Diagnostics;
using GarageGames.Torque.Core;

namespace Packages
{
    /// <summary>
    /// Polled timer: it only fires when CheckElapsed is called, so resolution is the caller's poll
    /// rate. TimeInterval is in milliseconds.
    /// </summary>
    public class MBTimer
    {
        protected Stopwatch m_StopWatch;
        protected TimerElapsedFunction m_ElapsedHandler;
        protected bool m_bTimerRunning;
        protected long m_TimeInterval;
        protected bool m_bRepeat = true;

        public MBTimer()
        {
            m_StopWatch = null;
            m_TimeInterval = 0;
            m_bRepeat = true;
            m_bTimerRunning = false;
        }

        //see if it elapsed yet
        public virtual void CheckElapsed()
        {
            if (m_StopWatch == null)
                return;

            if (m_bTimerRunning && m_StopWatch.ElapsedMilliseconds >= m_TimeInterval)
            {
                // StopTimer removes this timer from MBTimerMgr before the handler runs; a
                // repeating timer stays marked running, so a StopTimer in the handler holds.
                StopTimer();
                m_StopWatch.Reset();
                m_bTimerRunning = m_bRepeat;

                if (m_ElapsedHandler != null)
                    m_ElapsedHandler();

                // Restart comes after the handler, so the next interval is measured from when the
                // handler returned, not from the previous due time.
                if (m_bRepeat && m_bTimerRunning)
                    StartTimer();

            }
        }

        //assignable handler for when the timer has elapsed
        public TimerElapsedFunction ElapsedHandler
        {
            get { return m_ElapsedHandler; }
            set { m_ElapsedHandler = value; }
        }

        public void StartTimer()
        {
            // A fresh stopwatch each start, so ElapsedMilliseconds always counts from this call
            // and not from any earlier run.
            m_StopWatch = Stopwatch.StartNew();
            m_bTimerRunning = true;
            //Add it to the mgr
            MBTimerMgr.AddTimer(this);
        }

        public void StopTimer()
        {
            if (m_StopWatch != null)
            {
                m_StopWatch.Stop();
                m_bTimerRunning = false;
            }
            // Removal from the manager happens even when the timer was never started.
            MBTimerMgr.RemoveTimer(this);
        }

        /// <summary>
        /// Leaves the timer registered with MBTimerMgr; CheckElapsed will not fire it until
        /// StartTimer is called again.
        /// </summary>
        public void ResetTimer()
        {
            if (m_StopWatch != null)
                m_StopWatch.Reset();

            m_bTimerRunning = false;
        }

        //assignable, in terms of milliseconds
        public long TimeInterval
        {
            get { return m_TimeInterval; }
            set { m_TimeInterval = value; }
        }

        //if true, then timer will restart every time it elapsed
        public bool RepeatTimer
        {
            get { return m_bRepeat; }
            set { m_bRepeat = value; }
        }

        //delegates
        public delegate void TimerElapsedFunction();
    }
}
