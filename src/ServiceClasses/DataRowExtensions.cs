using System;
using System.Data;

namespace Simulator.ServiceClasses
{
    public static class DataRowExtensions
    {
        /// <summary>
        /// Integer value of the cell
        /// </summary>
        /// <param name="row">The data row</param>
        /// <param name="index">0-based index</param>
        public static int GetInt(this DataRow row, int index)
        {
            // Every getter goes through the cell's text form, so a DBNull cell arrives as an empty
            // string and the parse depends on the converter's handling of it.
            return ValueConverter.StringToInt(row.ItemArray[index].ToString());
        }
        /// <summary>
        /// Double value of the cell
        /// </summary>
        /// <param name="row">The data row</param>
        /// <param name="index">0-based index</param>
        public static double GetDouble(this DataRow row, int index)
        {
            return ValueConverter.StringToDouble(row.ItemArray[index].ToString());
        }
        /// <summary>
        /// Int64 value of the cell
        /// </summary>
        /// <param name="row">The data row</param>
        /// <param name="index">0-based index</param>
        public static long GetLong(this DataRow row, int index)
        {
            return ValueConverter.StringToLong(row.ItemArray[index].ToString());
        }
        /// <summary>
        /// Boolean value of the cell
        /// </summary>
        /// <param name="row">The data row</param>
        /// <param name="index">0-based index</param>
        public static bool GetBool(this DataRow row, int index)
        {
            int value = row.GetInt(index);
            // Any nonzero integer counts as true, so a stored 2 or -1 reads as true, not only 1.
            return value != 0;
        }
        /// <summary>
        /// Float value of the cell
        /// </summary>
        /// <param name="row">The data row</param>
        /// <param name="index">0-based index</param>
        public static float GetFloat(this DataRow row, int index)
        {
            return ValueConverter.StringToFloat(row.ItemArray[index].ToString());
        }

        public static string GetString(this DataRow row, int index)
        {
            // A DBNull cell returns an empty string rather than null.
            return row.ItemArray[index].ToString();
        }

        public static Guid GetGuid(this DataRow row, int index)
        {
            // Guid.Parse throws on an empty or malformed cell, so a NULL id column raises
            // FormatException here instead of returning Guid.Empty.
            return Guid.Parse(row.ItemArray[index].ToString());
        }
    }
}
