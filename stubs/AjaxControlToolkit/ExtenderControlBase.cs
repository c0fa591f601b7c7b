// Stand-in for the AjaxControlToolkit package (not served by NuGet): only the members that
// TorleVio.Web.UI.Controls calls. No client-side script library is rebuilt.
using System.Web.UI;

namespace AjaxControlToolkit
{
    /// <summary>
    /// An extender: a plain server control that keeps its settings in view state and, while
    /// Enabled, renders one span that names its target's client id and those settings.
    /// </summary>
    public abstract class ExtenderControlBase : Control
    {
        public string TargetControlID
        {
            get { return (string)ViewState["TargetControlID"] ?? string.Empty; }
            set { ViewState["TargetControlID"] = value; }
        }

        public bool Enabled
        {
            get { return ViewState["Enabled"] == null || (bool)ViewState["Enabled"]; }
            set { ViewState["Enabled"] = value; }
        }

        protected T Get<T>(string name, T defaultValue)
        {
            object value = ViewState[name];
            return value == null ? defaultValue : (T)value;
        }

        protected void Set(string name, object value)
        {
            ViewState[name] = value;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!Enabled)
            {
                return;
            }
            Control target = NamingContainer.FindControl(TargetControlID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute("data-extender", GetType().Name);
            writer.AddAttribute("data-target", target != null ? target.ClientID : TargetControlID);
            foreach (string key in ViewState.Keys)
            {
                if (key != "Enabled" && key != "TargetControlID")
                {
                    writer.AddAttribute("data-" + key.ToLowerInvariant(), ViewState[key].ToString());
                }
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.RenderEndTag();
        }
    }
}
