using System;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;

using DocumentFormat.OpenXml;

namespace TorleVio.Web.UI.Controls.Util.Excel
{
    internal class XLCFContainsConverter : IXLCFConverter
    {
        public DocumentFormat.OpenXml.Spreadsheet.ConditionalFormattingRule Convert(IXLConditionalFormat cf, int priority, XLWorkbook.SaveContext context)
        {
            // The text to search for is taken from the entry keyed 1 in Values.
            var value = cf.Values[1].Value;

            var cfRule = new DocumentFormat.OpenXml.Spreadsheet.ConditionalFormattingRule()
            {
                FormatId = (UInt32)context.DifferentialFormats[cf.Style],
                Operator = (DocumentFormat.OpenXml.EnumValue<DocumentFormat.OpenXml.Spreadsheet.ConditionalFormattingOperatorValues>)EnumConverter.ToOpenXml(cf.Operator),
                Text = value,
                Type = (DocumentFormat.OpenXml.EnumValue<DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues>)EnumConverter.ToOpenXml(cf.ConditionalFormatType),
                Priority = priority
            };
            cfRule.Append(new DocumentFormat.OpenXml.OpenXmlElement[]{new DocumentFormat.OpenXml.Spreadsheet.Formula
                    {
                        // SEARCH ignores case, and the relative first-cell address shifts per
                        // cell. For text abc on a range starting at B2 the formula reads
                        // NOT(ISERROR(SEARCH("abc",B2))).
                        Text = "NOT(ISERROR(SEARCH(\"" + value + "\"," + 
                               cf.Range.RangeAddress.FirstAddress.ToStringRelative(false) + ")))"
                    }
            });
            return cfRule;
        }
    }
}
