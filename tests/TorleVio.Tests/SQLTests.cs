using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using TorleVio.Component.DataAccess.SQLServer;
using Xunit;
using P = TorleVio.Component.DataAccess.SQLServer.SQLParameter;

namespace TorleVio.Tests
{
    /// <summary>The SQL class through the SQL Server stand-in, which hands on to MariaDB.</summary>
    public class SQLTests
    {
        static SQLParameterCollection Parametros(params P[] parametros)
        {
            var coleccion = new SQLParameterCollection();
            foreach (P p in parametros) coleccion.Add(p);
            return coleccion;
        }

        static P Nombre(string nombre)
        {
            return new P("@pNombre", nombre, P.vEnumSqlDbType.VarChar, P.vEnumParameterDirection.vInput);
        }

        static int Cuantos(string nombre)
        {
            return new SQL().ExecuteQuerySP("spBuscaPrueba", Parametros(Nombre(nombre))).Tables[0].Rows.Count;
        }

        [Fact]
        public void ExecuteReaderProcedureReturnsRowsWithAndWithoutParameters()
        {
            // The decimal 99.95 must come back from the reader unchanged, and the name search must
            // return exactly one row.
            new SQL().ExecuteNonQueryStoreProcedure("spAltaPrueba", Parametros(Nombre("lector sql"),
                new P("@pMonto", 99.95m, P.vEnumSqlDbType.Decimal, P.vEnumParameterDirection.vInput)));

            using (SqlDataReader reader = new SQL().ExecuteReaderProcedure("spListaPrueba"))
            {
                bool found = false;
                while (reader.Read()) found |= (string)reader["nombre"] == "lector sql";
                Assert.True(found);
            }
            using (SqlDataReader reader = new SQL().ExecuteReaderProcedure("spBuscaPrueba", Parametros(Nombre("lector sql"))))
            {
                Assert.True(reader.Read());
                Assert.Equal(99.95m, reader["monto"]);
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void ExecuteNonQueryCommitsAndAFailingProcedureRollsBack()
        {
            new SQL().ExecuteNonQueryStoreProcedure("spAltaPrueba", Parametros(Nombre("confirmado sql"),
                new P("@pMonto", null, P.vEnumSqlDbType.Decimal, P.vEnumParameterDirection.vInput)));
            Assert.Equal(1, Cuantos("confirmado sql"));

            // A count of 0 afterwards shows the failed call left no row for its name.
            Assert.Throws<SQLException>(() => new SQL().ExecuteNonQueryStoreProcedure("spAltaFalla", Parametros(Nombre("revertido sql"))));
            Assert.Equal(0, Cuantos("revertido sql"));
        }

        [Fact]
        public void QueriesReturnOneTablePerResultSet()
        {
            // Each variant, including ExecuteQueryStoreProcedure with true, must give one
            // DataTable per result set. In the first table, column uno of the first row holds 1.
            foreach (DataSet ds in new[] { new SQL().ExecuteQueryStoreProcedure("spDosConjuntos"), new SQL().ExecuteQuerySP("spDosConjuntos"),
                new SQL().ExecuteQueryStoreProcedure("spDosConjuntos", true) })
            {
                Assert.Equal(2, ds.Tables.Count);
                Assert.Equal(1, ds.Tables[0].Rows[0]["uno"]);
                Assert.Equal("b", ds.Tables[1].Rows[1]["letra"]);
            }
        }

        [Fact]
        public void SQLExceptionKeepsAProcedureErrorAndHidesOtherSqlErrorsAndLogsBoth()
        {
            // The log is deleted so the final reads find only this test's entries. The procedure's
            // own error (number 50001 here) keeps its server text as the SQLException message. The
            // missing-procedure error reaches the caller only as the fixed "Error en acceso a
            // datos". Both server messages still go to the log.
            File.Delete(LogTests.LogPath);
            var propio = Assert.Throws<SQLException>(() => new SQL().ExecuteQuerySP("spAltaFalla", Parametros(Nombre("propio"))));
            Assert.Equal(50001, ((SqlException)propio.InnerException).Number);
            Assert.Equal(propio.InnerException.Message, propio.Message);
            Assert.StartsWith("Falla de prueba", propio.Message);

            var otro = Assert.Throws<SQLException>(() => new SQL().ExecuteReaderProcedure("spNoExiste"));
            Assert.Equal("Error en acceso a datos", otro.Message);

            string log = File.ReadAllText(LogTests.LogPath);
            Assert.Contains("Falla de prueba", log);
            Assert.Contains("spNoExiste does not exist", log);
        }

        [Fact]
        public void AFailureOutsideSqlReadsErrorEnLaAplicacionAndRollsBackSoTheNextCallRuns()
        {
            var sql = new SQL();
            // A text value for a decimal parameter is not an SQL error, and the class reports it
            // as "Error en la aplicación". The same instance must then commit the next call, both
            // after ExecuteNonQueryStoreProcedure and after ExecuteQueryStoreProcedure fail this
            // way.
            var error = Assert.Throws<SQLException>(() => sql.ExecuteNonQueryStoreProcedure("spAltaPrueba", Parametros(Nombre("x"),
                new P("@pMonto", "no es número", P.vEnumSqlDbType.Decimal, P.vEnumParameterDirection.vInput))));
            Assert.Equal("Error en la aplicación", error.Message);
            sql.ExecuteNonQueryStoreProcedure("spAltaPrueba", Parametros(Nombre("tras fallo sql"),
                new P("@pMonto", 1m, P.vEnumSqlDbType.Decimal, P.vEnumParameterDirection.vInput)));

            Assert.Throws<SQLException>(() => sql.ExecuteQueryStoreProcedure("spAltaPrueba", Parametros(Nombre("y"),
                new P("@pMonto", "no es número", P.vEnumSqlDbType.Decimal, P.vEnumParameterDirection.vInput))));
            Assert.Equal(1, sql.ExecuteQueryStoreProcedure("spBuscaPrueba", Parametros(Nombre("tras fallo sql"))).Tables[0].Rows.Count);
        }

        [Fact]
        public void AFailingReaderCallReturnsItsConnection()
        {
            // Emptying the pools first means any connection a failing call kept open shows up
            // below. Three kept connections would leave three, while returned ones are reused and
            // leave at most one.
            SqlConnection.ClearAllPools();
            for (int i = 0; i < 3; i++)
            {
                Assert.Throws<SQLException>(() => new SQL().ExecuteReaderProcedure("spBuscaPrueba", Parametros(
                    new P("@pNombre", "no es número", P.vEnumSqlDbType.Decimal, P.vEnumParameterDirection.vInput))));
            }
            Assert.True(ConexionesAbiertas() <= 1);
        }

        [Fact]
        public void InstancesOnSeveralThreadsKeepTheirOwnConnections()
        {
            // Forty calls on parallel threads, each on a new instance, must each get both result
            // sets.
            Parallel.For(0, 40, i => Assert.Equal(2, new SQL().ExecuteQueryStoreProcedure("spDosConjuntos").Tables.Count));
        }

        /// <summary>This process's open connections to the SQL Server stand-in (port 14330, as in App.config).</summary>
        static int ConexionesAbiertas()
        {
            return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .Count(c => c.RemoteEndPoint.Port == 14330 && c.State == TcpState.Established);
        }
    }
}
