/*
 * Builds a numeric text box from a TextBox, a required-field validator, a validator callout, a
 * keystroke filter and a masked-edit extender, and exposes their settings through forwarding
 * properties. Every accessor calls EnsureChildControls first, so the children exist before any of
 * them is touched. The filter and the mask are switched against each other by EnabledMasked: by
 * default the filter is on and the mask is off. MaxLength is also recorded in view state, and
 * during Render that record and the mask's state decide which client-side handlers are attached to
 * the text box. OnPreRender adds a shared stylesheet link to the page head and registers an
 * embedded script resource, and TextChanged is re-raised from the inner box.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.ComponentModel;
using System.Web;
using System.Security.Permissions;
using AjaxControlToolkit;
using System.Web.UI.HtmlControls;

namespace TorleVio.Web.UI.Controls
{
	/// <summary>
	/// TextBoxNumeric Web Control
	/// </summary>
	[DefaultProperty("Text"), ToolboxData("<{0}:TextBoxNumeric runat=server></{0}:TextBoxNumeric>"), ToolboxBitmap(typeof(TextBox))]
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal),
     AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class TextBoxNumeric : CompositeControl
	{
		/// <summary>
		/// All five children are created together in CreateChildControls and are null until then.
		/// </summary>
		System.Web.UI.WebControls.TextBox TxtControl;
		RequiredFieldValidator rfvControl;
		ValidatorCalloutExtender vceControl;
		FilteredTextBoxExtender ftControl;
        MaskedEditExtender meeControl;

		[Category("Default"), DefaultValue(""), Localizable(true), Bindable(true)]
		public string Text
		{
			get 
			{ 
				EnsureChildControls();
				return TxtControl.Text;
			}
			set 
			{ 
				EnsureChildControls();
				TxtControl.Text = value; 
			}
		}

        [Bindable(true), Category("Default"), DefaultValue(null), Localizable(true)]
        public decimal? Value
        {
            // Reads and writes go through the inner box's text, so Value and Text always describe
            // the same content.
            get
            {
                EnsureChildControls();
                // Empty text maps to null, and so does text that is not a number with the current
                // culture, such as a lone "-".
                return (decimal.TryParse(TxtControl.Text, out decimal valor) ? valor : (decimal?)null);
            }
            set
            {
                EnsureChildControls();
                // A null value clears the box. The round trip goes through the current culture, so
                // Value = 12.50m writes "12.50" (decimal keeps its two places) and reading it back
                // parses 12.50 again.
                TxtControl.Text = value != null ? value.ToString() : string.Empty;
            }
        }

        [Bindable(true), Category("Defult"), DefaultValue(""), Localizable(true)]
        public int MaxLength
        {
            // The getter reads the inner box, while the view-state copy written by the setter is
            // what Render checks for.
            get
            {
                EnsureChildControls();
                return TxtControl.MaxLength;
            }
            set
            {
                EnsureChildControls();
                TxtControl.MaxLength = value;
                // Render looks only at whether this entry exists, so the key handlers are attached
                // only after MaxLength has been set here. A page that never sets it gets none,
                // even though the inner box still has its own default.
                ViewState["MaxLength"] = value;
            }
        }

		[Category("Layout"), DefaultValue(""), Localizable(true), Bindable(true)]
		public override System.Web.UI.WebControls.Unit Width
		{
			get 
			{ 
				EnsureChildControls();
				return TxtControl.Width;
			}
			set 
			{ 
				EnsureChildControls();
				TxtControl.Width = value;
			}
		}

        [Category("Layout"), DefaultValue(""), Localizable(true), Bindable(true)]
        public override System.Web.UI.WebControls.Unit Height
        {
            get
            {
                EnsureChildControls();
                return TxtControl.Height;
            }
            set
            {
                EnsureChildControls();
                TxtControl.Height = value;
            }
        }

        [Category("Accessibility"), DefaultValue(""), Localizable(true), Bindable(true)]
        public override short TabIndex
        {
            get
            {
                EnsureChildControls();
                return TxtControl.TabIndex;
            }
            set
            {
                EnsureChildControls();
                TxtControl.TabIndex = value;
            }
        }

		[Category("Appearance"), DefaultValue(""), Localizable(true), Bindable(true)]
		public override string CssClass
		{
			get 
			{ 
				EnsureChildControls();
				return TxtControl.CssClass;
			}
			set 
			{ 
				EnsureChildControls();
				TxtControl.CssClass = value; 
			}
		}

		[Category("Appearance"), DefaultValue(""), Localizable(true), Bindable(true)]
		public string HighlightCssClass
		{
			// The class is applied by the callout to the field that fails validation.
			// CreateChildControls starts it at "validatorCalloutHighlight".
			get 
			{ 
				EnsureChildControls();
				return vceControl.HighlightCssClass;
			}
			set 
			{ 
				EnsureChildControls();
				vceControl.HighlightCssClass = value; 
			}
		}

        [Category("Appearance"), DefaultValue(""), Localizable(true), Bindable(true)]
        public string CssClassValidator
        {
            get
            {
                EnsureChildControls();
                return vceControl.CssClass;
            }
            set
            {
                EnsureChildControls();
                vceControl.CssClass = value;
            }
        }

		[Category("Validator"), DefaultValue(""), Localizable(true), Bindable(true)]
		public string ErrorMessage
		{
			get 
			{ 
				EnsureChildControls();
				return rfvControl.ErrorMessage;
			}
			set 
			{ 
				EnsureChildControls();
				rfvControl.ErrorMessage = value; 
			}
		}

		[Category("Validator"), DefaultValue(false), Localizable(true), Bindable(true)]
		public bool EnabledValidator
		{
			// Off by default. When enabled, an empty box fails validation and the callout shows
			// ErrorMessage.
			get 
			{ 
				EnsureChildControls();
				return rfvControl.Enabled;
			}
			set 
			{ 
				EnsureChildControls();
				rfvControl.Enabled = value; 
			}
		}

		[Category("Action"), Description("Se dispara cuando el valor del text es cambiado")]
		public event EventHandler TextChanged
		{
			add { this.Events.AddHandler(EventTextChanged, value); }
			remove { this.Events.RemoveHandler(EventTextChanged, value); }
		}

		protected virtual void OnTextChanged(EventArgs e)
		{
            // Handlers are stored in the Events list under the static key below; a null result
            // means no subscriber, and nothing is called.
            EventHandler handler = (EventHandler)this.Events[EventTextChanged];

			if(handler != null)
				handler(this, e);
		}

		/// <summary>
		/// A single shared object used purely as a lookup key, the same for every instance.
		/// </summary>
		private static readonly object EventTextChanged = new object();

		[Category("Controls"), DefaultValue(""), Localizable(true), Bindable(true)]
		public System.Web.UI.WebControls.TextBox ControlTextBox
		{
			get 
			{ 
				EnsureChildControls();
				return TxtControl;
			}
		}

		[Category("Controls"), DefaultValue(""), Localizable(true), Bindable(true)]
		public RequiredFieldValidator ControlRequiereFieldValidator
		{
			get 
			{ 
				EnsureChildControls();
				return rfvControl;
			}
		}

		[Category("Controls"), DefaultValue(""), Localizable(true), Bindable(true)]
		public MaskedEditExtender ControlMaskedEditExtender
		{
			get 
			{ 
				EnsureChildControls();
				return meeControl;
			}
		}

		[Category("Behavior"), DefaultValue(""), Localizable(true), Bindable(true)]
		public bool AutoPostBack
		{
			get 
			{ 
				EnsureChildControls();
				return TxtControl.AutoPostBack;
			}
			set 
			{ 
				EnsureChildControls();
				TxtControl.AutoPostBack = value; 
			}
		}

		[Category("Masked"), DefaultValue(""), Localizable(true), Bindable(true)]
		public bool EnabledMasked
		{
			get 
			{ 
				EnsureChildControls();
				return meeControl.Enabled;
			}
			// Setting true turns the mask on and the filter off, and setting false does the
			// reverse, so exactly one of the two is active after any assignment. The getter
			// reports only the mask's state.
			set 
			{ 
				EnsureChildControls();
				if(value)
				{
					ftControl.Enabled=!value;
					meeControl.Enabled=value;
				}
				else
				{
					ftControl.Enabled = !value;
					meeControl.Enabled=value;
				}
			}
		}

		[Category("Masked"), DefaultValue(""), Localizable(true), Bindable(true)]
		public string Mask
		{
			get 
			{ 
				EnsureChildControls();
				return meeControl.Mask;
			}
			set 
			{ 
				EnsureChildControls();
				meeControl.Mask = value;
			}
		}

		[Category("Masked"), DefaultValue(""), Localizable(true), Bindable(true)]
		public MaskedEditType MaskType
		{
			get 
			{ 
				EnsureChildControls();
				return meeControl.MaskType;
			}
			set 
			{ 
				EnsureChildControls();
				meeControl.MaskType = value;
			}
		}

		[Category("Masked"), DefaultValue(""), Localizable(true), Bindable(true)]
		public MaskedEditInputDirection InputDirection
		{
			get 
			{ 
				EnsureChildControls();
				return meeControl.InputDirection;
			}
			set 
			{ 
				EnsureChildControls();
				meeControl.InputDirection = value;
			}
		}

		[Category("Masked"), DefaultValue(""), Localizable(true), Bindable(true)]
		public MaskedEditShowSymbol AcceptNegative
		{
			get 
			{ 
				EnsureChildControls();
				return meeControl.AcceptNegative;
			}
			set 
			{ 
				EnsureChildControls();
				meeControl.AcceptNegative = value;
			}
		}

		[Category("Masked"), DefaultValue(""), Localizable(true), Bindable(true)]
		public MaskedEditShowSymbol DisplayMoney
		{
			get 
			{ 
				EnsureChildControls();
				return meeControl.DisplayMoney;
			}
			set 
			{ 
				EnsureChildControls();
				meeControl.DisplayMoney = value;
			}
		}

		/// <summary>
		/// Does not reset the created flag first, so existing children and their settings are kept
		/// rather than rebuilt.
		/// </summary>
		protected override void RecreateChildControls()
		{
			EnsureChildControls();
		}

		protected override void CreateChildControls()
		{
			// Clearing first keeps a repeat call from adding a second set of children.
			this.Controls.Clear();

			TxtControl = new System.Web.UI.WebControls.TextBox();
			TxtControl.ID = "TxtControl1";
            TxtControl.TextChanged += new EventHandler(_textBox_TextChanged);
            // Right alignment is an inline style on the inner box, so numbers line up on the right
            // edge.
            TxtControl.Style.Add(HtmlTextWriterStyle.TextAlign, "Right");

			rfvControl = new RequiredFieldValidator();
			rfvControl.ID = "rfValidator1";
			// Each ID is set before another control copies it as a target, because the validator,
			// the callout and both extenders find their controls by ID when the page is built.
			rfvControl.ControlToValidate = TxtControl.ID;
			rfvControl.Text = "Failed validation.";
			rfvControl.Display = ValidatorDisplay.None;
			rfvControl.SetFocusOnError = true;
            rfvControl.ErrorMessage = "Campo requrido";
            rfvControl.Enabled = false;

			vceControl = new ValidatorCalloutExtender();
			vceControl.ID = "vceControl1";
			vceControl.TargetControlID = rfvControl.ID;
			vceControl.HighlightCssClass = "validatorCalloutHighlight";

			ftControl = new FilteredTextBoxExtender();
			ftControl.ID = "ftControl1";
			ftControl.TargetControlID = TxtControl.ID;
			// With Custom type and ValidChars mode, only digits, the period and the minus sign get
			// through on the client. Typing "12a" leaves "12" in the box.
			ftControl.ValidChars = @".1234567890-";
			ftControl.FilterMode = FilterModes.ValidChars;
			ftControl.FilterType = FilterTypes.Custom;
			ftControl.Enabled = true;

			meeControl = new MaskedEditExtender();
			meeControl.ID = "meeControl1";
			meeControl.TargetControlID = TxtControl.ID;
			// In the masked-edit mask, 9 stands for a digit, so the box follows this shape
			// whenever EnabledMasked turns the extender on. Setting Mask replaces it.
			meeControl.Mask = "9,999.99";
			meeControl.Enabled = false;

			// The children must be in Controls to join the life cycle and keep view state, even
			// though Render writes them out one by one.
			this.Controls.Add(TxtControl);
			this.Controls.Add(rfvControl);
			this.Controls.Add(vceControl);
			this.Controls.Add(ftControl);
			this.Controls.Add(meeControl);
		}

        protected override void OnPreRender(EventArgs e)
        {
            bool exists = false;
            // Looks for the "StyleControls" link, which DropDownList also checks for, so the page
            // head gets a single stylesheet link. Page.Header must exist, which requires a
            // server-side head.
            foreach (Control c in this.Page.Header.Controls)
            {
                if (c.ID == "StyleControls")
                {
                    exists = true;
                }
            }

            if (!exists)
            {
                HtmlGenericControl css = new HtmlGenericControl("link");
                css.ID = "StyleControls";
                css.Attributes.Add("href", this.Page.ClientScript.GetWebResourceUrl(typeof(TextBoxNumeric), "TorleVio.Web.UI.Controls.Controls.css"));
                css.Attributes.Add("type", "text/css");
                css.Attributes.Add("rel", "stylesheet");
                this.Page.Header.Controls.Add(css);
            }

            base.OnPreRender(e);
            // Registered per type and resource name, so several instances on one page register the
            // script only once.
            Page.ClientScript.RegisterClientScriptResource(typeof(TextBoxNumeric), "TorleVio.Web.UI.Controls.TextBoxNumeric.js");
        }

		protected override void Render(HtmlTextWriter writer)
		{
			this.AddAttributesToRender(writer);
			
			writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
			writer.RenderBeginTag(HtmlTextWriterTag.Table);
			
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			writer.RenderBeginTag(HtmlTextWriterTag.Td);

            // The handler's second argument is "0" when the mask is enabled and "1" otherwise. It
            // is added during Render, so it reflects the mask's state at that moment.
            TxtControl.Attributes.Add("onchange", "return ValidNumber(this," + (meeControl.Enabled ? "0" : "1") + ");");
            // Present only when the MaxLength setter has run. For MaxLength = 5 the box gets
            // onkeydown "return MaxNumber(this,5)" and onchange "MaxNumberChange(this,5)".
            if (ViewState["MaxLength"] != null)
            {
                string maxLength = ViewState["MaxLength"].ToString();
                TxtControl.Attributes.Add("onkeydown", "return MaxNumber(this," + maxLength + ")");
                TxtControl.Attributes.Add("onchange", "MaxNumberChange(this," + maxLength + ")");
            }

			TxtControl.RenderControl(writer);
			rfvControl.RenderControl(writer);
			vceControl.RenderControl(writer);

			writer.RenderEndTag();
			writer.RenderEndTag();

			// Both extenders sit in a row hidden with display:none, each in its own cell, so they
			// take no room in the layout.
			writer.AddAttribute(HtmlTextWriterAttribute.Style,"display:none");
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			ftControl.RenderControl(writer);
			writer.RenderEndTag();

			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			meeControl.RenderControl(writer);
			writer.RenderEndTag();
			writer.RenderEndTag();

			writer.RenderEndTag();
		}

		/// <summary>
		/// Forwards the inner box's event; OnTextChanged then raises it with this composite control
		/// as the sender.
		/// </summary>
		private void _textBox_TextChanged(object source, EventArgs e)
		{
			OnTextChanged(EventArgs.Empty);
		}
	}
}
