using CommonLibrary.Comm;
using Xunit;

namespace LabelDesigner.Tests
{
    public class ApiDictionaryTests
    {
        [Fact]
        public void A_login_answer_gives_success_and_its_session()
        {
            var answer = new ApiDictionary("{\"code\":0,\"data\":{\"session\":\"abc\",\"user_name\":\"amy\"}}");
            string desc = "";
            Assert.True(answer.GetCode(ref desc));
            Assert.Equal("成功", desc);
            Assert.Equal("abc", answer.GetValue("data/session", ""));
        }

        [Fact]
        public void An_error_code_takes_its_message_from_the_table()
        {
            string desc = "";
            Assert.False(new ApiDictionary("{\"code\":-18,\"desc\":\"x\"}").GetCode(ref desc));
            Assert.Equal("密码错误", desc);
            Assert.False(new ApiDictionary("not json").GetCode(ref desc));
            Assert.Equal("数据错误#v#", desc);
        }
    }
}
