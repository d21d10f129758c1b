using System;

namespace Simulator.ServiceClasses
{
    public class UnixTime
    {
        /// <summary>
        /// The epoch is built with Kind Unspecified, and no time zone is applied. For example,
        /// 86400 gives 1970-01-02 00:00.
        /// </summary>
        public static DateTime UnixToDateTime(long seconds)
        {
            DateTime start = new DateTime(1970, 1, 1); // The epoch
            long ticks = seconds * TimeSpan.TicksPerSecond;
            var result = new DateTime(start.Ticks + ticks);
            return result;
        }

		public static long DateTimeToUnix(DateTime date)
		{
			//Epoch del sistema
			long unixEpoch = DateTime.UnixEpoch.Ticks;
			// date is used as given, with no conversion to UTC. The integer division below
			// truncates toward zero, which drops any fraction of a second.
			long result = date.Ticks - unixEpoch;
			//Retorna los segundos desde el epoch UNIX
			result /= TimeSpan.TicksPerSecond;
			return result;
		}
    }
}
