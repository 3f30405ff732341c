/*
 * Keeps a static list of timers and polls each one through Update. Init must run first, since
 * AddTimer, RemoveTimer, Update and Cleanup all use the list it creates. Cleanup empties the list
 * and clears the active flag but keeps the list, so timers can still be added afterwards.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;

namespace Packages
{
    public class MBTimerMgr
    {
        protected static bool m_bActive = false;
        protected static List<MBTimer> m_TimerList;

        public static void Init()
        {
            m_TimerList = new List<MBTimer>();
            m_bActive = true;
        }

        public static void Cleanup()
        {
            m_TimerList.Clear();
            m_bActive = false;
        }

        public static void Update()
        {
            for (int iCnt = 0; iCnt < m_TimerList.Count; iCnt++)
            {
                m_TimerList[iCnt].CheckElapsed();
            }
        }

        public static bool Active()
        {
            return m_bActive;
        }

        public static void AddTimer(MBTimer i_Timer)
        {
            m_TimerList.Add(i_Timer);
        }

        public static void RemoveTimer(MBTimer i_Timer)
        {
            m_TimerList.Remove(i_Timer);
        }


    }
}
