using System.IO;
using System.Threading.Tasks;
using FluentResults;

internal sealed class RemoteCallClient : IAccountCommand
{
	private IAsyncOperations operations;

	public RemoteCallClient()
	{
		InitializeOperations(ref operations);
	}

	public Task<Result<object>> SubmitAccountForm(string first, int number, string second, string third, string fourth)
	{
		object[] args = new object[6] { this, first, number, second, third, fourth };
		return (Task<Result<object>>)EmbeddedResourceLoader.AcquireHandle().InvokeWithResult(EmbeddedResourceLoader.GetResourceStream(), ":i2wTqi= }~|zyxw", args);
	}

	private static void InitializeOperations(ref IAsyncOperations target)
	{
		object[] args = new object[1] { target };
		HandlerHost host = EmbeddedResourceLoader.AcquireHandle();
		Stream stream = EmbeddedResourceLoader.GetResourceStream();
		try
		{
			host.Invoke(stream, ":i2wTqi= }~|zyxw", args);
		}
		finally
		{
			target = (IAsyncOperations)args[0];
		}
	}
}
