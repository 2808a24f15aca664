/*
 * Holds the status block of a server reply: a success flag, a message, a numeric code and a
 * description, all passed to the constructor and still settable afterwards.
 */
namespace valtara.DataAccess.WebService
{
    // This is the "Status" concept used in all server response
    public class ResponseStatus
    {
        public ResponseStatus(bool success, string message, int code, string description)
        {
            this.success = success;
            this.message = message;
            this.code = code;
            this.description = description;
        }

        public bool success { get; set; }
        public string message { get; set; }
        public int code { get; set; }
        public string description { get; set; }
    }
}
