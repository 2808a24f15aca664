/*
 * Holds the bindable state of one filter group: its title, its category menu, the labels and
 * enabled states of its create and manage buttons, hover, and a notification badge, raising change
 * notifications as values are set.
 */
using System.Collections.Generic;

internal sealed class FilterGroupItem : NotifyingModel
{
    private List<CollectionItemViewModel> mFilterCollectionMenu;
    private bool mIsMouseOver;
    private bool mIsShowNotificationCount;
    /// <summary>
    /// The translation key is the concatenation DownloadList.CreateCategory; the label is fixed
    /// after construction.
    /// </summary>
    private string mCreateLabel = StringExtensions.Translate("DownloadList." + "CreateCategory");
    private string mManageLabel = StringExtensions.Translate("ManageCategory");
    private bool mIsEnabledCreateButton = true;
    private bool mIsEnableManageButton = true;

    private int mNotificationCount;

    public FilterGroupItem(bool selected, string title, List<CollectionItemViewModel> filterCollectionMenu)
    {
        Selected = selected;
        Title = title;
        FilterCollectionMenu = filterCollectionMenu;
    }

    /// <summary>
    /// Selected and Title raise no change notifications, so bound views are not told when they
    /// change.
    /// </summary>
    public bool Selected { get; set; }

    public string Title { get; set; }

    public List<CollectionItemViewModel> FilterCollectionMenu
    {
        get => mFilterCollectionMenu;
        // Each new list has its items re-raise IsEditMode so bound item views refresh; the list
        // must not be null because it is enumerated at once.
        set
        {
            mFilterCollectionMenu = value;
            initAllContextPropertyChanged();
            RaisePropertyChanged(nameof(FilterCollectionMenu));
        }
    }

    public string CreateLabel
    {
        get => mCreateLabel;
    }

    public string ManageLabel
    {
        get
        {
            // Shows the translated Cancel while the first menu item is in edit mode; only that
            // item is checked, and an empty list gives the stored label.
            if (FilterCollectionMenu.Count > 0 && FilterCollectionMenu[0].IsEditMode)
            {
                return StringExtensions.Translate("Cancel");
            }
            return mManageLabel;
        }
        set
        {
            mManageLabel = value;
            RaisePropertyChanged(nameof(ManageLabel));
        }
    }

    public bool IsEnabledCreateButton
    {
        get => mIsEnabledCreateButton;
        set
        {
            mIsEnabledCreateButton = value;
            RaisePropertyChanged(nameof(IsEnabledCreateButton));
        }
    }

    public bool IsEnableManageButton
    {
        get => mIsEnableManageButton;
        set
        {
            mIsEnableManageButton = value;
            RaisePropertyChanged(nameof(IsEnableManageButton));
        }
    }

    public bool IsMouseOver
    {
        get => mIsMouseOver;
        set
        {
            mIsMouseOver = value;
            RaisePropertyChanged(nameof(IsMouseOver));
        }
    }

    public bool IsShowNotificationCount
    {
        get => mIsShowNotificationCount;
        set
        {
            mIsShowNotificationCount = value;
            RaisePropertyChanged(nameof(IsShowNotificationCount));
        }
    }

    public int NotificationCount 
    {
        get => mNotificationCount;
        set
        {
            mNotificationCount = value;
            RaisePropertyChanged(nameof(NotificationCount));
            // Badge visibility follows the count: 3 shows it, while 0 or a negative count hides
            // it.
            IsShowNotificationCount = mNotificationCount > 0;
        }
    }

    private void initAllContextPropertyChanged()
    {
        foreach (var item in FilterCollectionMenu)
        {
            item.RaisePropertyChanged(nameof(item.IsEditMode));
        }
    }
}
