/*
 * Combines a date text box, a calendar popup, a date mask with validator and a time drop-down into
 * one input that yields a nullable DateTime. The drop-down offers times of day at TimeIncrement
 * steps; OnPreRender copies its selection into a hidden field, and a script registered in OnInit
 * is wired to the blur of both inputs with their client IDs. The DateTime getter parses the text
 * box together with the hidden field, and its setter fills both inputs, putting an off-step time
 * in the list's first slot. Child controls are built on first use through EnsureChildControls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using AjaxControlToolkit;
using Pridavex.Model.ServiceDesk;

using Pridavex.ServiceDesk.Web.Controls;
using Panel = System.Web.UI.WebControls.Panel;

namespace Pridavex.ServiceDesk.Web
{
    [ToolboxData("<{0}:DateTimePicker runat=\"server\"> </{0}:DateTimePicker>")]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class DateTimePicker : CompositeControl, IColumnControl
    {
        #region Constants

        private const string DEFAULT_DATE_FORMAT = "MM/dd/yyyy";
        private const string DEFAULT_TIME_FORMAT = "hh:mm:ss tt";

        #endregion

        #region Variables

        /// <summary>
        /// Null when the host page is not a TicketPage; Text relies on it for formatting.
        /// </summary>
        private TicketPage page;

        private TextBox date;
        private ImageButton calendarImage;

        private CalendarExtender datePicker;
        private MaskedEditExtender dateMaskEdit;
        private MaskedEditValidator dateValidator;
        /// <summary>
        /// Carries the chosen time between server and client script, and is the time source the
        /// DateTime getter reads.
        /// </summary>
        private HiddenField hiddenTime;
        private System.Web.UI.WebControls.DropDownList time;

        #endregion

        #region Control Overrides and Events

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            page = Page as TicketPage;

            // Keyed by the control's type name, so the script is included once per page however
            // many pickers it holds.
            Page.ClientScript.RegisterClientScriptInclude(GetType().ToString(), "/vsaPres/sd/javascripts/DateTimePicker.js");
        }

        /// <summary>
        /// Skips the base clear-and-rebuild, so children are built only if they do not exist yet.
        /// </summary>
        protected override void RecreateChildControls()
        {
            EnsureChildControls();
        }




        /// <summary>
        /// Copied late so the hidden field sent to the client reflects any selection made during
        /// the request.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            hiddenTime.Value = time.SelectedValue;
            base.OnPreRender(e);
        }

        /// <summary>
        /// Builds the validation pattern from the first letter of each '/'-separated part of the
        /// format, D, M or Y in any case; each part also accepts "__" for an unfilled part.
        /// Example: "dd/MM/yyyy" gives ^(day)[- /.](month)[- /.](four digits)$.
        /// </summary>
        private string GetDateFormatExp(string dateFormat)
        {
            // Month/day/year fallback, kept when the format is empty, does not have three parts,
            // or has a part not starting with D, M or Y.
            string result = "^(0[1-9]|1[012]|__)[- /.](0[1-9]|[12][0-9]|3[01]|__)[- /.](\\d\\d\\d\\d|__)$";

            if (!string.IsNullOrEmpty(dateFormat))
            {
                string[] dateParts = dateFormat.Split('/');

                if (dateParts.Length == 3)
                {
                    bool invalidPart = false;
                    string expression = string.Empty;

                    for (int i = 0; i < 3; i++)
                    {
                        if (i == 0) expression = "^";
                        else expression += "[- /.]";

                        switch (dateParts[i].Substring(0, 1).ToUpper())
                        {
                            case "D": expression += "(0[1-9]|[12][0-9]|3[01]|__)"; break;
                            case "M": expression += "(0[1-9]|1[012]|__)"; break;
                            case "Y": expression += "(\\d\\d\\d\\d|__)"; break;
                            default: { invalidPart = true; break; }
                        }

                        if (invalidPart) break;
                    }

                    if (!invalidPart) result = expression + "$";
                }
            }

            return result;
        }

        /// <summary>
        /// The extenders and the validator find their targets by ID, so each ID is set before it is
        /// copied into them.
        /// </summary>
        protected override void CreateChildControls()
        {

            Controls.Clear();
            Panel p = new Panel();
            Controls.Add(p);

            date = new TextBox();
            date.ID = "DateTextBox";
            date.EnableTheming = true;
            date.ValidationGroup = "SDIncident";
            p.Controls.Add(date);

            calendarImage = new ImageButton();
            calendarImage.ID = "ImageButton";
            calendarImage.EnableTheming = true;
            p.Controls.Add(calendarImage);

            datePicker = new CalendarExtender();
            datePicker.ID = "DatePicker";
            datePicker.EnableTheming = true;
            datePicker.TargetControlID = date.ID;
            datePicker.PopupButtonID = calendarImage.ID;
            datePicker.Format = DEFAULT_DATE_FORMAT;

            p.Controls.Add(datePicker);

            dateMaskEdit = new MaskedEditExtender();
            dateMaskEdit.ID = "DateMaskEdit";
            dateMaskEdit.EnableTheming = true;
            dateMaskEdit.TargetControlID = date.ID;
            // The mask is fixed at two, two and four digits, matching the default format.
            dateMaskEdit.Mask = "99/99/9999";
            dateMaskEdit.MaskType = MaskedEditType.Date;
            dateMaskEdit.ErrorTooltipEnabled = true;
            dateMaskEdit.MessageValidatorTip = true;
            dateMaskEdit.ClearMaskOnLostFocus = false;
            p.Controls.Add(dateMaskEdit);

            dateValidator = new MaskedEditValidator();
            dateValidator.ID = "DateValidator";
            dateValidator.ControlExtender = dateMaskEdit.ID;
            dateValidator.ControlToValidate = date.ID;
            dateValidator.InvalidValueMessage = "Invalid Date";
            dateValidator.InvalidValueBlurredMessage = "*";
            dateValidator.ValidationGroup = "SDIncident";
            dateValidator.TooltipMessage = string.Empty;
            // Computed once from datePicker.Format as it is at creation; a later DateFormat change
            // updates only the calendar format.
            dateValidator.ValidationExpression = GetDateFormatExp(datePicker.Format);
            dateValidator.Display = ValidatorDisplay.Dynamic;
            p.Controls.Add(dateValidator);

            LiteralControl space1 = new LiteralControl();
            space1.ID = "Spacer1";
            space1.Text = "&nbsp;&nbsp;";
            p.Controls.Add(space1);

            time = new System.Web.UI.WebControls.DropDownList();
            time.ID = "TimeDropDownList";
            time.EnableTheming = true;
            // Filled at creation, so TimeIncrement must be set before the child controls are first
            // built.
            PopulateTime();
            p.Controls.Add(time);

            hiddenTime = new HiddenField();
            hiddenTime.ID = "hiddenTime";
            p.Controls.Add(hiddenTime);

            // ClientIDs are read after the controls join this naming container, so they carry its
            // prefix and the script finds the right elements.
            date.Attributes.Add("onblur", "javascript:checkDate(this, '" + time.ClientID + "','" + hiddenTime.ClientID + "');");
            time.Attributes.Add("onblur", "javascript:onTimeSelectExit(this, '" + date.ClientID + "','" + hiddenTime.ClientID + "')");
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Adds a blank item meaning no time, then one lowercase item per step from midnight up to
        /// but not including the next midnight. Example: increment 5 gives 288 times, "12:00:00 am"
        /// through "11:55:00 pm".
        /// </summary>
        private void PopulateTime()
        {
            if (time == null)
            {
                return;
            }

            // DateTime.MinValue serves only as a day anchor; only its time of day is formatted.
            System.DateTime start = System.DateTime.MinValue;
            System.DateTime end = System.DateTime.MinValue.AddDays(1);

            time.Items.Add(new ListItem(string.Empty));
            while (start < end)
            {
                string timeString = start.ToString(DEFAULT_TIME_FORMAT).ToLower();
                time.Items.Add(new ListItem(timeString));
                start = start.AddMinutes(timeIncrement);
            }
        }

        #endregion

        #region Properties



        public string ColumnLabel { get; set; }

        #region Overrides

        [Category("Behavior")]
        [Description("Date")]
        [Browsable(true)]
        public string Text
        {
            // Null when the inputs do not parse; otherwise formatted by the host TicketPage.
            get
            {
                EnsureChildControls();
                if (DateTime == null)
                {
                    return null;
                }
                return page.FormatDateTime(DateTime.Value);
            }
        }

        #endregion
        [Category("Behavior")]
        [Description("Date Time")]
        public System.DateTime? DateTime
        {
            get
            {
                EnsureChildControls();

                System.DateTime d;
                // Trim lets a date with no chosen time parse as midnight, and no input at all
                // gives null; parsing follows the current culture.
                if (System.DateTime.TryParse((date.Text + " " + hiddenTime.Value).Trim(), out d))
                {
                    return d;
                }
                return null;
            }
            set
            {
                EnsureChildControls();
                // Null values and years up to 1990 clear both inputs instead.
                if (value != null && value.Value.Year > 1990)
                {
                    date.Text = value.Value.Date.ToString(DEFAULT_DATE_FORMAT);
                    string timeString = value.Value.ToString(DEFAULT_TIME_FORMAT).ToLower();

                    // Compares against the lowercase item values PopulateTime produced.
                    IEnumerable<ListItem> items = from ListItem p in time.Items where p.Value.Equals(timeString, StringComparison.InvariantCultureIgnoreCase) select p;
                    if (items != null && items.Count() > 0)
                    {
                        time.SelectedValue = timeString;
                    }
                    else if (time.Items.Count > 0)
                    {
                        // A time not on a step, such as 10:03:00 am with a 5-minute increment,
                        // replaces the first list item, normally the blank one, and is selected.
                        time.Items.RemoveAt(0);
                        time.Items.Insert(0, new ListItem { Text = timeString, Value = timeString, Selected = true });
                    }
                }
                else
                {
                    date.Text = null;
                    time.SelectedIndex = -1;
                }
            }
        }
        /// <summary>
        /// Minutes between time list entries; read only when the list is built.
        /// </summary>
        private int timeIncrement = 5;
        [Category("Behavior")]
        [Description("Time Increment in Minutes")]
        [DefaultValue(5)]
        public int TimeIncrement
        {
            get
            {
                return timeIncrement;
            }
            set
            {
                timeIncrement = value;
            }
        }
        /// <summary>
        /// Sets the calendar popup's format; the mask and validation pattern keep their
        /// creation-time settings.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(DEFAULT_DATE_FORMAT)]
        [Description("Format String for Date")]
        public string DateFormat
        {
            get
            {
                EnsureChildControls();
                return datePicker.Format;
            }
            set
            {
                EnsureChildControls();
                datePicker.Format = value;
            }
        }

        /// <summary>
        /// Image shown on the button that opens the calendar popup.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue("")]
        [Description("URL for Calendar Image")]
        [Browsable(false)]
        public string CalendarImageURL
        {
            get
            {
                EnsureChildControls();
                return calendarImage.ImageUrl;
            }
            set
            {
                EnsureChildControls();
                calendarImage.ImageUrl = value;
            }
        }

        #endregion
    }
}
