/*
 * A modal dialog that shows a heading and body text; its buttons record the user's choice in the
 * public Choice field.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Views {
	public sealed partial class MessageDialog : Window {
		public DialogChoice Choice = DialogChoice.Ok;

		public MessageDialog() {
			InitializeComponent();
		}

		public MessageDialog(string message, string title) {
			InitializeComponent();
			HeadingText.Text = message;
			BodyText.Text = title;
		}

		public void SetWidth(int width) {
			Width = width;
		}

		public void SetFontSize(int size) {
			FontSize = size;
		}

		/// <summary>
		/// Sets the body text under the heading.
		/// </summary>
		public void SetDetail(string detail) {
			BodyText.Text = detail;
		}

		/// <summary>
		/// Both buttons set DialogResult to true, which closes the dialog. Callers must read
		/// Choice, not the ShowDialog return value, to tell Ok from Cancel.
		/// </summary>
		void btnOk_Click(object a, RoutedEventArgs e) {
			Choice = DialogChoice.Ok;
			DialogResult = true;
		}

		void btnCancel_Click(object a, RoutedEventArgs e) {
			Choice = DialogChoice.Cancel;
			DialogResult = true;
		}

		void Window_Closing(object a, System.ComponentModel.CancelEventArgs e) {
		}
	}
}
