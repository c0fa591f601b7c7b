/*
 * Drives grid.aspx over HTTP through WebSite.Current and checks the HTML and export files its
 * GridView writes in each modo. Grid fetches a page and requires status 200. Postear fetches the
 * same mode and posts its form back with __EVENTTARGET naming the grid and __EVENTARGUMENT holding
 * a command such as Select$1 or Page$Next, which ASP.NET raises as the grid's postback event.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using TorleVio.Tests.Web;
using Xunit;

namespace TorleVio.Tests
{
    /// <summary>The GridView on a page run through ASP.NET's pipeline, bound to five rows.</summary>
    public class GridViewTests
    {
        static Answer Grid(string modo)
        {
            Answer answer = WebSite.Current.Get("grid.aspx", "modo=" + modo);
            Assert.Equal(200, answer.Status);
            return answer;
        }

        static string Postear(string modo, string argumento)
        {
            return WebSite.Current.Post("grid.aspx", Grid(modo).Form("__EVENTTARGET", "grid", "__EVENTARGUMENT", argumento), "modo=" + modo).Text;
        }

        [Fact]
        public void EachDataRowCarriesTheRowScriptsAndItsOriginalClass()
        {
            // The \1 backreference makes OriginalClassName repeat the row's own class, fila or
            // alterna. Five matches means every bound row carries the row scripts, and quotes
            // inside the attributes arrive encoded as &#39;.
            MatchCollection filas = Regex.Matches(Grid("plano").Text, "<tr class=\"(fila|alterna)\" onmousedown=\"MouseDown\\(this,&#39;seleccionada&#39;\\)\" onmouseover=\"MouseEnter\\(this,&#39;GridViewMouseOver&#39;\\)\" onmouseout=\"MouseLeave\\(this\\)\" Selected=\"false\"[^>]*OriginalClassName=\"\\1\">");
            Assert.Equal(5, filas.Count);
        }

        [Fact]
        public void AutoPostBackRowsPostSelectAndTheSelectedRowIsMarked()
        {
            Assert.Contains("onclick=\"javascript:__doPostBack(&#39;grid&#39;,&#39;Select$3&#39;)\"", Grid("plano").Text);
            // The Select$ argument is the index that SelectedIndex then reports. So posting
            // Select$1 logs seleccion:1 and marks only the row whose onclick posts Select$1.
            string html = Postear("plano", "Select$1");
            Assert.Contains("<pre id=\"log\">seleccion:1</pre>", html);
            Assert.Single(Regex.Matches(html, "Selected=\"true\""));
            Assert.Matches("Selected=\"true\" onclick=\"javascript:__doPostBack\\(&#39;grid&#39;,&#39;Select\\$1&#39;\\)\"", html);
        }

        [Fact]
        public void ScrollModeWritesCaptionFixedHeaderBodyStripAndItsOwnPager()
        {
            string html = Grid("scroll").Text;
            Assert.Matches("<div id=\"gCaption\"[^>]*>\\s*Lista\\s*</div>", html);
            string encabezado = Regex.Match(html, "<div id=\"gHeader\".*?</div>", RegexOptions.Singleline).Value;
            // Sort links come in column order without the hidden Oculta column. The Id link sorts
            // by its SortExpression IdRegistro, not by its header text.
            Assert.Equal(new[] { "Id", "Nombre", "Monto", "Acción" }, Regex.Matches(encabezado, "'Sort\\$[^']*'\\)\">([^<]*)</a>").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Contains("'Sort$IdRegistro')\">Id</a>", encabezado);
            Assert.Matches("<div id=\"bodyTable\"[^>]*overflow-y: scroll;\">\\s*<table[^>]*id=\"grid\"", html);
            Assert.Contains("<div id=\"footerScroll\" onscroll=\"scrollHorizontal(this);\"", html);
            // Five rows at two a page make 3 pages, and page 1 has no previous button. After
            // Page$Next, page 2 holds rows 3 and 4 and offers a first-page button.
            Assert.Contains("Pag. 1 de 3", html);
            Assert.Contains("btnNext", html);
            Assert.DoesNotContain("btnPrev", html);

            html = Postear("scroll", "Page$Next");
            Assert.Contains("Pag. 2 de 3", html);
            Assert.Contains("btnFirst", html);
            Assert.Contains(">4</td>", html);
        }

        [Fact]
        public void ToExportExcelSendsTheVisibleColumnsDecodedFromTheSecondRowWithTheFooterLast()
        {
            Answer answer = Grid("excel");
            // The attachment name is the sheet name with its space replaced by an underscore.
            Assert.Contains("content-disposition: attachment;filename=Mi_Hoja.xlsx", answer.Headers);
            IXLWorksheet hoja = new XLWorkbook(new MemoryStream(answer.Body)).Worksheet("Mi Hoja");
            // Row 2 holds the visible headers and rows 3 to 7 the five data rows. The &amp; is
            // decoded back to & and the button column is empty. The fixed footer lands on row 8,
            // and nothing follows it.
            Assert.Equal(new[] { "Id", "Nombre", "Monto", "Acción" }, hoja.Row(2).Cells(1, 4).Select(c => c.GetString()));
            Assert.Equal(new[] { "1", "Ana & Luis" }, hoja.Row(3).Cells(1, 2).Select(c => c.GetString()));
            Assert.Equal(new[] { "2", "Beto", "21.0", "" }, hoja.Row(4).Cells(1, 4).Select(c => c.GetString()));
            Assert.Equal(new[] { "Total", "", "150.5", "" }, hoja.Row(8).Cells(1, 4).Select(c => c.GetString()));
            Assert.True(hoja.Row(9).IsEmpty());

            hoja = new XLWorkbook(new MemoryStream(Grid("excel&auto=1").Body)).Worksheet("Mi Hoja");
            // With auto=1 the headers are the data column names, and Oculta is included.
            Assert.Equal(new[] { "IdRegistro", "Nombre", "Oculta", "Monto" }, hoja.Row(2).Cells(1, 4).Select(c => c.GetString()));
            Assert.Equal(new[] { "2", "Beto", "oculto", "21.0" }, hoja.Row(4).Cells(1, 4).Select(c => c.GetString()));
        }

        [Fact]
        public void ToExportCsvSendsTheVisibleColumnsButAccionDecodedAndAnEmptyGridReturnsTrue()
        {
            Answer answer = Grid("csv");
            Assert.Contains("content-disposition: attachment;filename=grid.csv", answer.Headers);
            // The body is UTF-16 text with CRLF line ends. Acción keeps an empty last field on
            // every line, header included, and Oculta is left out.
            Assert.Equal("Id,Nombre,Monto,\r\n1,Ana & Luis,10.5,\r\n2,Beto,21.0,\r\n3,Carla,31.5,\r\n4,Dora,42.0,\r\n5,Eli,52.5,\r\n",
                Encoding.Unicode.GetString(answer.Body));

            Assert.StartsWith("IdRegistro,Nombre,Oculta,Monto,\r\n1,Ana & Luis,oculto,10.5,\r\n", Encoding.Unicode.GetString(Grid("csv&auto=1").Body));

            // An empty grid sends no attachment, and the page logs the True that ToExportCsv
            // returned.
            answer = Grid("vacio");
            Assert.DoesNotContain("content-disposition", answer.Headers);
            Assert.Contains("<pre id=\"log\">csv:True</pre>", answer.Text);
        }
    }
}
