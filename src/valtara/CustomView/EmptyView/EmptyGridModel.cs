/*
 * Describes an empty-state panel with title, description and image path; the parameterless
 * constructor leaves it Hidden with empty strings, while supplying all three values makes it
 * Visible.
 */
using System.Windows;

namespace valtara.CustomView.EmptyView
{
    public class EmptyGridModel
    {
        public string Title = string.Empty;
        public string Description = string.Empty;
        public string ImagePath = string.Empty;
        public Visibility visibility = Visibility.Hidden;

        public EmptyGridModel()
        {
        }

        public EmptyGridModel(string title, string description, string imagePath)
        {
            Title = title;
            Description = description;
            ImagePath = imagePath;
            visibility = Visibility.Visible;
        }
    }
}
