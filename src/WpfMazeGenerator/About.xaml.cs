using System.Windows;

namespace WpfMazeGenerator
{
	/// <summary>
	/// Shows the program and, when an updater is given, its version.
	/// </summary>
	public partial class About : Window
	{
		private AppUpdater.SimpleAppUpdater _Updater;

		public About()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Null when the window opens before the updater is made; then no version line shows.
		/// </summary>
		public AppUpdater.SimpleAppUpdater Updater
		{
			get { return _Updater; }
			set
			{
				_Updater = value;
				if (value != null)
				{
					textVersion.Text = "Version " + value.AppCurrentVersion;
					textVersion.Visibility = Visibility.Visible;
				}
			}
		}

		private void buttonOk_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
