/*
 * Wraps an AjaxControlToolkit ComboBox, a RequiredFieldValidator that checks it, and a
 * ValidatorCalloutExtender that shows that validator's message, all in one composite web control.
 * Nearly every property and item method first calls EnsureChildControls and then forwards to one
 * of these children, so they are built on demand however early they are touched.
 * CreateChildControls builds and links the children by ID. OnPreRender adds one stylesheet link to
 * the page header, and Render writes the children inside nested tables. The inner combo's
 * SelectedIndexChanged is raised again as this control's own event, and each list item gets a
 * "_value" attribute when data is bound, when an item is inserted and at render time.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Drawing.Design;

namespace TorleVio.Web.UI.Controls
{
	/// <summary>
	/// Controla combo con validacion
	/// </summary>
	[DefaultProperty("Text"), 
	ToolboxData("<{0}:ComboBox runat=server></{0}:ComboBox>"),
	ToolboxBitmap(typeof(System.Web.UI.WebControls.DropDownList)), 
	AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level=System.Web.AspNetHostingPermissionLevel.Minimal), 
	AspNetHostingPermission(System.Security.Permissions.SecurityAction.Demand, Level=System.Web.AspNetHostingPermissionLevel.Minimal)]
	public class ComboBox : CompositeControl
	{
		#region Campos

		/// <summary>
		/// Inner combo; null until CreateChildControls runs, which is why every accessor calls
		/// EnsureChildControls first.
		/// </summary>
		AjaxControlToolkit.ComboBox ddlControl;
		/// <summary>
		/// Required check on the inner combo; created disabled, so nothing is validated until
		/// EnabledValidator is set to true.
		/// </summary>
		RequiredFieldValidator rfvControl;
		AjaxControlToolkit.ValidatorCalloutExtender vceControl;

		#endregion

		#region PROPIEDADES

		[Category("Behavior"), DefaultValue(""), Localizable(true), Bindable(true)]
		public bool AutoPostBack
		{
			get
			{
				// Calling EnsureChildControls here builds the children if the page has not yet
				// done so, so a property set from markup or early code lands on a real control
				// instead of a null field; the same pattern repeats in every property below.
				EnsureChildControls();

				return ddlControl.AutoPostBack;
			}
			set
			{
				EnsureChildControls();

				ddlControl.AutoPostBack = value;
			}
		}

		/// <summary>
		/// texto relacionado al combo
		/// </summary>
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

		/// <summary>
		/// obtiene el valor seleccionado del combo
		/// </summary>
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

		[Category("Default"), DefaultValue(""), Localizable(true), Bindable(true)]
		public ListItemCollection Items
		{
			get
			{
				EnsureChildControls();

				// Callers get the inner combo's own collection, so adding or removing through it
				// changes the combo directly, just as AddItem and Remove do.
				return ddlControl.Items;
			}
		}

		/// <summary>
		/// ancho
		/// </summary>
		[Category("Layout"), DefaultValue(""), Localizable(true), Bindable(true)]
		public override Unit Width
		{
			get
			{
				// Width is kept on the inner combo, not in this control's own style, so the outer
				// table written by Render gets no width from it; Height below works the same way.
				EnsureChildControls();

				return ddlControl.Width;
			}
			set
			{
				EnsureChildControls();

				ddlControl.Width = value;
			}
		}

		/// <summary>
		/// alto
		/// </summary>
		[Category("Layout"), DefaultValue(""), Localizable(true), Bindable(true)]
		public override Unit Height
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
		/// Para obtener el control de validacion
		/// </summary>
		[Category("Controls"), DefaultValue(""), Localizable(true), Bindable(true)]
		public RequiredFieldValidator ControlRequiredFieldValidator
		{
			get
			{
				// Exposes the validator itself, so settings without a property here can be changed
				// directly.
				EnsureChildControls();

				return rfvControl;
			}
		}

		/// <summary>
		/// Para obtner el control combobo
		/// </summary>
		[Category("Controls"), DefaultValue(""), Localizable(true), Bindable(true)]
		public AjaxControlToolkit.ComboBox ControlComboBox
		{
			get
			{
				EnsureChildControls();

				return ddlControl;
			}
		}

		[Category("Validator"), DefaultValue(false), Localizable(true), Bindable(true)]
		public bool EnabledValidator
		{
			get
			{
				EnsureChildControls();

				// Starts as false because CreateChildControls disables the validator.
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
		
		[Category("Appearance"), DefaultValue(""), Localizable(true), Bindable(true)]
		public AjaxControlToolkit.ComboBoxStyle DropDownStyle
		{
			get
			{
				EnsureChildControls();

				return ddlControl.DropDownStyle;
			}
			set
			{
				EnsureChildControls();

				ddlControl.DropDownStyle = value;
			}
		}
		
		[Category("Appearance"), DefaultValue(""), Localizable(true), Bindable(true)]
		public AjaxControlToolkit.ComboBoxAutoCompleteMode AutoCompleteMode
		{
			get
			{
				EnsureChildControls();

				return ddlControl.AutoCompleteMode;
			}
			set
			{
				EnsureChildControls();

				ddlControl.AutoCompleteMode = value;
			}
		}

		[Category("Appearance"), DefaultValue(""), Localizable(true), Bindable(true)]
		public bool CaseSensitive
		{
			get
			{
				EnsureChildControls();

				return ddlControl.CaseSensitive;
			}
			set
			{
				EnsureChildControls();

				ddlControl.CaseSensitive = value;
			}
		}
		
		[Category("Appearance"), DefaultValue(""), Localizable(true), Bindable(true)]
		public AjaxControlToolkit.ComboBoxItemInsertLocation ItemInsertLocation
		{
			get
			{
				EnsureChildControls();

				return ddlControl.ItemInsertLocation;
			}
			set
			{
				EnsureChildControls();

				ddlControl.ItemInsertLocation = value;
			}
		}
		
		#endregion

		#region Overrides

		/// <summary>
		/// Only ensures the children exist; unlike the base behaviour it does not mark them as
		/// stale first, so existing children are kept rather than rebuilt.
		/// </summary>
		protected override void RecreateChildControls()
		{
			EnsureChildControls();
		}

		/// <summary>
		/// Crea los controles componentes.
		/// </summary>
		protected override void CreateChildControls()
		{
			// Clearing first keeps a second call from leaving two sets of children.
			Controls.Clear();

			ddlControl = new AjaxControlToolkit.ComboBox();
			// Fixed IDs are enough because the composite control is a naming container; the
			// validator finds the combo, and the extender finds the validator, by these IDs.
			ddlControl.ID = "ddlControl1";
			ddlControl.SelectedIndexChanged += new EventHandler(_comboBox_SelectedIndexChanged);
			ddlControl.DataBound += new EventHandler(_ddlControl_DataBound);
			ddlControl.ItemInserted += new EventHandler<AjaxControlToolkit.ComboBoxItemInsertEventArgs>(_ddlControl_ItemInserted);
			// These are only starting values; setters such as DropDownStyle or CaseSensitive run
			// after EnsureChildControls and overwrite them.
			ddlControl.DropDownStyle = AjaxControlToolkit.ComboBoxStyle.DropDownList;
			ddlControl.AutoCompleteMode = AjaxControlToolkit.ComboBoxAutoCompleteMode.SuggestAppend;
			ddlControl.CaseSensitive = false;
			ddlControl.ItemInsertLocation = AjaxControlToolkit.ComboBoxItemInsertLocation.Append;
			ddlControl.RenderMode = AjaxControlToolkit.ComboBoxRenderMode.Block;

			rfvControl = new RequiredFieldValidator();
			rfvControl.ID = "rfValidator1";
			rfvControl.ControlToValidate = ddlControl.ID;
			rfvControl.Text = "Failed validation.";
			// The validator draws no text of its own; the callout extender shows its ErrorMessage
			// instead.
			rfvControl.Display = ValidatorDisplay.None;
			rfvControl.SetFocusOnError = true;
			rfvControl.ErrorMessage = "Campo requrido";
			rfvControl.Enabled = false;

			vceControl = new AjaxControlToolkit.ValidatorCalloutExtender();
			vceControl.ID = "vceControl1";
			vceControl.TargetControlID = rfvControl.ID;
			vceControl.HighlightCssClass = "validatorCalloutHighlight";

			// Adding the children to Controls lets them take part in the page lifecycle and be
			// found by ID. They are still drawn only where Render places them.
			Controls.Add(ddlControl);
			Controls.Add(rfvControl);
			Controls.Add(vceControl);
		}

		protected override void OnPreRender(EventArgs e) 
		{
			// Looks for a header control with the ID "StyleControls" so that several of these
			// controls on one page add only one stylesheet link; this needs a server-side page
			// header.
			bool exists = false;
			foreach (Control ctl in Page.Header.Controls)
			{
				if (ctl.ID == "StyleControls")
				{
					exists = true;
				}
			}
			if (!exists)
			{
				HtmlGenericControl css = new HtmlGenericControl("link");
				css.ID = "StyleControls";
				// The link points to a stylesheet embedded in this assembly under that resource
				// name.
				css.Attributes.Add("href", Page.ClientScript.GetWebResourceUrl(typeof(ComboBox), "TorleVio.Web.UI.Controls.Controls.css"));
				css.Attributes.Add("type", "text/css");
				css.Attributes.Add("rel", "stylesheet");
				Page.Header.Controls.Add(css);
				
			}

			base.OnPreRender(e);	
		}
		
		protected override void Render(HtmlTextWriter writer)
		{
			// Writes this control's own id and style attributes onto the outer table.
			AddAttributesToRender(writer);

			writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0", false);
			writer.RenderBeginTag(HtmlTextWriterTag.Table);
				writer.RenderBeginTag(HtmlTextWriterTag.Tr);
					// cmb y dentro las validaciones
					writer.RenderBeginTag(HtmlTextWriterTag.Td);
						writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0", false);
						writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0", false);
						writer.RenderBeginTag(HtmlTextWriterTag.Table);
						writer.RenderBeginTag(HtmlTextWriterTag.Tr);
							// The cell holding the children gets an id built from ClientID plus
							// "_bcmb" and the class "bcmb".
							writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_bcmb");
							writer.AddAttribute(HtmlTextWriterAttribute.Class, "bcmb");
							writer.RenderBeginTag(HtmlTextWriterTag.Td);
							if (ddlControl.Items.Count > 0)
							{
								// Basado en esto se hacen las comparacoines en el core.torlevio.js
								foreach (ListItem li in ddlControl.Items)
								{
									// Items added straight through Items or AddItem do not pass
									// through DataBound or ItemInserted, so they are stamped here
									// just before output.
									li.Attributes.Add("_value", li.Value);
								}
							}
							// The children are drawn here by hand so that the combo, the validator
							// and the callout all sit in the same table cell.
							ddlControl.RenderControl(writer);
							rfvControl.RenderControl(writer);
							vceControl.RenderControl(writer);
							// The six end tags close, in order, the inner cell, the inner row, the
							// inner table, the outer cell, the outer row and the outer table.
							writer.RenderEndTag();
						writer.RenderEndTag();
						writer.RenderEndTag();
					writer.RenderEndTag();

					
				writer.RenderEndTag();
			writer.RenderEndTag();
		}

		#endregion
		
		#region METODOS PUBLICOS

		public void DataBind()
		{
			// Binds only the inner combo, which raises DataBound, and _ddlControl_DataBound then
			// stamps every bound item.
			ddlControl.DataBind();
		}

		public void AddItem(ListItem item)
		{
			EnsureChildControls();

			// After EnsureChildControls this check passes, so the item is always added.
			if (ddlControl != null)
			{
				ddlControl.Items.Add(item);
			}
		}

		public void AddItem(string text, string value)
		{
			EnsureChildControls();

			ListItem li = new ListItem(text, value);
			if (ddlControl != null)
			{
				ddlControl.Items.Add(li);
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

		public void RemoveAt(int index)
		{
			EnsureChildControls();

			if (ddlControl != null)
			{
				// Uses the index in the inner combo's list; the list throws if the index is out of
				// range.
				ddlControl.Items.RemoveAt(index);
			}
		}
		#endregion

		#region EVENTOS

		/// <summary>
		/// One static key shared by all instances; each instance keeps its own handlers under it in
		/// its Events list.
		/// </summary>
		private static readonly object EventSelectedIndexChanged = new object();

		[Category("Action"), Description("Se dispara cuando el valor combo es cambiado")]
		public event EventHandler SelectedIndexChanged
		{
			add
			{
				Events.AddHandler(EventSelectedIndexChanged, value);
			}
			remove
			{
				Events.RemoveHandler(EventSelectedIndexChanged, value);
			}
		}

		/// <summary>
		/// Raises the SelectedIndexChanged event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			// Lookup gives null when no handler is attached, so the event is raised only if
			// someone has subscribed.
			EventHandler handler = (EventHandler) Events[EventSelectedIndexChanged];
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// cuando se hace el postback
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e"></param>
		private void _comboBox_SelectedIndexChanged(object source, EventArgs e) 
		{
			// Raised with this control as sender and empty arguments, so subscribers never see the
			// inner combo or its event arguments.
			OnSelectedIndexChanged(EventArgs.Empty);
		}

		private void _ddlControl_ItemInserted(object sender, AjaxControlToolkit.ComboBoxItemInsertEventArgs e) 
		{
			// New items get the same "_value" attribute as bound and rendered items, so all items
			// carry it.
			e.Item.Attributes.Add("_value", e.Item.Value);
		}

		private void _ddlControl_DataBound(object sender, EventArgs e) 
		{
			foreach (ListItem li in ddlControl.Items)
			{
				// After a bind, every item in the list gets its value copied into the "_value"
				// attribute.
				li.Attributes.Add("_value", li.Value);
			}
		}
		#endregion
	}
}
