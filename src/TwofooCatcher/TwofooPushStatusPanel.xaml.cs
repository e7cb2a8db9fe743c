/*
 * Shows a network path and, once ShowOpenDeniedMsg is called, a status text about it;
 * m_bErrorMsgShown records that this text is up so IsErrorMsgShown can report it, and the close
 * button raises OnClose.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ValvoVia;

namespace TwofooCatcher
{
	public partial class TwofooPushStatusPanel : UserControl
	{
		//
		// Events
		//

		public event EventHandler OnClose;



		//
		// Fields
		//

		bool	m_bErrorMsgShown;



		//
		// 생성자
		//

		public TwofooPushStatusPanel()
		{
			InitializeComponent();
		}



		public void Show(string StrNetworkPath)
		{
			NetworkPathTextBlock.Text = StrNetworkPath;
		}

		public void ShowOpenDeniedMsg()
		{
			StatusTextBlock.Text = "This folder could not be opened from this PC. Its path has been copied to the clipboard: paste it into the address bar of File Explorer.";
			// Nothing resets this flag, so after the first call it stays true for the panel's
			// lifetime.
			m_bErrorMsgShown = true;
		}

		public bool IsErrorMsgShown()
		{
			return m_bErrorMsgShown;
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			UIHelper.SafeEventHandlerCall( OnClose, this );
		}
	}
}
