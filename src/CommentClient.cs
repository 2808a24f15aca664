using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.CommentAPI.Request;

/// <summary>
/// Comment API client: posts a comment on a title.
/// </summary>
internal sealed class CommentClient : WebServiceClient, ICommentService
{
	public CommentClient(string address)
		: base(address)
	{
	}

	public async System.Threading.Tasks.Task<ServerResponse<object>> AddComment(UserAddCommentRequest request)
	{
		return await SendGetRequest<object>(StringResources.Api_Request_UserAddComment, request);
	}
}
