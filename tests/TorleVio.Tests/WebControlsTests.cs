/*
 * Tests each control on the controls page through the in-domain web site. Pagina fetches the page
 * and requires status 200; Postear posts it back with its hidden fields, a default value for every
 * control and the given overrides, then returns what the page logged. Tests check the rendered
 * markup for attributes and extender tags, and the log after postback for change events and
 * validator messages. The last test also fetches every WebResource.axd URL the page links to.
 */
using System.Text.RegularExpressions;
using TorleVio.Tests.Web;
using Xunit;

namespace TorleVio.Tests
{
    /// <summary>Each control on a page run through ASP.NET's pipeline under Mono.</summary>
    public class WebControlsTests
    {
        static Answer Pagina()
        {
            // A fresh GET each time, so every postback carries the hidden fields of its own
            // rendering.
            Answer answer = WebSite.Current.Get("controles.aspx");
            Assert.Equal(200, answer.Status);
            return answer;
        }

        /// <summary>Posts the page back with every field at its rendered value but those given.</summary>
        static string Postear(params string[] campos)
        {
            // Defaults give every control a valid value, so only the control a test overrides
            // changes or fails.
            var form = Pagina().Form("cmb$ddlControl1", "1", "ddl$ddlControl1", "R", "txt$TxtControl", "a", "exp$TxtControl", "123",
                "num$TxtControl1", "5", "largo$TxtControl1", "");
            // Overrides replace the defaults, e.g. Postear("cmb$ddlControl1", "2") posts 2 instead
            // of 1.
            for (int i = 0; i < campos.Length; i += 2) form[campos[i]] = campos[i + 1];
            string text = WebSite.Current.Post("controles.aspx", form).Text;
            // The lazy match returns the log entries joined by "|", or an empty string if no log
            // pre is found.
            return Regex.Match(text, "<pre id=\"log\">(.*?)</pre>").Groups[1].Value;
        }

        [Fact]
        public void CheckBoxRendersItsToggleExtenderAndRaisesCheckedChanged()
        {
            string html = Pagina().Text;
            Assert.Matches("<input id=\"chk_CheckBox1\" type=\"checkbox\" name=\"chk\\$CheckBox1\"", html);
            Assert.Contains("data-extender=\"ToggleButtonExtender\" data-target=\"chk_CheckBox1\"", html);
            // "on" is what a browser posts for a checked box.
            Assert.Contains("chk:CheckBox", Postear("chk$CheckBox1", "on"));
            // Its images are found from the application's root, also for a page in a folder.
            Assert.Contains("data-uncheckedimageurl=\"/App_Themes/", WebSite.Current.Get("sub/controles.aspx").Text);
        }

        [Fact]
        public void ComboBoxRendersValuesRaisesSelectedIndexChangedAndRequiresASelection()
        {
            string html = Pagina().Text;
            Assert.Matches("<option[^>]*_value=\"2\"[^>]*>Dos</option>", html);
            Assert.Contains("data-extender=\"ValidatorCalloutExtender\" data-target=\"cmb_rfValidator1\"", html);
            string log = Postear("cmb$ddlControl1", "2");
            Assert.Contains("cmb:ComboBox", log);
            // A valid selection logs the change but not the required message.
            Assert.DoesNotContain("Elija una opción", log);
            // An empty selection trips the required validator.
            Assert.Contains("invalido:Elija una opción", Postear("cmb$ddlControl1", ""));
        }

        [Fact]
        public void DropDownListSearchesRaisesSelectedIndexChangedAndRequiresASelection()
        {
            Assert.Contains("data-extender=\"ListSearchExtender\" data-target=\"ddl_ddlControl1\"", Pagina().Text);
            Assert.Contains("ddl:DropDownList", Postear("ddl$ddlControl1", "V"));
            Assert.Contains("invalido:Elija de la lista", Postear("ddl$ddlControl1", ""));
        }

        [Fact]
        public void TextBoxValidatesRequiredAndPatternLimitsMultiLineAndRaisesTextChanged()
        {
            Assert.Matches("<textarea[^>]*onkeydown=\"return MaxNumber\\(this,20\\)\"[^>]*onchange=\"MaxNumberChange\\(this,20\\)\"", Pagina().Text);
            // "hola" satisfies the required text box while "12a" fails the three-digit pattern, so
            // one post checks both.
            string log = Postear("txt$TxtControl", "hola", "exp$TxtControl", "12a");
            Assert.Contains("txt:TextBox", log);
            Assert.Contains("invalido:Tres dígitos", log);
            Assert.DoesNotContain("Texto requerido", log);
            Assert.Contains("invalido:Texto requerido", Postear("txt$TxtControl", ""));
        }

        [Fact]
        public void TextBoxNumericCarriesItsScriptsValidatorAndExtendersOnTheInput()
        {
            string html = Pagina().Text;
            Assert.Matches("<input[^>]*name=\"num\\$TxtControl1\"[^>]*onchange=\"return ValidNumber\\(this,1\\);\"", html);
            Assert.Matches("<input[^>]*name=\"largo\\$TxtControl1\"[^>]*onkeydown=\"return MaxNumber\\(this,8\\)\"", html);
            Assert.Contains("data-extender=\"FilteredTextBoxExtender\" data-target=\"num_TxtControl1\"", html);
            Assert.Contains("data-extender=\"MaskedEditExtender\" data-target=\"largo_TxtControl1\"", html);
            // The logged value is checked with the dot as decimal separator.
            string log = Postear("num$TxtControl1", "12.5");
            Assert.Contains("num:TextBoxNumeric", log);
            Assert.Contains("valor:12.5", log);
            Assert.Contains("invalido:Número requerido", Postear("num$TxtControl1", ""));
        }

        [Fact]
        public void TheStylesheetIsLinkedOnceAndEveryWebResourceAnswersWithItsFile()
        {
            string html = Pagina().Text;
            // Assert.Single proves the stylesheet link appears exactly once however many controls
            // use it.
            Assert.Single(Regex.Matches(html, "<link id=\"StyleControls\""));
            MatchCollection urls = Regex.Matches(html, "(?:href|src)=\"(/WebResource.axd\\?([^\"]*))\"");
            Assert.True(urls.Count >= 3);
            string todos = string.Empty;
            foreach (Match url in urls)
            {
                // Group 2 is the query after "?"; it is HTML-decoded because the markup encodes
                // "&" as "&amp;".
                Answer answer = WebSite.Current.Get("WebResource.axd", System.Net.WebUtility.HtmlDecode(url.Groups[2].Value));
                Assert.Equal(200, answer.Status);
                // Joining all bodies lets the checks below pass whichever resource holds each
                // piece.
                todos += answer.Text;
            }
            Assert.Contains(".validatorCalloutHighlight", todos);
            Assert.Contains("function MaxNumberChange(box, max)", todos);
            Assert.Contains("function ValidNumber(box, mode)", todos);
        }
    }
}
