using Newtonsoft.Json;
using valtara.Business.MyCollection.Model;
using Xunit;

namespace Alrinia.Tests
{
    public class RuntimeTests
    {
        [Fact]
        public void CollectionOrderReadsTheNumberSentAsTextAndSendsItBackAsNumber()
        {
            CollectionSequenceModel reply = JsonConvert.DeserializeObject<CollectionSequenceModel>("{\"collection_id\":\"c1\",\"sequence_no\":\"7\"}");

            Assert.Equal(7, reply.SequenceNo);
            Assert.Equal("{\"collection_id\":\"c1\",\"sequence_no\":7}", JsonConvert.SerializeObject(reply));
            Assert.Equal(0, JsonConvert.DeserializeObject<CollectionSequenceModel>("{\"sequence_no\":null}").SequenceNo);
        }

        [Theory]
        [InlineData("\"1\"", true)]
        [InlineData("\"0\"", false)]
        [InlineData("true", true)]
        [InlineData("\"yes\"", false)]
        [InlineData("null", null)]
        public void BubbleActionReadsTheTokenFlagInEachFormTheServerSends(string flag, bool? expected)
        {
            ActionInfo action = JsonConvert.DeserializeObject<ActionInfo>("{\"action_type\":\"link\",\"is_require_token\":" + flag + "}");

            Assert.Equal(expected, action.IsRequireToken);
        }
    }
}
