using System;

namespace Common
{
    /// <summary>
    /// Wall-clock time in milliseconds since the Unix epoch, the unit of server ticks.
    /// </summary>
    public class TimerManager
    {
        private static TimerManager m_kInstance;

        public static TimerManager Instance
        {
            get { return m_kInstance ?? (m_kInstance = new TimerManager()); }
        }

        public long Tick => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public long TimeGetTime => Tick;

        public DateTime GetLocalTime => DateTime.Now;

        /// <summary>
        /// Tick reads the clock, so a frame has nothing to advance.
        /// </summary>
        public void Update(float dt)
        {
        }
    }
}
