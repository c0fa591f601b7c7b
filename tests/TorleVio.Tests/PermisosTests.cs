/*
 * Seeds one user's module, profile, laboratory, user and item permission into the database through
 * MySqlConnection. It then checks that Permisos reads each of them back by user name or item id.
 */
using System.Configuration;
using System.Configuration.Provider;
using MySql.Data.MySqlClient;
using TorleVio.Component.Security;
using Xunit;

namespace TorleVio.Tests
{
    /// <summary>Permisos through the SQL Server stand-in, on rows put straight into MariaDB.</summary>
    public class PermisosTests
    {
        /// <summary>
        /// Runs once before the first test of this class, so every test sees the same seeded rows.
        /// The connection string comes from the ConnectionString entry of the configuration file.
        /// </summary>
        static PermisosTests()
        {
            using (var conexion = new MySqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                conexion.Open();
                foreach (string sql in new[] {
                    "INSERT INTO Modulo VALUES (@a, @b)",
                    "INSERT INTO Perfil VALUES (@c, @d, @a)",
                    "INSERT INTO Laboratorio VALUES (@e, @f)",
                    "INSERT INTO Usuario VALUES (@g, @h, @c, @e, @i, @j, @k)",
                    "INSERT INTO PermisoItem (IdPerfil, IdItem, PermisoAcceso, PermisoAdicional2, PermisoAdicional10) VALUES (@c, @l, 1, 1, 1)" })
                {
                    var comando = new MySqlCommand(sql, conexion);
                    // Every statement gets all twelve parameters, @a to @l, in this order. For
                    // example, Perfil gets (@c, @d, @a) = (30, "Supervisor", 7), Usuario gets
                    // (501, "jperez", 30, 4, 1, 12, "azul"), and PermisoItem gets profile 30 and
                    // item 900.
                    object[] valores = { 7, "Ventas", 30, "Supervisor", 4, "Laboratorio Norte", 501, "jperez", 1, 12, "azul", 900 };
                    for (int i = 0; i < valores.Length; i++) comando.Parameters.AddWithValue("@" + (char)('a' + i), valores[i]);
                    comando.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void ObtenModuloReturnsTheUsersModule()
        {
            // jperez has profile 30, whose row names module 7, "Ventas".
            PermisoModulo modulo = new Permisos("Seguridad").ObtenModulo("jperez");
            Assert.Equal(7, modulo.IdModulo);
            Assert.Equal("Ventas", modulo.NombreModulo);
        }

        [Fact]
        public void ObtenPerfilFillsEveryFieldFromItsColumn()
        {
            Perfil perfil = new Permisos("Seguridad").ObtenPerfil("jperez");
            Assert.Equal(30, perfil.IdPerfil);
            Assert.Equal("Supervisor", perfil.NombrePerfil);
            Assert.Equal(4, perfil.IdLaboratrio);
            Assert.Equal("jperez", perfil.UserName);
            Assert.Equal(501, perfil.IdUsuario);
            Assert.Equal(1, perfil.Estatus);
            Assert.Equal("Laboratorio Norte", perfil.NombreLaboratorio);
            Assert.Equal(12, perfil.IdSucursal);
            Assert.Equal("azul", perfil.Tema);
        }

        [Fact]
        public void ObtenPermisoItemReadsTheProfilesFlagsAndAMissingItemReadsZero()
        {
            var permisos = new Permisos("Seguridad");
            Perfil perfil = permisos.ObtenPerfil("jperez");
            PermisoItem item = permisos.ObtenPermisoItem(900, perfil);
            // The INSERT set only PermisoAcceso, PermisoAdicional2 and PermisoAdicional10 to 1, so
            // every other flag reads 0.
            Assert.Equal(new[] { 30, 900, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, 1 }, new[] { item.IdPerfil, item.IdItem, item.PermisoAcceso,
                item.PermisoAdicional1, item.PermisoAdicional2, item.PermisoAdicional3, item.PermisoAdicional4, item.PermisoAdicional5,
                item.PermisoAdicional6, item.PermisoAdicional7, item.PermisoAdicional8, item.PermisoAdicional9, item.PermisoAdicional10 });

            // Item 901 has no row, so every field, even IdPerfil, reads 0 rather than raising an
            // error.
            PermisoItem ninguno = permisos.ObtenPermisoItem(901, perfil);
            Assert.Equal(0, ninguno.PermisoAcceso + ninguno.PermisoAdicional1 + ninguno.PermisoAdicional10 + ninguno.IdPerfil);
        }

        [Fact]
        public void AMissingOrBlankConnectionStringThrowsProviderException()
        {
            // Both names must fail in the constructor: one has no connection string entry, and the
            // other has a blank one.
            Assert.Throws<ProviderException>(() => new Permisos("NoExiste"));
            Assert.Throws<ProviderException>(() => new Permisos("Vacia"));
        }
    }
}
