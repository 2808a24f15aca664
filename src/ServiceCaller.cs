using FluentResults;
using valtara.Business;
using Newtonsoft.Json;
using System.Threading.Tasks;

internal sealed class ServiceCaller
{
    private readonly IUserService _userService = ServiceLocator.GetUserApi();

    public async Task<Result<object>> CallServiceAsync(string first, string second, string third)
    {
        try
        {
            var response = await _userService.UpdateUserFields(first, second, third);

            if (response.Status.success)
            {
                return Result.Ok(response.Data);
            }
            else
            {
                return Result.Fail(new Failure(response.Status.code, response.Status.message));
            }
        }
        catch (JsonException)
        {
            return Result.Fail(new UnexpectedResponseFailure(GetType().Name));
        }
    }
}
