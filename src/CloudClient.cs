using FluentResults;
using valtara.Business.MyCloud.Model;
using System.IO;
using System.Threading.Tasks;

internal sealed class CloudClient : ICloudService
{
    private IAsyncOperations _operations;

    public CloudClient()
    {
        InitializeOperations(ref _operations);
    }

    public Task<Result<CloudResult>> SearchAsync(int cloudId, string cloudKey)
    {
        var args = new object[] { this, cloudId, cloudKey };
        return (Task<Result<CloudResult>>)EmbeddedResourceLoader.AcquireHandle().Invoke(EmbeddedResourceLoader.GetResourceStream(), "1ng\\=V51#(", args);
    }

    public Task<Result> ArchiveAsync(int requestId, int[] ids)
    {
        var args = new object[] { this, requestId, ids };
        return (Task<Result>)EmbeddedResourceLoader.AcquireHandle().Invoke(EmbeddedResourceLoader.GetResourceStream(), "TqS6UV51#/", args);
    }

    public Task<Result> RemoveAsync(int[] ids)
    {
        var args = new object[] { this, ids };
        return (Task<Result>)EmbeddedResourceLoader.AcquireHandle().Invoke(EmbeddedResourceLoader.GetResourceStream(), "#c\"/hV51#8", args);
    }

    public void SetSortOrder(string path)
    {
        var args = new object[] { this, path };
        EmbeddedResourceLoader.AcquireHandle().Run(EmbeddedResourceLoader.GetResourceStream(), "]VD6rV51\"Z", args);
    }

    public string GetSortOrder()
    {
        var args = new object[] { this };
        return (string)EmbeddedResourceLoader.AcquireHandle().Invoke(EmbeddedResourceLoader.GetResourceStream(), "(8IY!V51\"Z", args);
    }

    private static void InitializeOperations(ref IAsyncOperations operations)
    {
        var args = new object[] { operations };
        HandlerHost host = EmbeddedResourceLoader.AcquireHandle();
        Stream resource = EmbeddedResourceLoader.GetResourceStream();
        try
        {
            host.Run(resource, "Q_C1KV51#-", args);
        }
        finally
        {
            operations = (IAsyncOperations)args[0];
        }
    }
}
