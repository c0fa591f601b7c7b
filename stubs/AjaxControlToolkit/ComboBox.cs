// Stand-in for the AjaxControlToolkit package (not served by NuGet): the ComboBox, with only the
// members that TorleVio.Web.UI.Controls calls. No client-side script library is rebuilt.
using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public enum ComboBoxStyle
    {
        DropDownList = 0,
        DropDown = 1,
        Simple = 2
    }

    public enum ComboBoxAutoCompleteMode
    {
        None = 0,
        Append = 1,
        Suggest = 2,
        SuggestAppend = 3
    }

    public enum ComboBoxItemInsertLocation
    {
        Append = 0,
        Prepend = 1,
        OrdinalText = 2,
        OrdinalValue = 3
    }

    public enum ComboBoxRenderMode
    {
        Inline = 0,
        Block = 1
    }

    public class ComboBoxItemInsertEventArgs : EventArgs
    {
        public ComboBoxItemInsertEventArgs(ListItem item)
        {
            Item = item;
        }

        public ListItem Item { get; private set; }
    }

    /// <summary>
    /// A list that renders its items as a select, or, where DropDownStyle lets the user type, as
    /// a text input with a datalist of the item texts; a typed text that matches no item is
    /// inserted as a new one.
    /// </summary>
    [ValidationProperty("SelectedItem")]
    public class ComboBox : ListControl, IPostBackDataHandler
    {
        public ComboBoxStyle DropDownStyle
        {
            get { return (ComboBoxStyle)(ViewState["DropDownStyle"] ?? ComboBoxStyle.DropDown); }
            set { ViewState["DropDownStyle"] = value; }
        }

        /// <summary>
        /// Only stored here and never read, so it changes nothing in the output; in the toolkit it
        /// sets how the client script completes typed text from the items.
        /// </summary>
        public ComboBoxAutoCompleteMode AutoCompleteMode
        {
            get { return (ComboBoxAutoCompleteMode)(ViewState["AutoCompleteMode"] ?? ComboBoxAutoCompleteMode.None); }
            set { ViewState["AutoCompleteMode"] = value; }
        }

        public bool CaseSensitive
        {
            get { return (bool)(ViewState["CaseSensitive"] ?? false); }
            set { ViewState["CaseSensitive"] = value; }
        }

        public ComboBoxItemInsertLocation ItemInsertLocation
        {
            get { return (ComboBoxItemInsertLocation)(ViewState["ItemInsertLocation"] ?? ComboBoxItemInsertLocation.Append); }
            set { ViewState["ItemInsertLocation"] = value; }
        }

        public ComboBoxRenderMode RenderMode
        {
            get { return (ComboBoxRenderMode)(ViewState["RenderMode"] ?? ComboBoxRenderMode.Inline); }
            set { ViewState["RenderMode"] = value; }
        }

        public event EventHandler<ComboBoxItemInsertEventArgs> ItemInserted;

        bool Typed
        {
            get { return DropDownStyle != ComboBoxStyle.DropDownList; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return Typed ? HtmlTextWriterTag.Input : HtmlTextWriterTag.Select; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (Typed)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
                writer.AddAttribute("list", ClientID + "_list");
                writer.AddAttribute(HtmlTextWriterAttribute.Value, SelectedItem != null ? SelectedItem.Text : string.Empty);
            }
            if (AutoPostBack && Page != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, string.Empty));
            }
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, RenderMode == ComboBoxRenderMode.Block ? "block" : "inline");
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!Typed)
            {
                base.RenderContents(writer);
            }
        }

        /// <summary>
        /// A typed style renders here as an input plus a datalist of the item texts, and a list
        /// style as a plain select. The toolkit's ComboBox instead renders a text box, a drop-down
        /// button and an item list worked by its client script.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            if (Typed)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_list");
                writer.RenderBeginTag("datalist");
                foreach (ListItem item in Items)
                {
                    // A picked option fills the input with its value, so it carries the text that
                    // LoadPostData matches.
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Text);
                    writer.RenderBeginTag(HtmlTextWriterTag.Option);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null)
            {
                return false;
            }
            int index = -1;
            for (int i = 0; i < Items.Count && index < 0; i++)
            {
                if (Typed ? string.Compare(Items[i].Text, posted, !CaseSensitive) == 0 : Items[i].Value == posted)
                {
                    index = i;
                }
            }
            if (index < 0 && Typed && posted.Length > 0)
            {
                ListItem item = new ListItem(posted);
                index = InsertIndex(item);
                Items.Insert(index, item);
                if (ItemInserted != null)
                {
                    ItemInserted(this, new ComboBoxItemInsertEventArgs(item));
                }
            }
            if (index == SelectedIndex)
            {
                return false;
            }
            SelectedIndex = index;
            return true;
        }

        int InsertIndex(ListItem item)
        {
            int index = 0;
            switch (ItemInsertLocation)
            {
                case ComboBoxItemInsertLocation.Prepend:
                    return 0;
                case ComboBoxItemInsertLocation.OrdinalText:
                    while (index < Items.Count && string.Compare(Items[index].Text, item.Text, StringComparison.Ordinal) <= 0) index++;
                    return index;
                case ComboBoxItemInsertLocation.OrdinalValue:
                    while (index < Items.Count && string.Compare(Items[index].Value, item.Value, StringComparison.Ordinal) <= 0) index++;
                    return index;
                default:
                    return Items.Count;
            }
        }

        public void RaisePostDataChangedEvent()
        {
            OnSelectedIndexChanged(EventArgs.Empty);
        }
    }
}
