/*
 * Guides the user through an encoder firmware update over the drive's parameter link, as numbered
 * steps 10 to 14 held in StepNo. Step 10 polls the drive for encoder type, drive state, axis
 * number, encoder state and encoder software ID. Step 11 converts a chosen image with an external
 * tool and parses it into 16-bit words. Step 12 sends those words one at a time and waits for each
 * echo, step 13 polls encoder state until the update ends, and step 14 lets Next close the form.
 * ReceiveParamPacket stores driver replies in shared fields, and timer1 paces retries and polling.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using OpenGuide.Properties;
using System.IO;
using ExtCtrl.Component;
using System.Threading;
using System.Drawing;
using SerialDriverLib;

namespace OpenGuide
{
	public partial class FormEncoderUpdate : WeifenLuo.WinFormsUI.Docking.DockContent
	{
		private const ushort Idx_TargetID	= 53;
		private const ushort Idx_EncType	= 2304;

		/// <summary>
		/// Drive parameter indices that are read or written through Driver. Replies are matched
		/// against them in ReceiveParamPacket.
		/// </summary>
		private const ushort Idx_DrvState	= 3360;
		private const ushort Idx_EncState	= 3132;
		private const ushort Idx_EncIMG		= 3134;

		/// <summary>
		/// Per-axis spacing between the four software ID indices. CheckTargetID uses it with
		/// Idx_EncSWID_A1 to pick one index.
		/// </summary>
		private const ushort EncSWID_Shift	= 6;
		private const ushort Idx_EncSWID_A1	= 3334;
		private const ushort Idx_EncSWID_A2	= 3340;
		private const ushort Idx_EncSWID_A3	= 3346;
		private const ushort Idx_EncSWID_A4	= 3352;
		/// <summary>
		/// Software ID index for the current axis. It is zero until CheckTargetID sets it, so
		/// CheckEncSWID must run after that check.
		/// </summary>
		private ushort Idx_EncSWID;

		private Process Process = new Process();
		/// <summary>
		/// Image words parsed by ReadImageStreamFile. Their count sets the step 12 progress
		/// maximum, and their positions are the sequence numbers sent to the drive.
		/// </summary>
		private List<short> ImageStream = new List<short>();
		private string StartupPath = Application.StartupPath;

		private int DrvState;
		private int EncState;
		private int EncType;
		private int TargetID;
		private int EncSWID;
		

		/// <summary>
		/// Each flag is set by ReceiveParamPacket when a reply with the matching index arrives. The
		/// Check methods poll until their flag is set.
		/// </summary>
		private bool IsEncTypeReady;
		private bool IsDrvStateReady;
		private bool IsEncStateReady;
		private bool IsTargetIDReady;
		private bool IsEncSWIDReady;

		/// <summary>
		/// Upload bookkeeping: TxReadyCount is the number of words the drive has confirmed,
		/// TxErrorCount counts mismatched echoes, and TxRetryCheck tracks whether the first echo
		/// for the current word has been seen.
		/// </summary>
		private int TxErrorCount;
		private int TxReadyCount;
		private int TxRetryCheck;

		private DevCollection Driver;
		/// <summary>
		/// Current wizard step, 10 to 14. The button and timer handlers dispatch on it, and
		/// FormClosing treats any value other than 14 as an unfinished update.
		/// </summary>
		private int StepNo;

		private OpenFileDialog OpenFile;

		public FormEncoderUpdate( DrvResource drvRes )
		{
			Driver = drvRes.Servo;
			InitializeComponent();

			OpenFile = new OpenFileDialog();
			OpenFile.RestoreDirectory = true;
			OpenFile.InitialDirectory = StartupPath;

			// The converter path and window options are set once here. Arguments are filled in on
			// each load in HandleStep11.
			Process.StartInfo.FileName = StartupPath + @"\Tool\hex2000.exe";
			Process.StartInfo.UseShellExecute = false;
			Process.StartInfo.CreateNoWindow = true;
		}

		/// <summary>
		/// Clears every reply value, readiness flag and upload counter, so each showing of the form
		/// re-reads all drive data from scratch.
		/// </summary>
		private void ResetAllVariable()
		{
			Idx_EncSWID		= 0;
			DrvState		= 0;
			EncState		= 0;
			EncType			= 0;
			TargetID		= 0;
			EncSWID			= 0;

			IsEncTypeReady	= false;
			IsDrvStateReady	= false;
			IsEncStateReady	= false;
			IsTargetIDReady = false;
			IsEncSWIDReady	= false;

			TxErrorCount	= 0;
			TxReadyCount	= 0;
			TxRetryCheck	= 0;

			StepNo			= 0;
		}

		private void FormEncoderUpdate_Shown( object sender, EventArgs e )
		{
			ResetAllVariable();
			// The handler is subscribed before the checks start polling, so that replies to those
			// reads can set the readiness flags.
			Driver.RecvParameters += ReceiveParamPacket;

			InitStep10();
		}

		private void FormEncoderUpdate_FormClosing( object sender, FormClosingEventArgs e )
		{
			// ReceiveParamPacket closes the form when the encoder type is not 13 or drive state
			// bit 0 is set. These two branches only show a notice and let the close proceed. Only
			// an unfinished step (StepNo not 14) asks for confirmation, and choosing Cancel keeps
			// the form open.
			if( EncType != 13 )
			{
				switch( Settings.Default.Main_Language )
				{
					case "zh-TW":	TaskBarNotifier.ShowMsg( "警告", "此功能僅支援新代編碼器" );						break;
					case "zh-CN":	TaskBarNotifier.ShowMsg( "警告", "此功能仅支援新代编码器" );						break;
					default:		TaskBarNotifier.ShowMsg( "Warning", "This function only support CALLENO Encoder" );	break;
				}
			}
			else
			if( ( DrvState & 1 ) != 0 )
			{
				switch( Settings.Default.Main_Language )
				{
					case "zh-TW":	TaskBarNotifier.ShowMsg( "警告", "請將驅動器切換至 'Servo-Off'" );	break;
					case "zh-CN":	TaskBarNotifier.ShowMsg( "警告", "请将驱动器切换至 'Servo-Off'" );	break;
					default:		TaskBarNotifier.ShowMsg( "Warning", "Please switch the drive to 'Servo-Off'" );	break;
				}
			}
			else
			if( StepNo != 14 )
			{
				switch( Settings.Default.Main_Language )
				{
					case "zh-TW":
						if( MessageBox.Show( "韌體更新未完成。\r\n\r\n確定離開更新流程?", "確定", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning ) == DialogResult.Cancel )
							e.Cancel = true;
						break;

					case "zh-CN":
						if( MessageBox.Show( "韧体更新未完成。\r\n\r\n确定离开更新流程?", "确定", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning ) == DialogResult.Cancel )
							e.Cancel = true;
						break;

					default:
						if( MessageBox.Show( "Update hasn't been completed.\r\n\r\nDo you want to exit?", "Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning ) == DialogResult.Cancel )
							e.Cancel = true;
						break;
				}
			}
		}

		private void FormEncoderUpdate_FormClosed( object sender, FormClosedEventArgs e )
		{
			// Unsubscribing stops driver replies from reaching a closed form through BeginInvoke.
			// Process.Close releases the converter's process resources.
			Driver.RecvParameters -= new UARTRecvHandler( ReceiveParamPacket );

			Process.Close();
			timer1.Stop();
		}

		private void InitStep10()
		{
			StepNo = 10;
			panelAdvance.BringToFront();
			btnNext.Enabled = true;
			progressBar1.Visible = true;

			switch( Settings.Default.Main_Language )
			{
				case "zh-TW":
					PAlabel1.Text = "步驟 1\r\n"
								  +	"							選擇燒錄檔案並更新韌體";

					PAlabel2.Text = "操作步驟 :\r\n"
								  +	"							1. 請選擇欲燒錄之檔案\r\n"
								  +	"							2. 載入驅動器\r\n"
								  +	"							3. 更新編碼器韌體\r\n"
								  +	"							4. 請重新啟動驅動器";
					break;

				case "zh-CN":
					PAlabel1.Text = "步骤 1\r\n"
								  +	"							选择烧录档案并更新韧体";

					PAlabel2.Text = "操作步骤 :\r\n"
								  +	"							1. 请选择欲烧录之档案\r\n"
								  +	"							2. 载入驱动器\r\n"
								  +	"							3. 更新编码器韧体\r\n"
								  +	"							4. 请重新启动驱动器";
					break;

				default:
					PAlabel1.Text = "Step 1\r\n"
								  +	"							Select Image file and then update firmware";

					PAlabel2.Text = "Operation Step:\r\n"
								  +	"							1. Please select image file.\r\n"
								  +	"							2. Upload the image to drive.\r\n"
								  +	"							3. Update encoder. \r\n"
								  +	"							4. Please ReStart drive.";
					break;
			}

			// Clears earlier error lines before the checks run, so only this attempt's failures
			// are shown.
			PAlabel3.Text = "";
			HandleStep10();
		}

		private void HandleStep10()
		{
			// 初始
			if( CheckEncType() && CheckDrvState() && CheckTargetID() && CheckEncState() && CheckEncSWID())
			{
				InitStep11();
			}
		}

		private void InitStep11()
		{
			StepNo = 11;
			PAlabel2.SetLineColor( 1, Color.Blue );
			PAlabel3.Text = "";
			btnNext.Enabled = false;

			// If a file was picked on an earlier pass, it is reconverted at once. Otherwise the
			// step waits for btnOpen.
			if( OpenFile.FileName != string.Empty )
			{
				HandleStep11( false );
			}
		}

		private void HandleStep11( bool forceRead )
		{
			// forceRead comes from btnOpen and always shows the dialog. Cancelling it returns with
			// no change to the step.
			if( forceRead || OpenFile.FileName == string.Empty )
			{
				if( OpenFile.ShowDialog() != DialogResult.OK )
					return;

				textBox1.Text = OpenFile.FileName;
			}

			// streamPath is relative, so the working directory is set to the startup folder. This
			// lets the converter's output and the reader below refer to the same file.
			Directory.SetCurrentDirectory( StartupPath );
			string streamPath = ".\\ImageStreamFile.tmp";
			Process.StartInfo.Arguments = "-a \""+ OpenFile.FileName +"\" -boot -sci8 -o"+ streamPath;
			Process.Start();
			// The converter runs synchronously and blocks the UI thread until it exits. Any
			// nonzero exit code is reported as a failed read.
			Process.WaitForExit();

			if( Process.ExitCode != 0 )
			{
				switch( Settings.Default.Main_Language )
				{
					case "zh-TW":	PAlabel3.AppendLine( PAlabel3.Count + "\t讀取檔案失敗" );					break;
					case "zh-CN":	PAlabel3.AppendLine( PAlabel3.Count + "\t读取档案失败" );					break;
					default:		PAlabel3.AppendLine( PAlabel3.Count + "\tFailed to read image file" );	break;
				}
				return;
			}

			bool goodFile = ReadImageStreamFile( streamPath, ImageStream );
			// The temporary file is deleted whether or not parsing succeeded. ImageStream may
			// still hold a partial result after a failed parse.
			File.Delete( streamPath );

			if( !goodFile )
			{
				switch( Settings.Default.Main_Language )
				{
					case "zh-TW":	PAlabel3.AppendLine( PAlabel3.Count + "\t讀取串流擋失敗" );				break;
					case "zh-CN":	PAlabel3.AppendLine( PAlabel3.Count + "\t读取串流挡失败" );				break;
					default:		PAlabel3.AppendLine( PAlabel3.Count + "\tFailed to read stream file" );	break;
				}
				return;
			}

			PAlabel2.SetLineColor( 1, PAlabel2.ForeColor );
			btnNext.Enabled = true;
			InitStep12();
		}

		private void InitStep12()
		{
			StepNo = 12;
			PAlabel2.SetLineColor( 2, Color.Blue );
			TxErrorCount = 0;
			TxReadyCount = 0;
			progressBar1.Value = 0;
			// One progress unit per image word. The upload itself starts only when Next is pressed
			// in step 12.
			progressBar1.Maximum = ImageStream.Count;
		}

		private void HandleStep12()
		{
			// The timer is turned off on entry, so a tick and an echo-driven call do not both
			// send. It is turned on again after each send. If no echo comes before the next 50 ms
			// tick, the same word is sent again, because progress still equals TxReadyCount.
			timer1.Enabled = false;
			btnNext.Enabled = false;
			progressBar1.Value = TxReadyCount;

			// After more than 1024 mismatched echoes the upload stops. The timer stays off and
			// Next stays disabled.
			if( TxErrorCount > 1024 )
			{
				switch( Settings.Default.Main_Language )
				{
					case "zh-TW":	PAlabel3.AppendLine( PAlabel3.Count + "\t載入檔案失敗" );			break;
					case "zh-CN":	PAlabel3.AppendLine( PAlabel3.Count + "\t载入档案失败" );			break;
					default:		PAlabel3.AppendLine( PAlabel3.Count + "\tFailed to upload image" );	break;
				}
				return;
			}

			if( progressBar1.Value < progressBar1.Maximum )
			{
				UARTData32[] sendPack;

				// SendCnt is never more than 1, so each write carries exactly one word.
				int SendCnt = Math.Min( 1, progressBar1.Maximum - progressBar1.Value );
				sendPack = new UARTData32[ SendCnt ];

				for( int i = 0 ; i < SendCnt ; i++ )
				{
					int handleValue = progressBar1.Value + i;
					sendPack[ i ].Index = Idx_EncIMG;
					// The word goes in the upper 16 bits and its position in the lower 16 bits.
					// For example, word 0xAB12 at position 5 gives 0xAB120005. The drive echoes
					// the position, and ReceiveParamPacket compares it with TxReadyCount.
					sendPack[ i ].Data = ( ImageStream[ handleValue ] << 16 ) | ( handleValue & 0xFFFF );
				}

				Driver.WriteParam( sendPack );
				timer1.Enabled = true;
			}
			else
			{
				// All words are confirmed. Writing 30 to encoder state comes before step 13 starts
				// polling that parameter.
				Driver.WriteParam( Idx_EncState, 30 );
				PAlabel2.SetLineColor( 2, PAlabel2.ForeColor );
				InitStep13();
			}
		}

		private void InitStep13()
		{
			StepNo = 13;
			PAlabel2.SetLineColor( 3, Color.Blue );
			Driver.ReadParam( Idx_EncState );
			progressBar1.Value = 0;
			// With the 50 ms timer interval, 150 ticks give step 13 about 7.5 seconds before it
			// finishes regardless of state.
			progressBar1.Maximum = 150;
			timer1.Start();
		}

		private void HandleStep13()
		{
			progressBar1.Value += 1;

			// During ticks 1 to 9 the code waits for the top nibble of encoder state. 0x1000
			// writes 31 and jumps progress to 11. 0x8000, 0x9000 or 0xA000 stops with an error. If
			// neither appears, tick 10 reports a timeout. Ticks 11 to 19 do nothing.
			if( progressBar1.Value < 10 )
			{
				switch( EncState & 0xF000 )
				{
					case 0x1000:
						Driver.WriteParam( Idx_EncState, 31 );
						progressBar1.Value = 11;
						break;

					case 0x8000:
					case 0x9000:
					case 0xA000:
						timer1.Stop();
						PAlabel3.AppendLine( PAlabel3.Count + "\tImage check failed - 0x" + EncState.ToString("X4") );
						break;
				}
			}
			else
			if( progressBar1.Value == 10 )
			{
				timer1.Stop();

				switch( Settings.Default.Main_Language )
				{
					case "zh-TW":	PAlabel3.AppendLine( PAlabel3.Count + "\t檢查檔案逾時" );			break;
					case "zh-CN":	PAlabel3.AppendLine( PAlabel3.Count + "\t检查档案逾时" );			break;
					default:		PAlabel3.AppendLine( PAlabel3.Count + "\tImage check time out" );	break;
				}
			}
			else
			if( progressBar1.Value >= 20 && progressBar1.Value <= progressBar1.Maximum )
			{
				// From tick 20 the step ends as soon as the upper byte of encoder state is zero,
				// or at tick 150, and then moves to step 14.
				if( (EncState&0xFF00) == 0 || progressBar1.Value == progressBar1.Maximum )
				{
					progressBar1.Value = progressBar1.Maximum;
					timer1.Stop();
					PAlabel2.SetLineColor( 3, PAlabel2.ForeColor );
					InitStep14();
				}
			}

			// A fresh read is requested on every tick, so the next tick checks an updated
			// EncState.
			Driver.ReadParam( Idx_EncState );
		}

		private void InitStep14()
		{
			StepNo = 14;
			btnNext.Enabled = true;
			PAlabel2.SetLineColor( 4, Color.Blue );
		}

		private void HandleStep14()
		{
			Close();
		}

		private void btnOpen_Click( object sender, EventArgs e )
		{
			// The value 85 selects the .elf filter, and any other software ID selects .out.
			// EncSWID is only valid after step 10 has passed.
			if (EncSWID==85)
            {
                OpenFile.Filter = "Image file(*.elf)|*.elf";
            }
            else 
            {
                OpenFile.Filter = "Image file(*.out)|*.out";
            }

			// The file can only be chosen or changed in steps 11 and 12. Choosing again in step 12
			// reconverts the image and restarts step 12.
			switch( StepNo )
			{
				case 11:
				case 12:	HandleStep11( true );	break;
			}
		}

		private void buttonNext_Click( object sender, EventArgs e )
		{
			switch( StepNo )
			{
				case 10:	HandleStep10();		break;
				case 12:
					// Writes 29 to encoder state just before sending the first image word. After
					// that, echoes and timer ticks drive HandleStep12.
					Driver.WriteParam( Idx_EncState, 29 );
					HandleStep12();
					break;
				case 14:	HandleStep14();		break;
			}
		}

		private void timer1_Tick( object sender, EventArgs e )
		{
			switch( StepNo )
			{
				case 12:	HandleStep12();	break;
				case 13:	HandleStep13();	break;		
			}
		}

		// Read Image binary file and transfer to Data packet in INT16 array
		private bool ReadImageStreamFile( string path, List<short> stream )
		{
			// The expected format is STX, then groups of four uppercase hex digits each followed
			// by a space, then ETX. Other characters are skipped, and a space after fewer than
			// four digits is ignored.
			var file = new StreamReader( path );
			// First char must be STX = 0x02
			if( file.Read() != 0x02 )
			{
				file.Close();
				return false;
			}

			stream.Clear();
			bool goodRead = true;
			int  readChar;
			int  shortData = 0;
			int  charCount = 0;

			while( ( readChar = file.Read() ) != 0x03 )
			{
				// Fails on more than four digits without a space, or on end of file (-1) before
				// ETX is found.
				if( charCount > 4 || readChar < 0 )
				{
					goodRead = false;
					break;
				}

				if( readChar == ' ' && charCount == 4 )
				{
					// Swaps the two bytes. For example, text "12AB " gives 0x12AB, which is stored
					// as 0xAB12.
					shortData = ( shortData << 8 & 0xFF00 ) | ( shortData >> 8 & 0xFF );
					stream.Add( (short)shortData );
					shortData = charCount = 0;
				}
				else
				if( readChar >= '0' && readChar <= '9' )
				{
					shortData = ( shortData << 4 ) + readChar - '0';
					charCount += 1;
				}
				else
				if( readChar >= 'A' && readChar <= 'F' )
				{
					shortData = ( shortData << 4 ) + readChar - 'A' + 10;
					charCount += 1;
				}
			}

			file.Close();
			// The count limit of 0x7800 (30720) words also keeps every position within the 16 bits
			// it gets in the send packet.
			return goodRead &&  ( stream.Count < 0x7800 );
		}

		private void ReceiveParamPacket( UARTData[] senders, UARTEventArgs e )
		{
			bool isTxReady = false;
			int value;
			foreach( UARTData tmp in senders )
			{
				value = Convert.ToInt32( tmp.Data );

				switch( tmp.Index )
				{
					case Idx_EncType:
						IsEncTypeReady	= true;
						// An encoder type other than 13 or a set drive-state bit 0 closes the form
						// through BeginInvoke. FormClosing then shows the matching warning.
						if( ( EncType = value ) != 13 )	BeginInvoke( new MethodInvoker( Close ) );
						break;

					case Idx_DrvState:
						IsDrvStateReady	= true;
						if( ( DrvState = value & 1 ) != 0 )	BeginInvoke( new MethodInvoker( Close ) );
						break;

					case Idx_EncState:
						IsEncStateReady	= true;
						EncState = value & 0xFFFF;
						break;

					case Idx_TargetID:
						IsTargetIDReady = true;
						TargetID = value & 0xFFFF;
						break;

					// Any of the four axis indices is accepted as the software ID, not only the
					// one for the current axis.
					case Idx_EncSWID_A1:
					case Idx_EncSWID_A2:
					case Idx_EncSWID_A3:
					case Idx_EncSWID_A4:
						IsEncSWIDReady = true;
						EncSWID = value & 0xFFFF;
						break;

					case Idx_EncIMG:
						isTxReady = true;

						// The first echo for a word is counted but not checked. The next echo must
						// carry TxReadyCount in its low 16 bits to confirm the word and reset the
						// check; any other value counts as an error.
						if( TxRetryCheck == 0 )
						{
							TxRetryCheck++;
						}
						else
						if( TxReadyCount == ( value & 0xFFFF ) )
						{
							TxReadyCount++;
							TxRetryCheck = 0;
						}
						else
						{
							TxErrorCount++;
						}
						break;
				}
			}

			// HandleStep12 is posted to the UI thread after every batch that contains an image
			// echo, which sends the next word or resends the same one.
			if( isTxReady && StepNo == 12 )
			{
				BeginInvoke( new MethodInvoker( HandleStep12 ) );
			}
		}

		private bool CheckEncType()
		{
			// Sends up to 100 reads 20 ms apart, about 2 seconds, blocking the UI thread. The loop
			// ends early only if ReceiveParamPacket sets the flag during that time. The other
			// Check methods use the same pattern.
			for( int i = 0 ; i < 100 && IsEncTypeReady == false ; i++ )
			{
				Driver.ReadParam( Idx_EncType );
				Thread.Sleep( 20 );
			}

			if( IsEncTypeReady == false )
			{
				switch( Settings.Default.Main_Language )
				{
					case "zh-TW":	PAlabel3.AppendLine( PAlabel3.Count + "\t無法讀取編碼器型態" );				break;
					case "zh-CN":	PAlabel3.AppendLine( PAlabel3.Count + "\t无法读取编码器型态" );				break;
					default:		PAlabel3.AppendLine( PAlabel3.Count + "\tFailed to read encoder type" );	break;
				}
				return false;
			}

			return true;
		}

		private bool CheckDrvState()
		{
			for( int i = 0 ; i < 100 && IsDrvStateReady == false ; i++ )
			{
				Driver.ReadParam( Idx_DrvState );
				Thread.Sleep( 20 );
			}

			// 無驅動資訊
			if( IsDrvStateReady == false )
			{
				switch( Settings.Default.Main_Language )
				{
					case "zh-TW":	PAlabel3.AppendLine( PAlabel3.Count + "\t無法讀取驅動器狀態" );				break;
					case "zh-CN":	PAlabel3.AppendLine( PAlabel3.Count + "\t无法读取驱动器状态" );				break;
					default:		PAlabel3.AppendLine( PAlabel3.Count + "\tFailed to read driver status" );	break;
				}
				return false;
			}

			return true;
		}

		private bool CheckTargetID()
		{
			for( int i = 0 ; i < 100 && IsTargetIDReady == false ; i++ )
			{
				Driver.ReadParam( Idx_TargetID );
				Thread.Sleep( 20 );
			}

			// 無軸號資訊
			if( IsTargetIDReady == false )
			{
				switch( Settings.Default.Main_Language )
				{
					case "zh-TW":	PAlabel3.AppendLine( PAlabel3.Count + "\t無法讀取軸號" );				break;
					case "zh-CN":	PAlabel3.AppendLine( PAlabel3.Count + "\t无法读取轴号" );				break;
					default:		PAlabel3.AppendLine( PAlabel3.Count + "\tFailed to read Axis Number" );	break;
				}
				return false;
			}

			// Only axes 1 to 4 are accepted. Anything outside that range would make the SWID index
			// formula point past the four defined IDs.
			if( TargetID < 1 || TargetID > 4 )
			{
				switch( Settings.Default.Main_Language )
				{
					case "zh-TW":	PAlabel3.AppendLine( PAlabel3.Count + "\t軸號異常" );					break;
					case "zh-CN":	PAlabel3.AppendLine( PAlabel3.Count + "\t轴号异常" );					break;
					default:		PAlabel3.AppendLine( PAlabel3.Count + "\tAxis Number is illegal" );		break;
				}
				return false;
			}

			// Maps axis 1 to 4 onto the four software ID indices. For example, axis 3 gives (3 -
			// 1) * 6 + 3334 = 3346.
			Idx_EncSWID = Convert.ToUInt16( ( TargetID - 1 ) * EncSWID_Shift + Idx_EncSWID_A1 );
			return true;
		}

		private bool CheckEncState()
		{
			// 檢查是否正常
			for( int i = 0 ; i < 100 && IsEncStateReady == false ; i++ )
			{
				Driver.ReadParam( Idx_EncState );
				Thread.Sleep( 20 );
			}

			// 無編碼器狀態
			if( IsEncStateReady == false )
			{
				switch( Settings.Default.Main_Language )
				{
					case "zh-TW":	PAlabel3.AppendLine( PAlabel3.Count + "\t無法讀取編碼器狀態" );				break;
					case "zh-CN":	PAlabel3.AppendLine( PAlabel3.Count + "\t无法读取编码器状态" );				break;
					default:		PAlabel3.AppendLine( PAlabel3.Count + "\tFailed to read encoder status" );	break;
				}
				return false;
			}

			// 編碼器異常錯誤
			if( ( EncState & 0xFF ) > 0x01 )
			{
				switch( Settings.Default.Main_Language )
				{
					case "zh-TW":	PAlabel3.AppendLine( PAlabel3.Count + "\t編碼器通訊錯誤 - 0x" + EncState.ToString("X4") );		break;
					case "zh-CN":	PAlabel3.AppendLine( PAlabel3.Count + "\t编码器通讯错误 - 0x" + EncState.ToString("X4") );		break;
					default:		PAlabel3.AppendLine( PAlabel3.Count + "\tEncoder communication error - 0x" + EncState.ToString("X4") );	break;
				}
				return false;
			}

			return true;
		}

		private bool CheckEncSWID()
		{
			// Without an axis number, Idx_EncSWID has not been computed, so the read is skipped
			// and no message is shown.
			if( IsTargetIDReady ==  false )	return false;

			for( int i = 0; i < 100 && IsEncSWIDReady == false ; i++ )
			{
				Driver.ReadParam( Idx_EncSWID );
				Thread.Sleep( 20 );
			}

			if( IsEncSWIDReady == false )
			{
				switch( Settings.Default.Main_Language )
				{
					case "zh-TW":	PAlabel3.AppendLine( PAlabel3.Count + "\t無法讀取編碼器類別" );				break;
					case "zh-CN":	PAlabel3.AppendLine( PAlabel3.Count + "\t无法读取编码器类别"  );			break;
					default:		PAlabel3.AppendLine( PAlabel3.Count + "\tFailed to read encoer sw ID" );	break;
				}
				return false;
			}
			return true;
		}
	}
}
