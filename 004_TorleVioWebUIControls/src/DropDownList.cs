/*
 * Wraps a standard drop-down list together with a required-field validator, a validator callout
 * and a list-search extender, and presents them as one control whose properties forward to the
 * inner pieces. Each property accessor calls EnsureChildControls first, so the children exist
 * whenever a property is read or set, including from markup attributes before the control tree is
 * built. CreateChildControls builds the four children and links them through their IDs.
 * OnPreRender adds one shared stylesheet link to the page head, and Render lays the children out
 * in a two-row table whose second row is hidden. The inner list's SelectedIndexChanged is
 * re-raised as this control's own event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Permissions;
using AjaxControlToolkit;
using System.Web.UI.HtmlControls;

namespace TorleVio.Web.UI.Controls
{
	/// <summary>
	/// DropDownList Web Control
	/// </summary>
	[DefaultProperty("SelectedValue"), ToolboxData("<{0}:DropDownList runat=\"server\"> </{0}:DropDownList>"), ToolboxBitmap(typeof(System.Web.UI.WebControls.DropDownList))]
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal),
     AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class DropDownList : CompositeControl
	{
		/// <summary>
		/// The four children are created together in CreateChildControls and are null until then,
		/// which is why every member reaches them only after EnsureChildControls.
		/// </summary>
		System.Web.UI.WebControls.DropDownList ddlControl;
		RequiredFieldValidator rfvControl;
		ValidatorCalloutExtender vceControl;
		ListSearchExtender lseControl;

		/// <summary>
		/// When true the inner list posts back as soon as the selection changes, which is what lets
		/// SelectedIndexChanged below fire right away instead of on the next postback.
		/// </summary>
		[Category("Behavior"), DefaultValue(""), Localizable(true), Bindable(true)]
		public bool AutoPostBack
		{
			get 
			{ 
				EnsureChildControls();
				return ddlControl.AutoPostBack;
			}
			set 
			{ 
				EnsureChildControls();
				ddlControl.AutoPostBack = value; 
			}
		}

		[Category("Default"), DefaultValue(""), Localizable(true), Bindable(true)]
		public string Text
		{
			get 
			{ 
				EnsureChildControls();
				return ddlControl.Text;
			}
			set 
			{ 
				EnsureChildControls();
				ddlControl.Text = value; 
			}
		}

		[Category("Default"), DefaultValue(""), Localizable(true), Bindable(true)]
		public string SelectedValue
		{
			get 
			{ 
				EnsureChildControls();
				return ddlControl.SelectedValue;
			}
			set 
			{ 
				EnsureChildControls();
				ddlControl.SelectedValue = value; 
			}
		}

		[Category("Default"), DefaultValue(""), Localizable(true), Bindable(true)]
		public int SelectedIndex
		{
			get 
			{ 
				EnsureChildControls();
				return ddlControl.SelectedIndex;
			}
			set 
			{ 
				EnsureChildControls();
				ddlControl.SelectedIndex = value; 
			}
		}

		/// <summary>
		/// Returns the inner list's own collection, so items declared as inner markup, items added
		/// here and items from DataBind all land in the same list.
		/// </summary>
		[Category("Default"), Description("The items collection"), DefaultValue((String)null), Localizable(true), PersistenceModeAttribute(PersistenceMode.InnerDefaultProperty), Bindable(true)]
		public virtual ListItemCollection Items
		{
			get 
			{ 
				EnsureChildControls();
				return ddlControl.Items;
			}
		}

		/// <summary>
		/// Width, Height and CssClass are stored on the inner list rather than on this control's
		/// style, so they size and style the select element and not the surrounding table that
		/// Render writes with AddAttributesToRender.
		/// </summary>
		[Category("Layout"), DefaultValue(""), Localizable(true), Bindable(true)]
		public override System.Web.UI.WebControls.Unit Width
		{
			get 
			{ 
				EnsureChildControls();
				return ddlControl.Width;
			}
			set 
			{ 
				EnsureChildControls();
				ddlControl.Width = value;
			}
		}

        [Category("Layout"), DefaultValue(""), Localizable(true), Bindable(true)]
        public override System.Web.UI.WebControls.Unit Height
        {
            get
            {
                EnsureChildControls();
                return ddlControl.Height;
            }
            set
            {
                EnsureChildControls();
                ddlControl.Height = value;
            }
        }

        [Category("Appearance"), DefaultValue(""), Localizable(true), Bindable(true)]
        public override string CssClass
        {
            get
            {
                EnsureChildControls();
                return ddlControl.CssClass;
            }
            set
            {
                EnsureChildControls();
                ddlControl.CssClass = value;
            }
        }

        [Category("Accessibility"), DefaultValue(""), Localizable(true), Bindable(true)]
        public override short TabIndex
        {
            get
            {
                EnsureChildControls();
                return ddlControl.TabIndex;
            }
            set
            {
                EnsureChildControls();
                ddlControl.TabIndex = value;
            }
        }
		
		/// <summary>
		/// Exposes the child validator itself, for settings this class does not forward, such as
		/// its InitialValue or ValidationGroup.
		/// </summary>
		[Category("Controls"), DefaultValue(""), Localizable(true), Bindable(true)]
		public System.Web.UI.WebControls.RequiredFieldValidator ControlRequiredFieldValidator
		{
			get 
			{ 
				EnsureChildControls();
				return rfvControl;
			}
		}
		[Category("Controls"), DefaultValue(""), Localizable(true), Bindable(true)]
		public System.Web.UI.WebControls.DropDownList ControlComboBox
		{
			get 
			{ 
				EnsureChildControls();
				return ddlControl;
			}
		}

		/// <summary>
		/// Off by default, because CreateChildControls disables the validator. Turning it on makes
		/// an empty selected value fail validation, and the callout then shows ErrorMessage.
		/// </summary>
		[Category("Validator"), DefaultValue(false), Localizable(true), Bindable(true)]
		public bool EnabledValidator
		{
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
        
		[Category("Data"), DefaultValue(""), Localizable(true), Bindable(true)]
		public string DataTextField
		{
			get 
			{ 
				EnsureChildControls();
				return ddlControl.DataTextField;
			}
			set 
			{ 
				EnsureChildControls();
				ddlControl.DataTextField = value; 
			}
		}

		[Category("Data"), DefaultValue(""), Localizable(true), Bindable(true)]
		public string DataValueField
		{
			get 
			{ 
				EnsureChildControls();
				return ddlControl.DataValueField;
			}
			set 
			{ 
				EnsureChildControls();
				ddlControl.DataValueField = value;
			}
		}

		[Category("Data"), DefaultValue(""), Localizable(true), Bindable(true)]
		public object DataSource
		{
			get 
			{ 
				EnsureChildControls();
				return ddlControl.DataSource;
			}
			set 
            { 
				EnsureChildControls();
				ddlControl.DataSource = value; 
			}
		}

		/// <summary>
		/// Off by default. When enabled, the list-search extender lets the user type to jump to a
		/// matching item, using the settings fixed in CreateChildControls.
		/// </summary>
		[Category("Search"), DefaultValue(""), Localizable(true), Bindable(true)]
		public bool EnabledSearch
		{
			get 
			{ 
				EnsureChildControls();
				return lseControl.Enabled;
			}
			set 
			{ 
				EnsureChildControls();
				lseControl.Enabled = value; 
			}
		}

		[Category("Controls"), DefaultValue(""), Localizable(true), Bindable(true)]
		public ListSearchExtender ControlListSearchExtender
		{
			get 
			{ 
				EnsureChildControls();
				return lseControl;
			}
		}

		/// <summary>
		/// Handlers are kept in the control's shared Events list under the static key below, rather
		/// than in a field of their own.
		/// </summary>
		[Category("Action"), Description("Se dispara cuando un valor de la lista es cambiado")]
		public event EventHandler SelectedIndexChanged
		{
			add { this.Events.AddHandler(EventSelectedIndexChanged, value); }
			remove { this.Events.RemoveHandler(EventSelectedIndexChanged, value); }
		}

		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			// Looks up the delegate stored under the key; it is null when nobody has subscribed,
			// and the check skips the call in that case.
			EventHandler handler = (EventHandler)this.Events[EventSelectedIndexChanged];
			
			if(handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Its identity is the only thing that matters: a single static instance lets every
		/// DropDownList use the same key into its own Events list.
		/// </summary>
		private static readonly object EventSelectedIndexChanged = new object();

		/// <summary>
		/// Unlike the base version, this does not first mark the children as not created, so once
		/// they exist it leaves them and their state as they are.
		/// </summary>
		protected override void RecreateChildControls()
		{
			EnsureChildControls();
		}

		protected override void CreateChildControls()
		{
			// Clearing first means a repeat call starts from an empty child list instead of adding
			// a second set of controls.
			this.Controls.Clear();

			ddlControl = new System.Web.UI.WebControls.DropDownList();
			ddlControl.ID = "ddlControl1";
			ddlControl.SelectedIndexChanged += new EventHandler(_dropDownList_SelectedIndexChanged);

			rfvControl = new RequiredFieldValidator();
			rfvControl.ID = "rfValidator1";
			// The validator, the callout and the extender find their targets by ID, so each ID has
			// to be set before it is copied into another control. Because CompositeControl is a
			// naming container, these fixed IDs stay unique when the page holds several instances.
			rfvControl.ControlToValidate = ddlControl.ID;
			rfvControl.Text = "Failed validation.";
			// With no inline display the validator shows nothing by itself; the message reaches
			// the user only through the callout extender that targets it.
			rfvControl.Display = ValidatorDisplay.None;
			rfvControl.SetFocusOnError = true;
            rfvControl.ErrorMessage = "Campo requrido";
            rfvControl.Enabled = false;

			vceControl = new ValidatorCalloutExtender();
			vceControl.ID = "vceControl1";
			// The callout is attached to the validator, not to the list, and shows the validator's
			// ErrorMessage next to the field when validation fails.
			vceControl.TargetControlID = rfvControl.ID;
			vceControl.HighlightCssClass = "validatorCalloutHighlight";
			
			lseControl = new ListSearchExtender();
			lseControl.ID = "lseControl1";
			lseControl.TargetControlID = ddlControl.ID;
			// The items keep the order they were added in, so the extender searches them all. With
			// StartsWith matching, typing "ca" selects the first item whose text begins with "ca".
			lseControl.IsSorted = false;
			lseControl.PromptCssClass = "ListSearchExtenderPrompt";
			lseControl.PromptText = "Escriba para buscar";
			lseControl.QueryTimeout = 2000;
			lseControl.QueryPattern = ListSearchQueryPattern.StartsWith;
			// Search is off until EnabledSearch sets it, so a plain list behaves like an ordinary
			// drop-down list.
			lseControl.Enabled = false;

			// The children have to be in the Controls collection to take part in the page life
			// cycle, postback handling and view state, even though Render writes them out
			// explicitly.
			this.Controls.Add(ddlControl);
			this.Controls.Add(rfvControl);
			this.Controls.Add(vceControl);
			this.Controls.Add(lseControl);
		}

        protected override void OnPreRender(EventArgs e)
        {
            bool exists = false;
            // Scans the page head for a control with the ID "StyleControls"; TextBoxNumeric uses
            // the same ID and resource name, so the page gets one stylesheet link however many of
            // these controls it holds. The page needs a server-side head for Page.Header to exist.
            foreach (Control c in this.Page.Header.Controls)
            {
                if (c.ID == "StyleControls")
                {
                    exists = true;
                }
            }

            // Only the first control to reach PreRender adds the link. The URL comes from the web
            // resource embedded in this assembly.
            if (!exists)
            {
                HtmlGenericControl css = new HtmlGenericControl("link");
                css.ID = "StyleControls";
                css.Attributes.Add("href", this.Page.ClientScript.GetWebResourceUrl(typeof(DropDownList), "TorleVio.Web.UI.Controls.Controls.css"));
                css.Attributes.Add("type", "text/css");
                css.Attributes.Add("rel", "stylesheet");
                this.Page.Header.Controls.Add(css);
            }

            base.OnPreRender(e); 
        }
		
		protected override void Render(HtmlTextWriter writer)
		{
			// Writes this control's own attributes, such as its ID and style, onto the outer
			// table, since the next RenderBeginTag consumes every attribute added so far.
			this.AddAttributesToRender(writer);
			
			writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
			writer.RenderBeginTag(HtmlTextWriterTag.Table);
			
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			ddlControl.RenderControl(writer);
			rfvControl.RenderControl(writer);
			vceControl.RenderControl(writer);
			writer.RenderEndTag();
			writer.RenderEndTag();

			// The search extender goes in its own row hidden with display:none, so it takes no
			// room in the layout while the first row shows the list, the validator and the
			// callout.
			writer.AddAttribute(HtmlTextWriterAttribute.Style,"display:none");
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			lseControl.RenderControl(writer);
			writer.RenderEndTag();
			writer.RenderEndTag();

			writer.RenderEndTag();
		}

		/// <summary>
		/// Binds only the inner list: with DataTextField "Name" and DataValueField "Id", each row
		/// of DataSource becomes an item whose text is its Name and whose value is its Id. The
		/// inner list must already exist, which any use of the properties above ensures.
		/// </summary>
		public void DataBind()
		{
			ddlControl.DataBind();
		}

		/// <summary>
		/// Appends to the end of the inner list. EnsureChildControls has created the list before
		/// the null check, so the item is added even on a call made before the page builds its
		/// controls.
		/// </summary>
		public void AddItem(ListItem item) 
		{
			EnsureChildControls();

			if (ddlControl != null)
			{
				ddlControl.Items.Add(item);
			}
		}

		public void AddItem(string text, string value) 
		{ 
			EnsureChildControls();

			ListItem item = new ListItem(text, value);

			if (ddlControl != null)
			{
				ddlControl.Items.Add(item);
			}
		}
 
		public void AddRange(ListItem[] items) 
		{
			EnsureChildControls();

			if (ddlControl != null)
			{
				ddlControl.Items.AddRange(items);
			}
		}
 
		public void Remove(ListItem item) 
		{ 
			EnsureChildControls();

			if (ddlControl != null)
			{
				ddlControl.Items.Remove(item); 
			}
		}

		/// <summary>
		/// The index is passed through unchecked, so an index outside the item range raises the
		/// collection's exception.
		/// </summary>
		public void RemoveAt(int index) 
		{
			EnsureChildControls();

			if (ddlControl != null)
			{
				ddlControl.Items.RemoveAt(index) ;
			}
		}

		/// <summary>
		/// Re-raises the inner list's event with EventArgs.Empty; OnSelectedIndexChanged then
		/// passes this composite control as the sender, not the inner list.
		/// </summary>
		private void _dropDownList_SelectedIndexChanged(object source, EventArgs e)
		{
			OnSelectedIndexChanged(EventArgs.Empty);
		}
	}
}
