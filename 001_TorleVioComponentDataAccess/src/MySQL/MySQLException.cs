/*
 * Exception type for the MySQL data access code. Each constructor only passes its arguments to the
 * matching Exception constructor, adding no state of its own.
 */
using System;
using System.Runtime.Serialization;

namespace TorleVio.Component.DataAccess.MySQL
{
    public class MySQLException : Exception, ISerializable
    {
        public MySQLException()
        {
        }
        public MySQLException(string message)
            : base(message)
        {
        }
        public MySQLException(string message, Exception inner)
            : base(message, inner)
        {
        }
        /// <summary>
        /// Rebuilds an instance from serialized data, restoring only the base Exception state.
        /// </summary>
        protected MySQLException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }
}
