/*
 * Extends the ASP.NET GridView with client-side row hover and selection hooks, optional
 * click-to-select postbacks, a scrolling layout, and Excel or CSV export of the current page's
 * rows. Style and behavior switches live in ViewState, so they survive postbacks. On each request,
 * OnRowCreated tags every data row with mouse handlers, and OnPreRender adds the stylesheet link
 * and the script resource. Render then either hands off to the base grid or, with AllowScroll on,
 * wraps it in a separately drawn header table, a scrolling body, a horizontal scroll strip and a
 * custom pager whose links post Sort$ and Page$ commands back to the grid. The export methods
 * rebuild values from cell text and write the file straight into the response, which they end.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Drawing;
using ClosedXML.Excel;
using System.Web;

namespace TorleVio.Web.UI.Controls {
    /// <summary>
    /// Inherits the framework GridView, so base properties, events and data binding keep working;
    /// the members below only add to rendering, row scripts and export.
    /// </summary>
    [DefaultProperty("Text")]
    [ToolboxData("<{0}:GridView runat=server></{0}:GridView>")]
    [ToolboxBitmap(typeof(GridView), "GridView.png")]
    public class GridView : System.Web.UI.WebControls.GridView {
        #region Properties

        /// <summary>
        /// Stored under its own ViewState key, so a value set in markup or code survives postbacks.
        /// While unset, the getter returns RGB(56, 174, 224) without storing it.
        /// </summary>
        [Category("Style")]
        [DefaultValue("")]
        [Localizable(true)]
        [Bindable(true)]
        public Color MouseOverColor {
            get {
                if( ViewState["_mouseOverColor"] != null ) {
                    return (Color)ViewState["_mouseOverColor"];
                } else {
                    return Color.FromArgb(56, 174, 224);
                }
            }
            set {
                ViewState["_mouseOverColor"] = value;
            }
        }

        /// <summary>
        /// Same ViewState pattern as MouseOverColor, reading as white until set.
        /// </summary>
        [Category("Style")]
        [DefaultValue("")]
        [Localizable(true)]
        [Bindable(true)]
        public Color TextOverColor {
            get {
                if (ViewState["_textOverColor"] != null) {
                    return (Color)ViewState["_textOverColor"];
                } else {
                    return System.Drawing.Color.White;
                }
            }
            set {
                ViewState["_textOverColor"] = value;
            }
        }

        /// <summary>
        /// Reads as RGB(170, 222, 243) until a value is stored.
        /// </summary>
        [Category("Style")]
        [DefaultValue("")]
        [Localizable(true)]
        [Bindable(true)]
        public Color SelectedRowColor {
            get {
                if (ViewState["_selectedRowColor"] != null) {
                    return (Color)ViewState["_selectedRowColor"];
                } else {
                    return Color.FromArgb(170, 222, 243);
                }
            }
            set {
                ViewState["_selectedRowColor"] = value;
            }
        }

        [Category("Style")]
        [DefaultValue("")]
        [Localizable(true)]
        [Bindable(true)]
        public Color SelectedRowTextColor {
            get {
                if (ViewState["_selectedRowTextColor"] != null) {
                    return (Color)ViewState["_selectedRowTextColor"];
                } else {
                    return System.Drawing.Color.Black;
                }
            }
            set {
                ViewState["_selectedRowTextColor"] = value;
            }
        }

        /// <summary>
        /// Reads false until set to true. When true, Render makes a click anywhere on a data row
        /// post a Select command for that row.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue("")]
        [Localizable(true)]
        [Bindable(true)]
        public bool AutoPostBack {
            get {
                return (ViewState["_AutoPostBack"] != null && (bool)ViewState["_AutoPostBack"]);
            }
            set {
                ViewState["_AutoPostBack"] = value;
            }
        }

        /// <summary>
        /// Switches Render to the scrolling layout, where the base header is hidden and redrawn as
        /// a table of its own.
        /// </summary>
        [Category("Layout")]
        [DefaultValue(false)]
        [Localizable(true)]
        [Bindable(true)]
        public bool AllowScroll {
            get {
                return (ViewState["_AllowScroll"] != null && (bool)ViewState["_AllowScroll"] == true);
            }
            set {
                ViewState["_AllowScroll"] = value;
                // Setting false leaves ShowHeader as it is, so turning scrolling off later does
                // not bring the base header back by itself.
                if (value) {
                    this.ShowHeader = false;
                }
            }
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Runs before rendering on each request: it adds the shared stylesheet once per page,
        /// forces Spanish pager texts and registers the grid's script. Page.Header must exist, so
        /// the page needs a server-side head element.
        /// </summary>
        protected override void OnPreRender(EventArgs e) {
            bool exists = false;

            // Several grids on one page share one link: the loop looks for the ID this method
            // gives the link, and only the first grid to get here adds it.
            foreach (Control c in this.Page.Header.Controls) {
                if (c.ID == "StyleControls") {
                    exists = true;
                }
            }

            if (!exists) {
                HtmlGenericControl css = new HtmlGenericControl("link");
                css.ID = "StyleControls";
                css.Attributes.Add("href", this.Page.ClientScript.GetWebResourceUrl(typeof(GridView), "TorleVio.Web.UI.Controls.Controls.css"));
                css.Attributes.Add("type", "text/css");
                css.Attributes.Add("rel", "stylesheet");
                this.Page.Header.Controls.Add(css);
            }

            // These overwrite any pager texts set in markup or code, on every request.
            this.PagerSettings.FirstPageText = "Primero";
            this.PagerSettings.LastPageText = "Último";
            this.PagerSettings.NextPageText = "Siguiente";
            this.PagerSettings.PreviousPageText = "Anterior";

            base.OnPreRender(e);

            // Registration is keyed by type and resource name, so the script is emitted once
            // however many grids the page holds.
            Page.ClientScript.RegisterClientScriptResource(typeof(GridView), "TorleVio.Web.UI.Controls.GridView.js");
        }

        /// <summary>
        /// Without AllowScroll, only the row attributes below are added before the base render.
        /// With it, the output is, in order: an optional caption div, a header div holding a
        /// one-row table of column titles, the base grid in a scrolling container, a horizontal
        /// scroll strip and, when paging, a custom pager.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) {
            String headerClassName = string.Empty;
            ClientScriptManager cs = Page.ClientScript;

            // The base header row is hidden and its CSS class swapped for gridViewHiddenHeader;
            // the original class is kept in headerClassName for the drawn header div.
            if (AllowScroll) {
                ShowHeader = false;

                headerClassName = this.HeaderStyle.CssClass;
                this.HeaderStyle.CssClass = "gridViewHiddenHeader";                            
            }

            // The final true argument registers the postback for event validation, so the Select$
            // argument is accepted on the next request.
            if (AutoPostBack) {
                foreach (GridViewRow row in this.Rows) {
                    row.Attributes["onclick"] = cs.GetPostBackClientHyperlink(this, "Select$" + row.RowIndex, true);
                }
            }

            // In scroll mode, body cells get the same wrapping, border color and padding as the
            // drawn header cells in the column loop below.
            foreach (GridViewRow row in this.Rows) {
                if (AllowScroll) {
                    foreach (TableCell tc in row.Cells) {
                        tc.Style.Add("word-wrap", "break-word");
                        tc.Style.Add("border-color", "#BDBDBD");
                        tc.Style.Add("padding-left", "2px");
                        tc.Style.Add("padding-right", "2px");
                    }
                }
            }

            // Each row records, as its OriginalClassName HTML attribute, the class its current
            // state maps to: edit, selected, alternate or normal.
            foreach (GridViewRow row in this.Rows) {
                row.Attributes.Add("OriginalClassName", GetRowStyleCssClass(row.RowState));
            }

            if (AllowScroll) {
                // gridWidth is read before Width is overwritten below, so the outer divs keep the
                // grid's declared width. For example, Width 80% gives "80%", 600px gives "600px"
                // and an unset width gives "0px".
                Unit gridWidth = this.Width;
                String unitWidth = string.Empty;

                if (gridWidth.ToString().Contains("%")) {
                    unitWidth = "%";
                } else {
                    unitWidth = "px";
                }

                if (string.IsNullOrEmpty(headerClassName)) {
                    headerClassName = "GridViewHeader";
                }

                // The caption moves into its own div above the header, styled by CaptionAlign, and
                // Caption is then cleared so the base table writes no caption of its own. View
                // state is saved before Render, so the cleared value is not carried to the next
                // request.
                if (!string.IsNullOrEmpty(Caption.Trim())) {
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, "gCaption");
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, headerClassName);

                    // Top and Bottom set vertical-align rather than text-align, NotSet centers,
                    // and any other value writes no style attribute.
                    switch (CaptionAlign) {
                        case TableCaptionAlign.Bottom:
                            writer.AddAttribute(HtmlTextWriterAttribute.Style, "width: " + gridWidth.Value.ToString() + unitWidth + ";border:1px; border-bottom:0px; border-style:solid;padding-top:2px;padding-bottom:2px;overflow:hidden;vertical-align:bottom;");
                            break;
                        case TableCaptionAlign.Left:
                            writer.AddAttribute(HtmlTextWriterAttribute.Style, "width: " + gridWidth.Value.ToString() + unitWidth + ";border:1px; border-bottom:0px; border-style:solid;padding-top:2px;padding-bottom:2px;overflow:hidden;text-align:left;");
                            break;
                        case TableCaptionAlign.NotSet:
                            writer.AddAttribute(HtmlTextWriterAttribute.Style, "width: " + gridWidth.Value.ToString() + unitWidth + ";border:1px; border-bottom:0px; border-style:solid;padding-top:2px;padding-bottom:2px;overflow:hidden;text-align:center;");
                            break;
                        case TableCaptionAlign.Right:
                            writer.AddAttribute(HtmlTextWriterAttribute.Style, "width: " + gridWidth.Value.ToString() + unitWidth + ";border:1px; border-bottom:0px; border-style:solid;padding-top:2px;padding-bottom:2px;overflow:hidden;text-align:Right;");
                            break;
                        case TableCaptionAlign.Top:
                            writer.AddAttribute(HtmlTextWriterAttribute.Style, "width: " + gridWidth.Value.ToString() + unitWidth + ";border:1px; border-bottom:0px; border-style:solid;padding-top:2px;padding-bottom:2px;overflow:hidden;vertical-align:top;");
                            break;
                        default:
                            break;
                    }

                    writer.RenderBeginTag(HtmlTextWriterTag.Div);
                    writer.Write(this.Caption);
                    this.Caption = "";
                    writer.RenderEndTag();
                }

                writer.AddAttribute(HtmlTextWriterAttribute.Id, "gHeader");
                writer.AddAttribute(HtmlTextWriterAttribute.Style, "width: " + gridWidth.Value.ToString() + unitWidth + ";border:1px; border-style:solid;padding-top:2px;padding-bottom:2px;overflow:hidden;");
                writer.AddAttribute(HtmlTextWriterAttribute.Class, headerClassName);
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                writer.AddAttribute(HtmlTextWriterAttribute.Id, "headerTblVisible");

                String columnUnit = "";
                // getWidth sums the visible column widths and reports the unit of the last visible
                // one. For example, columns of 100px, 150px and 50px give 300, so the grid becomes
                // 300px and the header table 334px; a sum of 0 makes the header table 200px.
                // Unit.Pixel truncates, and a percent sum such as 30% + 70% still becomes 100px.
                double widthColumn = getWidth(ref columnUnit);
                this.Width = Unit.Pixel((int)widthColumn);

                writer.AddAttribute(HtmlTextWriterAttribute.Style, "width: " + (widthColumn != 0 ? (widthColumn + 34).ToString() + columnUnit : "200px") + "; border-top-width:0px;border-right-width:1px;border-bottom-width:0px;border-left-width:0;table-layout: fixed;padding-left:1px;padding-right:1px;");
                writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
                writer.AddAttribute(HtmlTextWriterAttribute.Rules, "all");

                writer.RenderBeginTag(HtmlTextWriterTag.Table);

                String lastColumnUnit = string.Empty;
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                // columnCount counts hidden columns too, and i advances for every column, so the
                // extra 18 goes only to the last declared column, and only when it is visible. For
                // example, a last column of 80px gets a header cell of 98px.
                int columnCount = this.Columns.Count;
                int i = 0;
                foreach (DataControlField dc in this.Columns) {
                    if (dc.Visible) {
                        if (columnCount - 1 == i) {
                            if (dc.ItemStyle.Width.ToString().Contains("%")) {
                                lastColumnUnit = "%";
                            } else {
                                lastColumnUnit = "px";
                            }

                            writer.AddAttribute(HtmlTextWriterAttribute.Style, "word-wrap:break-word;width:" + (dc.ItemStyle.Width.Value + 18).ToString() + lastColumnUnit + ";border-color:#BDBDBD;padding-left:2px;padding-right:2px;");

                        } else {
                            writer.AddAttribute(HtmlTextWriterAttribute.Style, "word-wrap:break-word;width:" + dc.ItemStyle.Width.ToString() + ";border-color:#BDBDBD;padding-left:2px;padding-right:2px;");
                        }

                        writer.RenderBeginTag(HtmlTextWriterTag.Td);

                        // WriteFullBeginTag wraps its argument in angle brackets, so the string
                        // ending in "</a" becomes a complete element: <a ...>HeaderText</a>.
                        if (AllowSorting) {
                            // The link posts "Sort$" followed by the field's sort expression, as the
                            // base header's sort links do.
                            writer.WriteFullBeginTag("a class='gridViewSortHeader' href=\"javascript:__doPostBack('" + this.UniqueID + "','Sort$" + dc.SortExpression + "')\"" + ">" + dc.HeaderText + "</a");
                        } else {
                            writer.Write(dc.HeaderText);
                        }

                        writer.RenderEndTag();
                    }

                    i = i + 1;
                }

                writer.RenderEndTag();

                writer.RenderEndTag(); // Table
                writer.RenderEndTag(); // Div

                // The id and style are queued on the writer without a tag of their own;
                // HtmlTextWriter puts pending attributes on the next tag opened with
                // RenderBeginTag, which happens inside base.Render.
                writer.AddAttribute(HtmlTextWriterAttribute.Id, "bodyTable", false);

                // The grid's Height becomes the container's height and is then reset, so the table
                // grows with its rows and the container scrolls vertically.
                writer.AddAttribute(HtmlTextWriterAttribute.Style, "width: " + gridWidth.Value.ToString() + unitWidth + "; height:" + this.Height + ";border-top-width:0px;border-bottom-width:0px;border-left-width:1px;border-right-width:1px; border-style:solid;overflow-x: hidden; overflow-y: scroll;");
                this.Height = new Unit();
                // The body table uses the same column sum plus 34 as the header table, so the
                // header and body columns line up. This value is always in px, even when
                // columnUnit is "%".
                this.Style.Add("width", (widthColumn + 34).ToString() + "px");
                this.Style.Add("table-layout", "fixed");
                this.Style.Add("border-top-width", "0px");
                this.Style.Add("border-right-width", "1px");
                this.Style.Add("border-bottom-width", "1px");
                this.Style.Add("border-left-width", "1px");
                this.Style.Add("border-color", "#BDBDBD");
                this.Style.Add("padding-left", "1px");
                this.Style.Add("padding-right", "1px");

                // The base pager is hidden by class, because the custom pager below replaces it.
                this.PagerStyle.CssClass = "gridViewHiddenPager";
                base.Render(writer);

                writer.AddAttribute(HtmlTextWriterAttribute.Id, "footerScroll", false);
                // The strip shows only when the grid is narrower than the column sum. For example,
                // gridWidth 600 and columns summing to 700 give display:block with a scrollbar,
                // while 800 hides it. The comparison uses raw values, whatever their units.
                writer.AddAttribute(HtmlTextWriterAttribute.Style, "width: " + gridWidth.Value.ToString() + unitWidth + "; overflow-x:" + (gridWidth.Value >= widthColumn ? "none" : "auto") + "; display:" + (gridWidth.Value >= widthColumn ? "none" : "block") + "; height:17px;border-width:0px;border-right-width: 1px;border-left-width: 1px;border-bottom-width: 1px; border-style:solid");
                // On every scroll, the strip calls the client function scrollHorizontal, passing
                // itself.
                writer.AddAttribute("onscroll", "scrollHorizontal(this);");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                // An invisible copy of the header row, as wide as the header table, gives the
                // strip its scrollable width.
                writer.AddAttribute(HtmlTextWriterAttribute.Style, "width:" + (widthColumn == 0 ? "200px" : ((widthColumn + 34).ToString() + columnUnit)) + ";border-top-width: 0px; border-right-width: 0px; border-bottom-width: 0px; border-left-width: 0px; border-collapse: collapse; table-layout: fixed;visibility:hidden;padding-left:1px;padding-right:1px;");
                writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
                writer.AddAttribute(HtmlTextWriterAttribute.Rules, "all");

                writer.RenderBeginTag(HtmlTextWriterTag.Table);

                writer.RenderBeginTag(HtmlTextWriterTag.Tr);

                bool widthReduced = false;

                foreach (DataControlField dc in this.Columns) {
                    if (dc.Visible) {
                        // Only the first visible column wider than 17 is narrowed by 17 in its own
                        // unit; the others keep their width. For example, 120px and 80px become
                        // 103px and 80px.
                        if (dc.ItemStyle.Width.Value > 17 && !widthReduced) {
                            widthReduced = true;

                            writer.AddAttribute(HtmlTextWriterAttribute.Style, "word-wrap:break-word;width:" + new Unit(dc.ItemStyle.Width.Value - 17, dc.ItemStyle.Width.Type).ToString() + ";padding-left:2px;padding-right:2px;");
                        } else {
                            writer.AddAttribute(HtmlTextWriterAttribute.Style, "word-wrap:break-word;width:" + dc.ItemStyle.Width.ToString() + ";padding-left:2px;padding-right:2px;");
                        }

                        writer.RenderBeginTag(HtmlTextWriterTag.Td);
                        writer.Write(dc.HeaderText);
                        writer.RenderEndTag();
                    }
                }

                writer.RenderEndTag(); // Tr
                writer.RenderEndTag(); // Table
                writer.RenderEndTag(); // Div


                // The pager items are floated right in reverse order, so they read left to right
                // as First, Prev, page label, Next, Last.
                if (AllowPaging) {
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, "footerPag", false);
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "gridViewFooterPag", false);
                    writer.AddAttribute(HtmlTextWriterAttribute.Style, "width: " + gridWidth.Value.ToString() + unitWidth + ";text-align:right");
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);

                    // Next and Last appear when there are pages and the current one is not the
                    // last. For example, PageIndex 2 with PageCount 5 gives 3 != 5, so both show;
                    // on page 5 of 5, or with 0 pages, they are left out.
                    if ((PageIndex + 1) != PageCount && PageCount > 0) {
                        writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, "4px 2px 2px 2px");
                        writer.AddStyleAttribute("float", "right;");
                        writer.AddAttribute(HtmlTextWriterAttribute.Id, "btnLast");
                        writer.RenderBeginTag(HtmlTextWriterTag.Div);

                        // The grid's own postback handling reads the Page$ argument and pages just
                        // as its base pager links would.
                        writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "javascript:__doPostBack('" + this.UniqueID + "','Page$Last')", false);
                        writer.AddStyleAttribute(HtmlTextWriterStyle.Cursor, "Pointer");
                        writer.RenderBeginTag(HtmlTextWriterTag.A);
                        // WriteFullBeginTag adds the angle brackets, so the trailing slash yields
                        // a self-closed img element.
                        writer.WriteFullBeginTag("img alt='Último' title='Último' class='gridViewPagLast' /");
                        writer.RenderEndTag();//a

                        writer.RenderEndTag();
                        writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, "4px 2px 2px 2px");
                        writer.AddStyleAttribute("float", "right;");
                        writer.AddAttribute(HtmlTextWriterAttribute.Id, "btnNext");
                        writer.RenderBeginTag(HtmlTextWriterTag.Div);

                        writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "javascript:__doPostBack('" + this.UniqueID + "','Page$Next')", false);
                        writer.AddStyleAttribute(HtmlTextWriterStyle.Cursor, "Pointer");
                        writer.RenderBeginTag(HtmlTextWriterTag.A);
                        writer.WriteFullBeginTag("img alt='Siguiente' title='Siguiente' class='gridViewPagSig' /");
                        writer.RenderEndTag();//a

                        writer.RenderEndTag();
                    }

                    writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, "2px 2px 2px 2px");
                    writer.AddStyleAttribute("float", "right;");
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);

                    // PageIndex is zero-based, hence the +1: index 0 of 3 pages reads "Pag. 1 de
                    // 3".
                    if (PageCount > 0) {
                        writer.WriteEncodedText("Pag. " + (PageIndex + 1) + " de " + PageCount);
                    } else {
                        writer.WriteEncodedText("Sin Páginas");
                    }

                    writer.RenderEndTag();


                    // Prev and First appear from the second page on.
                    if (PageIndex > 0) {
                        writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, "4px 2px 2px 2px");
                        writer.AddStyleAttribute("float", "right;");
                        writer.AddAttribute(HtmlTextWriterAttribute.Id, "btnPrev");
                        writer.RenderBeginTag(HtmlTextWriterTag.Div);

                        writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "javascript:__doPostBack('" + this.UniqueID + "','Page$Prev')", false);
                        writer.AddStyleAttribute(HtmlTextWriterStyle.Cursor, "Pointer");
                        writer.RenderBeginTag(HtmlTextWriterTag.A);
                        writer.WriteFullBeginTag("img alt='Anterior' title='Anterior' class='gridViewPagAnt' /");
                        writer.RenderEndTag();//a

                        writer.RenderEndTag();
                        writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, "4px 2px 2px 2px");
                        writer.AddStyleAttribute("float", "right;");
                        writer.AddAttribute(HtmlTextWriterAttribute.Id, "btnFirst");
                        writer.RenderBeginTag(HtmlTextWriterTag.Div);

                        writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "javascript:__doPostBack('" + this.UniqueID + "','Page$First')", false);
                        writer.AddStyleAttribute(HtmlTextWriterStyle.Cursor, "Pointer");
                        writer.RenderBeginTag(HtmlTextWriterTag.A);
                        writer.WriteFullBeginTag("img alt='Primero' title='Primero' class='gridViewPagFirst' /");
                        writer.RenderEndTag();//a

                        writer.RenderEndTag();
                    }


                    writer.RenderEndTag(); // div
                }
            } else {
                base.Render(writer);
            }
        }

        /// <summary>
        /// Adds nothing to the base, so paging events reach handlers exactly as in the base grid.
        /// </summary>
        protected override void OnPageIndexChanged(EventArgs e) {
            base.OnPageIndexChanged(e);
        }

        /// <summary>
        /// Called for each row as it is created, both on binding and when rows are rebuilt from
        /// view state on postback, so the attributes are present on every request. The base runs
        /// first, so RowCreated handlers see each row before these attributes are added.
        /// </summary>
        protected override void OnRowCreated(GridViewRowEventArgs e) {
            base.OnRowCreated(e);

            GridViewRow row = e.Row;

            if (row.RowType == DataControlRowType.DataRow) {
                // MouseDown gets the selected-row CSS class and MouseEnter the fixed class name
                // GridViewMouseOver; header, footer and pager rows get no handlers.
                row.Attributes.Add("onmousedown", string.Format("MouseDown(this,'{0}')", SelectedRowStyle.CssClass));
                row.Attributes.Add("onmouseover", string.Format("MouseEnter(this,'{0}')", "GridViewMouseOver"));
                row.Attributes.Add("onmouseout", "MouseLeave(this)");
                row.Attributes.Add("Selected", "false");
            }
        }


        /// <summary>
        /// The base raises SelectedIndexChanging first, so a handler can cancel the selection.
        /// Otherwise every row's Selected attribute is reset and the new row's is flipped. Because
        /// the reset has just set it to "false", the flip always writes "true". NewSelectedIndex
        /// indexes Rows, which holds only the current page.
        /// </summary>
        protected override void OnSelectedIndexChanging(GridViewSelectEventArgs e) {
            base.OnSelectedIndexChanging(e);
           
            if (!e.Cancel) {
                ClearSelection();

                 this.Rows[e.NewSelectedIndex].Attributes.Add("Selected", this.Rows[e.NewSelectedIndex].Attributes["Selected"] == "true" ? "false": "true");
            }
        }

        #endregion //Event Handler       

        /// <summary>
        /// AttributeCollection.Add replaces an existing value, so this resets each row rather than
        /// piling up entries.
        /// </summary>
        private void ClearSelection() {
            foreach (GridViewRow row in this.Rows) {
                row.Attributes.Add("Selected", "false");
            
            }
        }

        /// <summary>
        /// The flags are checked in the order edit, selected, alternate, so a row that is both
        /// alternate and selected gets the selected class. A style without a CssClass yields an
        /// empty string.
        /// </summary>
        private String GetRowStyleCssClass(DataControlRowState state) {
            if ((state & DataControlRowState.Edit) > 0)
                return EditRowStyle.CssClass;
            if ((state & DataControlRowState.Selected) > 0)
                return SelectedRowStyle.CssClass;

            if ((state & DataControlRowState.Alternate) > 0)
                return AlternatingRowStyle.CssClass;

            return RowStyle.CssClass;
        }

        /// <summary>
        /// Adds the numeric Value of each visible column's width whatever its unit, and sets unit
        /// from the last visible column. For example, 50% and 100px give 150 with unit px. Columns
        /// without a width add 0, and unit keeps its passed-in value when no column is visible.
        /// </summary>
        private double getWidth(ref String unit) {
            double widthColumn = 0;

            foreach (DataControlField dc in Columns) {
                if (dc.Visible) {
                    widthColumn = widthColumn + dc.ItemStyle.Width.Value;

                    if (dc.ItemStyle.Width.ToString().Contains("%")) {
                        unit = "%";
                    } else {
                        unit = "px";
                    }
                }
            }

            return widthColumn;
        }

        /// <summary>
        /// Builds an .xlsx file with one sheet holding the grid's current rows and sends it as a
        /// download. The response is cleared first, so buffered page output is dropped, and
        /// Response.End stops the request, so nothing after a call to this method runs.
        /// </summary>
        public void ToExportExcel(string sheetName) {
            XLWorkbook workbook = new XLWorkbook();

            IXLWorksheet activeSheet = workbook.Worksheets.Add(sheetName);
            // The table starts at A2, leaving row 1 empty; ClosedXML writes the DataTable's column
            // names as the table's header row.
            activeSheet.Cell(2, 1).InsertTable(this.getDataTable());

            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            // Spaces in the sheet name become underscores in the file name, so "Sales Report"
            // gives Sales_Report.xlsx.
            HttpContext.Current.Response.AddHeader("content-disposition", string.Format("attachment;filename={0}.xlsx", sheetName.Replace(" ", "_")));

            using (System.IO.MemoryStream memStream = new System.IO.MemoryStream()) {
                // The workbook is written to memory first and then copied to the output stream.
                workbook.SaveAs(memStream);
                memStream.WriteTo(HttpContext.Current.Response.OutputStream);
                memStream.Close();
            }

            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// Builds one column per cell of the grid's rows, hidden ones included, and fills it from
        /// the cell text. Hidden columns are dropped by position at the end.
        /// </summary>
        private System.Data.DataTable getDataTable() {
            System.Data.DataTable dtexport = new DataTable();
            // With neither a header nor rows, fields stays empty: the table gets no columns and
            // the removal loop does nothing.
            DataControlField[] fields = new DataControlField[0];
            // Mono builds no header row when ShowHeader is off (as AllowScroll sets it), so the
            // columns are also built whenever there are rows to write.
            if (HeaderRow != null || Rows.Count > 0) {
                // The header row is preferred; its cells are header cells that still carry their
                // field.
                fields = getFields(HeaderRow ?? Rows[0]);
                for (int i = 0; i < fields.Length; i++) {
                    // DataColumnCollection.Add throws DuplicateNameException when two fields share
                    // a non-empty header text; an empty header text is given a default column
                    // name.
                    dtexport.Columns.Add(fields[i].HeaderText);
                }
            }

            foreach (GridViewRow row in Rows) {
                DataRow dr = dtexport.NewRow();

                for (int i = 0; i < row.Cells.Count; i++) {
                    // Only the cell Text is read, HTML-decoded as in the CSV export. Template or
                    // control content that leaves Text empty exports as an empty value.
                    dr[i] = HttpUtility.HtmlDecode(row.Cells[i].Text.Replace("&nbsp;", ""));
                }

                dtexport.Rows.Add(dr);
            }

            // When the grid has a footer row, it is appended as a last row with the same decoding.
            if (FooterRow != null) {
                DataRow dr = dtexport.NewRow();
                for (int i = 0; i < FooterRow.Cells.Count; i++) {
                    dr[i] = HttpUtility.HtmlDecode(FooterRow.Cells[i].Text.Replace("&nbsp;", ""));
                }

                dtexport.Rows.Add(dr);
            }

            // For example, fields that are visible, hidden, visible, hidden lose indexes 3 and
            // then 1, leaving the two visible columns in their order.
            for (int columnIndex = fields.Length - 1; columnIndex >= 0; columnIndex--) {
                if (fields[columnIndex].Visible == false) {

                    // The removal goes by position, last first, so a column without header text
                    // goes too. Hidden columns are taken out after the fill, so the cell indexes
                    // above still line up with the grid's cells.
                    dtexport.Columns.RemoveAt(columnIndex);
                }
            }
            return dtexport;
        }

        /// <summary>
        /// The field behind each cell of a row: the declared columns and those the grid generates
        /// (auto-generated columns, select or edit button), in the row's order.
        /// </summary>
        private DataControlField[] getFields(GridViewRow row) {
            DataControlField[] fields = new DataControlField[row.Cells.Count];
            for (int i = 0; i < fields.Length; i++) {
                fields[i] = ((DataControlFieldCell)row.Cells[i]).ContainingField;
            }
            return fields;
        }

        /// <summary>
        /// Writes the current page's rows as comma-separated text and sends it as a download named
        /// after the control ID. With no rows, nothing is written and true is returned. A failure
        /// other than the thread abort returns false, possibly after the response was already
        /// cleared.
        /// </summary>
        public bool ToExportCsv() {
            try {
                if (Rows.Count > 0) {
                    Page.Response.Clear();
                    // Buffering holds the text until the Flush below.
                    Page.Response.Buffer = true;
                    Page.Response.AddHeader("content-disposition", "attachment;filename=" + this.ID + ".csv");
                    Page.Response.Charset = "";
                    Page.Response.ContentType = "application/text";

                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    // Fields come from the first data row. Columns that are hidden or headed
                    // "Acción" are left out of both the header line and the data lines. Each value
                    // is followed by a comma, so a line with two values reads "a,b," and then
                    // CRLF.
                    DataControlField[] fields = getFields(Rows[0]);
                    //add header row
                    for (int i = 0; i < fields.Length; i++) {
                        if (fields[i].Visible == true && fields[i].HeaderText != "Acción") {
                            sb.Append(HttpUtility.HtmlDecode(fields[i].HeaderText) + ',');
                        }
                    }
                    //append new line
                    sb.Append("\r\n");
                    for (int x = 0; x < Rows.Count; x++) {
                        for (int k = 0; k < fields.Length; k++) {
                            if (fields[k].Visible == true && fields[k].HeaderText != "Acción") {
                                // A cell holding only "&nbsp;" is written as an empty field. Other
                                // text is HTML-decoded first.
                                if (Rows[x].Cells[k].Text == "&nbsp;")
                                    sb.Append(",");
                                else
                                    sb.Append(HttpUtility.HtmlDecode(Rows[x].Cells[k].Text) + ',');
                            }
                        }
                        //append new line
                        sb.Append("\r\n");
                    }
                    Page.Response.Charset = "UTF-8";
                    // ContentEncoding decides the bytes written; Encoding.Unicode is UTF-16
                    // little-endian.
                    Page.Response.ContentEncoding = System.Text.Encoding.Unicode;
                    Page.Response.Output.Write(sb.ToString());
                    // Flush sends the buffered text, and End then stops the request.
                    Page.Response.Flush();
                    Page.Response.End();
                }
            } catch (System.Threading.ThreadAbortException) {
                // Response.End ends the request by aborting the thread; the abort must go on.
                throw;
            } catch (Exception) {
                return false;
            }
            return true;
        }

    }
}
