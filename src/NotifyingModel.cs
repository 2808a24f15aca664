using System.ComponentModel;

public class NotifyingModel : INotifyPropertyChanged // 通知屬性變更
{
    /// <summary>
    /// Starts with an empty delegate so PropertyChanged can be raised without a null check even
    /// when nothing is subscribed.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged = delegate { };

    public void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
}
