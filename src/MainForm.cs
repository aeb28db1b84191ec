/*
 * Runs a two-player treasure hunt server on a grid, with a Windows Forms window as host and
 * display. Each TCP client that connects takes a free player slot, and TPlayer drives a line-based
 * protocol for it through a chain of Send and Recv states. Button clicks only set flags. A 30 ms
 * timer reads those flags to start a game, ask both players for a move, and apply both moves at
 * once to the shared TGame board. Scores are counted in half points. An off-screen bitmap is
 * redrawn in grid units and copied to the picture box, either whole or as the small rectangles
 * that a move changed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;

namespace Zakladi
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panelIgra;
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.GroupBox grpIgralec2;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.GroupBox grpIgralec1;
		private System.Windows.Forms.Label labStatus1;
		private System.Windows.Forms.Label labIme1;
		private System.Windows.Forms.Label labTocke1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnNovaIgra;
		private System.Windows.Forms.Button btnEnKorak;
		private System.Windows.Forms.PictureBox pbMain;
		private System.Windows.Forms.Label labStatus2;
		private System.Windows.Forms.Label labIme2;
		private System.Windows.Forms.Label labTocke2;
		private System.Windows.Forms.Timer timerNet;
		private System.Windows.Forms.Button btnDisconnect1;
		private System.Windows.Forms.Button btnDisconnect2;
		private System.Windows.Forms.RadioButton rbIgraMala;
		private System.Windows.Forms.RadioButton rbIgraVelika;
		private System.Windows.Forms.Label labSteps;
		private System.Windows.Forms.CheckBox cbAutoRun;
		private System.Windows.Forms.Label labTockeSkupaj2;
		private System.Windows.Forms.Label labTockeSkupaj1;
		private System.Windows.Forms.Button btnResetScore;
		private System.Windows.Forms.LinkLabel labLink;
		private System.Windows.Forms.Label labAbout;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Each Send state lasts until its asynchronous send completes, and each Recv state lasts
		/// until one full line arrives. OnSend and OnRecvLine then move the player to the next
		/// state.
		/// </summary>
		private enum TPlayerState
		{
			NotConnected, SendSrvInfo, RecvAve, SendAveConfirm, SendQV, RecvQVR,
			SendZbudiSe, RecvBuden, SendKonec, SendAdijo, OutsideGame, InGame
		}

		/// <summary>
		/// Holds one connected client: its board position, its scores, its socket and its protocol
		/// state. Scores count half points, so a value of 2 is shown as 1.0.
		/// </summary>
		private class TPlayer
		{
			public int x, y; // pozicija igralca
			public int score; // tekoce score v igri
			public int totalScore; // vsota razlike score
			public string name; // ime igralca
			public TPlayerState state; // stanje igralca
			public Socket socket; // vticnik do nasprotnika
			private static int recvBufLen = 10; // dolzina medpomnilnika za recv
			private byte[] recvBuf = null; // medpomnilnik za recv
			private string recvStr = "";
			public int xMove, yMove; // smeri premikov
			public bool moveReceived = false;

			public TPlayer()
			{
				x = -1; y = -1;
				score = 0;
				totalScore = 0;
				name = "";
				state = TPlayerState.NotConnected;
				socket = null;
			}

			/// <summary>
			/// Keeps the name, position and scores but not the connection. The disconnect buttons
			/// use this so that the old object can finish closing its socket while the slot already
			/// reads as free.
			/// </summary>
			public TPlayer(TPlayer other)
			{
				x = other.x; y = other.y;
				score = other.score;
				totalScore = other.totalScore;
				name = other.name;
				state = TPlayerState.NotConnected;
				socket = null;
			}

			public string GetStatus()
			{
				switch (state)
				{
					case TPlayerState.NotConnected:
						return "ni povezave";
					case TPlayerState.SendSrvInfo:
						return "pošiljam podatke o strežniku";
					case TPlayerState.RecvAve:
						return "čakam na ime igralca";
					case TPlayerState.SendAveConfirm:
						return "pošiljam potrditev prijave";
					case TPlayerState.SendQV:
						return "pošiljam vprašanje o premiku";
					case TPlayerState.RecvQVR:
						return "prebiram premik";
					case TPlayerState.SendZbudiSe:
						return "pošiljam obvestilo o začetku igre";
					case TPlayerState.RecvBuden:
						return "čakam na odgovor na obvestilo o začetku igre";
					case TPlayerState.SendKonec:
						return "pošiljam obvestilo o koncu igre";
					case TPlayerState.SendAdijo:
						return "pošiljam obvestilo o prekinitvi zveze";
					case TPlayerState.OutsideGame:
						return "povezan, igra ni v teku";
					case TPlayerState.InGame:
						return "povezan, igra je v teku";
					default:
						return "???";
				}
			}

			public void EndGame()
			{
				state = TPlayerState.SendKonec;
				SendLine("KONEC_IGRE");
			}

			/// <summary>
			/// Sends the board size, the treasure count, both player positions and every treasure
			/// as x y. A treasure's tile index is split with w, so tile 45 on a 20-wide board is
			/// sent as 5 2. The assert is needed because only w is sent.
			/// </summary>
			public void StartGame(TGame game, TPlayer other)
			{
				System.Diagnostics.Debug.Assert(game.w == game.h);
				string format = "ZBUDI_SE {0} {1} {2} {3} {4} {5}";
				string s = String.Format(format,
					game.w, game.nTreasures, x, y, other.x, other.y);
				for (int i=0; i<game.nTreasures; i++)
				{
					int tile = game.treasures[i];
					s += String.Format(" {0} {1}", tile%game.w, tile/game.w);
				}
				score = 0;
				state = TPlayerState.SendZbudiSe;
				SendLine(s);
			}

			/// <summary>
			/// Clears the previous move before asking, so ProcessMove cannot reuse a stale answer.
			/// </summary>
			public void SendQV(TPlayer other)
			{
				moveReceived = false;
				xMove = -1; yMove = -1;
				state = TPlayerState.SendQV;
				string format = "QV {0} {1} {2} {3}";
				SendLine(String.Format(format, x, y, other.x, other.y));
			}

			/// <summary>
			/// AsyncState holds the state at the moment of sending. The transition happens only if
			/// the state has not changed since, so a newer SendLine that moved the player on is not
			/// overwritten by an older completion.
			/// </summary>
			protected void OnSend(IAsyncResult ar)
			{
				try
				{
					TPlayerState oldState = (TPlayerState)ar.AsyncState;
					socket.EndSend(ar);
					if (oldState == state)
					{
						switch (oldState)
						{
							case TPlayerState.SendSrvInfo:
								state = TPlayerState.RecvAve;
								StartRecv();
								break;
							case TPlayerState.SendAveConfirm:
								state = TPlayerState.OutsideGame;
								break;
							case TPlayerState.SendQV:
								state = TPlayerState.RecvQVR;
								StartRecv();
								break;
							case TPlayerState.SendZbudiSe:
								state = TPlayerState.RecvBuden;
								StartRecv();
								break;
							case TPlayerState.SendKonec:
								state = TPlayerState.OutsideGame;
								break;
							case TPlayerState.SendAdijo:
								// After the goodbye line is sent, the socket is closed and the
								// player returns to NotConnected.
								socket.Close();
								socket = null;
								state = TPlayerState.NotConnected;
								break;
							default:
								System.Diagnostics.Debug.WriteLine("OnSend: state = " + oldState + ", wtf?");
								break;
						}
					}
				}
				catch (Exception e)
				{
					System.Diagnostics.Debug.WriteLine(e.ToString());
					AbortConn();
				}
			}

			/// <summary>
			/// Any earlier socket is closed first. The first line the client receives is the
			/// product name and version.
			/// </summary>
			public void OnConnect(Socket socket_)
			{
				if (socket != null)
				{
					socket.Close();
					socket = null;
				}
				socket = socket_;
				state = TPlayerState.SendSrvInfo;
				SendLine("LovNaZaklade " + Application.ProductVersion);
			}

			public void Disconnect()
			{
				state = TPlayerState.SendAdijo;
				SendLine("ADIJO");
			}

			protected void AbortConn()
			{
				try
				{
					socket.Close();
					socket = null;
					state = TPlayerState.NotConnected;
				}
				catch (Exception e)
				{
					System.Diagnostics.Debug.WriteLine(e.ToString());
				}
			}

			/// <summary>
			/// Runs inside a receive callback, not on the UI thread. Lines that arrive in other
			/// states are ignored.
			/// </summary>
			protected void OnRecvLine(string line)
			{
				System.Diagnostics.Debug.WriteLine("Received line \"" + line + "\".");
				switch (state)
				{
					case TPlayerState.RecvAve:
						if (!line.StartsWith("AVE "))
							AbortConn();
						else
						{
							// The trim also removes the trailing carriage return that a CRLF
							// client leaves after the split at the newline.
							name = line.Substring(4).Trim();
							state = TPlayerState.SendAveConfirm;
							SendLine("PRIJAVA USPESNA");
						}
						break;
					case TPlayerState.RecvBuden:
						if (!line.StartsWith("BUDEN"))
							AbortConn();
						else
							state = TPlayerState.InGame;
						break;
					case TPlayerState.RecvQVR:
						try
						{
							// Only the second and third fields are read, and the command word is
							// not checked. Each value is reduced to its sign, so "QVR 5 -3" gives
							// the move (1, -1). Missing or non-numeric fields drop the connection.
							string[] sa = line.Split(' ');
							int xMove = int.Parse(sa[1]);
							int yMove = int.Parse(sa[2]);
							if (xMove < 0) xMove = -1; else if (xMove > 0) xMove = 1;
							if (yMove < 0) yMove = -1; else if (yMove > 0) yMove = 1;
							moveReceived = true;
							this.xMove = xMove; this.yMove = yMove;
						}
						catch (Exception e)
						{
							System.Diagnostics.Debug.Write(e.ToString());
							AbortConn();
							break;
						}
						state = TPlayerState.InGame;
						break;
					case TPlayerState.SendZbudiSe:
						break;
				}
			}

			/// <summary>
			/// Reads up to recvBufLen bytes and maps each byte straight to a char. Receiving
			/// continues until a newline appears, and only the first complete line is passed on. No
			/// new receive starts after that line; the next one starts through StartRecv, which
			/// clears recvStr, so text after the first newline does not carry over.
			/// </summary>
			protected void OnRecv(IAsyncResult ar)
			{
				try
				{
					if (socket == null)
						return;
					int n = socket.EndReceive(ar);
					// Zero bytes means the peer closed the connection.
					if (n == 0)
					{
						AbortConn();
						return;
					}
					char[] chars = new char[n];
					for (int i=0; i<n; i++)
						chars[i] = (char)recvBuf[i];
					string s = new string(chars);
					recvStr += s;
					if (n > 0)
						System.Diagnostics.Debug.Write(s);
					int ind = recvStr.IndexOf("\n");
					if (ind >= 0)
					{
						string line = recvStr.Substring(0, ind);
						recvStr = recvStr.Substring(ind+1);
						OnRecvLine(line);
					}
					else
						socket.BeginReceive(recvBuf, 0, recvBufLen, SocketFlags.None, new AsyncCallback(OnRecv), state);
				}
				catch (Exception e)
				{
					System.Diagnostics.Debug.WriteLine(e.ToString());
					AbortConn();
				}
			}

			/// <summary>
			/// A fresh buffer and an empty accumulator are set up for every expected reply.
			/// </summary>
			protected void StartRecv()
			{
				try
				{
					recvBuf = new byte[recvBufLen];
					recvStr = "";
					socket.BeginReceive(recvBuf, 0, recvBufLen, SocketFlags.None, new AsyncCallback(OnRecv), state);
				}
				catch (Exception e)
				{
					System.Diagnostics.Debug.WriteLine(e.ToString());
					AbortConn();
				}
			}

			/// <summary>
			/// Every line ends in CRLF and is sent one byte per char. Chars above 255 are replaced
			/// by a space.
			/// </summary>
			protected void SendLine(string s)
			{
				try
				{
					s = s + "\r\n";
					int n = s.Length;
					byte[] buf = new byte[n];
					for (int i=0; i<n; i++)
					{
						int c = s[i];
						if (c < 0 || c > 255) c = 32;
						buf[i] = (byte)c;
					}
					System.Diagnostics.Debug.Write("Sending line \"" + s.Trim() + "\".");
					// ASYNC!!! blokirajoce vrne ob koncu se vedno n!
					socket.BeginSend(buf, 0, n, SocketFlags.None, new AsyncCallback(OnSend), state);
				}
				catch (Exception e)
				{
					System.Diagnostics.Debug.WriteLine(e.ToString());
					AbortConn();
				}
			}

		} // class TPlayer

		private struct TTile
		{
			public bool treasure;
		}

		/// <summary>
		/// The board is a row-major array of tiles, where index = y*w + x. treasures lists the tile
		/// indexes that held treasure when the board was built.
		/// </summary>
		private class TGame
		{
			public int w;
			public int h;
			public int nTreasures;
			public int[] treasures;
			public TTile[] state;
			public int nSteps = 0; // stevilo izvredenih korakov
			public const int MaxSteps = 10000; // maksimalno stevilo korakov v igri

			public TGame(int w_, int h_, int nTreasures_)
			{
				// Treasures are capped at w*h-2 so that two cells stay free for the players.
				w = w_; h = h_; nTreasures = Math.Min(nTreasures_, w*h-2); // pri vsaj 2 igralcih
				state = new TTile[h*w];
				int[] tiles = new int[h*w];
				Random r = new Random();
				// Builds a shuffled permutation of the tile indexes by swapping each new index i
				// with an earlier slot. The first nTreasures entries become the treasure tiles.
				for (int i=0;i<w*h;i++)
				{
					int ind = r.Next(0, i);
					tiles[i] = tiles[ind];
					tiles[ind] = i;
					state[i].treasure = false;
				}
				treasures = new int[nTreasures];
				for (int i=0;i<nTreasures;i++)
				{
					state[tiles[i]].treasure = true;
					treasures[i] = tiles[i];
				}
				nSteps = 0;
			}

			/// <summary>
			/// The game ends after MaxSteps steps or once every listed treasure has been collected.
			/// </summary>
			public bool GameOver()
			{
				if (nSteps >= MaxSteps)
					return true;
				for (int i=0; i<nTreasures; i++)
					if (state[treasures[i]].treasure)
						return false;
				return true;
			}
		}

		/// <summary>
		/// A default board, so painting has something to draw before the first new game is started.
		/// </summary>
		private TGame game = new TGame(20, 20, 20);
		private TPlayer player1 = new TPlayer();
		private TPlayer player2 = new TPlayer();
		private Socket srvSocket = null;
		private DateTime lastAcceptTime = DateTime.MinValue;
		/// <summary>
		/// The buttons set startGameFlag and playOneStepFlag, and the timer consumes them.
		/// moveWaitFlag is true while the server waits for both players' answers to QV.
		/// </summary>
		private bool startGameFlag = false, playOneStepFlag = false, moveWaitFlag = false;

		public MainForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panelIgra = new System.Windows.Forms.Panel();
			this.labAbout = new System.Windows.Forms.Label();
			this.labLink = new System.Windows.Forms.LinkLabel();
			this.btnResetScore = new System.Windows.Forms.Button();
			this.cbAutoRun = new System.Windows.Forms.CheckBox();
			this.labSteps = new System.Windows.Forms.Label();
			this.rbIgraVelika = new System.Windows.Forms.RadioButton();
			this.rbIgraMala = new System.Windows.Forms.RadioButton();
			this.btnEnKorak = new System.Windows.Forms.Button();
			this.btnNovaIgra = new System.Windows.Forms.Button();
			this.panelTop = new System.Windows.Forms.Panel();
			this.grpIgralec2 = new System.Windows.Forms.GroupBox();
			this.labTockeSkupaj2 = new System.Windows.Forms.Label();
			this.btnDisconnect2 = new System.Windows.Forms.Button();
			this.labStatus2 = new System.Windows.Forms.Label();
			this.labIme2 = new System.Windows.Forms.Label();
			this.labTocke2 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.grpIgralec1 = new System.Windows.Forms.GroupBox();
			this.labTockeSkupaj1 = new System.Windows.Forms.Label();
			this.btnDisconnect1 = new System.Windows.Forms.Button();
			this.labStatus1 = new System.Windows.Forms.Label();
			this.labIme1 = new System.Windows.Forms.Label();
			this.labTocke1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.pbMain = new System.Windows.Forms.PictureBox();
			this.timerNet = new System.Windows.Forms.Timer(this.components);
			this.panelIgra.SuspendLayout();
			this.panelTop.SuspendLayout();
			this.grpIgralec2.SuspendLayout();
			this.grpIgralec1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelIgra
			// 
			this.panelIgra.Controls.Add(this.labAbout);
			this.panelIgra.Controls.Add(this.labLink);
			this.panelIgra.Controls.Add(this.btnResetScore);
			this.panelIgra.Controls.Add(this.cbAutoRun);
			this.panelIgra.Controls.Add(this.labSteps);
			this.panelIgra.Controls.Add(this.rbIgraVelika);
			this.panelIgra.Controls.Add(this.rbIgraMala);
			this.panelIgra.Controls.Add(this.btnEnKorak);
			this.panelIgra.Controls.Add(this.btnNovaIgra);
			this.panelIgra.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelIgra.Location = new System.Drawing.Point(0, 0);
			this.panelIgra.Name = "panelIgra";
			this.panelIgra.Size = new System.Drawing.Size(168, 557);
			this.panelIgra.TabIndex = 1;
			// 
			// labAbout
			// 
			this.labAbout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labAbout.Location = new System.Drawing.Point(8, 488);
			this.labAbout.Name = "labAbout";
			this.labAbout.Size = new System.Drawing.Size(152, 32);
			this.labAbout.TabIndex = 9;
			this.labAbout.Text = "Lov na zaklade 1.0";
			// 
			// labLink
			// 
			this.labLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labLink.Location = new System.Drawing.Point(8, 528);
			this.labLink.Name = "labLink";
			this.labLink.Size = new System.Drawing.Size(152, 16);
			this.labLink.TabIndex = 8;
			this.labLink.TabStop = true;
			this.labLink.Text = "http://contest.example/2007/zakladi/";
			this.labLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.labLink_LinkClicked);
			// 
			// btnResetScore
			// 
			this.btnResetScore.Location = new System.Drawing.Point(8, 232);
			this.btnResetScore.Name = "btnResetScore";
			this.btnResetScore.Size = new System.Drawing.Size(136, 24);
			this.btnResetScore.TabIndex = 7;
			this.btnResetScore.Text = "Resetiraj točke";
			this.btnResetScore.Click += new System.EventHandler(this.btnResetScore_Click);
			// 
			// cbAutoRun
			// 
			this.cbAutoRun.Location = new System.Drawing.Point(8, 176);
			this.cbAutoRun.Name = "cbAutoRun";
			this.cbAutoRun.Size = new System.Drawing.Size(144, 24);
			this.cbAutoRun.TabIndex = 6;
			this.cbAutoRun.Text = "AutoRun";
			this.cbAutoRun.CheckedChanged += new System.EventHandler(this.cbAutoRun_CheckedChanged);
			// 
			// labSteps
			// 
			this.labSteps.Location = new System.Drawing.Point(8, 208);
			this.labSteps.Name = "labSteps";
			this.labSteps.Size = new System.Drawing.Size(136, 16);
			this.labSteps.TabIndex = 5;
			// 
			// rbIgraVelika
			// 
			this.rbIgraVelika.Location = new System.Drawing.Point(8, 64);
			this.rbIgraVelika.Name = "rbIgraVelika";
			this.rbIgraVelika.Size = new System.Drawing.Size(160, 24);
			this.rbIgraVelika.TabIndex = 4;
			this.rbIgraVelika.Text = "100 * 100, 100 zakladov";
			// 
			// rbIgraMala
			// 
			this.rbIgraMala.Checked = true;
			this.rbIgraMala.Location = new System.Drawing.Point(8, 40);
			this.rbIgraMala.Name = "rbIgraMala";
			this.rbIgraMala.Size = new System.Drawing.Size(144, 24);
			this.rbIgraMala.TabIndex = 3;
			this.rbIgraMala.TabStop = true;
			this.rbIgraMala.Text = "20 * 20, 10 zakladov";
			// 
			// btnEnKorak
			// 
			this.btnEnKorak.Location = new System.Drawing.Point(8, 144);
			this.btnEnKorak.Name = "btnEnKorak";
			this.btnEnKorak.Size = new System.Drawing.Size(136, 24);
			this.btnEnKorak.TabIndex = 1;
			this.btnEnKorak.Text = "Odigraj en korak";
			this.btnEnKorak.Click += new System.EventHandler(this.btnEnKorak_Click);
			// 
			// btnNovaIgra
			// 
			this.btnNovaIgra.Location = new System.Drawing.Point(8, 8);
			this.btnNovaIgra.Name = "btnNovaIgra";
			this.btnNovaIgra.Size = new System.Drawing.Size(136, 24);
			this.btnNovaIgra.TabIndex = 0;
			this.btnNovaIgra.Text = "Nova igra";
			this.btnNovaIgra.Click += new System.EventHandler(this.btnNovaIgra_Click);
			// 
			// panelTop
			// 
			this.panelTop.Controls.Add(this.grpIgralec2);
			this.panelTop.Controls.Add(this.grpIgralec1);
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Location = new System.Drawing.Point(168, 0);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(848, 112);
			this.panelTop.TabIndex = 2;
			// 
			// grpIgralec2
			// 
			this.grpIgralec2.Controls.Add(this.labTockeSkupaj2);
			this.grpIgralec2.Controls.Add(this.btnDisconnect2);
			this.grpIgralec2.Controls.Add(this.labStatus2);
			this.grpIgralec2.Controls.Add(this.labIme2);
			this.grpIgralec2.Controls.Add(this.labTocke2);
			this.grpIgralec2.Controls.Add(this.label7);
			this.grpIgralec2.Controls.Add(this.label8);
			this.grpIgralec2.Controls.Add(this.label9);
			this.grpIgralec2.Location = new System.Drawing.Point(424, 8);
			this.grpIgralec2.Name = "grpIgralec2";
			this.grpIgralec2.Size = new System.Drawing.Size(408, 96);
			this.grpIgralec2.TabIndex = 1;
			this.grpIgralec2.TabStop = false;
			this.grpIgralec2.Text = "Igralec 2";
			// 
			// labTockeSkupaj2
			// 
			this.labTockeSkupaj2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.labTockeSkupaj2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.labTockeSkupaj2.ForeColor = System.Drawing.Color.Red;
			this.labTockeSkupaj2.Location = new System.Drawing.Point(312, 72);
			this.labTockeSkupaj2.Name = "labTockeSkupaj2";
			this.labTockeSkupaj2.Size = new System.Drawing.Size(88, 16);
			this.labTockeSkupaj2.TabIndex = 8;
			this.labTockeSkupaj2.Text = "0.0";
			this.labTockeSkupaj2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btnDisconnect2
			// 
			this.btnDisconnect2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDisconnect2.Location = new System.Drawing.Point(8, 64);
			this.btnDisconnect2.Name = "btnDisconnect2";
			this.btnDisconnect2.Size = new System.Drawing.Size(56, 24);
			this.btnDisconnect2.TabIndex = 7;
			this.btnDisconnect2.Text = "Odklopi";
			this.btnDisconnect2.Click += new System.EventHandler(this.btnDisconnect2_Click);
			// 
			// labStatus2
			// 
			this.labStatus2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labStatus2.Location = new System.Drawing.Point(72, 50);
			this.labStatus2.Name = "labStatus2";
			this.labStatus2.Size = new System.Drawing.Size(232, 35);
			this.labStatus2.TabIndex = 5;
			// 
			// labIme2
			// 
			this.labIme2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labIme2.Location = new System.Drawing.Point(72, 26);
			this.labIme2.Name = "labIme2";
			this.labIme2.Size = new System.Drawing.Size(232, 16);
			this.labIme2.TabIndex = 4;
			// 
			// labTocke2
			// 
			this.labTocke2.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.labTocke2.Font = new System.Drawing.Font("Tahoma", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.labTocke2.ForeColor = System.Drawing.Color.Red;
			this.labTocke2.Location = new System.Drawing.Point(312, 32);
			this.labTocke2.Name = "labTocke2";
			this.labTocke2.Size = new System.Drawing.Size(88, 32);
			this.labTocke2.TabIndex = 3;
			this.labTocke2.Text = "0.0";
			this.labTocke2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label7
			// 
			this.label7.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.label7.Location = new System.Drawing.Point(360, 17);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(40, 16);
			this.label7.TabIndex = 2;
			this.label7.Text = "Tocke:";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 48);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(56, 16);
			this.label8.TabIndex = 1;
			this.label8.Text = "Status:";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(8, 24);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(56, 16);
			this.label9.TabIndex = 0;
			this.label9.Text = "Ime:";
			// 
			// grpIgralec1
			// 
			this.grpIgralec1.Controls.Add(this.labTockeSkupaj1);
			this.grpIgralec1.Controls.Add(this.btnDisconnect1);
			this.grpIgralec1.Controls.Add(this.labStatus1);
			this.grpIgralec1.Controls.Add(this.labIme1);
			this.grpIgralec1.Controls.Add(this.labTocke1);
			this.grpIgralec1.Controls.Add(this.label3);
			this.grpIgralec1.Controls.Add(this.label2);
			this.grpIgralec1.Controls.Add(this.label1);
			this.grpIgralec1.Location = new System.Drawing.Point(8, 8);
			this.grpIgralec1.Name = "grpIgralec1";
			this.grpIgralec1.Size = new System.Drawing.Size(408, 96);
			this.grpIgralec1.TabIndex = 0;
			this.grpIgralec1.TabStop = false;
			this.grpIgralec1.Text = "Igralec 1";
			// 
			// labTockeSkupaj1
			// 
			this.labTockeSkupaj1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.labTockeSkupaj1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.labTockeSkupaj1.ForeColor = System.Drawing.Color.Blue;
			this.labTockeSkupaj1.Location = new System.Drawing.Point(312, 72);
			this.labTockeSkupaj1.Name = "labTockeSkupaj1";
			this.labTockeSkupaj1.Size = new System.Drawing.Size(88, 16);
			this.labTockeSkupaj1.TabIndex = 7;
			this.labTockeSkupaj1.Text = "0.0";
			this.labTockeSkupaj1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btnDisconnect1
			// 
			this.btnDisconnect1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDisconnect1.Location = new System.Drawing.Point(8, 64);
			this.btnDisconnect1.Name = "btnDisconnect1";
			this.btnDisconnect1.Size = new System.Drawing.Size(56, 24);
			this.btnDisconnect1.TabIndex = 6;
			this.btnDisconnect1.Text = "Odklopi";
			this.btnDisconnect1.Click += new System.EventHandler(this.btnDisconnect1_Click);
			// 
			// labStatus1
			// 
			this.labStatus1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labStatus1.Location = new System.Drawing.Point(72, 50);
			this.labStatus1.Name = "labStatus1";
			this.labStatus1.Size = new System.Drawing.Size(232, 36);
			this.labStatus1.TabIndex = 5;
			// 
			// labIme1
			// 
			this.labIme1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labIme1.Location = new System.Drawing.Point(72, 26);
			this.labIme1.Name = "labIme1";
			this.labIme1.Size = new System.Drawing.Size(232, 16);
			this.labIme1.TabIndex = 4;
			// 
			// labTocke1
			// 
			this.labTocke1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.labTocke1.Font = new System.Drawing.Font("Tahoma", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.labTocke1.ForeColor = System.Drawing.Color.Blue;
			this.labTocke1.Location = new System.Drawing.Point(312, 32);
			this.labTocke1.Name = "labTocke1";
			this.labTocke1.Size = new System.Drawing.Size(88, 32);
			this.labTocke1.TabIndex = 3;
			this.labTocke1.Text = "0.0";
			this.labTocke1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label3
			// 
			this.label3.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.label3.Location = new System.Drawing.Point(360, 20);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(40, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "Tocke:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "Status:";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Ime:";
			// 
			// pbMain
			// 
			this.pbMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbMain.Location = new System.Drawing.Point(168, 112);
			this.pbMain.Name = "pbMain";
			this.pbMain.Size = new System.Drawing.Size(848, 445);
			this.pbMain.TabIndex = 3;
			this.pbMain.TabStop = false;
			this.pbMain.Resize += new System.EventHandler(this.pbMain_Resize);
			this.pbMain.Paint += new System.Windows.Forms.PaintEventHandler(this.pbMain_Paint);
			// 
			// timerNet
			// 
			this.timerNet.Interval = 30;
			this.timerNet.Tick += new System.EventHandler(this.timerNet_Tick);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(1016, 557);
			this.Controls.Add(this.pbMain);
			this.Controls.Add(this.panelTop);
			this.Controls.Add(this.panelIgra);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.Name = "MainForm";
			this.Text = "Lov na zaklade";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.panelIgra.ResumeLayout(false);
			this.panelTop.ResumeLayout(false);
			this.grpIgralec2.ResumeLayout(false);
			this.grpIgralec1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new MainForm());
		}

		/// <summary>
		/// Halves the stored scores for display, so 3 half points show as 1.5.
		/// </summary>
		private void RefreshControls()
		{
			labIme1.Text = player1.name;
			labStatus1.Text = player1.GetStatus();
			labTocke1.Text = (player1.score*0.5).ToString("0.0");
			labTockeSkupaj1.Text = (player1.totalScore*0.5).ToString("0.0");
			labIme2.Text = player2.name;
			labStatus2.Text = player2.GetStatus();
			labTocke2.Text = (player2.score*0.5).ToString("0.0");
			labTockeSkupaj2.Text = (player2.totalScore*0.5).ToString("0.0");
			if (game != null)
				labSteps.Text = "T = " + game.nSteps;
			else
				labSteps.Text = "";
		}

		/// <summary>
		/// Runs on a callback thread. The new socket goes to player1 if that slot is free,
		/// otherwise to player2, otherwise it is closed. Any accept resets both totals. The server
		/// then re-arms itself to accept the next connection.
		/// </summary>
		public void OnAsyncAccept(IAsyncResult ar)
		{
			System.Diagnostics.Debug.Write("OnAsyncAccept");
			TPlayer whichPlayer = null;
			Socket s = srvSocket.EndAccept(ar);
			if (player1.socket == null)
				whichPlayer = player1;
			else if (player2.socket == null)
				whichPlayer = player2;
			else
				s.Close();
			if (whichPlayer != null)
				whichPlayer.OnConnect(s);
			player1.totalScore = 0;
			player2.totalScore = 0;
			srvSocket.BeginAccept(new AsyncCallback(OnAsyncAccept), srvSocket);
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			RefreshControls();
			// Listens for TCP on port 1175 on every local interface, with a backlog of 10.
			IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Any, 1175);
			srvSocket = new Socket(localEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			srvSocket.Blocking = false;
			srvSocket.Bind(localEndPoint);
			srvSocket.Listen(10);
			srvSocket.BeginAccept(new AsyncCallback(OnAsyncAccept), srvSocket);
			timerNet.Enabled = true;
			labAbout.Text = "Lov na zaklade 1.0\n3. 3. 2007";
		}

		/// <summary>
		/// Each tick updates the labels, then handles a new game request, then either collects
		/// moves or asks for the next ones. Asking happens on every tick while AutoRun is checked,
		/// or once after a single-step click.
		/// </summary>
		private void timerNet_Tick(object sender, System.EventArgs e)
		{
			DateTime now = DateTime.Now;
			if (now.Subtract(lastAcceptTime).TotalSeconds >= 1.0)
				lastAcceptTime = now;
			RefreshControls();
			if (startGameFlag)
				ProcessStartGame();
			if (moveWaitFlag)
				ProcessMove();
			else if (cbAutoRun.Checked || playOneStepFlag)
				ProcessPlayGame();
		}

		/// <summary>
		/// A player still in a game is sent KONEC_IGRE, and the start is postponed. startGameFlag
		/// stays set, so a later tick starts the game once both players are idle or unconnected. A
		/// player in any Send or Recv state also postpones the start.
		/// </summary>
		private void ProcessStartGame()
		{
			int n =0;
			for (int i=0; i<2; i++)
			{
				TPlayer player = (i==0)?(player1):(player2);
				if (player.state == TPlayerState.InGame)
					player.EndGame();
				else if (player.state == TPlayerState.OutsideGame || player.state == TPlayerState.NotConnected)
					n++;
			}
			if (n != 2)
				return;
			if (rbIgraMala.Checked)
				game = new TGame(20, 20, 10);
			else
				game = new TGame(100, 100, 100);
			Random r = new Random();
			// Positions are drawn from 0..w-2 and 0..h-2, skipping treasure cells. The second
			// player is also kept off the first player's cell.
			for (int i=0; i<2;)
			{
				int x = r.Next(game.w-1), y = r.Next(game.h-1);
				if (game.state[y*game.w+x].treasure) continue;
				if (i==1 && x == player1.x && y == player1.y)
					continue;
				if (i == 0)
					{ player1.x = x; player1.y = y; }
				else
					{ player2.x = x; player2.y = y; }
				i++;
			}
			// Only connected players receive the board. An unconnected player keeps its newly
			// drawn position.
			if (player1.state != TPlayerState.NotConnected)
				player1.StartGame(game, player2);
			if (player2.state != TPlayerState.NotConnected)
				player2.StartGame(game, player1);
			startGameFlag = false;
			pbMain.Invalidate();
			pbMain.Refresh();
			moveWaitFlag = false;
		}

		/// <summary>
		/// Does nothing until both players are back in InGame with a move received. Both moves are
		/// then applied at once and clamped to the board.
		/// </summary>
		private void ProcessMove()
		{
			if (player1.state != TPlayerState.InGame || player2.state != TPlayerState.InGame) return;
			if (!player1.moveReceived || !player2.moveReceived) return;
			int x1 = player1.x, y1 = player1.y;
			int x2 = player2.x, y2 = player2.y;
			player1.x = Math.Max(0, Math.Min(game.w-1, player1.x + player1.xMove));
			player1.y = Math.Max(0, Math.Min(game.h-1, player1.y + player1.yMove));
			player2.x = Math.Max(0, Math.Min(game.w-1, player2.x + player2.xMove));
			player2.y = Math.Max(0, Math.Min(game.h-1, player2.y + player2.yMove));
			int i1 = player1.x + game.w*player1.y;
			int i2 = player2.x + game.w*player2.y;
			bool treasureOnNewPos1 = game.state[i1].treasure, treasureOnNewPos2 = game.state[i2].treasure;
			// Two players landing together on one treasure get 1 half point each, and a player
			// alone on a treasure gets 2. The displayed scores are then 0.5 each or 1.0.
			if (treasureOnNewPos1 && treasureOnNewPos2 && i1 == i2)
			{
				player1.score ++;
				player2.score ++;
				player1.totalScore ++;
				player2.totalScore ++;
			}
			else
			{
				if (treasureOnNewPos1)
				{
					player1.score += 2;
					player1.totalScore += 2;
				}
				if (treasureOnNewPos2)
				{
					player2.score += 2;
					player2.totalScore += 2;
				}
			}
			if (treasureOnNewPos1) 
				game.state[i1].treasure = false;
			if (treasureOnNewPos2) 
				game.state[i2].treasure = false;
			game.nSteps++;
			moveWaitFlag = false;
			// Marks the cells to redraw: a box around the old and the new cell with a one-cell
			// margin, clipped to the board. A move from (4,4) to (5,4) gives x 3..6 and y 3..5.
			Rectangle rc1 = new Rectangle(Math.Min(x1, player1.x)-1, Math.Min(y1, player1.y)-1,
				Math.Abs(x1-player1.x)+3, Math.Abs(y1-player1.y)+3);
			rc1 = Rectangle.Intersect(rc1, new Rectangle(0, 0, game.w, game.h));
			Rectangle rc2 = new Rectangle(Math.Min(x2, player2.x)-1, Math.Min(y2, player2.y)-1,
				Math.Abs(x2-player2.x)+3, Math.Abs(y2-player2.y)+3);
			rc2 = Rectangle.Intersect(rc2, new Rectangle(0, 0, game.w, game.h));
			Graphics g = this.pbMain.CreateGraphics();
			EnsurePbMainBuffer(g);
			DrawGameArea(bmG, rc1);
			DrawGameArea(bmG, rc2);
			BltGameArea(g, rc1);
			BltGameArea(g, rc2);
			g.Dispose();
			if (game.GameOver())
			{
				player1.EndGame();
				player2.EndGame();
			}
		}

		/// <summary>
		/// If moves are still pending, they are applied first. QV goes to both players only while
		/// the game is not over. playOneStepFlag stays set until both players are InGame.
		/// </summary>
		private void ProcessPlayGame()
		{
			if (player1.state != TPlayerState.InGame || player2.state != TPlayerState.InGame) return;
			if (moveWaitFlag)
				ProcessMove();
			if (!game.GameOver())
			{
				player1.SendQV(player2);
				player2.SendQV(player1);
				moveWaitFlag = true;
			}
			playOneStepFlag = false;
		}

		private void btnDisconnect1_Click(object sender, System.EventArgs e)
		{
			// The old object sends ADIJO and closes its socket once the send completes. The
			// replacement keeps the name and scores with a free socket slot.
			player1.Disconnect();
			player1 = new TPlayer(player1);
		}

		private void btnDisconnect2_Click(object sender, System.EventArgs e)
		{
			player2.Disconnect();
			player2 = new TPlayer(player2);
		}

		private void btnNovaIgra_Click(object sender, System.EventArgs e)
		{
			startGameFlag = true;
		}

		private Bitmap bm = null;
		private Graphics bmG = null;

		private void EnsurePbMainBuffer(Graphics g)
		{
			int w = pbMain.Width, h = pbMain.Height;
			// The off-screen bitmap is rebuilt only when the picture box size changes. The old
			// bitmap and bmG are disposed, then both are recreated.
			if (bm == null || bm.Width != w || bm.Height != h)
			{
				if (bmG != null) bmG.Dispose();
				if (bm != null) bm.Dispose();
				bm = new Bitmap(w, h, g);
				bmG = Graphics.FromImage(bm);
			}
		}

		private void DrawGameArea(Graphics g, Rectangle r)
		{
			DrawGameArea(g, r.Left, r.Top, r.Width, r.Height);
		}

		int pbMain_unit = 5;

		/// <summary>
		/// Arguments are in grid cells, and U gives pixels per cell. The area is cleared, grid
		/// lines are drawn, then each cell inside its lines is filled. A cell holding both players
		/// is magenta, player1 is blue, player2 is red, and a treasure is orange.
		/// </summary>
		private void DrawGameArea(Graphics g, int xFrom, int yFrom, int cxGrid, int cyGrid)
		{
			int U = pbMain_unit;
			using (SolidBrush b = new SolidBrush(pbMain.BackColor))
				g.FillRectangle(b, xFrom*U, yFrom*U, cxGrid*U+1, cyGrid*U+1);
			Pen p = new Pen(Color.Black, 1.0f);
			for (int x=xFrom; x<=xFrom+cxGrid; x++)
				g.DrawLine(p, U*x, U*yFrom, U*x, U*(yFrom+cyGrid));
			for (int y=yFrom; y<=yFrom+cyGrid; y++)
				g.DrawLine(p, U*xFrom, U*y, U*(xFrom+cxGrid), U*y);
			p.Dispose();
			for (int y=yFrom; y<yFrom+cyGrid; y++)
				for (int x=xFrom; x<xFrom+cxGrid; x++)
			{
				bool isEmpty = true;
				Color fieldColor = Color.Black;
				if (x == player1.x && y == player1.y && x == player2.x && y == player2.y)
					{ isEmpty = false; fieldColor = Color.Magenta; }
				else if (x == player1.x && y == player1.y)
					{ isEmpty = false; fieldColor = Color.Blue; }
				else if (x == player2.x && y == player2.y)
					{ isEmpty = false; fieldColor = Color.Red; }
				else if (game.state[y*game.w+x].treasure)
					{ isEmpty = false; fieldColor = Color.FromArgb(255, 128, 0); }
				if (!isEmpty)
					using (SolidBrush b = new SolidBrush(fieldColor))
						g.FillRectangle(b, x*U+1, y*U+1, U-1, U-1);
			}
		}

		/// <summary>
		/// Copies the same pixel rectangle from the off-screen bitmap to g. The +1 includes the
		/// closing grid line.
		/// </summary>
		private void BltGameArea(Graphics g, Rectangle rc)
		{
			int U = pbMain_unit;
			g.DrawImage(bm, new Rectangle(rc.Left*U, rc.Top*U, rc.Width*U+1, rc.Height*U+1),
				new Rectangle(rc.Left*U, rc.Top*U, rc.Width*U+1, rc.Height*U+1), GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Repaints the whole board and recomputes the cell size that the partial redraws later
		/// use. For an 848×445 box the size is 22 pixels on a 20-wide board and 4 pixels on a
		/// 100-wide board, never below 2.
		/// </summary>
		private void pbMain_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			int width = pbMain.Width, height = pbMain.Height;
			EnsurePbMainBuffer(e.Graphics);
			Graphics g = bmG;
			using (SolidBrush b = new SolidBrush(pbMain.BackColor))
				g.FillRectangle(b, 0, 0, width, height);
			if (game != null)
			{
				int U = Math.Max(Math.Min((width-1)/game.w, (height-1)/game.h), 2);
				pbMain_unit = U;
				DrawGameArea(g, 0, 0, game.w, game.h);
			}
			BltGameArea(e.Graphics, new Rectangle(0, 0, game.w, game.h));
		}

		private void cbAutoRun_CheckedChanged(object sender, System.EventArgs e)
		{
		
		}

		private void btnEnKorak_Click(object sender, System.EventArgs e)
		{
			playOneStepFlag = true;
		}

		/// <summary>
		/// Clears both the current scores and the totals. The labels update on the next timer tick.
		/// </summary>
		private void btnResetScore_Click(object sender, System.EventArgs e)
		{
			player1.totalScore = 0;
			player2.totalScore = 0;
			player1.score = 0;
			player2.score = 0;
		}

		private void labLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start(labLink.Text);
		}

		private void pbMain_Resize(object sender, System.EventArgs e)
		{
			pbMain.Invalidate();
			pbMain.Refresh();
		}
	}
}
