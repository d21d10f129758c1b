using System;

namespace Simulator.ServiceClasses
{
    public class UnixTime
    {
        public static DateTime UnixToDateTime(long seconds)
        {
            DateTime start = new DateTime(1970, 1, 1); // The epoch
            long ticks = seconds * 10000000L;
            var result = new DateTime(start.Ticks + ticks);
            return result;
        }

		public static long DateTimeToUnix(DateTime date)
		{
			//Epoch del sistema
			const long UnixEpoch = 621355968000000000L; //(new DateTime(1970, 1, 1).Ticks)
			long result = date.Ticks - UnixEpoch;
			//Retorna los segundos desde el epoch UNIX
			result /= 10000000;
			return result;
		}
    }
}
