namespace App.Views
{
    /// <summary>
    /// A settings row with an optional image and an on/off state (linked account, 2FA). Like NamedOption,
    /// the name is kept as given and localized on every read, as the settings page compares it.
    /// </summary>
    public sealed class ConnectionItem
    {
        private string name;

        public ConnectionItem(string imageName, string name, bool isConnected = false)
        {
            ImageName = imageName;
            this.name = name;
            IsConnected = isConnected;
        }

        public string ImageName { get; set; }

        public string Name => StringExtensions.Translate(name);

        public bool IsConnected { get; set; }
    }
}
