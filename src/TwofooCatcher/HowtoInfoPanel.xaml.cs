/*
 * A help panel whose clickable areas hand store links or the received-files folder to the shell.
 * Its back button raises BackButtonClicked so the hosting window can put its main view back. The
 * host subscribes when it shows the panel and unsubscribes when the event arrives.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TwofooCatcher
{
	public partial class HowtoInfoPanel : UserControl, IIChContentPanel
	{
		//
		// Events
		//

		// ^^^ IIChContentPanel Implementation ^^^

		public event EventHandler BackButtonClicked;

		// vvv IIChContentPanel Implementation vvv



		//
		// 생성자
		//

		public HowtoInfoPanel()
		{
			InitializeComponent();
		}



		//
		// Event Handlers
		//

		#region MouseLeftButtonUp ///////////////////////////////////////////////////////////////

		// Open App Page
		private void OpenAppPage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ValvoVia.SharedUtil.ShellOpen(DefaultValues.WinPhoneAppsUrl);
		}

		// Open File Download Directory
		private void OpenDownloadsDir_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// This is the same folder the push server saves received files into.
			ValvoVia.SharedUtil.ShellOpen(App.GetFileSaveToPath());
		}

		// Open 'Twofoo Search' Download Page
		private void TwofooSearchPage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ValvoVia.SharedUtil.ShellOpen(DefaultValues.TwofooSearchStorePageUrl);
		}

		#endregion /////////////////////////////////////////////////////////////////////////////



		private void BackButton_Click( object sender, RoutedEventArgs e )
		{
			// The args are null. The host's handler only reads the sender, which it casts to
			// IIChContentPanel to unsubscribe.
			ValvoVia.UIHelper.SafeEventHandlerCall( BackButtonClicked, this, null );
		}
	}
}
