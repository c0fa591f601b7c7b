/*
 * Checks that TextBoxNumeric.Value reads null on a new box and on text such as "-", returns a set
 * decimal unchanged, and empties Text when set to null.
 */
using TorleVio.Web.UI.Controls;
using Xunit;

namespace TorleVio.Tests
{
    public class TextBoxNumericTests
    {
        [Fact]
        public void ValueReadsAndWritesADecimalAndEmptyOrNonNumericTextReadsNull()
        {
            var box = new TextBoxNumeric();
            Assert.Null(box.Value);
            box.Value = 1234.5m;
            Assert.Equal(1234.5m, box.Value);
            box.Value = null;
            Assert.Equal(string.Empty, box.Text);
            box.Text = "-";
            Assert.Null(box.Value);
        }
    }
}
