using System.Windows;
using System.Windows.Controls;
using ValvoVia;
using ZXing;
using ZXing.Common;

namespace TwofooCatcher
{
	public partial class TwofooPushPanel : UserControl
	{
		//
		// 생성자
		//

		public TwofooPushPanel()
		{
			InitializeComponent();
		}



		/// <summary>
		/// Draws StrMsg as a QR code of the Image's fixed size.
		/// </summary>
		public void SetQRCode(string StrMsg)
		{
			ZXing.Presentation.BarcodeWriter	QRWriter = new ZXing.Presentation.BarcodeWriter
			{
				Format	= BarcodeFormat.QR_CODE,
				Options	= new EncodingOptions { Width = (int)QRCodeImage.Width, Height = (int)QRCodeImage.Height, Margin = 1 }
			};

			QRCodeImage.Source = QRWriter.Write( StrMsg );
		}

		public void ShowProgressAnimation(bool bShow)
		{
			TransferProgressBar.SetVisibility( bShow );
		}

		public void UpdateFileTransferStatus(string StrFileName, long iCurrentSize, long iTotalSize)
		{
			FileNameTextBlock.Text = StrFileName;
			FileSizeTextBlock.Text = string.Format( "{0} / {1}", SharedUtil.GetFileSizeAsString( iCurrentSize ), SharedUtil.GetFileSizeAsString( iTotalSize ) );
		}

		/// <summary>
		/// The size that the QR code and the status lines need.
		/// </summary>
		public Size CalcMinSize()
		{
			Measure( new Size( double.PositiveInfinity, double.PositiveInfinity ) );

			return DesiredSize;
		}
	}
}
