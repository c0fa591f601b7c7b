/*
 * Runs the MySQL data-access class against stored procedures in the shared test database.
 * Parametros packs parameters into a MySQLParameterCollection, and Nombre builds the pNombre input
 * most calls use. Rows are written with spAltaPrueba and counted by name with spBuscaPrueba. Each
 * test uses a name that no other test here or in SQLTests uses, so those counts see only its own
 * rows.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using TorleVio.Component.DataAccess.MySQL;
using Xunit;
using P = TorleVio.Component.DataAccess.MySQL.MySQLParameter;

namespace TorleVio.Tests
{
    public class MySQLTests
    {
        static MySQLParameterCollection Parametros(params P[] parametros)
        {
            var coleccion = new MySQLParameterCollection();
            foreach (P p in parametros) coleccion.Add(p);
            return coleccion;
        }

        static P Nombre(string nombre)
        {
            return new P("pNombre", nombre, P.vEnumMySqlDbType.vVarChar, P.vEnumParameterDirection.vInput);
        }

        [Fact]
        public void ExecuteReaderProcedureReturnsRowsWithAndWithoutParameters()
        {
            // Reading spListaPrueba scans every row for the one just added. spBuscaPrueba must
            // then return exactly that row, with the decimal 7.5 read back unchanged.
            new MySQL().ExecuteNonQueryStoreProcedure("spAltaPrueba", Parametros(Nombre("lector"),
                new P("pMonto", 7.5m, P.vEnumMySqlDbType.vDecimal, P.vEnumParameterDirection.vInput)));

            using (IDataReader reader = new MySQL().ExecuteReaderProcedure("spListaPrueba"))
            {
                bool found = false;
                while (reader.Read()) found |= (string)reader["nombre"] == "lector";
                Assert.True(found);
            }
            using (IDataReader reader = new MySQL().ExecuteReaderProcedure("spBuscaPrueba", Parametros(Nombre("lector"))))
            {
                Assert.True(reader.Read());
                Assert.Equal(7.5m, reader["monto"]);
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void ExecuteNonQueryCommitsAndAFailingProcedureRollsBackWithTheServerMessage()
        {
            var sql = new MySQL();
            // Passing null for pMonto still inserts the row that the count below finds.
            sql.ExecuteNonQueryStoreProcedure("spAltaPrueba", Parametros(Nombre("confirmado"),
                new P("pMonto", null, P.vEnumMySqlDbType.vDecimal, P.vEnumParameterDirection.vInput)));
            Assert.Equal(1, sql.ExecuteQuerySP("spBuscaPrueba", Parametros(Nombre("confirmado"))).Tables[0].Rows.Count);

            // The server's message reaches MySQLException.Message unchanged. The count of 0
            // afterwards shows the default transaction left no row behind.
            var error = Assert.Throws<MySQLException>(() => sql.ExecuteNonQueryStoreProcedure("spAltaFalla", Parametros(Nombre("revertido"))));
            Assert.Equal("Falla de prueba", error.Message);
            Assert.Equal(0, sql.ExecuteQuerySP("spBuscaPrueba", Parametros(Nombre("revertido"))).Tables[0].Rows.Count);
        }

        [Fact]
        public void ExecuteNonQueryWithoutTransactionKeepsWhatRanBeforeTheFailure()
        {
            var sql = new MySQL();
            // The third argument, false, runs without a transaction. So the row spAltaFalla added
            // before failing stays, and the count is 1.
            Assert.Throws<MySQLException>(() => sql.ExecuteNonQueryStoreProcedure("spAltaFalla", Parametros(Nombre("sin transaccion")), false));
            Assert.Equal(1, sql.ExecuteQuerySP("spBuscaPrueba", Parametros(Nombre("sin transaccion"))).Tables[0].Rows.Count);
        }

        [Fact]
        public void AFailureOutsideMySqlRollsBackSoTheNextCallRuns()
        {
            var sql = new MySQL();
            // A text value for a decimal parameter fails outside MySQL itself, so any exception
            // type passes. The same instance must then run and commit the next call.
            Assert.ThrowsAny<Exception>(() => sql.ExecuteNonQueryStoreProcedure("spAltaPrueba", Parametros(Nombre("mal monto"),
                new P("pMonto", "no es número", P.vEnumMySqlDbType.vDecimal, P.vEnumParameterDirection.vInput))));
            sql.ExecuteNonQueryStoreProcedure("spAltaPrueba", Parametros(Nombre("despues del fallo"),
                new P("pMonto", 1m, P.vEnumMySqlDbType.vDecimal, P.vEnumParameterDirection.vInput)));
            Assert.Equal(1, sql.ExecuteQuerySP("spBuscaPrueba", Parametros(Nombre("despues del fallo"))).Tables[0].Rows.Count);
        }

        [Fact]
        public void InstancesOnSeveralThreadsKeepTheirOwnConnections()
        {
            // Forty calls from parallel threads, each on a new instance, must each get both result
            // sets.
            Parallel.For(0, 40, i => Assert.Equal(2, new MySQL().ExecuteQueryStoreProcedure("spDosConjuntos").Tables.Count));
        }

        [Fact]
        public void QueriesReturnOneTablePerResultSet()
        {
            // Both query methods must map each result set to its own DataTable. The first table
            // has one row, and the second has at least two, whose second row has letra "b".
            DataSet conTransaccion = new MySQL().ExecuteQueryStoreProcedure("spDosConjuntos");
            DataSet consulta = new MySQL().ExecuteQuerySP("spDosConjuntos");
            foreach (DataSet ds in new[] { conTransaccion, consulta })
            {
                Assert.Equal(2, ds.Tables.Count);
                Assert.Equal(1, ds.Tables[0].Rows.Count);
                Assert.Equal("b", ds.Tables[1].Rows[1]["letra"]);
            }
        }

        [Fact]
        public void ParameterTypesAndDirectionsReachTheServer()
        {
            // 29 February and the time to the second must survive the round trip, as must the
            // decimal's two places. The output parameter pTotal only has to be accepted.
            var fecha = new DateTime(2024, 2, 29, 13, 45, 10);
            DataSet ds = new MySQL().ExecuteQueryStoreProcedure("spEco", Parametros(
                new P("pFecha", fecha, P.vEnumMySqlDbType.vDateTime, P.vEnumParameterDirection.vInput),
                new P("pMonto", 1234.56m, P.vEnumMySqlDbType.vDecimal, P.vEnumParameterDirection.vInput),
                new P("pTotal", null, P.vEnumMySqlDbType.vInt32, P.vEnumParameterDirection.vOutput)));
            DataRow row = ds.Tables[0].Rows[0];
            Assert.Equal(fecha, row["fecha"]);
            Assert.Equal(1234.56m, row["monto"]);
        }
    }
}
