/*
 * Holds automation events as rows of a typed DataTable with the columns Enabled, Name, Trigger and
 * Action, the last two as text. GetRowType and NewRowFromBuilder make the table create
 * EventDataRow objects, whose properties read and write the cells by the same EventColumnsType
 * names. OnRowChanged passes each row change on as EventDataRowChanged with the typed row.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.InteropServices;

namespace CommonLibrary.Automation
{
	/// <summary>
	/// The automation events as a table for display, one row per event with the columns of
	/// EventColumnsType: Enabled, Name, Trigger and Action (the trigger and action as their text).
	/// </summary>
	[ComVisible(false)]
	public class EventDataTable : DataTable
	{
		public event EventHandler<EventDataRowChangeEventArgs> EventDataRowChanged;

		/// <summary>
		/// Column names come from EventColumnsType.ToString(), the same keys EventDataRow's
		/// properties use.
		/// </summary>
		public EventDataTable()
			: base("EventTable")
		{
			Columns.Add(EventColumnsType.Enabled.ToString(), typeof(bool));
			Columns.Add(EventColumnsType.Name.ToString(), typeof(string));
			Columns.Add(EventColumnsType.Trigger.ToString(), typeof(string));
			Columns.Add(EventColumnsType.Action.ToString(), typeof(string));
		}

		public int EventCount { get { return Rows.Count; } }

		public EventDataRow this[int index] { get { return (EventDataRow)Rows[index]; } }

		/// <summary>
		/// NewRow yields an EventDataRow because of the overrides below. Rows.Add then raises
		/// RowChanged, and so EventDataRowChanged, with the Add action.
		/// </summary>
		public EventDataRow AddEventDataRow(bool enabled, string name, string trigger, string action)
		{
			EventDataRow row = (EventDataRow)NewRow();
			row.Enabled = enabled;
			row.Name = name;
			row.Trigger = trigger;
			row.Action = action;
			Rows.Add(row);
			return row;
		}

		/// <summary>Row for an event: its enabled state and its name, trigger and action text.</summary>
		public EventDataRow AddEventDataRow(IEvent automationEvent)
		{
			// A null trigger or action is stored as an empty string.
			return AddEventDataRow(automationEvent.Enabled, automationEvent.Name,
				automationEvent.Trigger == null ? string.Empty : automationEvent.Trigger.ToString(),
				automationEvent.Action == null ? string.Empty : automationEvent.Action.ToString());
		}

		/// <summary>
		/// Without this override and NewRowFromBuilder, the casts to EventDataRow in
		/// AddEventDataRow and the indexer would fail.
		/// </summary>
		protected override Type GetRowType()
		{
			return typeof(EventDataRow);
		}

		protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
		{
			return new EventDataRow(builder);
		}

		/// <summary>
		/// The base runs first, so RowChanged handlers see the change before EventDataRowChanged
		/// subscribers do.
		/// </summary>
		protected override void OnRowChanged(DataRowChangeEventArgs e)
		{
			base.OnRowChanged(e);
			EventHandler<EventDataRowChangeEventArgs> handler = EventDataRowChanged;
			if (handler != null)
			{
				handler(this, new EventDataRowChangeEventArgs((EventDataRow)e.Row, e.Action));
			}
		}
	}

	[ComVisible(false)]
	public class EventDataRow : DataRow
	{
		protected internal EventDataRow(DataRowBuilder builder)
			: base(builder)
		{
		}

		public bool Enabled
		{
			// A DBNull cell reads as false instead of failing the cast.
			get { return IsNull(EventColumnsType.Enabled.ToString()) ? false : (bool)this[EventColumnsType.Enabled.ToString()]; }
			set { this[EventColumnsType.Enabled.ToString()] = value; }
		}

		public string Name
		{
			// The as cast turns a DBNull cell into null.
			get { return this[EventColumnsType.Name.ToString()] as string; }
			set { this[EventColumnsType.Name.ToString()] = value; }
		}

		public string Trigger
		{
			get { return this[EventColumnsType.Trigger.ToString()] as string; }
			set { this[EventColumnsType.Trigger.ToString()] = value; }
		}

		public string Action
		{
			get { return this[EventColumnsType.Action.ToString()] as string; }
			set { this[EventColumnsType.Action.ToString()] = value; }
		}

		/// <summary>The row's values keyed by column name.</summary>
		public Hashtable ToHashtable()
		{
			Hashtable hashtable = new Hashtable();
			foreach (DataColumn column in Table.Columns)
			{
				// DBNull cells are stored as null under the column's name.
				hashtable.Add(column.ColumnName, IsNull(column) ? null : this[column]);
			}
			return hashtable;
		}
	}

	[ComVisible(false)]
	public class EventDataRowChangeEventArgs : EventArgs
	{
		public EventDataRowChangeEventArgs(EventDataRow row, DataRowAction action)
		{
			Row = row;
			Action = action;
		}

		public EventDataRow Row { get; private set; }
		public DataRowAction Action { get; private set; }
	}
}
