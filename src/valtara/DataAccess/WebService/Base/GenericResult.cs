/*
 * Common result fields read from service responses: success flag, message, code and a description
 * that defaults to empty.
 */
namespace valtara.DataAccess.WebService.Base
{
    using Newtonsoft.Json;

    internal class GenericResult
    {
        public string description { get; set; } = string.Empty;

        public GenericResult()
        {
        }

        public bool isSuccess { get; set; }
        public string message { get; set; }
        public int code { get; set; }
    }
}
