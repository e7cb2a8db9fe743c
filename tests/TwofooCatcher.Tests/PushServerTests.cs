/*
 * Each test gets a fresh server from the constructor, started on its own temporary save folder,
 * with its StateChanged, FileReceiveStatusChanged and open callbacks recorded in lists. A small
 * phone then connects over loopback to the port parsed from the QR code's text, sends raw protocol
 * lines and reads the answers with its own line reader. WaitForStates waits for the events the
 * server thread raises before files, callbacks and state order are checked. Dispose stops the
 * server and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using EnumState = TwofooCatcher.IChTwofooPushServer.StateChangedEventArgs.EnumState;

namespace TwofooCatcher.Tests
{
	/// <summary>
	/// The server as MainWindow runs it, with a small phone that connects to 127.0.0.1 and the port of the QR code's text.
	/// </summary>
	public class PushServerTests : IDisposable
	{
		/// <summary>
		/// A GUID-named folder starts empty for each test instance, so the exact saved names and an
		/// empty Directory.GetFiles can be asserted.
		/// </summary>
		readonly string											m_StrDir = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString() );
		readonly IChTwofooPushServer							m_Server = new IChTwofooPushServer();
		readonly List<IChTwofooPushServer.StateChangedEventArgs>	m_States = new List<IChTwofooPushServer.StateChangedEventArgs>();
		readonly List<IChTwofooPushServer.FileReceiveStatusEventArgs> m_Progress = new List<IChTwofooPushServer.FileReceiveStatusEventArgs>();
		readonly List<string>									m_Opened = new List<string>();
		int														m_iStoppedThreadId;
		int														m_iPort;

		public PushServerTests()
		{
			Directory.CreateDirectory( m_StrDir );

			// The handlers run on the server's background thread while the test thread reads the
			// lists, hence the locks; the Stopped handler also records its thread for the
			// StopServer test.
			m_Server.StateChanged += (s, e) => { lock (m_States) m_States.Add( e ); if (e.State == EnumState.Stopped) m_iStoppedThreadId = Thread.CurrentThread.ManagedThreadId; };
			m_Server.FileReceiveStatusChanged += (s, e) => { lock (m_Progress) m_Progress.Add( e ); };
			m_Server.SetFileSaveToPath( m_StrDir );

			string StrMsg;
			// The open callback only records the path it is given, so nothing is opened during the
			// tests.
			m_Server.StartServer( out StrMsg, StrPath => { lock (m_Opened) m_Opened.Add( StrPath ); } );

			Assert.StartsWith( "twofoo://", StrMsg );
			Assert.EndsWith( "/", StrMsg );
			m_iPort = int.Parse( StrMsg.TrimEnd( '/' ).Substring( StrMsg.LastIndexOf( ':' ) + 1 ) );
		}

		public void Dispose()
		{
			m_Server.StopServer();
			Directory.Delete( m_StrDir, true );
		}

		[Fact]
		public void SavesPushedFilesAndPassesOpenRequests()
		{
			using (TcpClient Phone = new TcpClient( "127.0.0.1", m_iPort ))
			{
				NetworkStream NS = Phone.GetStream();
				// The server keeps only the part after the last '/', so the name is a.txt; the
				// five content bytes follow the line in the same write.
				Send( NS, "FILE 5 photos/a.txt\nhello" );
				Assert.Equal( "OK a.txt", ReadLine( NS ) );
				// a.txt already exists in the folder, so the next free name is expected.
				Send( NS, "FILE 3 a.txt\nxyz" );
				Assert.Equal( "OK a (1).txt", ReadLine( NS ) );
				// Both OPEN lines get no answer: the first is a saved name joined to the folder,
				// the second starts with \\ and is passed on as it is.
				Send( NS, "OPEN a (1).txt\nOPEN \\\\host\\share\n" );
			}
			// Closing the socket makes ServeClient return null, so ClientClosed carries no
			// message.
			WaitForStates( 3 );

			Assert.Equal( "hello", File.ReadAllText( Path.Combine( m_StrDir, "a.txt" ) ) );
			Assert.Equal( "xyz", File.ReadAllText( Path.Combine( m_StrDir, "a (1).txt" ) ) );
			Assert.Equal( new[] { Path.Combine( m_StrDir, "a (1).txt" ), @"\\host\share" }, m_Opened );
			Assert.Equal( "Started ClientConnected ClientClosed", StateNames() );
			Assert.Null( m_States[ 2 ].Message );

			// CopyContent raises an event after each read, so the last event for the second file
			// has CurrentSize equal to TotalSize.
			IChTwofooPushServer.FileReceiveStatusEventArgs Last = m_Progress.Last();
			Assert.Equal( "a (1).txt", Last.FileName );
			Assert.Equal( 3, Last.CurrentSize );
			Assert.Equal( 3, Last.TotalSize );
		}

		[Fact]
		public void RefusedNameDroppedConnectionAndUnknownRequest()
		{
			using (TcpClient Phone = new TcpClient( "127.0.0.1", m_iPort ))
			{
				NetworkStream NS = Phone.GetStream();
				// After the last backslash the name is "a:b", which the test expects to be
				// refused; its 3 bytes are still read and dropped, so the next line starts in the
				// right place.
				Send( NS, "FILE 3 dir\\a:b\nabc" );
				Assert.StartsWith( "ERR ", ReadLine( NS ) );
				// Only 3 of the 10 announced bytes arrive: the read fails, ReceiveFile deletes the
				// partial file and puts the saved name into the ClientClosed message.
				Send( NS, "FILE 10 c.txt\nabc" ); // closes in the middle of the content
			}
			WaitForStates( 3 );
			Assert.Contains( "c.txt", m_States[ 2 ].Message );
			Assert.Empty( Directory.GetFiles( m_StrDir ) );

			using (TcpClient Phone = new TcpClient( "127.0.0.1", m_iPort ))
			{
				NetworkStream NS = Phone.GetStream();
				// An unknown request is answered with ERR, and then the server closes the
				// connection.
				Send( NS, "HELLO\n" );
				Assert.StartsWith( "ERR ", ReadLine( NS ) );
				Assert.Null( ReadLine( NS ) ); // the server ends the connection
			}
			WaitForStates( 5 );
			Assert.Equal( EnumState.ClientClosed, m_States[ 4 ].State );
			Assert.False( string.IsNullOrEmpty( m_States[ 4 ].Message ) );
		}

		[Fact]
		public void StopServer()
		{
			using (TcpClient Phone = new TcpClient( "127.0.0.1", m_iPort ))
			{
				// Waiting for ClientConnected makes sure m_Client is set, so StopServer closes it;
				// the server thread then sees m_bStopped and breaks without raising ClientClosed.
				WaitForStates( 2 );
				m_Server.StopServer();
				WaitForStates( 3 );
			}

			Assert.Equal( "Started ClientConnected Stopped", StateNames() );
			Assert.NotEqual( Thread.CurrentThread.ManagedThreadId, m_iStoppedThreadId );
			// The listener is stopped, so a new connection to the port is refused.
			Assert.Throws<SocketException>( () => new TcpClient( "127.0.0.1", m_iPort ) );
		}

		#region Phone ///////////////////////////////////////////////////////////////////////////

		private static void Send(NetworkStream NS, string StrData)
		{
			byte[] BLOB_data = Encoding.UTF8.GetBytes( StrData );
			NS.Write( BLOB_data, 0, BLOB_data.Length );
		}

		/// <summary>
		/// Mirrors the server's line reader: null when the stream ends before a '\n'.
		/// </summary>
		private static string ReadLine(NetworkStream NS)
		{
			List<byte> Line = new List<byte>();
			int iByte;
			while ((iByte = NS.ReadByte()) != '\n')
			{
				if (iByte < 0)
					return null;
				Line.Add( (byte)iByte );
			}
			return Encoding.UTF8.GetString( Line.ToArray() );
		}

		private string StateNames()
		{
			return string.Join( " ", m_States.Select( e => e.State ) );
		}

		private void WaitForStates(int iCount)
		{
			// Polls for up to 500 × 20 ms, then waits a little longer so that a surplus event
			// fails the exact count check.
			for (int i = 0; i < 500 && m_States.Count < iCount; i++)
				Thread.Sleep( 20 );

			Thread.Sleep( 100 ); // no further state may follow
			lock (m_States)
				Assert.Equal( iCount, m_States.Count );
		}

		#endregion /////////////////////////////////////////////////////////////////////////////
	}
}
