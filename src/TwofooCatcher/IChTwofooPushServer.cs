using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ValvoVia;

namespace TwofooCatcher
{
	/// <summary>
	/// Takes files from the phone. The phone connects over TCP to the address of the QR code
	/// ("twofoo://ip:port/") and sends requests one after another, each a UTF-8 line ended by "\n":
	///   FILE size name : size bytes of content follow the line. The file is saved in the save
	///                    folder under a name not taken yet; the answer is "OK saved-name", or
	///                    "ERR reason" for a name that cannot be saved (its content is dropped).
	///   OPEN path      : opens a "\\" shared-folder path as it is, or a saved name in the save
	///                    folder. No answer.
	///   anything else  : the answer is "ERR reason" and the connection ends.
	/// One phone is served at a time.
	/// </summary>
	public class IChTwofooPushServer
	{
		//
		// Event Args
		//

		public class StateChangedEventArgs : EventArgs
		{
			public enum EnumState { Started, ClientConnected, ClientClosed, Stopped }

			public EnumState	State	{ get; private set; }
			public string		Message	{ get; private set; }	// null unless something went wrong

			public StateChangedEventArgs(EnumState enState, string StrMessage = null)
			{
				State	= enState;
				Message	= StrMessage;
			}
		}

		public class FileReceiveStatusEventArgs : EventArgs
		{
			public string	FileName	{ get; private set; }
			public long		CurrentSize	{ get; private set; }
			public long		TotalSize	{ get; private set; }

			public FileReceiveStatusEventArgs(string StrFileName, long iCurrentSize, long iTotalSize)
			{
				FileName	= StrFileName;
				CurrentSize	= iCurrentSize;
				TotalSize	= iTotalSize;
			}
		}



		//
		// Events
		//

		public event EventHandler<StateChangedEventArgs>		StateChanged;
		public event EventHandler<FileReceiveStatusEventArgs>	FileReceiveStatusChanged;



		//
		// Fields
		//

		readonly object		m_Lock = new object();

		TcpListener			m_Listener;
		TcpClient			m_Client;
		bool				m_bStopped;

		string				m_StrFileSaveToPath;
		Action<string>		m_OpenPath;



		//
		// Start/Stop Server
		//

		public void SetFileSaveToPath(string StrPath)
		{
			m_StrFileSaveToPath = StrPath;
		}

		public void StartServer(out string StrMsg, Action<string> OpenPath)
		{
			string StrIP = GetLocalIPv4Address();
			if (StrIP == null)
				throw new InvalidOperationException( "No network connection was found. Connect this PC to the same network (Wi-Fi) as the phone, then start Twofoo Catcher again." );

			m_OpenPath = OpenPath;

			m_Listener = new TcpListener( IPAddress.Any, 0 ); // 포트는 시스템이 골라줌
			m_Listener.Start();

			StrMsg = URL.SchemeStart_TWOFOO + StrIP + ":" + ((IPEndPoint)m_Listener.LocalEndpoint).Port + "/";

			RaiseStateChanged( StateChangedEventArgs.EnumState.Started );

			new Thread( AcceptClients ) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Stopped is raised afterwards by the server's thread, never from here.
		/// </summary>
		public void StopServer()
		{
			lock (m_Lock)
			{
				m_bStopped = true;

				if (m_Client != null)
					m_Client.Close();
			}

			if (m_Listener != null)
				m_Listener.Stop();
		}

		private static string GetLocalIPv4Address()
		{
			foreach (NetworkInterface NI in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (NI.OperationalStatus != OperationalStatus.Up || NI.NetworkInterfaceType == NetworkInterfaceType.Loopback)
					continue;

				foreach (UnicastIPAddressInformation AddrInfo in NI.GetIPProperties().UnicastAddresses)
				{
					if (AddrInfo.Address.AddressFamily == AddressFamily.InterNetwork)
						return AddrInfo.Address.ToString();
				}
			}

			return null;
		}



		//
		// Server Thread
		//

		private void AcceptClients()
		{
			while (true)
			{
				TcpClient	Client;
				try
				{
					Client = m_Listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					break; // StopServer 호출됨
				}

				lock (m_Lock)
				{
					if (m_bStopped)
					{
						Client.Close();
						break;
					}

					m_Client = Client;
				}

				RaiseStateChanged( StateChangedEventArgs.EnumState.ClientConnected );

				string StrMsg;
				try
				{
					StrMsg = ServeClient( Client.GetStream() );
				}
				catch (Exception objEx)
				{
					StrMsg = objEx.Message;
				}

				lock (m_Lock)
				{
					Client.Close();
					m_Client = null;

					if (m_bStopped)
						break;
				}

				RaiseStateChanged( StateChangedEventArgs.EnumState.ClientClosed, StrMsg );
			}

			RaiseStateChanged( StateChangedEventArgs.EnumState.Stopped );
		}

		/// <summary>
		/// Serves requests until the phone closes the connection (null) or sends an unknown request
		/// (the reason).
		/// </summary>
		private string ServeClient(NetworkStream NetStream)
		{
			// 읽기만 버퍼링(BufferedStream은 Seek 안되는 스트림에 읽은 뒤 쓰기 못함)
			Stream		InStream = new BufferedStream( NetStream );
			string		StrLine;

			while ((StrLine = ReadLine( InStream )) != null)
			{
				string[]	arrPart = StrLine.Split( new char[] { ' ' }, 3 );
				long		iSize;

				if (arrPart[ 0 ] == "OPEN" && StrLine.Length > "OPEN ".Length)
				{
					string	StrPath = StrLine.Substring( "OPEN ".Length );

					if (m_OpenPath != null)
						m_OpenPath( StrPath.StartsWith( @"\\" ) ? StrPath : SharedUtil.CombinePath( m_StrFileSaveToPath, StrPath ) );
				}
				else if (arrPart[ 0 ] == "FILE" && arrPart.Length == 3
					&& long.TryParse( arrPart[ 1 ], NumberStyles.None, CultureInfo.InvariantCulture, out iSize ))
				{
					WriteLine( NetStream, ReceiveFile( InStream, arrPart[ 2 ], iSize ) );
				}
				else
				{
					string	StrReason = "Unknown request from the phone: " + StrLine;

					WriteLine( NetStream, "ERR " + StrReason );
					return StrReason;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the answer line.
		/// </summary>
		private string ReceiveFile(Stream InStream, string StrName, long iSize)
		{
			StrName = StrName.Substring( StrName.LastIndexOfAny( new char[] { '/', '\\' } ) + 1 );

			if (StrName.Length == 0 || StrName.IndexOfAny( SharedConst.InvalidFileNameChars.ToCharArray() ) >= 0)
			{
				CopyContent( InStream, Stream.Null, iSize, null ); // 내용은 읽어서 버림
				return "ERR Invalid file name: " + StrName;
			}

			string	StrBaseName;
			string	StrFileExt	 = SharedUtil.SplitFileName( StrName, out StrBaseName );
			string	StrSavedName = SharedUtil.GetNewFileName( m_StrFileSaveToPath, StrBaseName, StrFileExt );
			string	StrPath		 = SharedUtil.CombinePath( m_StrFileSaveToPath, StrSavedName );

			using (FileStream FS = new FileStream( StrPath, FileMode.CreateNew ))
			{
				try
				{
					CopyContent( InStream, FS, iSize, StrSavedName );
				}
				catch (Exception objEx)
				{
					// 받다가 끊기면 받은 데까지의 파일은 지움
					FS.Dispose();
					File.Delete( StrPath );

					throw new IOException( string.Format( "The connection was lost while receiving \"{0}\"; the incomplete file was deleted. ({1})", StrSavedName, objEx.Message ), objEx );
				}
			}

			return "OK " + StrSavedName;
		}

		/// <summary>
		/// Copies iSize bytes, raising FileReceiveStatusChanged as they arrive where a file name is given.
		/// </summary>
		private void CopyContent(Stream InStream, Stream OutStream, long iSize, string StrFileName)
		{
			byte[]	BLOB_buf	= new byte[ 64 * 1024 ];
			long	iReceived	= 0;

			do
			{
				int	iRead = 0;
				if (iReceived < iSize)
				{
					iRead = InStream.Read( BLOB_buf, 0, (int)Math.Min( BLOB_buf.Length, iSize - iReceived ) );
					if (iRead <= 0)
						throw new EndOfStreamException( "The phone closed the connection." );

					OutStream.Write( BLOB_buf, 0, iRead );
					iReceived += iRead;
				}

				if (StrFileName != null)
					UIHelper.SafeEventHandlerCall( FileReceiveStatusChanged, this, new FileReceiveStatusEventArgs( StrFileName, iReceived, iSize ) );
			}
			while (iReceived < iSize);
		}

		#region Line I/O ////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Returns null when the connection ends before a whole line.
		/// </summary>
		private static string ReadLine(Stream InStream)
		{
			MemoryStream	Line = new MemoryStream();
			int				iByte;

			while ((iByte = InStream.ReadByte()) != ASCII.CTRL_LF)
			{
				if (iByte < 0)
					return null;

				Line.WriteByte( (byte)iByte );
			}

			return Encoding.UTF8.GetString( Line.ToArray() );
		}

		private static void WriteLine(Stream OutStream, string StrLine)
		{
			byte[]	BLOB_line = Encoding.UTF8.GetBytes( StrLine + "\n" );

			OutStream.Write( BLOB_line, 0, BLOB_line.Length );
		}

		#endregion /////////////////////////////////////////////////////////////////////////////

		private void RaiseStateChanged(StateChangedEventArgs.EnumState enState, string StrMessage = null)
		{
			UIHelper.SafeEventHandlerCall( StateChanged, this, new StateChangedEventArgs( enState, StrMessage ) );
		}
	}
}
