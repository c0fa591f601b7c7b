/*
 * Builds a form with one of each input control and hooks their change events to a handler that
 * logs the sender. On postback it runs validation during load, so that pre-render can log every
 * failed validator and the numeric box's value.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TorleVio.Web.UI.Controls;

namespace TorleVio.Tests.Web
{
    /// <summary>A page with each control; it logs the events it saw and the failed validators.</summary>
    public class ControlsPage : TestPage
    {
        protected override void AddControls(HtmlForm form)
        {
            // Only chk, cmb, ddl, txt and num log change events; exp, multi and largo get no
            // handler.
            var chk = new TorleVio.Web.UI.Controls.CheckBox { ID = "chk" };
            chk.CheckedChanged += Evento;
            var cmb = new TorleVio.Web.UI.Controls.ComboBox { ID = "cmb", EnabledValidator = true, ErrorMessage = "Elija una opción" };
            cmb.AddItem("Uno", "1");
            cmb.AddItem("Dos", "2");
            cmb.SelectedIndexChanged += Evento;
            var ddl = new TorleVio.Web.UI.Controls.DropDownList { ID = "ddl", EnabledValidator = true, ErrorMessage = "Elija de la lista", EnabledSearch = true };
            ddl.AddItem("", "");
            ddl.AddItem("Rojo", "R");
            ddl.AddItem("Verde", "V");
            ddl.SelectedIndexChanged += Evento;
            var txt = new TorleVio.Web.UI.Controls.TextBox { ID = "txt", EnabledValidator = true, ErrorMessage = "Texto requerido" };
            txt.TextChanged += Evento;
            var exp = new TorleVio.Web.UI.Controls.TextBox { ID = "exp", EnabledValidatorExpression = true, ValidationExpression = "[0-9]{3}", ErrorMessageExpression = "Tres dígitos" };
            var multi = new TorleVio.Web.UI.Controls.TextBox { ID = "multi", TextMode = TextBoxMode.MultiLine, MaxLength = 20 };
            var num = new TextBoxNumeric { ID = "num", EnabledValidator = true, ErrorMessage = "Número requerido" };
            num.TextChanged += Evento;
            var largo = new TextBoxNumeric { ID = "largo", MaxLength = 8, EnabledMasked = true };
            foreach (Control control in new Control[] { chk, cmb, ddl, txt, exp, multi, num, largo })
            {
                form.Controls.Add(control);
            }
            // Set once the box is on the page, so its children are built knowing the page.
            chk.Text = "Activo";
        }

        /// <summary>
        /// Logs the sender's ID and type name, for example "chk:CheckBox" or "num:TextBoxNumeric".
        /// </summary>
        void Evento(object sender, EventArgs e)
        {
            log.Add(((Control)sender).ID + ":" + sender.GetType().Name);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Validating here, before the postback change events are raised, sets IsValid on every
            // validator in time for OnPreRender.
            if (IsPostBack) Validate();
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (IsPostBack)
            {
                foreach (IValidator validator in Validators)
                {
                    // Page.Validators holds every validator registered on the page; only the
                    // failed ones are logged, by their ErrorMessage.
                    if (!validator.IsValid) log.Add("invalido:" + validator.ErrorMessage);
                }
                TextBoxNumeric num = (TextBoxNumeric)FindControl("num");
                // A null Value concatenates as empty, so an empty or non-numeric box logs
                // "valor:".
                log.Add("valor:" + num.Value);
            }
            base.OnPreRender(e);
        }
    }
}
