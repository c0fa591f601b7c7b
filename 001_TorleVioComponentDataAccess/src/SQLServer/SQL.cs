using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace TorleVio.Component.DataAccess.SQLServer
{
    /// <summary>
    /// Descripcion breve de SQL.
    /// </summary>
    public class SQL
    {
        #region " Atributos de la Clase "

        //Indica la cadena de conexión 
        private string sConnectionString = string.Empty;

        //Indica la varible de Transaccion.
        private SqlTransaction oTransaction;

        //Indica la el objeto SqlConnection.		
        private SqlConnection oConnection;

        //Indica la el objeto SqlCommand.
        private SqlCommand oCommand;

        //Indica la el objeto SqlDataReader;
        private SqlDataReader oDataReader;

        //Indica el objeto SqlParameter
        private SqlParameter oPr;

        #endregion

        #region " Métodos Públicos "

        /// <summary>
        /// Método EexecuteReaderProcedure: 
        /// </summary>
        public SqlDataReader ExecuteReaderProcedure(string pSPName)
        {
            return ExecuteReaderProcedure(pSPName, null);
        }

        /// <summary>
        /// Método EexecuteReaderProcedure: 
        /// </summary>
        public SqlDataReader ExecuteReaderProcedure(string pSPName, SQLParameterCollection pParameterCollection)
        {
            string sErrorMessage = string.Empty;

            try
            {
                OpenConnection();

                oCommand = new SqlCommand(pSPName, oConnection);
                oCommand.CommandType = CommandType.StoredProcedure;
                if (pParameterCollection != null)
                {
                    foreach (SQLParameter pMyPr in pParameterCollection)
                    {
                        oPr = new SqlParameter();
                        oPr.ParameterName = pMyPr.ParamName;
                        oPr.Value = pMyPr.ParamValue;
                        oPr.Direction = (ParameterDirection)pMyPr.EnumParameterDirection;
                        oPr.SqlDbType = (SqlDbType)pMyPr.EnumSqlDbType;

                        //Agregamos el parámetro al SpCommand
                        oCommand.Parameters.Add(oPr);
                    }
                }

                // Closing the returned reader also closes its connection; the caller owns the
                // reader and must close it.
                oDataReader = oCommand.ExecuteReader(CommandBehavior.CloseConnection);

            }
            catch (SqlException exp)
            {
                // SQL Server uses numbers from 50000 upward for errors raised by user code, so a
                // procedure's own messages reach the caller and system errors become a generic
                // text.
                if (exp.Number >= 50000)
                {
                    sErrorMessage = exp.Message;
                }
                else
                {
                    sErrorMessage = "Error en acceso a datos";
                }
                // No reader owns the connection, so it is closed here.
                CloseConnection();
                throw new SQLException(sErrorMessage, exp);
            }


            catch (Exception exp)
            {
                // Any non-SQL failure, such as a configuration or connection setup error, is
                // reported with a fixed message but still logged in full.
                sErrorMessage = "Error en la aplicación";
                // The connection is null only when building it failed.
                if (oConnection != null)
                {
                    CloseConnection();
                }
                throw new SQLException(sErrorMessage, exp);

            }
            finally
            {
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
            ExecuteNonQueryStoreProcedure(pSPName, null, true);
        }

        /// <summary>
        /// Metodo que Ejecuta el Command sin transaccion o con transaccion
        /// </summary> 
        public void ExecuteNonQueryStoreProcedure(string pSPName, SQLParameterCollection pParameterCollection)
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
        public void ExecuteNonQueryStoreProcedure(string pSPName, SQLParameterCollection pParameterCollection, bool isNormalTransaction)
        {
            string sErrorMessage = string.Empty;

            try
            {
                OpenConnection();
                // An existing transaction of this instance is reused and, when isNormalTransaction
                // is false, left open for a later call to commit.
                if (oTransaction == null)
                {
                    if (isNormalTransaction)
                    {
                        BeginTransaction();
                    }
                }

                // A null transaction is accepted here and the command then runs outside any
                // transaction.
                oCommand = new SqlCommand(pSPName, oConnection, oTransaction);
                oCommand.CommandType = CommandType.StoredProcedure;
                if (pParameterCollection != null)
                {
                    foreach (SQLParameter pMyPr in pParameterCollection)
                    {
                        oPr = new SqlParameter();
                        oPr.ParameterName = pMyPr.ParamName;
                        oPr.Value = pMyPr.ParamValue;
                        oPr.Direction = (ParameterDirection)pMyPr.EnumParameterDirection;
                        oPr.SqlDbType = (SqlDbType)pMyPr.EnumSqlDbType;

                        //Agregamos el parámetro al SpCommand
                        oCommand.Parameters.Add(oPr);
                    }
                }

                oCommand.ExecuteNonQuery();
                if (isNormalTransaction)
                {
                    CommitTransaction();
                }

                CloseConnection();
            }
            catch (SqlException exp)
            {

                // Rollback runs before the exception is wrapped so that a pending transaction does
                // not stay open after a failure.
                if (oTransaction != null)
                {
                    if (isNormalTransaction)
                    {
                        RollbackTransaction();
                    }
                }

                if (exp.Number >= 50000)
                {
                    sErrorMessage = exp.Message;
                }
                else
                {
                    sErrorMessage = "Error en acceso a datos";
                }

                throw new SQLException(sErrorMessage, exp);
            }

            catch (Exception exp)
            {
                // A failure outside SQL, such as a value that cannot be converted, rolls back too.
                if (oTransaction != null)
                {
                    if (isNormalTransaction)
                    {
                        RollbackTransaction();
                    }
                }
                sErrorMessage = "Error en la aplicación";
                throw new SQLException(sErrorMessage, exp);

            }
            finally
            {
                // Second close; the state check in CloseConnection makes it harmless after the
                // close inside the try block.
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
            return ExecuteQueryStoreProcedure(pSPName, null, true, false);
        }

        /// <summary>
        /// Metodo que Ejecuta el Command para consulta sin transaccion o con transaccion con parametros
        /// </summary> 
        public DataSet ExecuteQueryStoreProcedure(string pSPName, SQLParameterCollection pParameterCollection)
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
        public DataSet ExecuteQueryStoreProcedure(string pSPName, SQLParameterCollection pParameterCollection, bool isNormalTransaction, bool pConsulta)
        {
            string sErrorMessage = string.Empty;
            try
            {
                OpenConnection();

                // When pConsulta is true the query never joins, begins or commits a transaction.
                if (!pConsulta)
                {
                    if (oTransaction == null)
                    {
                        if (isNormalTransaction)
                        {
                            BeginTransaction();
                        }
                    }

                    oCommand = new SqlCommand(pSPName, oConnection, oTransaction);
                }
                else
                {
                    oCommand = new SqlCommand(pSPName, oConnection);
                }

                oCommand.CommandType = CommandType.StoredProcedure;
                if (pParameterCollection != null)
                {
                    foreach (SQLParameter pMyPr in pParameterCollection)
                    {
                        oPr = new SqlParameter();
                        oPr.ParameterName = pMyPr.ParamName;
                        oPr.Value = pMyPr.ParamValue;
                        oPr.Direction = (ParameterDirection)pMyPr.EnumParameterDirection;
                        oPr.SqlDbType = (SqlDbType)pMyPr.EnumSqlDbType;


                        //Agregamos el parámetro al SpCommand
                        oCommand.Parameters.Add(oPr);
                    }
                }

                SqlDataAdapter adapter = new SqlDataAdapter();
                DataSet ds = new DataSet();
                adapter.SelectCommand = oCommand;
                // Each result set the procedure returns becomes its own table in the DataSet.
                adapter.Fill(ds);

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
            catch (SqlException exp)
            {

                if (oTransaction != null)
                {
                    if (isNormalTransaction)
                    {
                        RollbackTransaction();
                    }
                }

                if (exp.Number >= 50000)
                {
                    sErrorMessage = exp.Message;
                }
                else
                {
                    sErrorMessage = "Error en acceso a datos";
                }


                throw new SQLException(sErrorMessage, exp);
            }
            catch (Exception exp)
            {
                // This also catches exceptions raised by Commit or by CloseConnection inside the
                // try block. A transaction begun here is rolled back, as for a SQL error.
                if (oTransaction != null)
                {
                    if (isNormalTransaction)
                    {
                        RollbackTransaction();
                    }
                }
                sErrorMessage = "Error en la aplicación";
                throw new SQLException(sErrorMessage, exp);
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
        public DataSet ExecuteQuerySP(string pSPName, SQLParameterCollection pParameterCollection)
        {
            // Despite the name, the parameter collection is passed through as given; only the
            // transaction handling differs from ExecuteQueryStoreProcedure.
            return ExecuteQueryStoreProcedure(pSPName, pParameterCollection, true,true);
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
            // A new connection replaces the instance's connection on every call; a reader from an
            // earlier call keeps its own connection.
            oConnection = new SqlConnection(sConnectionString);

            oConnection.Open();
        }

        /// <summary>
        /// Metodo que cierra la conexion a la base de datos
        /// </summary> 
        public void CloseConnection()
        {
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
            // The transaction belongs to the connection open at this moment; a later
            // OpenConnection replaces that connection.
            oTransaction = oConnection.BeginTransaction();
        }

        /// <summary>
        /// Metodo que finaliza la transaccion
        /// </summary> 
        public void CommitTransaction()
        {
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
        public SQL()
        {
            // Reads the connection string named "BD"; the instance starts with no connection.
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
            ConnectionStringSettings cssConnectionString = ConfigurationManager.ConnectionStrings["BD"];
            
            // A missing entry results in an empty string, and the error surfaces when the
            // connection is opened.
            if (cssConnectionString != null && cssConnectionString.ConnectionString != null)
            {
                lstrConexion = cssConnectionString.ConnectionString;
            }

            return lstrConexion;
        }

        #endregion
    }
}
