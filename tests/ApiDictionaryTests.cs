/*
 * Checks that a reply which cannot be parsed makes GetCode return false with the data-error text.
 */
using CommonLibrary.Comm;
using Xunit;

namespace LabelDesigner.Tests
{
    public class ApiDictionaryTests
    {
        [Fact]
        public void An_answer_that_is_not_json_is_a_data_error()
        {
            string desc = "";
            Assert.False(new ApiDictionary("not json").GetCode(ref desc));
            Assert.Equal("数据错误#v#", desc);
        }
    }
}
