/*
 * Runs a sample form for the TorleVio controls and data access. The first request fills both lists
 * and binds the grid through Enlazar. Every later change reuses Enlazar to query spListaRegistros
 * again. btnGuardar_Click sends the form fields as typed parameters to spGuardaRegistro, and
 * btnPermisos_Click shows the module, the profile and item 1 that Permisos returns for the typed
 * user.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using TorleVio.Component.DataAccess.MySQL;
using TorleVio.Component.DataAccess.SQLServer;
using TorleVio.Component.Security;

namespace Ejemplo
{
    public partial class Default : System.Web.UI.Page
    {
        protected void Page_Init(object sender, EventArgs e)
        {
            // Puts the user box's required-field validator in the "permisos" group, so it is
            // checked only by postbacks that validate that group.
            txtUsuario.ControlRequiereFieldValidator.ValidationGroup = "permisos";
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Lists and grid are filled only on the first request; postbacks depend on the
            // controls keeping what was added here.
            if (!IsPostBack)
            {
                cmbTipo.AddItem("Cliente", "C");
                cmbTipo.AddItem("Proveedor", "P");
                ddlColor.AddItem("Azul", "Azul");
                ddlColor.AddItem("Rojo", "Rojo");
                ddlColor.AddItem("Verde", "Verde");
                Enlazar();
            }
        }

        protected void btnPermisos_Click(object sender, EventArgs e)
        {
            // Stops when a validator run for this postback failed, such as an empty user box.
            if (!IsValid) return;
            var permisos = new Permisos("Seguridad");
            PermisoModulo modulo = permisos.ObtenModulo(txtUsuario.Text);
            Perfil perfil = permisos.ObtenPerfil(txtUsuario.Text);
            PermisoItem item = permisos.ObtenPermisoItem(1, perfil);
            // Encoded because Label renders Text as markup and these values come from the
            // permission store.
            lblPermisos.Text = HttpUtility.HtmlEncode(string.Format(
                "Módulo: {0} ({1}). Perfil: {2} ({3}), {4}, tema {5}. Item 1: acceso {6}, adicional 1: {7}.",
                modulo.NombreModulo, modulo.IdModulo, perfil.NombrePerfil, perfil.IdPerfil, perfil.NombreLaboratorio,
                perfil.Tema, item.PermisoAcceso, item.PermisoAdicional1));
        }

        protected void btnGuardar_Click(object sender, EventArgs e)
        {
            var parametros = new SQLParameterCollection();
            parametros.Add(new SQLParameter("@pNombre", txtNombre.Text, SQLParameter.vEnumSqlDbType.VarChar, SQLParameter.vEnumParameterDirection.vInput));
            parametros.Add(new SQLParameter("@pCantidad", numCantidad.Value, SQLParameter.vEnumSqlDbType.Decimal, SQLParameter.vEnumParameterDirection.vInput));
            parametros.Add(new SQLParameter("@pActivo", chkActivo.Checked, SQLParameter.vEnumSqlDbType.Bit, SQLParameter.vEnumParameterDirection.vInput));
            parametros.Add(new SQLParameter("@pTipo", cmbTipo.SelectedValue, SQLParameter.vEnumSqlDbType.VarChar, SQLParameter.vEnumParameterDirection.vInput));
            parametros.Add(new SQLParameter("@pColor", ddlColor.SelectedValue, SQLParameter.vEnumSqlDbType.VarChar, SQLParameter.vEnumParameterDirection.vInput));
            try
            {
                new SQL().ExecuteNonQueryStoreProcedure("spGuardaRegistro", parametros);
                lblMensaje.Text = "Registro guardado.";
                // Rebinds so the saved row shows; on a SQLException this is skipped and the grid
                // stays as it was.
                Enlazar();
            }
            catch (SQLException ex)
            {
                lblMensaje.Text = HttpUtility.HtmlEncode(ex.Message);
            }
        }

        void Enlazar()
        {
            // Queries again on each bind, because DataSource is not kept across postbacks; only
            // the first table of the result is used.
            gvRegistros.DataSource = new MySQL().ExecuteQuerySP("spListaRegistros").Tables[0];
            gvRegistros.DataBind();
        }

        protected void gvRegistros_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new index must be set before rebinding, or the grid would render the old page.
            gvRegistros.PageIndex = e.NewPageIndex;
            Enlazar();
        }

        protected void gvRegistros_SelectedIndexChanged(object sender, EventArgs e)
        {
            lblMensaje.Text = "Seleccionado: " + gvRegistros.SelectedRow.Cells[1].Text;
        }

        protected void btnExcel_Click(object sender, EventArgs e)
        {
            gvRegistros.ToExportExcel("Registros TorleVio");
        }

        protected void btnCsv_Click(object sender, EventArgs e)
        {
            gvRegistros.ToExportCsv();
        }
    }
}
