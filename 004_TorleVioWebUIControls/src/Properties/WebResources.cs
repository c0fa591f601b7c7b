using System.Web.UI;

// Hoja de estilos y scripts que los controles enlazan y registran.
[assembly: WebResource("TorleVio.Web.UI.Controls.Controls.css", "text/css")]
[assembly: WebResource("TorleVio.Web.UI.Controls.GridView.js", "text/javascript")]
[assembly: WebResource("TorleVio.Web.UI.Controls.TextBox.js", "text/javascript")]
[assembly: WebResource("TorleVio.Web.UI.Controls.TextBoxNumeric.js", "text/javascript")]
