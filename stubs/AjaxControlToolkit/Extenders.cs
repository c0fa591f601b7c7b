// Stand-in for the AjaxControlToolkit package (not served by NuGet): only the extenders, and
// the members of each, that TorleVio.Web.UI.Controls calls.
using System;

namespace AjaxControlToolkit
{
    /// <summary>
    /// These extenders only keep their settings and, through ExtenderControlBase, write them onto
    /// an empty span, so nothing happens in the browser. The toolkit's versions toggle images, show
    /// validator callouts, search lists, filter keys and mask input through client script.
    /// </summary>
    public class ToggleButtonExtender : ExtenderControlBase
    {
        public int ImageWidth { get { return Get("ImageWidth", 0); } set { Set("ImageWidth", value); } }
        public int ImageHeight { get { return Get("ImageHeight", 0); } set { Set("ImageHeight", value); } }
        public string CheckedImageUrl { get { return Get("CheckedImageUrl", ""); } set { Set("CheckedImageUrl", value); } }
        public string UncheckedImageUrl { get { return Get("UncheckedImageUrl", ""); } set { Set("UncheckedImageUrl", value); } }
        public string CheckedImageAlternateText { get { return Get("CheckedImageAlternateText", ""); } set { Set("CheckedImageAlternateText", value); } }
        public string UncheckedImageAlternateText { get { return Get("UncheckedImageAlternateText", ""); } set { Set("UncheckedImageAlternateText", value); } }
    }

    public class ValidatorCalloutExtender : ExtenderControlBase
    {
        public string HighlightCssClass { get { return Get("HighlightCssClass", ""); } set { Set("HighlightCssClass", value); } }
        public string CssClass { get { return Get("CssClass", ""); } set { Set("CssClass", value); } }
    }

    public enum ListSearchQueryPattern
    {
        StartsWith = 0,
        Contains = 1
    }

    public class ListSearchExtender : ExtenderControlBase
    {
        public bool IsSorted { get { return Get("IsSorted", false); } set { Set("IsSorted", value); } }
        public string PromptCssClass { get { return Get("PromptCssClass", ""); } set { Set("PromptCssClass", value); } }
        public string PromptText { get { return Get("PromptText", ""); } set { Set("PromptText", value); } }
        public int QueryTimeout { get { return Get("QueryTimeout", 0); } set { Set("QueryTimeout", value); } }
        public ListSearchQueryPattern QueryPattern { get { return Get("QueryPattern", ListSearchQueryPattern.StartsWith); } set { Set("QueryPattern", value); } }
    }

    public enum FilterModes
    {
        ValidChars = 1,
        InvalidChars = 2
    }

    [Flags]
    public enum FilterTypes
    {
        Custom = 1,
        Numbers = 2,
        UppercaseLetters = 4,
        LowercaseLetters = 8
    }

    public class FilteredTextBoxExtender : ExtenderControlBase
    {
        public string ValidChars { get { return Get("ValidChars", ""); } set { Set("ValidChars", value); } }
        public string InvalidChars { get { return Get("InvalidChars", ""); } set { Set("InvalidChars", value); } }
        public FilterModes FilterMode { get { return Get("FilterMode", FilterModes.ValidChars); } set { Set("FilterMode", value); } }
        public FilterTypes FilterType { get { return Get("FilterType", FilterTypes.Custom); } set { Set("FilterType", value); } }
    }

    public enum MaskedEditType
    {
        None = 0,
        Date = 1,
        Number = 2,
        Time = 3,
        DateTime = 4
    }

    public enum MaskedEditInputDirection
    {
        LeftToRight = 0,
        RightToLeft = 1
    }

    public enum MaskedEditShowSymbol
    {
        None = 0,
        Left = 1,
        Right = 2
    }

    public class MaskedEditExtender : ExtenderControlBase
    {
        public string Mask { get { return Get("Mask", ""); } set { Set("Mask", value); } }
        public MaskedEditType MaskType { get { return Get("MaskType", MaskedEditType.None); } set { Set("MaskType", value); } }
        public MaskedEditInputDirection InputDirection { get { return Get("InputDirection", MaskedEditInputDirection.LeftToRight); } set { Set("InputDirection", value); } }
        public MaskedEditShowSymbol AcceptNegative { get { return Get("AcceptNegative", MaskedEditShowSymbol.None); } set { Set("AcceptNegative", value); } }
        public MaskedEditShowSymbol DisplayMoney { get { return Get("DisplayMoney", MaskedEditShowSymbol.None); } set { Set("DisplayMoney", value); } }
    }
}
