using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// In-memory table. Every row holds this table's Columns list for name lookups.
/// </summary>
public class DataTable : System.IDisposable

{
    public DataTable()
    {
        //Set the table up with empty values
        Columns = new List<string>();
        Rows = new List<DataRow>();
    }

    //Clear out this sheets data.
    public void Dispose()
    {
        // Rows hold this same Columns list, so clearing it also empties their name lookup.
        Columns.Clear();
        Rows.Clear();
    }

    //List of all the column names in this message
    public List<string> Columns { get; set; }
    //List of all the rows of data
    public List<DataRow> Rows { get; set; }

    //Allow access to the rows using a [] reference on the DataTable.  Example - table[34] returns the 35th row
    public DataRow this[int row]
    {
        get
        {
            return Rows[row];
        }
    }

    /// <summary>
    /// Add a row to this table
    /// </summary>
    /// <param name="values">the array of values for the row</param>
    public void AddRow(object[] values)
    {
        // Throws when the value count differs from the column count, for example 3 values for 4
        // columns.
        if (values.Length != Columns.Count)
            throw new System.IndexOutOfRangeException("The number of values in the row must match the number of column");

        // The row keeps a reference to Columns, not a copy, so later column changes show in it.
        DataRow r = new DataRow(Columns);

        for (int x = 0; x < values.Length; x++)
            r[x] = values[x];

        AddRow(r);
    }

    /// <summary>
    /// Add a row to this table
    /// </summary>
    /// <param name="row">The DataRow to add</param>
    public void AddRow(DataRow row)
    {
        // There is no length check here, so a row built elsewhere can hold any number of entries.
        Rows.Add(row);
    }
}

//Represents an individual row of data
//Inherits from a dictionary - the int col is the column number and the 
//mapping from a name to a column is handled in the table
public class DataRow : Dictionary<int, object>
{
    //the list of header values for the column
    private List<string> _Columns;

    //Constructor takes the a list of columns which we use to
    //lookup the names
    public DataRow( List<string> columns )
    {
        _Columns = columns;
    }
   
    //Replace the [] method for accessing entries in the row
    //so we can allow access using either the Column count
    //or by referring to a column name
    public object this[int column]
    {
        get
        {
            // A missing column number reads as null, the same as a stored null.
            return this.ContainsKey( column ) ? base[column] : null;
        }

        set
        {
            if( this.ContainsKey(column))
                base[column] = value;
            else
                this.Add(column,value);
        }
    }

    //Support the ability to get/set a value in a column by name instead of id - only for get/set since
    //we don't control or want to impose a given column order
    public object this[string column] 
    { 
        get
        {
            // An unknown name reads as null. With duplicate names, IndexOf picks the first match.
            return _Columns.Contains(column) ? this[_Columns.IndexOf(column)] : null;
        }

        set
        {
            // Unlike get, setting an unknown name throws.
            if (_Columns.Contains(column))
                this[_Columns.IndexOf(column)] = value;
            else
                throw new System.ApplicationException("Column name not found - " + column);
        }
    }
}
