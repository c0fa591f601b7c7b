using System;
using System.Runtime.Serialization;

using TorleVio.Component.Log;


namespace TorleVio.Component.DataAccess.SQLServer
{
    /// <summary>
    /// Metodo que devuelve los errores que se encontraron en el acceso a datos
    /// </summary>
    public class SQLException : Exception, ISerializable
    {
        /// <summary>
        /// Error sin mensaje
        /// </summary>
        public SQLException()
        {
        }
        /// <summary>
        /// Error con mensaje
        /// </summary>
        /// <param name="message"></param>
        public SQLException(string message) : base("Error en acceso a datos")
        {
            // Every constructed exception writes to the log, so it should be built once per
            // failure. The log keeps the message; the exception shows the generic text.
            Log.Log.WriteLog(message, "DataAccess");
        }
        /// <summary>
        /// Mensaje
        /// </summary>
        /// <param name="message"></param>
        /// <param name="inner"></param>
        public SQLException(string message, Exception inner): base(message, inner)
        {
            // The inner exception is logged rather than the message, which keeps the provider's
            // original error in the log even when the message shown is generic.
            Log.Log.WriteLog(inner, "DataAccess");
        }


        /// <summary>
        /// The deserialization constructor restores the message and inner exception.
        /// </summary>
        protected SQLException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
