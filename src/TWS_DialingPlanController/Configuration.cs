/*
 * Defines a DataSet named Configuration with two tables, "In" and "Out", that share the columns
 * Guid, Name, Priority, Pattern and Value. The shared base class adds those columns, so both
 * tables always keep the same layout. The typed accessors look each table up by name and cast it,
 * so they depend on the names passed to the base constructors.
 */
using System.Data;

namespace TWS_DialingPlanController
{
	/// <summary>
	/// The rules file that ExportDialingPlanRules writes: tables "In" and "Out", one element a rule,
	/// as ParseRules reads it back.
	/// </summary>
	public class Configuration : DataSet
	{
		public Configuration() : base("Configuration")
		{
			Tables.Add(new TWS_Rules_InDataTable());
			Tables.Add(new TWS_Rules_OutDataTable());
		}

		public TWS_Rules_InDataTable TWS_Rules_In { get { return (TWS_Rules_InDataTable)Tables["In"]; } }

		public TWS_Rules_OutDataTable TWS_Rules_Out { get { return (TWS_Rules_OutDataTable)Tables["Out"]; } }

		public abstract class TWS_RulesDataTable : DataTable
		{
			protected TWS_RulesDataTable(string name) : base(name)
			{
				Columns.Add("Guid", typeof(string));
				Columns.Add("Name", typeof(string));
				// Priority is typed int, so a row whose priority cannot convert to an integer is
				// refused when it is added or read in.
				Columns.Add("Priority", typeof(int));
				Columns.Add("Pattern", typeof(string));
				Columns.Add("Value", typeof(string));
			}
		}

		public class TWS_Rules_InDataTable : TWS_RulesDataTable
		{
			public TWS_Rules_InDataTable() : base("In")
			{
			}

			public void AddTWS_Rules_InRow(string guid, string name, int priority, string pattern, string value)
			{
				// Values are taken in column order: guid, name, priority, pattern, value.
				Rows.Add(guid, name, priority, pattern, value);
			}
		}

		public class TWS_Rules_OutDataTable : TWS_RulesDataTable
		{
			public TWS_Rules_OutDataTable() : base("Out")
			{
			}

			public void AddTWS_Rules_OutRow(string guid, string name, int priority, string pattern, string value)
			{
				Rows.Add(guid, name, priority, pattern, value);
			}
		}
	}
}
