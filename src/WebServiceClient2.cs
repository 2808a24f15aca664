/*
 * Sends a named request with string parameters through the book service and turns the reply into a
 * FluentResults Result.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using FluentResults;
using valtara.Business;
using valtara.DataAccess.WebService;
using Newtonsoft.Json;

internal sealed class WebServiceClient2
{
	private readonly IMyBookService bookService = ServiceLocator.GetConfigApi();

	public async Task<Result> SendCommandAsync(string requestName, string[] parameterList)
	{
		try
		{
			ServerResponse<object> val = await bookService.ArchiveBooks(requestName, parameterList);
			if (val.Status.success)
			{
				return Result.Ok();
			}
			// A reply without success becomes a Failure carrying the server's code and message.
			return Result.Fail(new Failure(val.Status.code, val.Status.message));
		}
		catch (JsonException)
		{
			return Result.Fail(new UnexpectedResponseFailure(GetType().Name));
		}
	}
}
