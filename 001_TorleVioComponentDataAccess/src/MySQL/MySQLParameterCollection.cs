/*
 * Typed list of MySQLParameter objects built on CollectionBase. Each member casts to or forwards
 * to the inherited untyped List, so storage, order and index range checks come from the base
 * class.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace TorleVio.Component.DataAccess.MySQL
{
    public class MySQLParameterCollection : CollectionBase
    {
        public MySQLParameter this[int index]
        {
            get { return (MySQLParameter)List[index]; }
            set { List[index] = value; }
        }

        public int Add(MySQLParameter value)
        {
            // Appends at the end and returns the new item's zero-based index.
            return (List.Add(value));
        }

        public int IndexOf(MySQLParameter value)
        {
            // Gives -1 when the parameter is not in the list.
            return (List.IndexOf(value));
        }

        public void Insert(int index, MySQLParameter value)
        {
            List.Insert(index, value);
        }

        public void Remove(MySQLParameter value)
        {
            List.Remove(value);
        }
    }
}
