using System;
using System.Collections.Generic;

// Data Table that is analogous to .NET's DataTable class
public class DataTable
{
	public DataTable()
	{
		Columns = new List<string>();
		Rows = new List<DataRow>();
	}

	public List<string> Columns { get; set; }
	public List<DataRow> Rows { get; set; }

	// DataRow accessor
	public DataRow this[int row]
	{
		// Throws for an out-of-range row index.
		get { return Rows[row]; }
	}

	// The size of values array must match the size of the column within the table
	public void AddRow(object[] values)
	{
		if (values.Length != Columns.Count)
		{
			throw new IndexOutOfRangeException("The number of values in the row must match the number of column");
		}

		var dr = new DataRow();
		for (int i = 0; i < values.Length; i++)
		{
			dr[Columns[i]] = values[i];
		}

		Rows.Add(dr);
	}
}
