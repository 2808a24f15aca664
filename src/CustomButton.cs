using System.Windows.Controls;

namespace App.Views
{
    /// <summary>The rating star buttons of FeedbackWindow; their Tag marks a filled star.</summary>
    public class CustomButton : Button
    {
    }
}
