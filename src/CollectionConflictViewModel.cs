/*
 * Drives a dialog that walks through pairs of conflicting local and server collections one at a
 * time and records the user's pick for each pair. The constructor takes both lists from a
 * CollectionSyncRequest, binds the two select commands and shows the first pair. Each select
 * command appends the chosen table to resolvedCollections, advances currentIndex and calls
 * UpdateDisplay. UpdateDisplay either refreshes the bound text properties or, once the index
 * passes the last pair, saves the picks through the collection store and then fires the registered
 * callbacks.
 */
using valtara.DataAccess.Database.CollectionDB;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

internal sealed class CollectionConflictViewModel : NotifyingModel {

    /// <summary>
    /// LocalCollections and ServerCollections are read with the same index, so entry i of one is
    /// paired with entry i of the other as a single conflict.
    /// </summary>
    public List<CollectionDBTable> LocalCollections;
    public List<CollectionDBTable> ServerCollections;
    private CollectionSyncRequest mvvModelData;
    /// <summary>
    /// Position of the pair now on screen; it rises by one per choice and, when it reaches
    /// LocalCollections.Count, triggers the save.
    /// </summary>
    public int currentIndex;
    /// <summary>
    /// Multicast delegate, so several listeners can be added or removed, and each is invoked after
    /// the save completes.
    /// </summary>
    private ResolvedCallback counter;
    private string _conflictCount;
    private string _localCollectionName;
    private string _localBookCount;
    private string _localEditDate;
    private string _serverCollectionName;
    private string _serverBookCount;
    private string _serverEditDate;
    private ICommand _selectLocalCommand;
    private ICommand _selectServerCommand;
    private ICollectionStore repository = ServiceRegistry.GetNetworkClient();
    /// <summary>
    /// Holds one chosen table per answered conflict, in the same order as the conflicts were shown.
    /// </summary>
    public List<CollectionDBTable> resolvedCollections = new List<CollectionDBTable>();

    /// <summary>
    /// The argument is cast with "as", so it must be a CollectionSyncRequest; the request is kept
    /// whole because the save step needs it along with the chosen tables.
    /// </summary>
    public CollectionConflictViewModel(object _mvvModelData) {
        CollectionSyncRequest getData = _mvvModelData as CollectionSyncRequest;
        LocalCollections = getData.PrimaryTables;
        ServerCollections = getData.SecondaryTables;
        mvvModelData = getData;     // 로컬, 서버 데이터 모두 저장

        // 커맨드 초기 설정
        SelectLocalCommand = new RelayCommand(SelectLocal);
        SelectServerCommand = new RelayCommand(SelectServer);

        // Fills the display for the first pair as soon as the view model is built.
        UpdateDisplay();
    }

    #region SyncConflictDialog에 있던 이벤트 함수
    public delegate void ResolvedCallback();

    public void AddResolvedCallback(ResolvedCallback _counter) {
        counter += _counter;
    }

    public void RemoveResolvedCallback(ResolvedCallback _counter) {
        counter -= _counter;
    }

    /// <summary>
    /// 로컬 컬렉션의 정보를 컬랙션 객체에 담는다.
    /// 컬렉션 인덱스 증가
    /// 서버컬렉션 또는 로컬컬렉션을 읽었으므로 UI 갱신
    /// </summary>
    public void SelectLocal(object obj) {
        // Takes the local table at the current position, then moves on; UpdateDisplay shows the
        // next pair or starts the save when none is left.
        resolvedCollections.Add(LocalCollections[currentIndex]);
        currentIndex++;
        UpdateDisplay();
    }

    /// <summary>
    /// Same as SelectLocal but keeps the server side's table for this conflict.
    /// </summary>
    public void SelectServer(object obj) {
        resolvedCollections.Add(ServerCollections[currentIndex]);
        currentIndex++;
        UpdateDisplay();
    }

    /// <summary>
    /// 컬렉션 충돌 갯수 (example: 4개 중 1번째 컬렉션)
    /// 로컬 컬렉션 정보
    /// 서버 컬렉션 정보
    /// 컬렉션 인덱스가 전체 컬렉션 개수와 같다면 전체 덮어쓰기 함수 호출
    /// </summary>
    public void UpdateDisplay() {
        // Nothing is shown or saved unless both lists exist and both hold at least one entry.
        if (LocalCollections != null && ServerCollections != null) {
            if (LocalCollections.Count > 0 && ServerCollections.Count > 0) {
                if (currentIndex < LocalCollections.Count) {
                    // Shown as one-based position over total, for example index 0 of 4 conflicts
                    // gives "1 / 4".
                    ConflictCount = $"{currentIndex + 1} / {LocalCollections.Count}";

                    CollectionDBTable localCollectionTable = LocalCollections[currentIndex];

                    LocalCollectionName = localCollectionTable.collection_name ?? string.Empty;
                    // Book count is the number of comma-separated entries, for example "12,15,20"
                    // splits into three parts and shows "3권"; an empty value per IsEmpty shows 0.
                    int bookCount = localCollectionTable.books.IsEmpty() ? 0 : localCollectionTable.books.Split(',').ToList().Count;
                    LocalBookCount = $"{bookCount}권";
                    LocalEditDate = localCollectionTable.edit_date ?? string.Empty;

                    CollectionDBTable serverCollectionTable = ServerCollections[currentIndex];
                    ServerCollectionName = serverCollectionTable.collection_name ?? string.Empty;
                    bookCount = serverCollectionTable.books.IsEmpty() ? 0 : serverCollectionTable.books.Split(',').ToList().Count;
                    ServerBookCount = $"{bookCount}권";
                    ServerEditDate = serverCollectionTable.edit_date ?? string.Empty;
                } else {
                    // Reached after the last choice, for example with 4 conflicts the fourth
                    // selection moves currentIndex to 4, which is no longer below the count.
                    ResolveAsync();
                }
            }
        }
    }

    /// <summary>
    /// 충돌이 일어난 컬렉션을 제외한 로컬과 서버의 컬렉션을 
    /// 사용자가 고른 컬렉션으로 덮어씌운다.
    /// 카운터 이벤트 발생시킨다.
    /// </summary>
    public async void ResolveAsync() {
		// The save is awaited first, so the callbacks fire only after the chosen tables have been
		// written through the store.
		await repository.SaveEntriesAsync(mvvModelData, resolvedCollections);
        counter();
    }
    #endregion

    #region View에 바인딩 하는 함수
    /// <summary>
    /// Static labels are looked up through translation keys on every read and never raise change
    /// notifications.
    /// </summary>
    public string Title => StringExtensions.Translate("SELECT_PREFERENCE_IN_CONFLICT_COLLECTION");
    public string DescriptionTitle => StringExtensions.Translate("DRAG_TO_CHECK");
    public string SelecTitle => StringExtensions.Translate("SELECT_COLLECTION");
    public string ThisDeviceLabel => StringExtensions.Translate("THIS_DEVICE");
    public string ServerLabel => StringExtensions.Translate("SERVER");
    public string WarningLabel => "* " + StringExtensions.Translate("WARNING_COLLECTION");
    public string EditDateLabel => StringExtensions.Translate("EDIT_DATE");

    /// <summary>
    /// Each bound property below stores its value and raises PropertyChanged with its own name so
    /// the view refreshes.
    /// </summary>
    public string ConflictCount {
        get { return _conflictCount; }
        set {
            _conflictCount = value;
            RaisePropertyChanged(nameof(ConflictCount));
        }
    }

    public string LocalCollectionName {
        get { return _localCollectionName; }
        set {
            _localCollectionName = value;
            RaisePropertyChanged(nameof(LocalCollectionName));
        }
    }

    public string LocalBookCount {
        get { return _localBookCount; }
        set {
            _localBookCount = value;
            RaisePropertyChanged(nameof(LocalBookCount));
        }
    }

    public string LocalEditDate {
        get { return _localEditDate; }
        set {
            _localEditDate = value;
            RaisePropertyChanged(nameof(LocalEditDate));
        }
    }

    public string ServerCollectionName {
        get { return _serverCollectionName; }
        set {
            _serverCollectionName = value;
            RaisePropertyChanged(nameof(ServerCollectionName));
        }
    }

    public string ServerBookCount {
        get { return _serverBookCount; }
        set {
            _serverBookCount = value;
            RaisePropertyChanged(nameof(ServerBookCount));
        }
    }

    public string ServerEditDate {
        get { return _serverEditDate; }
        set {
            _serverEditDate = value;
            RaisePropertyChanged(nameof(ServerEditDate));
        }
    }

    public ICommand SelectLocalCommand { get => _selectLocalCommand; set => _selectLocalCommand = value; }

    public ICommand SelectServerCommand { get => _selectServerCommand; set => _selectServerCommand = value; }
    #endregion
}
