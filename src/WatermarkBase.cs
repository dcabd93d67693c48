/*
 * Holds the timing state and localized format strings shared by the query and trend watermarks.
 * The constructor takes four formats in a fixed order: grace plural, grace singular, demo plural
 * and demo singular. The two protected Check methods act as minute counters. Each call compares
 * the clock with RecordDateTime; once at least 60 seconds have passed, it moves the timestamp up
 * and adds one elapsed minute, capped at the configured total. They return total minus elapsed, so
 * the count drops only when they are called.
 */
using System;

namespace ElleLix.HistClient.Util
{
    public class WatermarkBase
    {
        protected int m_demoElapsedMinutes;
        private int m_gracePeriodElapsedMinutes;
        protected int m_gracePeriodMinutes;
        protected int m_nDemoModeMaxTimeInMinutes;
        protected int m_minuteAlreadyShow;
        protected bool m_refreshImage;
        
        /// <summary>
        /// Starting at MinValue makes the first check see a huge interval, so a minute is counted
        /// on the very first call. For example, a 10-minute demo returns 9 at once.
        /// </summary>
        protected DateTime m_recordedDateTime = DateTime.MinValue;
        protected string m_imageBeforeGracePeriod = string.Empty;

        protected string m_gracePeriodStringPlural = string.Empty;
        protected string m_gracePeriodStringOne = string.Empty;
        protected string m_demoPeriodStringPlural = string.Empty;
        protected string m_demoPeriodStringOne = string.Empty;

        public WatermarkBase(int maxDemoModeTime, string[] localizedStrings )
        {
            // The array needs at least four entries; a shorter one throws IndexOutOfRangeException
            // below.
            if (localizedStrings == null)
                throw new ArgumentNullException("localizedStrings");

            m_nDemoModeMaxTimeInMinutes = maxDemoModeTime;

            // string formats
            m_gracePeriodStringPlural = localizedStrings[0];
            m_gracePeriodStringOne = localizedStrings[1];
            m_demoPeriodStringPlural = localizedStrings[2];
            m_demoPeriodStringOne = localizedStrings[3];
        }

        public int MinuteAlreadyShow
        {
            get { return m_minuteAlreadyShow; }
            set { m_minuteAlreadyShow = value; }
        }

        public DateTime RecordDateTime
        {
            get { return m_recordedDateTime; }
            set { m_recordedDateTime = value; }
        }

        public int GracePeriodMinutes
        {
            get { return m_gracePeriodMinutes; }
            set { m_gracePeriodMinutes = value; }
        }

        public int GracePeriodElapsedMinutes
        {
            get { return m_gracePeriodElapsedMinutes; }
            set { m_gracePeriodElapsedMinutes = value; }
        }

        public int DemoModeElapsedMinutes
        {
            get { return m_demoElapsedMinutes; }
            set { m_demoElapsedMinutes = value; }
        }

        protected int CheckDemoModeMinutesLeft()
        {
            DateTime dtCurr = DateTime.Now;

            // The interval is in whole seconds, with the fraction dropped by integer division.
            long interval = (DateTime.Now.Ticks - RecordDateTime.Ticks) / TimeSpan.TicksPerSecond;
  
            // check every min
            if (interval >= 60 && DemoModeElapsedMinutes < m_nDemoModeMaxTimeInMinutes)
            {
                // The timestamp is reset to this call's time rather than moved forward by 60
                // seconds. A gap longer than a minute still adds only one minute; for example,
                // calls five minutes apart add 1.
                RecordDateTime = dtCurr;
                DemoModeElapsedMinutes++;
            }

            // For example, with a maximum of 10 and 3 elapsed this returns 7. Once elapsed reaches
            // the maximum, the result stays 0.
            return m_nDemoModeMaxTimeInMinutes - DemoModeElapsedMinutes;
        }
        
        protected int CheckGracePeriodLeft()
        {
            DateTime dtCurr = DateTime.Now;

            long interval = (DateTime.Now.Ticks - RecordDateTime.Ticks) / TimeSpan.TicksPerSecond;
  
            // check every min
            if (interval >= 60 && GracePeriodElapsedMinutes < GracePeriodMinutes)
            {
                // The grace counter shares RecordDateTime with the demo counter. Using both on one
                // instance makes each reset the other's timestamp.
                RecordDateTime = dtCurr;
                GracePeriodElapsedMinutes++;
            }

            // This goes negative if GracePeriodMinutes is set below the minutes already elapsed.
            return GracePeriodMinutes - GracePeriodElapsedMinutes;
        }

        public bool CheckIfGracePeriodOver()
        {
            bool bReturn = false;

            // This check also advances the grace counter, just as CheckGracePeriodLeft does when
            // called directly.
            if (CheckGracePeriodLeft() <= 0)
                bReturn = true;

            return bReturn;
        }

        public bool RefreshImage
        {
            get { return m_refreshImage; }
            set { m_refreshImage = value; }
        }
    }
}
