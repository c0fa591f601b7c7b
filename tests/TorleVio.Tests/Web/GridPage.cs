/*
 * Builds a GridView bound to five rows it creates itself, with columns, scrolling, paging and
 * exports chosen from the query string. Selection and page changes on the grid are logged or bound
 * again.
 */
using System;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace TorleVio.Tests.Web
{
    /// <summary>
    /// A GridView bound to rows of its own; ?modo= plano, scroll (scroll, paging and sorting),
    /// excel (export on load, in scroll mode) and csv (export on load), vacio (CSV export of an empty grid);
    /// with &amp;auto=1 the columns are generated from the data.
    /// </summary>
    public class GridPage : TestPage
    {
        TorleVio.Web.UI.Controls.GridView grid;

        string Modo
        {
            get { return Request.QueryString["modo"]; }
        }

        protected override void AddControls(HtmlForm form)
        {
            grid = new TorleVio.Web.UI.Controls.GridView { ID = "grid", Caption = "Lista", Width = 300, ShowFooter = true, AutoPostBack = true };
            grid.RowStyle.CssClass = "fila";
            grid.AlternatingRowStyle.CssClass = "alterna";
            grid.SelectedRowStyle.CssClass = "seleccionada";
            // Any auto value, not only 1, switches to generated columns. That skips the fixed
            // columns below, so Oculta is exported too.
            grid.AutoGenerateColumns = Request.QueryString["auto"] != null;
            if (!grid.AutoGenerateColumns)
            {
                // The footer texts are fixed strings, not totals of the data.
                grid.Columns.Add(new BoundField { DataField = "IdRegistro", HeaderText = "Id", SortExpression = "IdRegistro", FooterText = "Total", ItemStyle = { Width = 50 } });
                grid.Columns.Add(new BoundField { DataField = "Nombre", HeaderText = "Nombre", ItemStyle = { Width = 100 } });
                grid.Columns.Add(new BoundField { DataField = "Oculta", HeaderText = "Oculta", Visible = false });
                grid.Columns.Add(new BoundField { DataField = "Monto", HeaderText = "Monto", FooterText = "150.5", ItemStyle = { Width = 80 } });
                grid.Columns.Add(new ButtonField { HeaderText = "Acción", Text = "Ver", ItemStyle = { Width = 40 } });
            }
            // Excel mode scrolls but does not page, so its export holds all five rows.
            grid.AllowScroll = Modo == "scroll" || Modo == "excel";
            if (Modo == "scroll")
            {
                grid.AllowPaging = grid.AllowSorting = true;
                // Two rows a page gives three pages for five rows: rows 1–2, 3–4 and 5.
                grid.PageSize = 2;
                grid.Height = 120;
            }
            grid.SelectedIndexChanged += (s, e) => log.Add("seleccion:" + grid.SelectedIndex);
            // The grid keeps no data source across postbacks, so a page change sets the new index
            // and binds again.
            grid.PageIndexChanging += (s, e) => { grid.PageIndex = e.NewPageIndex; Enlazar(); };
            form.Controls.Add(grid);
        }

        void Enlazar()
        {
            var datos = new DataTable();
            datos.Columns.Add("IdRegistro", typeof(int));
            datos.Columns.Add("Nombre");
            datos.Columns.Add("Oculta");
            datos.Columns.Add("Monto", typeof(decimal));
            string[] nombres = { "Ana & Luis", "Beto", "Carla", "Dora", "Eli" };
            // Vacio adds no rows but keeps the four columns.
            for (int i = 0; i < nombres.Length && Modo != "vacio"; i++)
            {
                // Monto is 10.5 × (i + 1), giving 10.5, 21.0, 31.5, 42.0 and 52.5. Decimal
                // multiplication keeps one decimal place, hence 21.0 rather than 21.
                datos.Rows.Add(i + 1, nombres[i], "oculto", 10.5m * (i + 1));
            }
            grid.DataSource = datos;
            grid.DataBind();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Binding only on the first request leaves postbacks to rebuild the rows from view
            // state, so a posted event finds the row it names.
            if (!IsPostBack) Enlazar();
            // The exports run on every load in those modes.
            if (Modo == "excel") grid.ToExportExcel("Mi Hoja");
            if (Modo == "csv" || Modo == "vacio") log.Add("csv:" + grid.ToExportCsv());
        }
    }
}
