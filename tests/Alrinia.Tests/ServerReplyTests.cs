using Newtonsoft.Json;
using valtara.DataAccess.WebService.MyBookAPI.Response;
using Xunit;

namespace Alrinia.Tests
{
    public class ServerReplyTests
    {
        [Fact]
        public void DownloadStartReplyReadsFlagsAndCountsAsTheServerSendsThem()
        {
            string json = "{\"page_count\":12,\"opt_key\":\"k\",\"alter_is_available\":\"1\",\"status\":{}}";

            BookDownloadStartResponse reply = JsonConvert.DeserializeObject<BookDownloadStartResponse>(json);

            Assert.Equal(12, reply.page_count);
            Assert.True(reply.alter_is_available);
            Assert.Null(reply.pack_size);
        }

        [Theory]
        [InlineData("0")]
        [InlineData("\"true\"")]
        [InlineData("null")]
        public void DownloadStartReplyReadsAnythingButOneAsNoAlternateFile(string flag)
        {
            string json = "{\"alter_is_available\":" + flag + "}";

            BookDownloadStartResponse reply = JsonConvert.DeserializeObject<BookDownloadStartResponse>(json);

            Assert.False(reply.alter_is_available);
        }
    }
}
