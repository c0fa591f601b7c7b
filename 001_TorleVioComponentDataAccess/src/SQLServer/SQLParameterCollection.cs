/*
 * Typed list of SQLParameter objects for the SQL Server access code, built on CollectionBase. Each
 * member forwards to the inherited untyped List, which supplies storage, order and index range
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace TorleVio.Component.DataAccess.SQLServer
{
    public class SQLParameterCollection : CollectionBase
    {
        public SQLParameter this[int index]
        {
            get { return (SQLParameter)List[index]; }
            set { List[index] = value; }
        }

        public int Add(SQLParameter value)
        {
            // Appends at the end and returns the new item's zero-based index.
            return (List.Add(value));
        }

        public int IndexOf(SQLParameter value)
        {
            // Gives -1 when the parameter is not in the list.
            return (List.IndexOf(value));
        }

        public void Insert(int index, SQLParameter value)
        {
            List.Insert(index, value);
        }

        public void Remove(SQLParameter value)
        {
            List.Remove(value);
        }
    }
}
