/*
 * Reads a user's module, profile and per-item permissions from SQL Server through stored
 * procedures and copies result rows into plain property objects. Permisos resolves a named
 * connection string once in its constructor. Each lookup method then opens its own connection,
 * fills a DataSet, copies row values into a new result object and closes everything in finally.
 * ObtenModulo and ObtenPerfil call the same procedure with the user name and read different tables
 * of its result. ObtenPermisoItem takes a Perfil, so its IdPerfil must already be set, for example
 * by ObtenPerfil. Database and conversion errors inside the lookups surface as ProviderException.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;

namespace TorleVio.Component.Security
{
    /// <summary>
    /// Keeps only the connection string; every method creates and disposes its own connection, so
    /// no open connection is held between calls.
    /// </summary>
    public class Permisos 
    {
        private string connectionString;

        /// <summary>
        /// Looks the name up in the application's connectionStrings configuration section. A
        /// missing entry, or one that is empty or only whitespace, throws ProviderException, so a
        /// constructed instance holds a non-blank string.
        /// </summary>
        public Permisos(string connectionStringName)
        {
            ConnectionStringSettings connectionStringSetting =
                ConfigurationManager.ConnectionStrings[connectionStringName];

            if (connectionStringSetting == null ||
                connectionStringSetting.ConnectionString.Trim() == "")
            {
                throw new System.Configuration.Provider.ProviderException
                    ("Connection string cannot be blank.");
            }

            this.connectionString = connectionStringSetting.ConnectionString;
        }

        /// <summary>
        /// Builds a PermisoModulo from the first result table of spObtenPerfilModulo. With no
        /// tables or no rows the object keeps its defaults (IdModulo 0, NombreModulo null); with
        /// several rows each one overwrites the previous, so the last row's values are returned.
        /// </summary>
        public PermisoModulo ObtenModulo(string userName)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("spObtenPerfilModulo", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@psUserName", SqlDbType.VarChar).Value = userName;

            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            PermisoModulo permisos = new PermisoModulo();

            try
            {
                // The connection is opened explicitly, so Fill leaves it open and the finally
                // block is what closes it.
                conn.Open();
                da.SelectCommand = cmd;
                da.Fill(ds);

                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // Convert.ToInt32 throws on a DBNull column value, and the catch below
                        // turns that into ProviderException.
                        permisos.IdModulo = Convert.ToInt32(dr["IdModulo"]);
                        permisos.NombreModulo = dr["NombreModulo"].ToString();
                    }
                }

                return permisos;
            }
            catch (Exception e)
            {
                // Rethrows carrying only the message text; the original exception is not attached
                // as an inner exception.
                throw new System.Configuration.Provider.ProviderException(e.Message);
            }
            finally
            {
                // Runs after the return value has been computed, so the returned object is
                // unaffected; Close is only called when the connection actually reached the Open
                // state.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                conn.Dispose();
                ds.Dispose();
            }
        }

        /// <summary>
        /// Calls the same procedure as ObtenModulo but reads the result table at index 1, which
        /// must carry the profile, user, laboratory, branch and theme columns. If that table has no
        /// rows, the Perfil keeps zeros and nulls; with several rows the last one wins.
        /// </summary>
        public Perfil ObtenPerfil(string userName)
        {

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("spObtenPerfilModulo", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@psUserName", SqlDbType.VarChar).Value = userName;

            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            Perfil perfil = new Perfil();

            try
            {
                conn.Open();
                da.SelectCommand = cmd;
                da.Fill(ds);

                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[1].Rows)
                    {
                        perfil.IdPerfil = Convert.ToInt32(dr["IdPerfil"]);
                        perfil.NombrePerfil = dr["NombrePerfil"].ToString();
                        // The IdLaboratorio column is stored in the property spelled IdLaboratrio.
                        perfil.IdLaboratrio = Convert.ToInt32(dr["IdLaboratorio"]);

                        perfil.UserName = dr["UserName"].ToString();
                        perfil.IdUsuario = Convert.ToInt32(dr["IdUsuario"]);
                        perfil.Estatus = Convert.ToInt32(dr["IdEstatus"]);
                        // The laboratory name comes from the column named Nombre.
                        perfil.NombreLaboratorio = dr["Nombre"].ToString();
                        perfil.IdSucursal = Convert.ToInt32(dr["IdSucursal"]);

                        perfil.Tema = dr["Tema"].ToString();

                    }
                }

                return perfil;
            }
            catch (Exception e)
            {
                throw new System.Configuration.Provider.ProviderException(e.Message);
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                conn.Dispose();
                ds.Dispose();
            }
        }

        /// <summary>
        /// Reads permission flags for one item under perfil.IdPerfil, the only member of perfil
        /// that is used. A null perfil fails at the parameter line, before the connection is opened
        /// and outside the try, so it is not wrapped in ProviderException.
        /// </summary>
        public PermisoItem ObtenPermisoItem(int idItem, Perfil perfil)
        {

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("spObtenPermisoItem", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@pnIdPerfil", SqlDbType.VarChar).Value = perfil.IdPerfil;
            cmd.Parameters.Add("@pnIdItem", SqlDbType.VarChar).Value = idItem;

            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            PermisoItem permisoItem = new PermisoItem();

            try
            {
                conn.Open();
                da.SelectCommand = cmd;
                da.Fill(ds);

                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        permisoItem.IdPerfil = Convert.ToInt32(dr["IdPerfil"]);
                        permisoItem.IdItem = Convert.ToInt32(dr["IdItem"]);
                        // Every flag column is converted to int; when no row comes back, all flags
                        // stay at 0.
                        permisoItem.PermisoAcceso = Convert.ToInt32(dr["PermisoAcceso"]);
                        permisoItem.PermisoAdicional1 = Convert.ToInt32(dr["PermisoAdicional1"]);
                        permisoItem.PermisoAdicional2 = Convert.ToInt32(dr["PermisoAdicional2"]);
                        permisoItem.PermisoAdicional3 = Convert.ToInt32(dr["PermisoAdicional3"]);
                        permisoItem.PermisoAdicional4 = Convert.ToInt32(dr["PermisoAdicional4"]);
                        permisoItem.PermisoAdicional5 = Convert.ToInt32(dr["PermisoAdicional5"]);
                        permisoItem.PermisoAdicional6 = Convert.ToInt32(dr["PermisoAdicional6"]);
                        permisoItem.PermisoAdicional7 = Convert.ToInt32(dr["PermisoAdicional7"]);
                        permisoItem.PermisoAdicional8 = Convert.ToInt32(dr["PermisoAdicional8"]);
                        permisoItem.PermisoAdicional9 = Convert.ToInt32(dr["PermisoAdicional9"]);
                        permisoItem.PermisoAdicional10 = Convert.ToInt32(dr["PermisoAdicional10"]);
                    }
                }

                return permisoItem;
            }
            catch (Exception e)
            {
                throw new System.Configuration.Provider.ProviderException(e.Message);
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                conn.Dispose();
                ds.Dispose();
            }
        }
    }

    /// <summary>
    /// Holds one profile-item permission row: an access flag plus ten additional integer flags, all
    /// 0 unless a row was read.
    /// </summary>
    public class PermisoItem
    {
        public int IdPerfil
        {
            get;
            set;
        }
        public int IdItem
        {
            get;
            set;
        }
        public int PermisoAcceso
        {
            get;
            set;
        }
        public int PermisoAdicional1
        {
            get;
            set;
        }
        public int PermisoAdicional2
        {
            get;
            set;
        }
        public int PermisoAdicional3
        {
            get;
            set;
        }
        public int PermisoAdicional4
        {
            get;
            set;
        }
        public int PermisoAdicional5
        {
            get;
            set;
        }
        public int PermisoAdicional6
        {
            get;
            set;
        }
        public int PermisoAdicional7
        {
            get;
            set;
        }
        public int PermisoAdicional8
        {
            get;
            set;
        }
        public int PermisoAdicional9
        {
            get;
            set;
        }
        public int PermisoAdicional10
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Module identifier and name as returned by ObtenModulo.
    /// </summary>
    public class PermisoModulo
    {
        public int IdModulo
        {
            get;
            set;
        }
        public string NombreModulo
        {
            get;
            set;
        }
    }

    /// <summary>
    /// User profile filled by ObtenPerfil; IdPerfil is the value that ObtenPermisoItem passes to
    /// the database.
    /// </summary>
    public class Perfil
    {
        public int IdPerfil
        {
            get;
            set;
        }
        public string NombrePerfil
        {
            get;
            set;
        }
        public string UserName
        {
            get;
            set;
        }
        public int IdUsuario
        {
            get;
            set;
        }
        public int Estatus
        {
            get;
            set;
        }
        public int IdLaboratrio
        {
            get;
            set;
        }
        public string NombreLaboratorio
        {
            get;
            set;
        }
        public int IdSucursal
        {
            get;
            set;
        }
        public string Tema
        {
            get;
            set;
        }
    }
}
