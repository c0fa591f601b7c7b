using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace TorleVio.Tests.Web
{
    /// <summary>
    /// A page built in code with a server-side head and a form; what it logs is written into a
    /// pre with id "log".
    /// </summary>
    public abstract class TestPage : Page
    {
        protected readonly List<string> log = new List<string>();
        readonly Literal salida = new Literal();

        protected override void OnInit(EventArgs e)
        {
            // As a page compiled from its .aspx file knows its own path.
            AppRelativeVirtualPath = Request.AppRelativeCurrentExecutionFilePath;
            Controls.Add(new LiteralControl("<!DOCTYPE html><html>"));
            Controls.Add(new HtmlHead());
            Controls.Add(new LiteralControl("<body>"));
            var form = new HtmlForm { ID = "form1" };
            Controls.Add(form);
            Controls.Add(new LiteralControl("</body></html>"));
            AddControls(form);
            form.Controls.Add(salida);
            base.OnInit(e);
        }

        protected abstract void AddControls(HtmlForm form);

        protected override void Render(HtmlTextWriter writer)
        {
            salida.Text = "<pre id=\"log\">" + string.Join("|", log) + "</pre>";
            base.Render(writer);
        }
    }
}
