/*
 * Shows a paged, sortable GridView whose columns come from the view document of a
 * DataObjectDataSource rather than from the bound data. CreateChildControls loads the view
 * document and page summary, then the base build calls CreateChildTable, CreateColumns and
 * InitializePager. CreateColumns fills the shared colorIndex, keyIndex and statusFields and the
 * running totalColumnWidth, which OnRowDataBound and CreateChildControls read afterwards. The
 * pager becomes previous/next buttons, a page list labelled with sort-field values, a record count
 * and a rows-per-page list, whose handlers only set PageIndex or PageSize. Without a view document
 * the base grid builds its own columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using Pridavex.ServiceDesk.Web.Data;
using Color = System.Drawing.Color;
using KeyField = Pridavex.Model.ViewDefinition.KeyField;
using StatusField = Pridavex.Model.ViewDefinition.StatusField;
using ListItem = System.Web.UI.WebControls.ListItem;




namespace Pridavex.ServiceDesk.Web.Controls
{
    public class DataObjectGridView : GridView
    {

        /// <summary>
        /// Moves back one page; the previous button is disabled on the first page, so this handler
        /// does not take PageIndex below zero.
        /// </summary>
        private void OnPreviousPage(object sender, ImageClickEventArgs arg)
        {
            PageIndex = PageIndex - 1;
        }
        
        /// <summary>
        /// The upper bound is not checked here; the handler is only attached while PageIndex is
        /// below the last page.
        /// </summary>
        private void OnNextPage(object sender, ImageClickEventArgs arg)
        {
            PageIndex = PageIndex + 1;
        }

        /// <summary>
        /// Uses the chosen item's position as the zero-based page index, which matches only when
        /// the page summary lists its pages in order starting at page 1.
        /// </summary>
        private void OnPageChanged(object sender, EventArgs e)
        {
            DropDownList ListBox = (DropDownList)sender;
            PageIndex = ListBox.SelectedIndex;
        }

        /// <summary>
        /// Every item in the rows-per-page list is a number, so int.Parse succeeds here.
        /// </summary>
        private void OnRowSizeChanged(object sender, EventArgs e)
        {
            DropDownList ListBox = (DropDownList)sender;
            PageSize = int.Parse(ListBox.SelectedValue);
        }

        /// <summary>
        /// Builds the leading selection column: a checkbox column with no data field for Multi, a
        /// radio column for Single, and null for None, which CreateColumns never requests. Both get
        /// a 10-pixel header width that CreateColumns adds to the table width.
        /// </summary>
        private static DataControlField ColumnZero(RowSelectionMode rc)
        {
            if (rc == RowSelectionMode.Multi)
            {
                CheckBoxField returnValue = new CheckBoxField();
                returnValue.DataField = null;
                returnValue.HeaderStyle.Width = 10;
                returnValue.ShowHeader = false; 
                return returnValue; 
            }
            else if (rc == RowSelectionMode.Single)
            {
                RadioControlField returnValue = new RadioControlField();
                returnValue.HeaderStyle.Width = 10;
                returnValue.ShowHeader = false;
                return returnValue;
            }
            else
            {
                return null;
            }
            
        }
        
        /// <summary>
        /// Backing field of RowSelectionMode; None means no selection column.
        /// </summary>
        protected RowSelectionMode rcVal;
        private Table gridTable;
        /// <summary>
        /// Sum of the specified column widths in pixels, reset before each build and applied to the
        /// table only when non-zero.
        /// </summary>
        private int totalColumnWidth;
        /// <summary>
        /// Page entries from the data view, sized by PageSize; null until a DataObjectDataSource
        /// with a view is bound.
        /// </summary>
        private PageSummary pageSummary;
        private ViewDocument viewDoc;
        private ColorField colorField = null;
        /// <summary>
        /// Position of the color field within the view document fields and the record items, not a
        /// grid column index; -1 when there is none.
        /// </summary>
        private int colorIndex = -1;
        /// <summary>
        /// Grid column index of the key column, whose cell is tinted per row; -1 when the key field
        /// is hidden or absent.
        /// </summary>
        private int keyIndex = -1; 
        private DropDownList ddlPager;
        /// <summary>
        /// Maps a status field's position in the view document and record items to its grid column
        /// position; stays null when no status field exists, which lets OnRowDataBound return
        /// early.
        /// </summary>
        private Dictionary<int, int> statusFields;
        private ColumnsCreatedEventHandler gridColumnsCreated;
        private bool noHyperlinkOnKeyfield;
        /// <summary>
        /// The add and remove accessors build the new delegate and swap it in with
        /// Interlocked.CompareExchange, retrying on the latest delegate whenever another thread
        /// changed it between the read and the swap, so concurrent subscriptions are not lost.
        /// </summary>
        public event ColumnsCreatedEventHandler GridColumnsCreated
        {
          add
          {
            ColumnsCreatedEventHandler handler = gridColumnsCreated;
            ColumnsCreatedEventHandler comparand;
            do
            {
              comparand = handler;
              ColumnsCreatedEventHandler combinedInstance = (ColumnsCreatedEventHandler) Delegate.Combine(comparand, value);
              handler = System.Threading.Interlocked.CompareExchange<ColumnsCreatedEventHandler>(ref gridColumnsCreated, combinedInstance, comparand);
            }
            while (handler != comparand);
          }
          remove
          {
            ColumnsCreatedEventHandler handler = gridColumnsCreated;
            ColumnsCreatedEventHandler comparand;
            do
            {
              comparand = handler;
              ColumnsCreatedEventHandler combinedInstance = (ColumnsCreatedEventHandler) Delegate.Remove(comparand, value);
              handler = System.Threading.Interlocked.CompareExchange<ColumnsCreatedEventHandler>(ref gridColumnsCreated, combinedInstance, comparand);
            }
            while (handler != comparand);
          }
        }

        
        /// <summary>
        /// When true, a visible key field becomes a plain read-only text column instead of a
        /// hyperlink that opens its value in a new window.
        /// </summary>
        [DefaultValue(false)]
        [Browsable(true)]
        [Category("Behavior")]
        [Description("No Hyperlink on Keyfield")]
        public bool NoHyperlinkOnKeyfield
        {
            get
            {
                return noHyperlinkOnKeyfield;
            }
            set
            {
                noHyperlinkOnKeyfield = value;
            }
        }

        /// <summary>
        /// Chooses the selection column that CreateColumns puts before all view fields.
        /// </summary>
        [DefaultValue(RowSelectionMode.None)]
        [Browsable(true)]
        [Description("Row Selection Mode")]
        [Category("Behavior")]

        public RowSelectionMode RowSelectionMode
        {
            get
            {
                return rcVal;
            }
            set
            {
                rcVal = value;
            }
        }

        /// <summary>
        /// Loads the view document and page summary before calling the base, because the base build
        /// calls CreateColumns and InitializePager, which read them. If the data source is not a
        /// DataObjectDataSource, both keep their earlier values, which are null on a first build.
        /// </summary>
        protected override int CreateChildControls(System.Collections.IEnumerable dataSource, bool dataBinding)
        {
          DataObjectDataSource doDataSource = DataSourceObject as DataObjectDataSource;

          if (doDataSource != null)
          {
            DataObjectView dataObjectView = doDataSource.DataObjectView;
            if (dataObjectView != null)
            {
              viewDoc = dataObjectView.ViewDocument;
              pageSummary = dataObjectView.GetPageSummary(PageSize);
            }
          }

          // Reset so repeated builds, such as after a postback or page change, do not add the same
          // widths again.
          totalColumnWidth = 0;
          int returnValue = base.CreateChildControls(dataSource, dataBinding);
          // gridTable was set by CreateChildTable during the base call; with no specified widths
          // the table keeps its default width.
          if (totalColumnWidth != 0)
          {
            gridTable.Width = new Unit(totalColumnWidth, UnitType.Pixel);
          }

          return returnValue;
        }
        
        /// <summary>
        /// Builds the custom pager only when the records do not fit on one page; otherwise the
        /// pager row gets no cells.
        /// </summary>
        protected override void InitializePager(GridViewRow row, int columnSpan, PagedDataSource pagedDataSource)
        {

            if (pagedDataSource.DataSourceCount > pagedDataSource.PageSize)
            {
                TableCell cell = new TableCell(); 
                cell.ColumnSpan = columnSpan;

                row.Cells.Add(cell);


                ImageButton prev = new ImageButton();
                // Workaround for DataObjectGridView not using themes, Cassini hardcodes to root of server
                prev.ImageUrl = "/vsaPres/App_Themes/0/images/SIZE16/General/previous.png";
                prev.Click += OnPreviousPage;
                prev.ID = "btnPagerPrev";
                if (PageIndex == 0)
                {
                    prev.Enabled = false;
                }
                cell.Controls.Add(prev);

                ddlPager = new DropDownList();
                if (pageSummary != null)
                {
                    // One entry per page, labelled with its sort-field value; page numbers are
                    // 1-based, so pageNumber - 1 is compared with the zero-based current index.
                    // Without a page summary the list stays empty.
                    foreach (Pridavex.Model.Interaction.Page p in pageSummary._PAGE_)
                    {
                        ListItem item = new ListItem(p.sortFieldValue);
                        if ((p.pageNumber - 1) == pagedDataSource.CurrentPageIndex)
                        {
                            item.Selected = true;
                        }
                        ddlPager.Items.Add(item);

                    }
                }
                
                ddlPager.AutoPostBack = true;
                ddlPager.ID = "ddlPagerPage";
                ddlPager.SelectedIndexChanged += OnPageChanged;
                cell.Controls.Add(ddlPager);

                ImageButton next = new ImageButton();
                // Workaround for DataObjectGridView not using themes, Cassini hardcodes to root of server
                next.ImageUrl = "/vsaPres/App_Themes/0/images/SIZE16/General/next.png";
                next.ID = "btnPagerNext";
                // On the last page the next button still renders but has no click handler, so
                // clicking it only posts back.
                if (PageIndex < PageCount - 1)
                {

                    next.Click += OnNextPage;
                }
                cell.Controls.Add(next); 


                Label splitter = new Label();
                splitter.Text = " | "; 
                cell.Controls.Add(splitter);

                Label summaryLabel = new Label();
                // Example: 25 records, PageSize 10 and CurrentPageIndex 2 give start 21 and end
                // min(30, 25) = 25, so the label reads "Viewing: 21-25 of 25".
                int start = 1 + (pagedDataSource.CurrentPageIndex * pagedDataSource.PageSize);
                int end = Math.Min((pagedDataSource.CurrentPageIndex + 1) * pagedDataSource.PageSize, pagedDataSource.DataSourceCount);
                summaryLabel.Text = string.Format("Viewing: {0}-{1} of {2}", start, end, pagedDataSource.DataSourceCount);
                cell.Controls.Add(summaryLabel);

                splitter = new Label();
                splitter.Text = " | ";
                cell.Controls.Add(splitter);

                DropDownList ddlPagerus = new DropDownList();
                ddlPagerus.Items.Add("10");
                ddlPagerus.Items.Add("30");
                ddlPagerus.Items.Add("100");
                ddlPagerus.AutoPostBack = true;
                ddlPagerus.ID = "ddlPagerRowCount";
                // PageSize is expected to be 10, 30 or 100, because a list control throws
                // ArgumentOutOfRangeException when SelectedValue is set to a value it does not
                // contain.
                ddlPagerus.SelectedValue = this.PageSize.ToString();
                ddlPagerus.SelectedIndexChanged += OnRowSizeChanged;
                cell.Controls.Add(ddlPagerus);

            }
            
        }

        /// <summary>
        /// Keeps the table the base grid creates so CreateChildControls can set its pixel width
        /// once the columns are built.
        /// </summary>
        protected override Table CreateChildTable()
        {
            gridTable = base.CreateChildTable();
            return gridTable;
        }

        /// <summary>
        /// Adds a read-only text column for a view field, typed through
        /// DataFieldPropertyDescriptor, sortable by field name when the field says so, and adds its
        /// width to the total. Returns the column's index in fields, which ArrayList.Add supplies.
        /// </summary>
        private int CreateAutoGenerateColumn(Pridavex.Model.ViewDefinition.Field f, ArrayList fields)
        {
            AutoGeneratedField autoField = new AutoGeneratedField(f.name);
            autoField.DataField = f.name;
            autoField.ReadOnly = true;
            DataFieldPropertyDescriptor descriptor = new DataFieldPropertyDescriptor(f);
            autoField.DataType = descriptor.PropertyType;
            autoField.HeaderText = f.caption;
            if (f.sortableSpecified && f.sortable == true)
            {
                autoField.SortExpression = f.name;
            }
            if (f.columnWidthSpecified)
            {
                autoField.HeaderStyle.Width = f.columnWidth;
                totalColumnWidth += f.columnWidth; 
            }
            return fields.Add(autoField);
        }

        /// <summary>
        /// Builds grid columns in view field order after an optional selection column. colCount
        /// follows the view field position, which matches the record item position used in
        /// OnRowDataBound, while ArrayList.Add gives the grid column position; the two differ when
        /// a selection column exists or a field gets no column. Example: with no selection and
        /// fields Key, Color, Status, keyIndex is 0, colorIndex is 1 and statusFields is {2: 1}.
        /// </summary>
        protected override ICollection CreateColumns(PagedDataSource dataSource, bool useDataSource)
        {
            if (viewDoc == null)
            {
                return base.CreateColumns(dataSource, useDataSource); 
            }
            ArrayList returnValue = new ArrayList();
            int colCount = 0;

            if (rcVal != RowSelectionMode.None)
            {
                DataControlField f = ColumnZero(rcVal);
                returnValue.Add(f);  
                totalColumnWidth += (int)f.HeaderStyle.Width.Value; 
            }
             
            foreach (Pridavex.Model.ViewDefinition.Field f in viewDoc.Fields)
            {
                // The color field gets no column; only its position is kept so each row's color
                // value can be read.
                if (f is ColorField)
                {
                    colorField = (ColorField)f;
                    colorIndex = colCount;
                }
                else if (f is KeyField)
                {
                    // A hidden key field gets no column and leaves keyIndex unchanged.
                    if (f.hiddenSpecified == false || f.hidden == false)
                    {
                        if (!noHyperlinkOnKeyfield)
                        {
                            // With no format string the link's URL is the key value itself, opened
                            // in a new window.
                            HyperLinkField hlf = new HyperLinkField();
                            hlf.DataTextField = f.name;
                            hlf.DataNavigateUrlFields = new string[] { f.name };
                            hlf.Target = "_blank";
                            hlf.HeaderText = f.caption;
                            if (f.sortableSpecified && f.sortable == true)
                            {
                                hlf.SortExpression = f.name;
                            }
                            if (f.columnWidthSpecified)
                            {
                                hlf.HeaderStyle.Width = f.columnWidth;
                                totalColumnWidth += f.columnWidth; 
                            }
                            keyIndex = returnValue.Add(hlf);
                        }
                        else
                        {
                            keyIndex = CreateAutoGenerateColumn(f, returnValue);
                        }

                    }

                }
                else if (f is StatusField)
                {
                    // Status columns show an image named after the raw field value; OnRowDataBound
                    // may replace it with the image of a matching status type.
                    ImageField imageCol = new ImageField();
                    imageCol.DataImageUrlField = f.name;
                    // Workaround for DataObjectGridView not using themes, Cassini hardcodes to root of server
                    imageCol.DataImageUrlFormatString = "/vsaPres/App_Themes/0/images/SIZE16/General/{0}.png";
                    imageCol.ReadOnly = true;
                    if (f.sortableSpecified && f.sortable == true)
                    {
                        imageCol.SortExpression = f.name;
                    }
                    if (f.columnWidthSpecified)
                    {
                        imageCol.HeaderStyle.Width = f.columnWidth;
                        totalColumnWidth += f.columnWidth;
                    }
 
                    if (statusFields == null)
                    {
                        statusFields = new Dictionary<int, int>();
                    }
                    // The key is the view field position; the value is the grid column position.
                    statusFields[colCount] = returnValue.Add(imageCol); 
                }
                else if (f.hiddenSpecified == false || f.hidden == false)
                {
                    // reject dimensionable and hidden fields
                    if (f.dimensionable == false)
                    {
                        CreateAutoGenerateColumn(f, returnValue);
                    }
                }

                // Counted for every field, including color, hidden and skipped ones, so it stays
                // aligned with viewDoc.Fields and the record items.
                colCount++;
            }
            // Handlers get an array copy: replacing array entries does not change the grid's
            // columns, but changing a field's properties does, since the same field objects are
            // shared.
            DataControlField[] dataControlFields = new DataControlField[returnValue.Count];
            returnValue.CopyTo(dataControlFields);

            if (gridColumnsCreated != null)
            {
                gridColumnsCreated(this, new ColumnsCreatedEventArgs(dataControlFields));
            }
            return returnValue;
        }

        /// <summary>
        /// Tints the key cell and each status cell with the row's color and picks each status
        /// image, reading record items by field position and finding cells by grid position.
        /// </summary>
        protected override void OnRowDataBound(GridViewRowEventArgs e)
        {
            base.OnRowDataBound(e);
            if (e.Row.RowType != DataControlRowType.DataRow)
            {
                return; 
            }
            // Nothing to do when the view has neither a color field nor a status field.
            if (colorIndex < 0 && statusFields == null)
            {
                return;
            }

            // Rows whose data item is not a DataRecordAdapter are left as the base bound them.
            DataRecordAdapter record = e.Row.DataItem as DataRecordAdapter;
            if (record == null)
            {
                return;
            }

            Color? color = null;
            if (colorIndex >= 0)
            {
                string value = record.DataRecord.Items[colorIndex].Value;
                // The record value is taken as a color name, and that one color applies to the key
                // cell and to every status cell of the row.
                color = System.Drawing.Color.FromName(value);
            }
             
            if (keyIndex >= 0 && color.HasValue)
            {
                e.Row.Cells[keyIndex].BackColor = color.Value; 
            }
            
            if (statusFields != null)
            {
                foreach (KeyValuePair<int, int> stuff in statusFields)
                {
                    // stuff.Key indexes both viewDoc.Fields and the record items; the cast holds
                    // because only StatusField positions are stored.
                    StatusField f = (StatusField)viewDoc.Fields[stuff.Key];
                    TableCell cell = e.Row.Cells[stuff.Value];
                    if (color.HasValue)
                    {
                        cell.BackColor = color.Value; 
                    }
                    string sval = record.DataRecord.Items[stuff.Key].Value;
                    // Matching is case-insensitive and the first match wins; with no match the
                    // image keeps the URL built from the raw value.
                    foreach (StatusType x in f.StatusType)
                    {
                        if (x.value.Equals(sval, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // An ImageField cell holds its Image as the first control.
                            System.Web.UI.WebControls.Image img = ((System.Web.UI.WebControls.Image)cell.Controls[0]);
                            img.ImageUrl = "/vsaPres/App_Themes/0/images/SIZE16/General/" + x.image + ".png";                             
                            break;
                        }

                    }
                    
                }
            }
             
        }
    }

    /// <summary>
    /// A selection column that renders a bare radio input in each cell, with no data binding.
    /// </summary>
    internal class RadioControlField : DataControlField
    {
        /// <summary>
        /// Required by DataControlField for cloning; the field has no settings to copy.
        /// </summary>
        protected override DataControlField CreateField()
        {
            return new RadioControlField();
        }

        public override void InitializeCell(DataControlFieldCell cell, DataControlCellType cellType, DataControlRowState rowState, int rowIndex)
        {
            // All radios share one group name, so only one row across the page can be selected. A
            // plain input keeps that name: a RadioButton's would take its row's naming container.
            cell.Controls.Add(new LiteralControl("<input type=\"radio\" name=\"gridRadio\" />"));
        }
    }
}
