using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ValvoVia;
using MahApps.Metro.Controls;

namespace TwofooCatcher
{
	public partial class MainWindow : MetroWindow
	{
		//
		// Fields
		//
		const double _CONST_dDefWidth = 200;   // 기본 창 폭
		const double _CONST_dDefHeight = 200;  // 기본 창 높이

		TwofooPushStatusPanel			m_TwofooPushStatusPanel;

		IChTwofooPushServer				m_SVR_twofoo;



		//
		// Start/Stop Server
		//

		private void StartServer()
		{
			try
			{
				// Stops any previous server first, so a restart never leaves two servers running
				// or two sets of handlers attached.
				StopServer();

				m_SVR_twofoo = new IChTwofooPushServer();
				m_SVR_twofoo.StateChanged += SVR_StateChanged;
				m_SVR_twofoo.FileReceiveStatusChanged += SVR_FileReceiveStatusChanged;

				// 수신받는 파일 저장 위치
				m_SVR_twofoo.SetFileSaveToPath( App.GetFileSaveToPath() );

				// 서버 시작
				string StrMsg;
				// StrMsg comes back as the text for the QR code; OpenPath is called when the
				// server hands over a path.
				m_SVR_twofoo.StartServer( out StrMsg, OpenPath );

				// QR 코드 표시하기
				MainTwofooPushPanel.SetQRCode( StrMsg );
			}
			catch (Exception objEx)
			{
				// Any failure while starting ends the app after the warning.
				ShowMessageBox( objEx.Message, MessageBoxImage.Warning );
				Close();
			}
		}

		private void StopServer()
		{
			IChTwofooPushServer	SVR = m_SVR_twofoo;

			// The field is cleared before stopping, so a second call (e.g. from OnClosed) finds
			// null and stops nothing twice.
			m_SVR_twofoo = null;

			if (SVR != null)
				SVR.StopServer();
		}

		/// <summary>
		/// Blocks the caller until the UI work ends. Only UNC paths (starting "\\") or paths inside
		/// the save folder are opened; anything else is ignored.
		/// </summary>
		private void OpenPath(string StrPath)
		{
			if (string.IsNullOrEmpty(StrPath) == true)
				return;

			SyncDispatchToUI(async () =>
			{
				if (StrPath.StartsWith(@"\\"))
				{
					TwofooPushStatusPanel_SHOW( StrPath ); // show explanation

					bool bShellOpenOk = false;
					// The attribute lookup runs off the UI thread because a network path can be
					// slow to answer. Only directories are shell-opened, never files.
					await Task.Run(() =>
					{
						try
						{
							// 실제로 폴더가 있는지 확인(파일은 열지 않음 -> 실행될 수 있으니까)
							FileAttributes	FA = File.GetAttributes(StrPath); // throw -> non-existent network path

							if ((FA & FileAttributes.Directory) == FileAttributes.Directory)
								bShellOpenOk = SharedUtil.ShellOpen( StrPath );   // 폴더면 열어보기
						}
						catch{}
					});

					// Shell Open 실패하면 Clipboard 복사하고 메세지 표시
					if (bShellOpenOk == false)
					{
						// After the await, execution is back on the UI thread, so the clipboard
						// and panel can be used.
						Clipboard.SetText( StrPath );
						TwofooPushStatusPanel_ERROR();
					}
				}
				else if (IsInsideFolder( StrPath, App.GetFileSaveToPath() ) == true)
				{
					SharedUtil.ShellOpen( StrPath ); // 그냥 바요
				}
			});
		}

		/// <summary>
		/// The separator is appended to the base, so with base "C:\Dl\" (trimmed to "C:\Dl"),
		/// "C:\Dl\a.txt" is inside and "C:\Dl2\a.txt" is not. An empty base means the current
		/// directory. Invalid paths give false.
		/// </summary>
		private static bool IsInsideFolder(string StrPath, string StrBaseDir)
		{
			try
			{
				string StrBase = Path.GetFullPath( string.IsNullOrEmpty( StrBaseDir ) ? "." : StrBaseDir ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar );
				string StrFull = Path.GetFullPath( StrPath );

				return StrFull.Equals( StrBase, StringComparison.OrdinalIgnoreCase )
					|| StrFull.StartsWith( StrBase + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase );
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Blocks the calling thread until CallFromUI, including its awaited part, has finished on
		/// the UI. The wait handle is disposed only after that.
		/// </summary>
		private void SyncDispatchToUI(Func<Task> CallFromUI)
		{
			Action	Call = null;

			using (AutoResetEvent EVENT_wait = new AutoResetEvent(false))
			{
				Call = async () =>
				{
					await CallFromUI();
					EVENT_wait.Set();
				};

				UIHelper.DispatchToUI( this, Call );
				EVENT_wait.WaitOne();
			}
		}

		private void SyncDispatchToUI(Action CallFromUI)
		{
			Action	Call = null;

			using (AutoResetEvent EVENT_wait = new AutoResetEvent(false))
			{
				Call = () =>
				{
					CallFromUI();
					EVENT_wait.Set();
				};

				UIHelper.DispatchToUI( this, Call );
				EVENT_wait.WaitOne();
			}
		}

		/// <summary>
		/// ClientClosed and Stopped end the app, unless the network-path error is on screen.
		/// </summary>
		private void SVR_StateChanged(object sender, IChTwofooPushServer.StateChangedEventArgs e)
		{
			switch (e.State)
			{
				case IChTwofooPushServer.StateChangedEventArgs.EnumState.Started:
					break;

				case IChTwofooPushServer.StateChangedEventArgs.EnumState.ClientConnected:
					MainTwofooPushPanel_ShowProgress( true, e.Message ); // 클라이언트 연결되면 progress 표시
					break;

				case IChTwofooPushServer.StateChangedEventArgs.EnumState.ClientClosed:
				case IChTwofooPushServer.StateChangedEventArgs.EnumState.Stopped:
					MainTwofooPushPanel_ShowProgress( false, e.Message ); // 나머지는 progress 끄고

					// Twofoo Search out-of-process 지원 안하니까 그냥 프로그램 종료해버림
					UIHelper.DispatchToUI( this, () =>
					{
						// Keeps the window open so the open-denied message can be read; closing
						// that panel then closes the window.
						if (TwofooPushStatusPanel_IsErrorMsgShown() == false)
							Close();
					});
					break;
			}
		}

		private void MainTwofooPushPanel_ShowProgress(bool bShow, string StrMsg)
		{
			// Synchronous, so a message box is dismissed before the server's event handler
			// returns.
			SyncDispatchToUI(() =>
			{
				MainTwofooPushPanel.ShowProgressAnimation( bShow );

				if (string.IsNullOrEmpty( StrMsg ) == false)
					ShowMessageBox( StrMsg, MessageBoxImage.Warning );
			});
		}

		private void SVR_FileReceiveStatusChanged(object sender, IChTwofooPushServer.FileReceiveStatusEventArgs e)
		{
			UIHelper.DispatchToUI( this, () =>
			{
				MainTwofooPushPanel.UpdateFileTransferStatus( e.FileName, e.CurrentSize, e.TotalSize );
			});
		}

		#region TwofooPushStatusPanel ///////////////////////////////////////////////////////////

		private void TwofooPushStatusPanel_SHOW(string StrNetworkPath)
		{
			// Detaches the old panel so it can no longer close the window.
			if (m_TwofooPushStatusPanel != null)
				m_TwofooPushStatusPanel.OnClose -= TwofooPushStatusPanel_OnClose;

			m_TwofooPushStatusPanel = new TwofooPushStatusPanel();
			m_TwofooPushStatusPanel.OnClose += TwofooPushStatusPanel_OnClose;

			m_TwofooPushStatusPanel.Show( StrNetworkPath );

			ShowPanel( m_TwofooPushStatusPanel );
		}

		private bool TwofooPushStatusPanel_IsErrorMsgShown()
		{
			return (m_TwofooPushStatusPanel != null && m_TwofooPushStatusPanel.IsErrorMsgShown());
		}

		private void TwofooPushStatusPanel_ERROR()
		{
			if (m_TwofooPushStatusPanel != null)
			{
				// Disabling About keeps the error panel from being replaced.
				AboutMenuButton.IsEnabled = false;
				m_TwofooPushStatusPanel.ShowOpenDeniedMsg();
			}
		}

		private void TwofooPushStatusPanel_OnClose(object sender, EventArgs e)
		{
			m_TwofooPushStatusPanel.OnClose -= TwofooPushStatusPanel_OnClose;

			Close();
		}

		#endregion /////////////////////////////////////////////////////////////////////////////



		//
		// 생성자
		//

		public MainWindow()
		{
			this.InitializeComponent();
			// Server start waits for SourceInitialized.
			this.SourceInitialized += MainWindow_SourceInitialized;


			this.Width  = _CONST_dDefWidth;
			this.Height = _CONST_dDefHeight;



			SetVersionInfo();

			// Hidden until first shown, to avoid flicker.
			this.ScanCodeGrid.Opacity = 0; // 그리기 완료되면 Opacity = 1 해서 뿅 시키는데 이렇게 안하면 계속 뿅거림
		}



		/// <summary>
		/// Runs once. It starts the server, sets the minimum size, then re-centres. With default
		/// width 200 and actual width 400, Left moves by (200-400)/2 = -100.
		/// </summary>
		private void MainWindow_SourceInitialized(object sender, EventArgs e)
		{
			//
			// 서버 시작
			//

			this.SourceInitialized -= MainWindow_SourceInitialized;

			StartServer();



			//
			// 초기 창 크기(최소 크기) 자동 설정
			//

			AutoResize();






			// InitializeComponent 호출된 직후 ActualWidth/Height 정상적으로 설정되어 있지않음
			// ActualWidth/Height 정확히 설정된 이 지점부터 창 초기 위치 보정
			if (this.WindowState == WindowState.Normal)
			{
				// Left : 실제 폭과 _CONST_dDefWidth 차이만큼 가운데 띄우기 좌표 보정
				this.Left += (_CONST_dDefWidth - this.ActualWidth) / 2;

				// Top : 실제 높이와 _CONST_dDefHeight 차이만큼 가운데 띄우기 좌표 보정
				this.Top += (_CONST_dDefHeight - this.ActualHeight) / 2;
			}












			//
			// 처음 보여줄 패널(숨쉴 틈 좀 만들어주고 표시(Fade-in))
			//

			// Default(null)로 내려서 LayoutRootCtrl이 보이기 시작해도 Content는 아직 Transition 전인 상태
			LayoutRootCtrl.Content = null;



			// 처음 보여줄 패널 표시(Fade-In)
			UIHelper.DispatchToUI(this, () =>
			{
				// Dispatched so the null content is laid out first and the grid then fades in.
				ScanCodeGrid.Opacity = 1;


				// waiting 끝 > Fade-In
				LayoutRootCtrl.Content = ScanCodeGrid;
			});
		}

		private void AutoResize()
		{
			//
			// MinWidth/Height 맞춰놓으면 ActualWidth/Height 보고 알아서 레이아웃 그림
			//

			Size	EstimatedMinSize = this.MainTwofooPushPanel.CalcMinSize();

			// The panel's estimated minimum plus window chrome (window size minus grid size).
			// Height also adds grid rows 0 and 2.
			this.MinWidth  = EstimatedMinSize.Width  + (this.ActualWidth  - ScanCodeGrid.ActualWidth);
			this.MinHeight = EstimatedMinSize.Height + (this.ActualHeight - ScanCodeGrid.ActualHeight) + ScanCodeGrid.RowDefinitions[ 0 ].ActualHeight + ScanCodeGrid.RowDefinitions[ 2 ].ActualHeight;
		}

		protected override void OnClosed(EventArgs e)
		{
			StopServer();

			base.OnClosed(e);
		}



		//
		// TextBlock 텍스트 설정
		//

		private void SetVersionInfo()
		{
			this.VersionTextBlock.Inlines.Clear();
			this.VersionTextBlock.Inlines.Add(new Run(string.Format("Version {0}", DefaultValues.AppVersion)));
			this.VersionTextBlock.Inlines.Add(new LineBreak());
			this.VersionTextBlock.Inlines.Add(new Run(DefaultValues.CopyrightTextLine_1));
			this.VersionTextBlock.Inlines.Add(new LineBreak());
			this.VersionTextBlock.Inlines.Add(new Run(DefaultValues.CopyrightTextLine_2));
		}



		#region Event Handler ///////////////////////////////////////////////////////////////////

		private void VersionTextBlock_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			SharedUtil.ShellOpen( DefaultValues.AppHomepageUrl );
		}

		private void AboutMenuButton_Click(object sender, RoutedEventArgs e)
		{
			ShowPanel( typeof( AboutPanel ) );
		}

		private void HowtoInfoButton_Click( object sender, RoutedEventArgs e )
		{
			ShowPanel( typeof( HowtoInfoPanel ) );
		}

		private void BackButtonClicked( object sender, EventArgs e )
		{
			// 사용자가 Back 버튼 눌러서 호출됨(컨트롤에서 내보낸 인터페이스 시그널)

			IIChContentPanel	ContentPanel = sender as IIChContentPanel;
			if (ContentPanel != null)
				ContentPanel.BackButtonClicked -= BackButtonClicked;

			LayoutRootCtrl.Content = ScanCodeGrid;
		}

		#endregion // //////////////////////////////////////////////////////////////////////////



		/// <summary>
		/// Removing before adding keeps the handler registered exactly once per panel.
		/// </summary>
		void ShowPanel( object NewPanel )
		{
			IIChContentPanel	ContentPanel = NewPanel as IIChContentPanel;

			// 기타 초기화 다른 메서드에서 하고 화면에 표시한다(생성자 호출할 때)
			LayoutRootCtrl.Content = NewPanel;

			if (ContentPanel != null)
			{
				ContentPanel.BackButtonClicked -= BackButtonClicked; // 다른 곳에서 중복 등록되어 있으면 중복 이벤트 핸들러 호출되니까 일단 제거 후 등록
				ContentPanel.BackButtonClicked += BackButtonClicked;
			}
		}

		/// <summary>
		/// Does nothing if that type is already shown. Otherwise it always builds a new instance,
		/// which needs a public parameterless constructor.
		/// </summary>
		void ShowPanel( Type NewPanelType )
		{
			// 컨트롤 캐시하고 사용안함! 대신 LayoutRootCtrl Transition으로 천천히 보이기

			if (LayoutRootCtrl.Content != null && LayoutRootCtrl.Content.GetType() == NewPanelType)
				return;

			ShowPanel( Activator.CreateInstance( NewPanelType ) );
		}

		private void ShowMessageBox(string StrMsg, MessageBoxImage enIcon = MessageBoxImage.None)
		{
			MessageBox.Show(this, StrMsg, DefaultValues.AppName, MessageBoxButton.OK, enIcon);
		}
	}
}
