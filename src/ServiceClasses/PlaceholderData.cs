/*
 * Persists id bindings in the SQLite bindings table so that ids stay the same across loads.
 * SaveBindings writes the bindings made since loading, and LoadBindings reads back all stored
 * bindings for one target. The bindings table must already exist, which DatabaseSchema.Upgrade
 * ensures. The other three methods return -1 without using their argument.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using Simulator.DataClasses;
using Simulator.Properties;
using DataRowExtensions = Simulator.ServiceClasses.DataRowExtensions;

namespace Simulator.ServiceClasses
{
	public class PlaceholderData
	{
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

        /// <summary>
        /// Stores the bindings made since they were loaded, so the ids stay the same on the next load.
        /// </summary>
        public static void SaveBindings(List<Binding> bindings)
        {
			foreach (Binding binding in bindings.Where(x => x.Timing == FixKind.NewFix))
			{
				// INSERT OR IGNORE keeps the row already stored when the same target, kind and
				// item appear again, so a later source id for that key is dropped.
				SqliteDatabase.Instance.ExecuteWithParametersAsync("INSERT OR IGNORE INTO `bindings` (`target_id`, `kind`, `item`, `source_id`) VALUES (@target_id, @kind, @item, @source_id)", new NameValueCollection
				{
					{ "@target_id", binding.TargetId.ToString() },
					{ "@kind", ((int)binding.Placement).ToString() },
					{ "@item", binding.Order.ToString() },
					{ "@source_id", binding.SourceId.ToString() },
				}).Wait();
				// Marking the binding ExistsFix after its insert means a second call with the same
				// list writes nothing again.
				binding.Timing = FixKind.ExistsFix;
			}
		}

        internal static List<Binding> LoadBindings(Guid targetId)
        {
			List<Binding> bindings = new List<Binding>();
			DataTable table = SqliteDatabase.Instance.QueryAsync("SELECT `kind`, `item`, `source_id` FROM `bindings` WHERE `target_id`=@target_id", new NameValueCollection { { "@target_id", targetId.ToString() } }).Result;
			// If the query yields no table, the null-conditional count makes the comparison false
			// and an empty list is returned.
			for (int index = 0; index < table?.Rows?.Count; ++index)
			{
				// Columns are read by position, matching the SELECT order of kind, item and
				// source_id.
				bindings.Add(new Binding
				{
					TargetId = targetId,
					Placement = (TestItemType)DataRowExtensions.GetInt(table.Rows[index], 0),
					Order = DataRowExtensions.GetInt(table.Rows[index], 1),
					SourceId = DataRowExtensions.GetGuid(table.Rows[index], 2),
					Timing = FixKind.ExistsFix
				});
			}
			return bindings;
        }
    }
}
