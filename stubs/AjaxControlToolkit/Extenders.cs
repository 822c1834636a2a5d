// Stand-in for the AjaxControlToolkit (not served as a package): the calendar and masked-edit extenders and the
// masked-edit validator that the date picker (008's DateTimePicker) puts beside its date box. The toolkit's
// extenders only add client script to a plain input; here they add none, so the date box is a plain input that
// takes typed text. The validator checks the typed text on the server against its expression.
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public enum MaskedEditType { None, Date, Number, Time, DateTime }

    /// <summary>Extends the control named by TargetControlID; renders nothing of its own.</summary>
    public abstract class ExtenderControlBase : Control
    {
        public string TargetControlID { get; set; }

        protected override void Render(HtmlTextWriter writer) { }
    }

    /// <summary>A pop-up calendar for a date box, opened by PopupButtonID; Format is the date format it writes.</summary>
    public class CalendarExtender : ExtenderControlBase
    {
        public string PopupButtonID { get; set; }
        public string Format { get; set; }
    }

    /// <summary>An input mask for a date box (9 = digit).</summary>
    public class MaskedEditExtender : ExtenderControlBase
    {
        public string Mask { get; set; }
        public MaskedEditType MaskType { get; set; }
        public bool ErrorTooltipEnabled { get; set; }
        public bool MessageValidatorTip { get; set; }
        public bool ClearMaskOnLostFocus { get; set; }
    }

    /// <summary>Checks a masked box's text against ValidationExpression; empty text is valid. Shows
    /// InvalidValueBlurredMessage beside the box and reports InvalidValueMessage when the text does not match.</summary>
    public class MaskedEditValidator : BaseValidator
    {
        public MaskedEditValidator()
        {
            EnableClientScript = false;
        }

        public string ControlExtender { get; set; }
        public string InvalidValueMessage { get; set; }
        public string InvalidValueBlurredMessage { get; set; }
        public string TooltipMessage { get; set; }
        public string ValidationExpression { get; set; }

        protected override bool EvaluateIsValid()
        {
            string value = GetControlValidationValue(ControlToValidate);
            ErrorMessage = InvalidValueMessage;
            Text = InvalidValueBlurredMessage;
            return string.IsNullOrEmpty(value) || string.IsNullOrEmpty(ValidationExpression) || Regex.IsMatch(value, ValidationExpression);
        }
    }
}
