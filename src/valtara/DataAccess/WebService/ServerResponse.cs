/*
 * Pairs a ResponseStatus with typed data; Value mirrors Data, and Successful reads Status.success,
 * which needs Status to be set.
 */
namespace valtara.DataAccess.WebService
{
    public class ServerResponse<T>
    {
        internal object status;

        public ServerResponse(ResponseStatus status, T data)
        {
            this.Status = status;
            this.Data = data;
        }
        public ResponseStatus Status { get; set; }
        public T Data { get; set; }
        public T Value => Data;
        public bool Successful => Status.success;
    }
}
