using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.Database.CollectionDB;
using valtara.DataAccess.WebService.CollectionAPI.Request;

/// <summary>
/// The signed-in user's collections: kept in the collection table, edited locally (each change
/// marks the row's status) and synced with the server, pushing the local changes first and then
/// taking the server's list. A server change to a collection that also changed here is held as a
/// pending conflict for the user to resolve.
/// </summary>
internal sealed class CollectionSyncService2 : ICollectionStore
{
    private readonly CollectionRepository repository = new CollectionRepository();

    private List<CollectionDBTable> collections;

    private bool dirty;

    private CollectionSyncRequest pendingConflict;

    public void SetDirty(bool dirty) { this.dirty = dirty; }
    public bool IsDirty() { return dirty; }
    public object GetPendingMessage() { return pendingConflict; }

    /// <summary>
    /// The collections not removed, in their order; null until they have been read once.
    /// </summary>
    public List<CollectionDBTable> GetUserCollections()
    {
        return collections?.Where(table => table.status != Collections.COLLECTION_STATUS_REMOVE).OrderBy(table => table.order_id).ToList();
    }

    public List<string> LoadCollection(string collectionId)
    {
        string books = Find(collectionId)?.books;
        return string.IsNullOrEmpty(books) ? new List<string>() : books.Split(',').ToList();
    }

    private CollectionDBTable Find(string collectionId)
    {
        return collections?.FirstOrDefault(table => table.collection_id == collectionId);
    }

    private async Task ReloadAsync()
    {
        collections = await repository.LoadCollectionsAsync();
    }

    private static int Changed(CollectionDBTable table)
    {
        return table.status == Collections.COLLECTION_STATUS_NEW ? Collections.COLLECTION_STATUS_NEW : Collections.COLLECTION_STATUS_UPDATE;
    }

    public async Task AddCollectionAsync(string collectionName)
    {
        // A new collection gets a numeric local id, handed in server_collection_id, which the
        // repository's insert stores as collection_id; the server id stays empty until the server
        // names its own.
        string localId = (DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond % int.MaxValue).ToString();
        CollectionDBTable table = new CollectionDBTable(new Collections { CollectionID = localId, CollectionName = collectionName, EditDate = Clock.GetUnixTime() });
        table.status = Collections.COLLECTION_STATUS_NEW;
        table.order_id = (GetUserCollections()?.Count ?? 0) + 1;
        await repository.AddCollectionAsync(table);
        await ReloadAsync();
    }

    public async Task RenameCollection(string collectionId, string collectionName)
    {
        CollectionDBTable table = Find(collectionId);
        if (table == null || table.collection_name == collectionName)
        {
            return;
        }
        table.collection_name = collectionName;
        table.status = Changed(table);
        table.edit_date = Clock.GetUnixTime();
        await repository.RemoveCollectionAsync(table);
    }

    public async Task RemoveAsync(string collectionId)
    {
        CollectionDBTable table = Find(collectionId);
        if (table == null)
        {
            return;
        }
        table.status = Collections.COLLECTION_STATUS_REMOVE;
        table.edit_date = Clock.GetUnixTime();
        await repository.RemoveCollectionAsync(table);
    }

    public Task SaveListAsync(string collectionId, List<string> bookIds)
    {
        return ChangeBooksAsync(collectionId, LoadCollection(collectionId).Union(bookIds).ToList());
    }

    public Task RemoveAsync(string collectionId, List<string> bookIds)
    {
        return ChangeBooksAsync(collectionId, LoadCollection(collectionId).Except(bookIds).ToList());
    }

    private async Task ChangeBooksAsync(string collectionId, List<string> bookIds)
    {
        CollectionDBTable table = Find(collectionId);
        if (table == null)
        {
            return;
        }
        table.books = string.Join(",", bookIds);
        table.status = Changed(table);
        table.edit_date = Clock.GetUnixTime();
        await repository.LogTableChangeAsync(table);
    }

    /// <summary>
    /// Stores the order the user gave the collection menu.
    /// </summary>
    public async Task SaveItemsAsync(List<CollectionItemViewModel> items)
    {
        List<CollectionDBTable> ordered = items.Where(item => item?.Collection != null).Select(item => Find(item.Collection.CollectionID)).Where(table => table != null).ToList();
        await repository.MatchCollectionsAsync(ordered);
    }

    public async Task UpdateCollectionFilterAsync(string collectionId)
    {
        // The edit-mode row button: with an id, RemoveAsync removes that one collection.
        await RemoveAsync(collectionId);
        await ReloadAsync();
    }

    public void UpdateUserCollectionCountForEditMode()
    {
        ReloadAsync().Wait();
    }

    /// <summary>
    /// Pushes the local changes, then takes the server's collections from the user's version.
    /// </summary>
    public async Task SyncAllUserCollectionAsync()
    {
        IAsyncOperations operations = ServiceRegistry.GetHostProvider();
        string token = operations.GetAccessToken();
        valtara.Business.User.Model.UserModel user = operations.GetCurrentUser();
        await ReloadAsync();
        await PushAsync(token, user.MyCollectionVersion);
        Result<MyCollectionDataModel> result = await new CollectionSyncService().SyncMyCollectionAsync(new UserSyncMyCollectionRequest(token, user.MyCollectionVersion.ToString()));
        if (result.IsSuccess && result.Value != null)
        {
            await SaveModelAsync(result.Value);
        }
    }

    private async Task PushAsync(string token, int version)
    {
        List<CollectionDBTable> all = collections ?? new List<CollectionDBTable>();
        List<CollectionDBTable> created = all.Where(table => table.status == Collections.COLLECTION_STATUS_NEW).ToList();
        List<CollectionDBTable> updated = all.Where(table => table.status == Collections.COLLECTION_STATUS_UPDATE).ToList();
        List<string> deleted = all.Where(table => table.status == Collections.COLLECTION_STATUS_REMOVE && !string.IsNullOrEmpty(table.server_collection_id)).Select(table => table.server_collection_id).ToList();
        bool moved = all.Any(table => table.status == Collections.COLLECTION_STATUS_MOVE);
        if (created.Count == 0 && updated.Count == 0 && deleted.Count == 0 && !moved)
        {
            return;
        }
        List<CollectionSequenceModel> sequence = all.Where(table => table.status != Collections.COLLECTION_STATUS_REMOVE && !string.IsNullOrEmpty(table.server_collection_id))
            .Select(table => new CollectionSequenceModel { CollectionID = table.server_collection_id, SequenceNo = table.order_id }).ToList();
        UpdateCollectionRequest request = new UpdateCollectionRequest(token, version.ToString(), created.Select(table => new CreateCollectionRequestModel(table)).ToList(), updated.Select(table => new UpdateCollectionRequestModel(table)).ToList(), deleted, sequence);
        Result<UpdateCollectionsData> result = await new CollectionUpdater().UpdateCollectionAsync(request);
        if (result.IsFailed || result.Value == null)
        {
            return;
        }
        if (result.Value.MatchCreateCollection != null)
        {
            await repository.MatchCollectionsAsync(result.Value.MatchCreateCollection);
        }
        foreach (CollectionDBTable table in all.Where(table => table.status != Collections.COLLECTION_STATUS_DEFAULT))
        {
            if (table.status == Collections.COLLECTION_STATUS_REMOVE)
            {
                await repository.LogCollectionIdAsync(table);
            }
            else
            {
                await repository.LogNameAndCountAsync(table.collection_id, Collections.COLLECTION_STATUS_DEFAULT);
            }
        }
        await ReloadAsync();
    }

    /// <summary>
    /// Takes the server's collections. A collection changed both here and on the server is left
    /// as it is here and held as a pending conflict.
    /// </summary>
    public async Task SaveModelAsync(MyCollectionDataModel model)
    {
        if (model?.Collections == null)
        {
            return;
        }
        if (collections == null)
        {
            await ReloadAsync();
        }
        List<CollectionDBTable> server = model.Collections.Select(collection => new CollectionDBTable(collection)).ToList();
        List<CollectionDBTable> local = server.Select(table => collections.FirstOrDefault(item => item.server_collection_id == table.server_collection_id && item.status != Collections.COLLECTION_STATUS_DEFAULT)).ToList();
        List<CollectionDBTable> conflicts = server.Where((table, index) => local[index] != null).ToList();
        if (conflicts.Count > 0)
        {
            pendingConflict = new CollectionSyncRequest(local.Where(table => table != null).ToList(), conflicts, model.CollectionSequenceNoList, model.Version);
        }
        List<CollectionDBTable> taken = server.Except(conflicts).ToList();
        foreach (CollectionDBTable table in taken)
        {
            await repository.LogServerIdAsync(table);
            await repository.LogCollectionIdAsync(table);
        }
        await repository.SyncTablesAsync(taken);
        valtara.Business.User.Model.UserModel user = ServiceRegistry.GetHostProvider().GetCurrentUser();
        user.MyCollectionVersion = model.Version;
        if (!string.IsNullOrEmpty(user.UserName))
        {
            new valtara.DataAccess.Database.UserDB.UserDBRepository().SaveUser(new valtara.DataAccess.Database.UserDB.UserDBTable(user));
        }
        await ReloadAsync();
        SetDirty(true);
    }

    /// <summary>
    /// Stores the collections the user chose for each conflict and pushes them.
    /// </summary>
    public async Task SaveEntriesAsync(CollectionSyncRequest request, List<CollectionDBTable> entries)
    {
        pendingConflict = null;
        foreach (CollectionDBTable table in entries)
        {
            CollectionDBTable own = collections?.FirstOrDefault(item => item.server_collection_id == table.server_collection_id);
            if (own != null && own != table)
            {
                await repository.LogServerIdAsync(own);
            }
            table.status = Collections.COLLECTION_STATUS_UPDATE;
        }
        await repository.SyncTablesAsync(entries);
        await SyncAllUserCollectionAsync();
    }
}
