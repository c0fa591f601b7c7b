/*
 * Wraps a standard ASP.NET text box in a composite control together with a required-field
 * validator, a regular-expression validator, a callout extender for each validator, and a
 * character-filtering extender. Almost every public property calls EnsureChildControls and then
 * reads or writes one child, so the children are built by CreateChildControls on first access.
 * OnPreRender adds a stylesheet link to the page header if none with its ID exists, and registers
 * an embedded script. Render lays the children out in a table and adds the MaxNumber script
 * handlers in multi-line mode. The inner box's TextChanged is re-raised as this control's own
 * TextChanged event.
 */
using System;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.Web.UI.Design;
using System.Drawing.Design;
using System.Drawing;
using AjaxControlToolkit;

namespace TorleVio.Web.UI.Controls
{
    /// <summary>
    /// Text box control with client-side validation
    /// </summary>
    [
    DefaultProperty("Text"),
    ToolboxData("<{0}:TextBox runat=server></{0}:TextBox>"),
    ToolboxBitmap(typeof(Controls.TextBox), "TextBox.png"),
    AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal),
    AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)
    ]
    public class TextBox : CompositeControl
    {
        /// <summary>
        /// The inner text box. Its fixed ID "TxtControl" is what both validators and the filter
        /// extender use to find it.
        /// </summary>
        private System.Web.UI.WebControls.TextBox TxtControl;
        /// <summary>
        /// Required-field validator. It starts disabled, and its message is shown only through
        /// vceControl because its own display is None.
        /// </summary>
        private RequiredFieldValidator rfvControl;
        /// <summary>
        /// Callout that shows rfvControl's message next to the field.
        /// </summary>
        private ValidatorCalloutExtender vceControl;

        /// <summary>
        /// Regular-expression validator. It starts disabled, and ValidationExpression and
        /// ErrorMessageExpression write to it.
        /// </summary>
        private RegularExpressionValidator revControl;
        /// <summary>
        /// Callout that shows revControl's message.
        /// </summary>
        private ValidatorCalloutExtender vceControl2;

        /// <summary>
        /// Filtering extender that limits which characters can be typed. It starts disabled until
        /// EnabledFiltered is set.
        /// </summary>
        private FilteredTextBoxExtender ftControl;

        #region Propiedades

        [
        Bindable(true),
        Category("Defult"),
        DefaultValue(""),
        Localizable(true)
        ]
        public string Text
        {
            get
            {
                // The fields stay null until CreateChildControls runs. Calling EnsureChildControls
                // first means that reading or setting Text at any point in the lifecycle builds
                // the children.
                this.EnsureChildControls();
                return TxtControl.Text;
            }
            set
            {
                this.EnsureChildControls();
                TxtControl.Text = value;
            }
        }

        /// <summary>
        /// Besides the inner box's own maxlength, Render reads this value in multi-line mode to
        /// build the script limit.
        /// </summary>
        [
        Bindable(true),
        Category("Defult"),
        DefaultValue(""),
        Localizable(true)
        ]
        public int MaxLength
        {
            get
            {
                this.EnsureChildControls();
                return TxtControl.MaxLength;
            }
            set
            {
                this.EnsureChildControls();
                TxtControl.MaxLength = value;
            }
        }

        /// <summary>
        /// The width is stored only on the inner text box and not in this control's own style, so
        /// it sizes the input rather than the surrounding table.
        /// </summary>
        [
        Bindable(true),
        Category("Layout"),
        DefaultValue(""),
        Localizable(true)
        ]
        public override Unit Width
        {
            get
            {
                this.EnsureChildControls();
                return TxtControl.Width;
            }
            set
            {
                this.EnsureChildControls();
                TxtControl.Width = value;
            }
        }

        [
        Bindable(true),
        Category("Layout"),
        DefaultValue(""),
        Localizable(true)
        ]
        public override Unit Height
        {
            get
            {
                this.EnsureChildControls();
                return TxtControl.Height;
            }
            set
            {
                this.EnsureChildControls();
                TxtControl.Height = value;
            }
        }

        [
        Bindable(true),
        Category("Accessibility"),
        DefaultValue(""),
        Localizable(true)
        ]
        public override short TabIndex
        {
            get
            {
                this.EnsureChildControls();
                return TxtControl.TabIndex;
            }
            set
            {
                this.EnsureChildControls();
                TxtControl.TabIndex = value;
            }
        }

        /// <summary>
        /// Sets the class of the inner text box, not this control's style. The outer table rendered
        /// by Render therefore does not receive it.
        /// </summary>
        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue(""),
        Localizable(true)
        ]
        public override string CssClass
        {
            get
            {
                this.EnsureChildControls();
                return TxtControl.CssClass;
            }
            set
            {
                this.EnsureChildControls();
                TxtControl.CssClass = value;
            }
        }

        /// <summary>
        /// The getter reads only the first callout, while the setter writes both so they stay in
        /// step. Both start as "validatorCalloutHighlight".
        /// </summary>
        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue(""),
        Localizable(true)
        ]
        public string HighlightCssClass
        {
            get
            {
                this.EnsureChildControls();
                return vceControl.HighlightCssClass;
            }
            set
            {
                this.EnsureChildControls();
                vceControl.HighlightCssClass = value;
                vceControl2.HighlightCssClass = value;
            }
        }


        /// <summary>
        /// Same pattern as HighlightCssClass: read from vceControl, written to both callouts.
        /// </summary>
        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue(""),
        Localizable(true)
        ]
        public string CssClassValidator
        {
            get
            {
                this.EnsureChildControls();
                return vceControl.CssClass;
            }
            set
            {
                this.EnsureChildControls();
                vceControl.CssClass = value;
                vceControl2.CssClass = value;
            }
        }


        /// <summary>
        /// Message of the required-field validator. Its default is assigned in CreateChildControls.
        /// </summary>
        [
        Bindable(true),
        Category("Validator"),
        DefaultValue(""),
        Localizable(true)
        ]
        public string ErrorMessage
        {
            get
            {
                this.EnsureChildControls();
                return rfvControl.ErrorMessage;
            }
            set
            {
                this.EnsureChildControls();
                rfvControl.ErrorMessage = value;
            }
        }


        /// <summary>
        /// Message of the regular-expression validator, shown through vceControl2.
        /// </summary>
        [
        Bindable(true),
        Category("Validator"),
        DefaultValue(""),
        Localizable(true)
        ]
        public string ErrorMessageExpression
        {
            get
            {
                this.EnsureChildControls();
                return revControl.ErrorMessage;
            }
            set
            {
                this.EnsureChildControls();
                revControl.ErrorMessage = value;
            }
        }



        /// <summary>
        /// Both validators are created disabled, so the required check is off until this is set to
        /// true.
        /// </summary>
        [
        Bindable(true),
        Category("Validator"),
        DefaultValue(false),
        Localizable(true)
        ]
        public bool EnabledValidator
        {
            get
            {
                this.EnsureChildControls();
                return rfvControl.Enabled;
            }
            set
            {
                this.EnsureChildControls();
                rfvControl.Enabled = value;
            }
        }

        /// <summary>
        /// Turns the pattern check on or off independently of the required check.
        /// </summary>
        [
        Bindable(true),
        Category("Validator"),
        DefaultValue(false),
        Localizable(true)
        ]
        public bool EnabledValidatorExpression
        {
            get
            {
                this.EnsureChildControls();
                return revControl.Enabled;
            }
            set
            {
                this.EnsureChildControls();
                revControl.Enabled = value;
            }
        }

        /// <summary>
        /// Pattern used by revControl. It has no effect while EnabledValidatorExpression is false.
        /// </summary>
        [
        Bindable(true),
        Category("Validator"),
        DefaultValue(""),
        Localizable(true)
        ]
        public string ValidationExpression
        {
            get
            {
                this.EnsureChildControls();
                return revControl.ValidationExpression;
            }
            set
            {
                this.EnsureChildControls();
                revControl.ValidationExpression = value;
            }
        }


        /// <summary>
        /// Exposes the child itself, so callers can set text box members that this class does not
        /// forward.
        /// </summary>
        [
        Bindable(true),
        Category("Controls"),
        DefaultValue(""),
        Localizable(true)
        ]
        public System.Web.UI.WebControls.TextBox ControlTextBox
        {
            get
            {
                this.EnsureChildControls();
                return TxtControl;
            }
        }

        /// <summary>
        /// Exposes the required-field validator for settings not forwarded, such as
        /// ValidationGroup.
        /// </summary>
        [
        Bindable(true),
        Category("Controls"),
        DefaultValue(""),
        Localizable(true)
        ]
        public RequiredFieldValidator ControlRequiereFieldValidator
        {
            get
            {
                this.EnsureChildControls();
                return rfvControl;
            }
        }

        [
        Bindable(true),
        Category("Controls"),
        DefaultValue(""),
        Localizable(true)
        ]
        public RegularExpressionValidator ControlRegularExpressionValidator
        {
            get
            {
                this.EnsureChildControls();
                return revControl;
            }
        }

        /// <summary>
        /// Exposes the filter extender directly.
        /// </summary>
        [
        Bindable(true),
        Category("Controls"),
        DefaultValue(""),
        Localizable(true)
        ]
        public FilteredTextBoxExtender ControlFilteredTextBoxExtender
        {
            get
            {
                this.EnsureChildControls();
                return ftControl;
            }
        }

        /// <summary>
        /// Forwarded to the filter extender and only relevant once EnabledFiltered is true.
        /// </summary>
        [
        Bindable(true),
        Category("Filtered"),
        DefaultValue(""),
        Localizable(true)
        ]
        public FilterModes FilterMode
        {
            get
            {
                this.EnsureChildControls();
                return ftControl.FilterMode;
            }
            set
            {
                this.EnsureChildControls();
                ftControl.FilterMode = value;
            }
        }

        [
        Bindable(true),
        Category("Filtered"),
        DefaultValue(""),
        Localizable(true)
        ]
        public FilterTypes FilterType
        {
            get
            {
                this.EnsureChildControls();
                return ftControl.FilterType;
            }
            set
            {
                this.EnsureChildControls();
                ftControl.FilterType = value;
            }
        }

        [
        Bindable(true),
        Category("Filtered"),
        DefaultValue(""),
        Localizable(true)
        ]
        public string ValidChars
        {
            get
            {
                this.EnsureChildControls();
                return ftControl.ValidChars;
            }
            set
            {
                this.EnsureChildControls();
                ftControl.ValidChars = value;
            }
        }

        [
        Bindable(true),
        Category("Filtered"),
        DefaultValue(""),
        Localizable(true)
        ]
        public string InvalidChars
        {
            get
            {
                this.EnsureChildControls();
                return ftControl.InvalidChars;
            }
            set
            {
                this.EnsureChildControls();
                ftControl.InvalidChars = value;
            }
        }

        /// <summary>
        /// False by default (set in CreateChildControls), so typing is not filtered unless this is
        /// enabled.
        /// </summary>
        [
        Bindable(true),
        Category("Filtered"),
        DefaultValue(""),
        Localizable(true)
        ]
        public bool EnabledFiltered
        {
            get
            {
                this.EnsureChildControls();
                return ftControl.Enabled;
            }
            set
            {
                this.EnsureChildControls();
                ftControl.Enabled = value;
            }
        }


        /// <summary>
        /// When true, changes post back at once, and the inner TextChanged reaches subscribers
        /// through _textBox_TextChanged.
        /// </summary>
        [
        Bindable(true),
        Category("Behavior"),
        DefaultValue(""),
        Localizable(true)
        ]
        public bool AutoPostBack
        {
            get
            {
                this.EnsureChildControls();
                return TxtControl.AutoPostBack;
            }
            set
            {
                this.EnsureChildControls();
                TxtControl.AutoPostBack = value;
            }
        }

        /// <summary>
        /// Setting MultiLine makes Render attach the MaxNumber script handlers.
        /// </summary>
        [
        Bindable(true),
        Category("Behavior"),
        DefaultValue(""),
        Localizable(true)
        ]
        public TextBoxMode TextMode
        {
            get
            {
                this.EnsureChildControls();
                return TxtControl.TextMode;
            }
            set
            {
                this.EnsureChildControls();
                TxtControl.TextMode = value;
            }
        }

        #endregion



        /// <summary>
        /// Ensures the child controls exist.
        /// </summary>
        protected override void RecreateChildControls()
        {
            // Only ensures the children exist. Children already built are kept rather than
            // rebuilt, so values set on them through the properties survive.
            EnsureChildControls();
        }


        /// <summary>
        /// Create the child controls
        /// </summary>
        protected override void CreateChildControls()
        {
            // Clearing first keeps a second call from adding a duplicate set of children.
            Controls.Clear();

            TxtControl = new System.Web.UI.WebControls.TextBox();
            // The ID is fixed. Because CompositeControl is a naming container, each instance's
            // children get distinct client IDs.
            TxtControl.ID = "TxtControl";
            // Subscribing here ties the inner box's change event to this control's TextChanged
            // event.
            TxtControl.TextChanged += new System.EventHandler(_textBox_TextChanged);


            rfvControl = new RequiredFieldValidator();
            rfvControl.ID = "rfValidator1";
            // Validators locate their target by server ID, so this must match TxtControl.ID.
            rfvControl.ControlToValidate = TxtControl.ID;
            rfvControl.Text = "Failed validation.";
            // Display None hides the inline text, so the callout extender is the only visible
            // error indicator.
            rfvControl.Display = ValidatorDisplay.None;
            rfvControl.SetFocusOnError = true;
            rfvControl.ErrorMessage = "Campo requrido";
            rfvControl.Enabled = false;

            revControl = new RegularExpressionValidator();
            revControl.ID = "reValidator1";
            revControl.ControlToValidate = TxtControl.ID;
            revControl.Text = "Failed validation.";
            revControl.Display = ValidatorDisplay.None;
            revControl.SetFocusOnError = true;
            revControl.ErrorMessage = "Campo invalido";
            revControl.Enabled = false;

            vceControl = new ValidatorCalloutExtender();
            vceControl.ID = "vceControl1";
            // The callout targets the validator, not the text box. The validator must therefore
            // have its ID before this line.
            vceControl.TargetControlID = rfvControl.ID;
            vceControl.HighlightCssClass = "validatorCalloutHighlight";

            vceControl2 = new ValidatorCalloutExtender();
            vceControl2.ID = "vceControl2";
            vceControl2.TargetControlID = revControl.ID;
            vceControl2.HighlightCssClass = "validatorCalloutHighlight";

            ftControl = new FilteredTextBoxExtender();
            ftControl.ID = "ftControl1";
            // The filter attaches to the text box by its ID.
            ftControl.TargetControlID = TxtControl.ID;
            ftControl.Enabled = false;

            // The children must be in the Controls collection to take part in view state, postback
            // data and events, even though Render draws them itself.
            Controls.Add(TxtControl);
            Controls.Add(rfvControl);
            Controls.Add(vceControl);

            Controls.Add(revControl);
            Controls.Add(vceControl2);

            Controls.Add(ftControl);
        }

        /// <summary>
        /// Evento para verificar si ya esta el css en la pagina
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            var styleFound = false;
            // Looks for a link already added by another instance of this control on the same page.
            foreach (Control item in this.Page.Header.Controls)
            {
                if (item.ID == "StyleControls")
                {
                    styleFound = true;
                }
            }
            if (!styleFound)
            {
                HtmlGenericControl includeControl = new HtmlGenericControl("link");
                includeControl.ID = "StyleControls";
                // Builds the URL of the stylesheet embedded in this assembly under that resource
                // name.
                includeControl.Attributes.Add("href", this.Page.ClientScript.GetWebResourceUrl(typeof(TextBox), "TorleVio.Web.UI.Controls.Controls.css"));
                includeControl.Attributes.Add("type", "text/css");
                includeControl.Attributes.Add("rel", "stylesheet");
                // The link is added to the header only when no earlier instance added one, so the
                // stylesheet appears once per page however many boxes are on it.
                this.Page.Header.Controls.Add(includeControl);
            }
            base.OnPreRender(e);

            // Registers the embedded script that provides MaxNumber and MaxNumberChange, which are
            // used by Render. The page's client script manager emits a given type and resource
            // pair only once.
            this.Page.ClientScript.RegisterClientScriptResource(typeof(TextBox), "TorleVio.Web.UI.Controls.TextBox.js");


        }

        /// <summary>
        /// Render this control to the output parameter specified.
        /// </summary>
        /// <param name="writer"> The HTML writer to write out to </param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Writes this control's own attributes, such as its ID and style, onto the next begin
            // tag, which is the table.
            this.AddAttributesToRender(writer);

            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);

            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            // ASP.NET emits maxlength only for single-line boxes, so for a textarea the limit is
            // handed to script instead. For example, with MaxLength 200 the handler becomes
            // "return MaxNumber(this,200)".
            if (TxtControl.TextMode == TextBoxMode.MultiLine)
            {
                TxtControl.Attributes.Add("onkeydown", "return MaxNumber(this," + TxtControl.MaxLength + ")");
                TxtControl.Attributes.Add("onchange", "MaxNumberChange(this," + TxtControl.MaxLength + ")");
            }


            // The text box is written first, then each validator followed by its callout, all in
            // the first cell of the first row.
            TxtControl.RenderControl(writer);
            rfvControl.RenderControl(writer);
            vceControl.RenderControl(writer);
            revControl.RenderControl(writer);
            vceControl2.RenderControl(writer);
            writer.RenderEndTag();

            // Closes the first row. The next row is hidden and only carries the filter extender's
            // output.
            writer.RenderEndTag();
            writer.AddAttribute(HtmlTextWriterAttribute.Style, "display:none");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            ftControl.RenderControl(writer);

            writer.RenderEndTag();

            // An empty second cell in the hidden row.
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.RenderEndTag();

            // Closes the hidden row and then the table opened after AddAttributesToRender.
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>
        /// Event que se dispara cuando el el valor del text es cambiado
        /// </summary>

        [Category("Action")]
        [Description("Se dispara cuando el valor del text es cambiado")]
        public event EventHandler TextChanged
        {
            add
            {
                // Handlers are kept in the control's Events list under the EventTextChanged key
                // rather than in a delegate field.
                Events.AddHandler(EventTextChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventTextChanged, value);
            }
        }


        protected virtual void OnTextChanged(EventArgs e)
        {
            // Looks up the combined handler by key. It is null when no one has subscribed, so
            // nothing is raised then.
            EventHandler handler = (EventHandler)Events[EventTextChanged];
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// A static object used only as the lookup key for TextChanged handlers. It is shared by
        /// all instances, and each instance keeps its own Events list.
        /// </summary>
        private readonly static object EventTextChanged = new object();

        /// <summary>
        /// Method for raising the TextChanged event
        /// </summary>
        /// <param name="source">The source of the TextChanged event</param>
        /// <param name="e">The EventArgs containing data related to this event</param>
        private void _textBox_TextChanged(object source, EventArgs e)
        {
            // Re-raises the inner event with this composite as the sender and empty arguments
            // instead of the original ones.
            OnTextChanged(EventArgs.Empty);
        }
    }
}
