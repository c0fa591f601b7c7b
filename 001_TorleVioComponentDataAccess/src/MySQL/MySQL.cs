using System;
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace TorleVio.Component.DataAccess.MySQL
{
    /// <summary>
    /// Runs stored procedures against MySQL. Each instance keeps its own connection, command,
    /// transaction and reader, so one instance serves one caller at a time.
    /// </summary>
    public class MySQL
    {
        #region " Atributos de la Clase "

        //Indica la cadena de conexión 
        private string sConnectionString = string.Empty;

        //Indica la varible de Transaccion.
        private MySqlTransaction oTransaction;

        //Indica la el objeto SqlConnection.		
        private MySqlConnection oConnection;

        //Indica la el objeto SqlCommand.
        private MySqlCommand oCommand;

        //Indica la el objeto SqlDataReader;
        private MySqlDataReader oDataReader;

        //Indica el objeto SqlParameter
        private MySqlParameter oPr;

        #endregion

        #region " Métodos Públicos "

        /// <summary>
        /// Método EexecuteReaderProcedure: 
        /// </summary>
        public MySqlDataReader ExecuteReaderProcedure(string pSPName)
        {
            // A null collection means the procedure is called with no parameters.
            return ExecuteReaderProcedure(pSPName, null);
        }

        /// <summary>
        /// Método EexecuteReaderProcedure: 
        /// </summary>
        public MySqlDataReader ExecuteReaderProcedure(string pSPName, MySQLParameterCollection pParameterCollection)
        {
            try
            {
                // Each call replaces the instance's connection with a newly opened one, so any reader
                // still open from an earlier call is left on its old connection.
                OpenConnection();

                oCommand = new MySqlCommand(pSPName, oConnection);
                oCommand.CommandType = CommandType.StoredProcedure;

                if (pParameterCollection != null)
                {
                    // Each wrapper is copied into a new MySqlParameter; the enum casts work only
                    // because each wrapper enum value equals its MySql.Data counterpart.
                    foreach (MySQLParameter pMyPr in pParameterCollection)
                    {
                        oPr = new MySqlParameter();
                        oPr.ParameterName = pMyPr.ParamName;
                        oPr.Value = pMyPr.ParamValue;
                        oPr.Direction = (ParameterDirection)pMyPr.EnumParameterDirection;
                        oPr.MySqlDbType = (MySqlDbType)pMyPr.EnumMySqlDbType;

                        //Agregamos el parámetro al SpCommand
                        oCommand.Parameters.Add(oPr);
                    }
                }

                // CloseConnection ties the connection's life to the reader: the caller must close
                // the returned reader or the connection stays open.
                oDataReader = oCommand.ExecuteReader(CommandBehavior.CloseConnection);

            }
            catch (MySqlException ex)
            {
                // Only MySqlException is wrapped, and its text passes through unchanged; other
                // exceptions propagate as they are. No reader owns the connection, so it is
                // closed here.
                CloseConnection();
                throw new MySQLException(ex.Message, ex);

            }
            finally
            {
                // The command is disposed here while the returned reader is still in use; the
                // reader keeps its own reference to the connection.
                if (oCommand != null)
                {
                    oCommand.Dispose();
                    oCommand = null;
                }
            }
            return oDataReader;
        }

        /// <summary>
        /// Metodo que Ejecuta el Command con transaccion o sin ella
        /// </summary> 
        public void ExecuteNonQueryStoreProcedure(string pSPName)
        {
            // The short overloads default to running inside a transaction that is committed after
            // the call.
            ExecuteNonQueryStoreProcedure(pSPName, null, true);
        }

        /// <summary>
        /// Metodo que Ejecuta el Command sin transaccion o con transaccion
        /// </summary> 
        public void ExecuteNonQueryStoreProcedure(string pSPName, MySQLParameterCollection pParameterCollection)
        {
            ExecuteNonQueryStoreProcedure(pSPName, pParameterCollection, true);
        }

        /// <summary>
        /// Metodo que Ejecuta el Command sin transaccion o con transaccion sin parametros
        /// </summary> 
        public void ExecuteNonQueryStoreProcedure(string pSPName, bool isNormalTransaction)
        {
            ExecuteNonQueryStoreProcedure(pSPName, null, isNormalTransaction);
        }

        /// <summary>
        /// Metodo que Ejecuta el Command sin transaccion o con transaccion con parametros
        /// </summary> 
        public void ExecuteNonQueryStoreProcedure(string pSPName, MySQLParameterCollection pParameterCollection, bool isNormalTransaction)
        {
            try
            {
                OpenConnection();
                // A transaction still held in the field is reused instead of starting a
                // second one, and is not committed when isNormalTransaction is false.
                if (oTransaction == null)
                {
                    if (isNormalTransaction)
                    {
                        BeginTransaction();
                    }
                }

                // Passing a null transaction is allowed and runs the command outside any
                // transaction.
                oCommand = new MySqlCommand(pSPName, oConnection, oTransaction);
                oCommand.CommandType = CommandType.StoredProcedure;

                if (pParameterCollection != null)
                {
                    foreach (MySQLParameter pMyPr in pParameterCollection)
                    {
                        oPr = new MySqlParameter();
                        oPr.ParameterName = pMyPr.ParamName;
                        oPr.Value = pMyPr.ParamValue;
                        oPr.Direction = (ParameterDirection)pMyPr.EnumParameterDirection;
                        oPr.MySqlDbType = (MySqlDbType)pMyPr.EnumMySqlDbType;

                        //Agregamos el parámetro al SpCommand
                        oCommand.Parameters.Add(oPr);
                    }
                }

                oCommand.ExecuteNonQuery();
                if (isNormalTransaction)
                {
                    // Committing clears the field, so the next call with
                    // isNormalTransaction set begins a new transaction.
                    CommitTransaction();
                }

                // Closing again in finally is harmless because CloseConnection acts only on an
                // open connection.
                CloseConnection();
            }
            catch (MySqlException ex)
            {

                // Rollback runs only for a transaction this call is allowed to end; a transaction
                // kept for later calls is left for its owner to resolve.
                if (oTransaction != null)
                {
                    if (isNormalTransaction)
                    {
                        RollbackTransaction();
                    }
                }
                throw new MySQLException(ex.Message, ex);
            }
            catch (Exception)
            {
                // Any other failure, such as a parameter value that cannot be converted, rolls
                // back as well, so the transaction does not outlive its connection.
                if (oTransaction != null)
                {
                    if (isNormalTransaction)
                    {
                        RollbackTransaction();
                    }
                }
                throw;
            }
            finally
            {
                // CloseConnection dereferences the connection and assumes OpenConnection
                // has already assigned it.
                CloseConnection();
                if (oCommand != null)
                {
                    oCommand.Dispose();
                    oCommand = null;
                }
            }

        }

        /// <summary>
        /// Metodo que Ejecuta el Command para consulta con transaccion o sin ella.
        /// sin parametros
        /// </summary> 
        public DataSet ExecuteQueryStoreProcedure(string pSPName)
        {
            // pConsulta false means the query may run inside a transaction, as it does for the
            // non-query path.
            return ExecuteQueryStoreProcedure(pSPName, null, true, false);
        }

        /// <summary>
        /// Metodo que Ejecuta el Command para consulta sin transaccion o con transaccion con parametros
        /// </summary> 
        public DataSet ExecuteQueryStoreProcedure(string pSPName, MySQLParameterCollection pParameterCollection)
        {
            return ExecuteQueryStoreProcedure(pSPName, pParameterCollection, true, false);
        }

        /// <summary>
        /// Metodo que Ejecuta el Command sin transaccion o con transaccion
        /// </summary> 
        public DataSet ExecuteQueryStoreProcedure(string pSPName, bool isNormalTransaction)
        {
            return ExecuteQueryStoreProcedure(pSPName, null, isNormalTransaction, false);
        }

        /// <summary>
        /// Metodo que Ejecuta el Command sin transaccion o con transaccion
        /// parametros
        /// </summary> 
        public DataSet ExecuteQueryStoreProcedure(string pSPName, MySQLParameterCollection pParameterCollection, bool isNormalTransaction, bool pConsulta)
        {
            try
            {
                OpenConnection();

                // With pConsulta true the command is built without a transaction, and the commit
                // and rollback branches never apply.
                if (!pConsulta)
                {
                    if (oTransaction == null)
                    {
                        if (isNormalTransaction)
                        {
                            BeginTransaction();
                        }
                    }

                    oCommand = new MySqlCommand(pSPName, oConnection, oTransaction);
                }
                else
                {
                    oCommand = new MySqlCommand(pSPName, oConnection);
                }

                oCommand.CommandType = CommandType.StoredProcedure;
                if (pParameterCollection != null)
                {
                    foreach (MySQLParameter pMyPr in pParameterCollection)
                    {
                        oPr = new MySqlParameter();
                        oPr.ParameterName = pMyPr.ParamName;
                        oPr.Value = pMyPr.ParamValue;
                        oPr.Direction = (ParameterDirection)pMyPr.EnumParameterDirection;
                        oPr.MySqlDbType = (MySqlDbType)pMyPr.EnumMySqlDbType;

                        //Agregamos el parámetro al SpCommand
                        oCommand.Parameters.Add(oPr);
                    }
                }

                MySqlDataAdapter adapter = new MySqlDataAdapter();
                DataSet ds = new DataSet();
                adapter.SelectCommand = oCommand;
                // Fill puts every result set the procedure returns into its own table in the
                // DataSet.
                adapter.Fill(ds);

                // This mirrors the begin condition, so a plain query never commits a transaction
                // it did not start.
                if (!pConsulta)
                {
                    if (isNormalTransaction)
                    {
                        CommitTransaction();
                    }
                }
                CloseConnection();

                return ds;

            }
            catch (MySqlException ex)
            {

                if (oTransaction != null)
                {
                    if (isNormalTransaction)
                    {
                        RollbackTransaction();
                    }
                }

                throw new MySQLException(ex.Message, ex);
            }
            catch (Exception)
            {
                if (oTransaction != null)
                {
                    if (isNormalTransaction)
                    {
                        RollbackTransaction();
                    }
                }
                throw;
            }
            finally
            {
                CloseConnection();
                if (oCommand != null)
                {
                    oCommand.Dispose();
                    oCommand = null;
                }
            }
        }

        /// <summary>
        /// Metodo que devuelve consulta de un store procedure sin transacción sin parámetros de entrada
        /// </summary> 
        public DataSet ExecuteQuerySP(string pSPName, MySQLParameterCollection pParameterCollection)
        {
            // Both ExecuteQuerySP overloads pass pConsulta true, so they never begin or commit a
            // transaction.
            return ExecuteQueryStoreProcedure(pSPName, pParameterCollection, true, true);
        }

        /// <summary>
        /// Metodo que devuelve consulta de un store procedure sin transacción sin parámetros de entrada
        /// </summary>
        public DataSet ExecuteQuerySP(string pSPName)
        {
            return ExecuteQueryStoreProcedure(pSPName, null, true, true);
        }

        /// <summary>
        /// Metodo que inicializa la conexion a la base de datos
        /// </summary> 
        public void OpenConnection()
        {
            // The connection string is read once in the constructor; an empty string makes Open
            // throw.
            oConnection = new MySqlConnection(sConnectionString);

            oConnection.Open();
        }

        /// <summary>
        /// Metodo que cierra la conexion a la base de datos
        /// </summary> 
        public void CloseConnection()
        {
            // The state check makes closing idempotent when it runs in both the try block and the
            // finally block.
            if (oConnection.State == ConnectionState.Open)
            {
                oConnection.Close();
            }
        }

        /// <summary>
        /// Metodo que comienza la transaccion
        /// </summary> 
        public void BeginTransaction()
        {
            oTransaction = oConnection.BeginTransaction();
        }

        /// <summary>
        /// Metodo que finaliza la transaccion
        /// </summary> 
        public void CommitTransaction()
        {
            // Throws if no transaction is active; callers check the flag or the field first.
            oTransaction.Commit();
            oTransaction.Dispose();
            oTransaction = null;
        }

        /// <summary>
        /// Metodo que aborta la transaccion
        /// </summary> 
        public void RollbackTransaction()
        {
            oTransaction.Rollback();
            oTransaction.Dispose();
            oTransaction = null;
        }

        #endregion

        #region "Constructor"
        /// <summary>
        /// Metodo constructor de la clase
        /// </summary> 
        public MySQL()
        {
            // Reads the "ConnectionString" entry; the instance starts with no connection or
            // transaction.
            sConnectionString = this.ConnectionString();

            oTransaction = null;
            oConnection = null;
            oCommand = null;
            oDataReader = null;
            oPr = null;
        }
        #endregion

        #region " Métodos Privados "

        /// <summary>
        /// Método que devuelve la cadena de conexión a la base de datos
        /// </summary>
        private string ConnectionString()
        {
            string lstrConexion = "";

            //Leemos en el archivo de configuración de la cadena de conexión para la seguridad de la base de datos
            ConnectionStringSettings cssConnectionString = ConfigurationManager.ConnectionStrings["ConnectionString"];

            // If the "ConnectionString" entry is missing the result is an empty string, and the
            // failure appears only at Open.
            if (cssConnectionString != null && cssConnectionString.ConnectionString != null)
            {
                lstrConexion = cssConnectionString.ConnectionString;
            }

            return lstrConexion;
        }

        #endregion

    }
}
