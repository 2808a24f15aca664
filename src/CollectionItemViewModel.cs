/*
 * Wraps one collection record for display. It raises change notifications when the collection, the
 * selection or the edit state changes, and it reads the item count from the store returned by
 * ServiceRegistry.GetNetworkClient.
 */
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.Database.CollectionDB;

internal sealed class CollectionItemViewModel : NotifyingModel
{
    private Collections collection;
    private bool selected;
    private bool isEditMode;
    private ICollectionStore collectionStore = ServiceRegistry.GetNetworkClient();

    public Collections Collection
    {
        get => collection;
        set
        {
            collection = value;
            RaisePropertyChanged(CallerCheck.GetString(1061112835));
        }
    }

    public int CollectionCount
    {
        // Queries the store on every read, so the count reflects the store at that moment;
        // Collection must already be set.
        get => collectionStore.LoadCollection(collection.CollectionID).Count;
        // The assigned value is discarded. Setting any value only raises the notification, so
        // bindings read the count again.
        set => RaisePropertyChanged(CallerCheck.GetString(1061112882));
    }

    public bool Selected
    {
        get => selected;
        set
        {
            selected = value;
            RaisePropertyChanged(CallerCheck.GetString(1061112876));
        }
    }

    public bool IsEditMode
    {
        get => isEditMode;
        set
        {
            isEditMode = value;
            RaisePropertyChanged(CallerCheck.GetString(1061112925));
        }
    }

    public CollectionItemViewModel(CollectionDBTable collectionDB, bool selected)
    {
        // Both assignments go through the properties, so notifications are raised during
        // construction.
        Collection = new Collections(collectionDB);
        Selected = selected;
    }
}
