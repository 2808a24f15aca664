namespace App.Views
{
    /// <summary>
    /// One name in the ItemPickerDialog list (the template binds Name).
    /// </summary>
    public sealed class ListItem
    {
        public ListItem(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
