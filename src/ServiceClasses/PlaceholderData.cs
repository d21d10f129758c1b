using System;
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;
using Simulator.DataClasses;
using Simulator.Properties;

namespace Simulator.ServiceClasses
{
	public class PlaceholderData
	{
		static string _L(string _l) { return _l; }
		
        internal static int GetUnknownId()
		{
			return -1;
		}
		
        internal static int GetIdFromDatabase(SqliteDatabase sqliteDb)
		{
            return -1;
		}
		
        internal static int GetIndexFromDatabase(SqliteDatabase sqliteDb)
		{
			return -1;
		}

        public static void SaveSessions(List<Binding> bindings)
        {
		}

        internal static List<Binding> LoadSessions(Guid targetId)
        {
			return null;
        }
    }
}
