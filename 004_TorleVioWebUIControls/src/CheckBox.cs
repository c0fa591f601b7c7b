/*
 * A composite web control that wraps a standard ASP.NET check box and an AJAX Control Toolkit
 * ToggleButtonExtender, so the box is drawn as checked and unchecked images. Each public property
 * calls EnsureChildControls and then reads or writes the matching property of one of the two
 * children. CreateChildControls builds both children and links the extender to the box by ID.
 * OnPreRender adds one shared stylesheet link to the page header, and Render wraps both children
 * in a one-cell table. The inner box's CheckedChanged is passed on as this control's own
 * CheckedChanged event.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.Drawing;
using AjaxControlToolkit;
using System.Security.Permissions;
using System.Web;

namespace TorleVio.Web.UI.Controls
{
    /// <summary>
    /// checkbox personalizado
    /// </summary>
    [DefaultProperty("Checked")]
    [ToolboxData("<{0}:CheckBox runat=server></{0}:CheckBox>")]
    [ToolboxBitmap(typeof(System.Web.UI.WebControls.CheckBox))]
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class CheckBox : CompositeControl
    {
        /// <summary>
        /// Key for this event in the Events handler list. It is static so every instance shares one
        /// key, and its reference identity keeps it distinct from other keys.
        /// </summary>
        private static readonly object EventCheckedChanged = new object();
        /// <summary>
        /// Holds the checked state and the text. It is null until CreateChildControls runs, which
        /// is why every accessor calls EnsureChildControls first.
        /// </summary>
        private System.Web.UI.WebControls.CheckBox chkControl;
        /// <summary>
        /// Swaps the inner box for images on the client. It finds the box through chkControl's ID.
        /// </summary>
        private ToggleButtonExtender tbeControl;

        [Bindable(true)]
        [DefaultValue(false)]
        [Localizable(true)]
        [Category("Default")]
        public bool Checked
        {
            get
            {
                EnsureChildControls();
                return this.chkControl.Checked;
            }
            set
            {
                EnsureChildControls();
                this.chkControl.Checked = value;
            }
        }

        [Bindable(true)]
        [DefaultValue("")]
        [Localizable(true)]
        [Category("Appearance")]
        public string Text
        {
            get
            {
                EnsureChildControls();
                return this.chkControl.Text;
            }
            set
            {
                EnsureChildControls();
                this.chkControl.Text = value;
            }
        }

        [Bindable(true)]
        [DefaultValue("")]
        [Localizable(true)]
        [Category("Appearance")]
        public string CheckedImageAlternateText
        {
            get
            {
                EnsureChildControls();
                return this.tbeControl.CheckedImageAlternateText;
            }
            set
            {
                EnsureChildControls();
                this.tbeControl.CheckedImageAlternateText = value;
            }
        }

        [Bindable(true)]
        [DefaultValue("")]
        [Localizable(true)]
        [Category("Appearance")]
        public string UncheckedImageAlternateText
        {
            get
            {
                EnsureChildControls();
                return this.tbeControl.UncheckedImageAlternateText;
            }
            set
            {
                EnsureChildControls();
                this.tbeControl.UncheckedImageAlternateText = value;
            }
        }

        /// <summary>
        /// A URL set here replaces the theme-based default, because EnsureChildControls builds the
        /// children, and sets that default, before this assignment.
        /// </summary>
        [Bindable(true)]
        [DefaultValue("")]
        [Localizable(true)]
        [Category("Appearance")]
        public string UncheckedImageUrl
        {
            get
            {
                EnsureChildControls();
                return this.tbeControl.UncheckedImageUrl;
            }
            set
            {
                EnsureChildControls();
                this.tbeControl.UncheckedImageUrl = value;
            }
        }

        [Bindable(true)]
        [DefaultValue("")]
        [Localizable(true)]
        [Category("Appearance")]
        public string CheckedImageUrl
        {
            get
            {
                EnsureChildControls();
                return this.tbeControl.CheckedImageUrl;
            }
            set
            {
                EnsureChildControls();
                this.tbeControl.CheckedImageUrl = value;
            }
        }

        /// <summary>
        /// When true, the inner box posts the page back as soon as it is clicked. Otherwise its
        /// CheckedChanged is raised only on a postback caused by something else.
        /// </summary>
        [Bindable(true)]
        [DefaultValue(false)]
        [Localizable(true)]
        [Category("Behavior")] 
        public bool AutoPostBack
        {
            get
            {
                EnsureChildControls();
                return this.chkControl.AutoPostBack;
            }
            set
            {
                EnsureChildControls();
                this.chkControl.AutoPostBack = value;
            }
        }

        /// <summary>
        /// The base version resets the created flag before rebuilding. This one only creates the
        /// children if they do not exist yet, so existing children and their values stay.
        /// </summary>
        protected override void RecreateChildControls()
        {
            EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            // Clearing first keeps a repeated call from leaving duplicate children.
            this.Controls.Clear();

            this.chkControl = new System.Web.UI.WebControls.CheckBox();
            // Fixed IDs do not clash across several instances, because CompositeControl is a
            // naming container that prefixes them. The extender depends on this ID.
            this.chkControl.ID = "CheckBox1";
            this.chkControl.CheckedChanged += new EventHandler(_checkBox_CheckedChanged);

            this.tbeControl = new ToggleButtonExtender();
            this.tbeControl.ID = "tbeControl1";
            this.tbeControl.TargetControlID = this.chkControl.ID;
            // The images are shown at 19 by 19 pixels.
            this.tbeControl.ImageWidth = 19;
            this.tbeControl.ImageHeight = 19;
            this.tbeControl.CheckedImageAlternateText = "Check";
            this.tbeControl.UncheckedImageAlternateText = "UnCheck";

            // The extender was just created, so its URL is still empty and the defaults below are
            // applied.
            if (string.IsNullOrEmpty(this.tbeControl.UncheckedImageUrl))
            {
                // Page is null when the children are built before the control joins a page. With a
                // theme named Blue, the first path below becomes
                // ~/App_Themes/Blue/Images/checkbox_off.gif.
                if (Page != null)
                {
                    // The paths are resolved against the application's root, using the page's
                    // current theme.
                    this.tbeControl.UncheckedImageUrl = Page.ResolveUrl("~/App_Themes/" + this.Page.Theme + "/Images/checkbox_off.gif");
                    this.tbeControl.CheckedImageUrl = Page.ResolveUrl("~/App_Themes/" + this.Page.Theme + "/Images/checkbox_on.gif");
                }
                else
                {
                    // Without a page, this path is left relative to the URL of the requesting
                    // page.
                    this.tbeControl.UncheckedImageUrl = "../Images/checkbox_off.gif";
                    this.tbeControl.CheckedImageUrl = "../Images/checkbox_on.gif";
                }
            }
            this.Controls.Add(chkControl);
            this.Controls.Add(tbeControl);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Only the header's top-level controls are searched. The first instance on a page adds
            // the link, and every later instance finds "StyleControls" and skips it, so one link
            // serves all check boxes. Page.Header is dereferenced, so the page needs a server-side
            // head.
            HtmlGenericControl hgenerico;
            Boolean existe = false;
            foreach (System.Web.UI.Control c in this.Page.Header.Controls)
            {
                if (c.ID == "StyleControls")
                {
                    existe = true;
                    break;
                }
            }

            if (!existe)
            {
                hgenerico = new HtmlGenericControl("link");
                hgenerico.ID = "StyleControls";
                // typeof(CheckBox) means a subclass from another assembly still finds this
                // resource in this assembly.
                hgenerico.Attributes.Add("href", this.Page.ClientScript.GetWebResourceUrl(typeof(CheckBox), "TorleVio.Web.UI.Controls.Controls.css"));
                hgenerico.Attributes.Add("type", "text/css");
                hgenerico.Attributes.Add("rel", "stylesheet");
                this.Page.Header.Controls.Add(hgenerico);
            }
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Attributes added before RenderBeginTag go onto the next tag, so the control's ID,
            // CSS class and style land on the table.
            this.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "1", false);
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // The children are rendered directly rather than through RenderChildren, so both sit
            // inside the single cell.
            this.chkControl.RenderControl(writer);
            this.tbeControl.RenderControl(writer);
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        [Description("Se dispara cuando el valor del check es cambiado")]
        [Category("Action")]
        public event EventHandler CheckedChanged
        {
            // Handlers are stored in the shared Events list under the static key rather than in a
            // delegate field.
            add { Events.AddHandler(EventCheckedChanged, value); }
            remove { Events.RemoveHandler(EventCheckedChanged, value); }
        }

        protected virtual void OnCheckedChanged(EventArgs e)
        {
            // The lookup gives null when no handler is attached, so nothing is raised. Subclasses
            // can override this method to act before or instead of the handlers.
            EventHandler handler = (EventHandler)Events[EventCheckedChanged];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        void _checkBox_CheckedChanged(object source, EventArgs e)
        {
            // Raises the event with this control as sender instead of the inner box, so handlers
            // see the composite control.
            OnCheckedChanged(EventArgs.Empty);
        }
    }
}
