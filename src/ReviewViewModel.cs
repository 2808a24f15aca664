/*
 * Backs a book review window. The constructor resolves three services from ServiceRegistry, loads
 * the book by id, and fills in the user's display name, avatar path and anonymous-review hint.
 * SubmitReview sends the rating, comments and IsBusy through BookReviewService, disabling the send
 * button while it waits. It then either shows the success view or hands the first error message to
 * the FeedbackWindow. Rating and Comments only store values, raising no change notification.
 */
using App.Views;
using valtara.Business.MyBook.Model;

internal sealed class ReviewViewModel : NotifyingModel
{
    private IAsyncOperations hostProvider;

    private IAccountCommand timerService;

    private IBookRepository accountProvider;

    private FeedbackWindow feedbackWindow;

    private int rating;

    private string comments;

    private Book book;

    private string appId;

    private string displayName;

    private string thumbnail;

    private string anonymousReviewTitle;

    private bool isEnableSendButton;

    private bool isShowSuccessView;

    /// <summary>
    /// Public field rather than a property, so it raises no change notification; SubmitReview sends
    /// true as 1 and false as 0.
    /// </summary>
    public bool IsBusy;

    public int Rating
    {
        get
        {
            return rating;
        }
        set
        {
            rating = value;
        }
    }

    public string Comments
    {
        get
        {
            return comments;
        }
        set
        {
            comments = value;
        }
    }

    private Book GetCurrentBook()
    {
        return book;
    }

    private void SetCurrentBook(Book value)
    {
        book = value;
    }

    public string AppID
    {
        get
        {
            return appId;
        }
        set
        {
            appId = value;
        }
    }

    public string DisplayName
    {
        get
        {
            return displayName;
        }
        set
        {
            displayName = value;
            RaisePropertyChanged(CallerCheck.anw(1061098540));
        }
    }

    public string Thumbnail
    {
        get
        {
            return thumbnail;
        }
        set
        {
            thumbnail = value;
            RaisePropertyChanged(CallerCheck.anw(1061098586));
        }
    }

    public string AnonymousReviewTitle
    {
        get
        {
            return anonymousReviewTitle;
        }
        set
        {
            anonymousReviewTitle = value;
            RaisePropertyChanged(CallerCheck.anw(1061098570));
        }
    }

    public string SendTitle => StringExtensions.Translate(CallerCheck.anw(1061139382));

    /// <summary>
    /// Reads BookName from the stored book, so it depends on the constructor having set the book
    /// first.
    /// </summary>
    public string ReviewTitle => StringExtensions.Translate(CallerCheck.anw(1061139592)) + CallerCheck.anw(1061128087) + GetCurrentBook().BookName;

    public string SuccessReviewText => StringExtensions.Translate(CallerCheck.anw(1061139038));

    public string DoneReviewText => StringExtensions.Translate(CallerCheck.anw(1061139870));

    public string CloseText => StringExtensions.Translate(CallerCheck.anw(1061135185));

    public bool IsEnableSendButton
    {
        get
        {
            return isEnableSendButton;
        }
        set
        {
            isEnableSendButton = value;
            RaisePropertyChanged(CallerCheck.anw(1061098607));
        }
    }

    public bool IsShowSuccessView
    {
        get
        {
            return isShowSuccessView;
        }
        set
        {
            isShowSuccessView = value;
            RaisePropertyChanged(CallerCheck.anw(1061104518));
        }
    }

    public ReviewViewModel(string bookId, FeedbackWindow window)
    {
        hostProvider = ServiceRegistry.GetHostProvider();
        timerService = ServiceRegistry.GetTimerService();
        accountProvider = ServiceRegistry.GetAccountProvider();
        isEnableSendButton = true;
        feedbackWindow = window;
        SetCurrentBook(accountProvider.GetBook(bookId));
        // The private book setter raises nothing itself, so a change notification is raised here
        // by hand after the book is stored.
        RaisePropertyChanged(CallerCheck.anw(1061098558));
        LoadUserInfo();
    }

    /// <summary>
    /// Sends the rating, the comments and the checkbox (as the spoiler flag) for the book; on success
    /// the window shows its success view, otherwise the server's message.
    /// </summary>
    public async void SubmitReview()
    {
        // Disabling the send button for the await keeps the view from starting a second
        // submission; it is re-enabled before either outcome is handled.
        IsEnableSendButton = false;
        // Rating is sent as text, and the access token is read from the host provider at send
        // time.
        FluentResults.Result result = await new BookReviewService().AddBookReviewAsync(new valtara.DataAccess.WebService.MyBookAPI.Request.AddBookReviewRequest(hostProvider.GetAccessToken(), GetCurrentBook().BookID, Rating.ToString(), Comments, IsBusy ? 1 : 0));
        IsEnableSendButton = true;
        if (result.IsSuccess)
        {
            IsShowSuccessView = true;
            return;
        }
        // Only the first error's message is shown, even if the Result carries several.
        feedbackWindow.ShowMessage(result.Errors[0].Message);
    }

    private void LoadUserInfo()
    {
        DisplayName = hostProvider.GetCurrentUser().DisplayName;
        string oldValue = Clock.GetUnixTime();
        string newValue = CallerCheck.anw(1061127153);
        // The thumbnail path joins the page folder, the user id and a formatted suffix built from
        // the current Unix time and a fixed value.
        Thumbnail = AppPaths.PageFolderName + hostProvider.GetCurrentUser().UserID + string.Format(CallerCheck.anw(1061104574), oldValue, newValue);
        // An AnonyMousReview value of exactly 1 shows the translated hint wrapped in fixed text;
        // any other value clears it to empty.
        if (hostProvider.GetCurrentUser().AnonyMousReview == 1)
        {
            AnonymousReviewTitle = CallerCheck.anw(1061128381) + StringExtensions.Translate(CallerCheck.anw(1061137624)) + CallerCheck.anw(1061128357);
        }
        else
        {
            AnonymousReviewTitle = string.Empty;
        }
    }
}
