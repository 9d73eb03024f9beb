using System.Collections.Generic;

// Data row that is analogous to .NET's DataRow class
public class DataRow : Dictionary<string, object>
{
	// Column Accessor
	public object this[string column]
	{
		// A missing column reads as null instead of throwing. Setting a value adds the column or
		// overwrites it.
		get
		{
			if (ContainsKey(column))
			{
				return (base[column]);
			}

			return null;
		}

		set
		{
			if (ContainsKey(column))
			{
				base[column] = value;
			}
			else
			{
				Add(column, value);
			}
		}
	}
}
