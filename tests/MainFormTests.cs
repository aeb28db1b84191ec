/*
 * Runs one live MainForm end to end from xUnit. A shared fixture starts the form on its own STA
 * message loop. Each test then opens TCP clients to it, speaks the line protocol and reads the
 * form's labels back. All control access is marshalled through Form.Invoke, and label checks poll
 * for up to five seconds rather than reading once. Every test class joins the "MainForm"
 * collection, so xUnit runs the tests one after another against the same form. Helpers build a
 * game step by step: sign in two players, start a game, wake both, then ask for and answer each
 * step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Zakladi.Tests
{
	/// <summary>
	/// One MainForm for the whole run, on its own message loop as Main runs it. It binds port
	/// 1175 once and keeps it.
	/// </summary>
	public class ServerFixture : IDisposable
	{
		public MainForm Form;
		/// <summary>
		/// Label texts captured inside the Load handler, before any test can connect, so tests can
		/// check the state the form starts in.
		/// </summary>
		public string Status1AtStart, Status2AtStart, StepsAtStart;

		public ServerFixture()
		{
			// Set by the Load handler; the constructor blocks on it, so no test touches the form
			// before it has loaded.
			var loaded = new ManualResetEventSlim();
			var thread = new Thread(() =>
			{
				Form = new MainForm();
				Form.Load += (s, e) =>
				{
					Status1AtStart = Form.Controls.Find("labStatus1", true)[0].Text;
					Status2AtStart = Form.Controls.Find("labStatus2", true)[0].Text;
					StepsAtStart = Form.Controls.Find("labSteps", true)[0].Text;
					loaded.Set();
				};
				// Starts the message loop on this thread; it returns only when the form closes.
				Application.Run(Form);
			});
			// Windows Forms needs an STA thread, and a background thread does not keep the test
			// process alive.
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			Assert.True(loaded.Wait(30000), "the form did not load");
		}

		public void Dispose()
		{
			// Close must run on the form's own thread; Invoke marshals the call there and waits
			// for it.
			Form.Invoke(new Action(Form.Close));
		}
	}

	[CollectionDefinition("MainForm")]
	public class MainFormCollection : ICollectionFixture<ServerFixture> { }

	/// <summary>A contestant's client: a socket to the server that reads and writes protocol lines.</summary>
	public class Client : IDisposable
	{
		/// <summary>
		/// Connects as soon as a Client is made; the 5000 ms receive timeout makes a read with no
		/// reply throw instead of hanging the test.
		/// </summary>
		readonly TcpClient tcp = new TcpClient("127.0.0.1", 1175) { ReceiveTimeout = 5000 };
		readonly StreamReader reader;

		public Client() { reader = new StreamReader(tcp.GetStream(), Encoding.ASCII); }

		/// <summary>The next line, or null once the server has closed the connection.</summary>
		public string Read() { return reader.ReadLine(); }

		public void Send(string line)
		{
			// Each protocol line is ASCII and ends in CR LF.
			byte[] buf = Encoding.ASCII.GetBytes(line + "\r\n");
			tcp.GetStream().Write(buf, 0, buf.Length);
		}

		public void Dispose() { tcp.Close(); }
	}

	/// <summary>A game as ZBUDI_SE tells it to the first player.</summary>
	public class Game
	{
		/// <summary>
		/// W comes first in ZBUDI_SE and sets the board size; the positions and treasure pairs are
		/// as player 1 sees them.
		/// </summary>
		public int W, X1, Y1, X2, Y2;
		public List<int[]> Treasures = new List<int[]>();
	}

	[Collection("MainForm")]
	public class MainFormTests : IDisposable
	{
		/// <summary>
		/// Status texts for a signed-in player outside and inside a game.
		/// </summary>
		const string Outside = "povezan, igra ni v teku", Inside = "povezan, igra je v teku";
		readonly ServerFixture server;
		readonly List<Client> clients = new List<Client>();

		public MainFormTests(ServerFixture server)
		{
			this.server = server;
			// Each test starts with both slots free.
			Click("btnDisconnect1");
			Click("btnDisconnect2");
			// Waits for the labels instead of assuming the clicks took effect at once.
			WaitFor("labStatus1", "ni povezave");
			WaitFor("labStatus2", "ni povezave");
		}

		public void Dispose()
		{
			// Puts auto-run off and the small game back, so the next test starts from the same
			// settings.
			SetChecked("cbAutoRun", false);
			SetChecked("rbIgraMala", true);
			foreach (Client c in clients)
				c.Dispose();
		}

		/// <summary>
		/// Runs f on the form's thread and returns its result; the void helpers return 0 only to
		/// fit Func&lt;T&gt;.
		/// </summary>
		T OnForm<T>(Func<T> f) { return (T)server.Form.Invoke(f); }
		Control Find(string name) { return server.Form.Controls.Find(name, true)[0]; }
		string Text(string name) { return OnForm(() => Find(name).Text); }
		void Click(string name) { OnForm(() => { ((Button)Find(name)).PerformClick(); return 0; }); }
		void SetChecked(string name, bool value)
		{
			// Works only for a CheckBox or a RadioButton; any other control makes the cast throw.
			OnForm(() => { var b = (ButtonBase)Find(name); if (b is CheckBox) ((CheckBox)b).Checked = value; else ((RadioButton)b).Checked = value; return 0; });
		}

		void WaitFor(string name, string text)
		{
			// Polls every 20 ms for up to 5 seconds; the final Assert reports the actual text if
			// it never matched.
			DateTime until = DateTime.Now.AddSeconds(5);
			while (Text(name) != text && DateTime.Now < until)
				Thread.Sleep(20);
			Assert.Equal(text, Text(name));
		}

		/// <summary>
		/// Scores are compared as one-decimal strings, e.g. 0.5 gives "0.5" and 1 gives "1.0", so
		/// halves add up without float equality.
		/// </summary>
		static string Points(double p) { return p.ToString("0.0"); }
		double Score(string name) { return double.Parse(Text(name)); }

		Client Connect()
		{
			var c = new Client();
			// Kept so Dispose closes every socket a test opened.
			clients.Add(c);
			return c;
		}

		Client SignIn(string name)
		{
			Client c = Connect();
			// Handshake: a greeting that starts with "LovNaZaklade ", then AVE plus the name, then
			// the success line.
			Assert.StartsWith("LovNaZaklade ", c.Read());
			c.Send("AVE " + name);
			Assert.Equal("PRIJAVA USPESNA", c.Read());
			return c;
		}

		/// <summary>Reads ZBUDI_SE at both players, answers BUDEN and waits until both are in the game.</summary>
		Game Wake(Client a, Client b)
		{
			// Numbers after the keyword: W, treasure count n, x1 y1 x2 y2, then n pairs. "ZBUDI_SE
			// 20 1 3 4 5 6 8 8" gives W 20, players at (3,4) and (5,6), and one treasure at (8,8).
			int[] va = a.Read().Split(' ').Skip(1).Select(int.Parse).ToArray();
			int[] vb = b.Read().Split(' ').Skip(1).Select(int.Parse).ToArray();
			var g = new Game { W = va[0], X1 = va[2], Y1 = va[3], X2 = va[4], Y2 = va[5] };
			// The length must match the count, e.g. 6 + 2·1 = 7 numbers above.
			Assert.Equal(6 + 2*va[1], va.Length);
			for (int i = 6; i < va.Length; i += 2)
				g.Treasures.Add(new[] { va[i], va[i+1] });
			// The second player gets the same game, seen from its side.
			Assert.Equal(new[] { g.X2, g.Y2, g.X1, g.Y1 }, vb.Skip(2).Take(4));
			// Treasures are identical for both players.
			Assert.Equal(va.Skip(6), vb.Skip(6));
			a.Send("BUDEN");
			b.Send("BUDEN");
			WaitFor("labStatus1", Inside);
			WaitFor("labStatus2", Inside);
			return g;
		}

		Game NewGame(out Client a, out Client b)
		{
			// Ana signs in first, so she takes slot 1 and client a is player 1.
			a = SignIn("Ana");
			b = SignIn("Bor");
			Click("btnNovaIgra");
			return Wake(a, b);
		}

		/// <summary>"Odigraj en korak": both players get QV; returns x1 y1 x2 y2 as player 1 got them.</summary>
		int[] Ask(Client a, Client b)
		{
			Click("btnEnKorak");
			return ReadQV(a.Read(), b.Read());
		}

		int[] ReadQV(string qa, string qb)
		{
			int[] p = qa.Split(' ').Skip(1).Select(int.Parse).ToArray();
			// Player 2 gets the same numbers with the pairs swapped: "QV 1 2 3 4" to player 1
			// means "QV 3 4 1 2" to player 2.
			Assert.Equal(string.Format("QV {0} {1} {2} {3}", p[2], p[3], p[0], p[1]), qb);
			return p;
		}

		/// <summary>Sends both moves and waits until the step is counted.</summary>
		void Answer(Client a, Client b, string move1, string move2)
		{
			// Reads the counter before sending, e.g. "T = 7" gives Substring(4) = "7" and an
			// expected "T = 8".
			string next = "T = " + (int.Parse(Text("labSteps").Substring(4)) + 1);
			a.Send(move1);
			b.Send(move2);
			WaitFor("labSteps", next);
		}

		/// <summary>
		/// Chebyshev distance, since diagonal moves count as one step: from (2,3) to (5,4) is 3
		/// steps.
		/// </summary>
		static int Distance(int x, int y, int[] t) { return Math.Max(Math.Abs(t[0] - x), Math.Abs(t[1] - y)); }
		/// <summary>
		/// One step toward t on each axis, e.g. from (2,3) toward (5,3) gives "QVR 1 0".
		/// </summary>
		static string Toward(int x, int y, int[] t) { return "QVR " + Math.Sign(t[0] - x) + " " + Math.Sign(t[1] - y); }

		/// <summary>Player 1 walks alone onto a treasure still on the board; player 2 stays.</summary>
		void TakeAlone(Client a, Client b, List<int[]> left)
		{
			while (true)
			{
				int[] p = Ask(a, b);
				// A treasure under either player has been taken, so it leaves the list.
				left.RemoveAll(t => Distance(p[0], p[1], t) == 0 || Distance(p[2], p[3], t) == 0);
				// Targets the treasure nearest player 1; First throws if the list is empty.
				int[] target = left.OrderBy(t => Distance(p[0], p[1], t)).First();
				// Snapshot before the move, so the check after landing compares against it.
				double score1 = Score("labTocke1"), total1 = Score("labTockeSkupaj1"), score2 = Score("labTocke2");
				Answer(a, b, Toward(p[0], p[1], target), "QVR 0 0");
				// A distance of 1 means this move lands on the target; anything farther needs
				// another step.
				if (Distance(p[0], p[1], target) > 1)
					continue;
				Assert.Equal(Points(score1 + 1), Text("labTocke1"));
				Assert.Equal(Points(total1 + 1), Text("labTockeSkupaj1"));
				Assert.Equal(Points(score2), Text("labTocke2"));
				return;
			}
		}

		[Fact]
		public void StartShowsTheBoardWithNoPlayers()
		{
			Assert.Equal("Lov na zaklade", OnForm(() => server.Form.Text));
			Assert.Equal("ni povezave", server.Status1AtStart);
			Assert.Equal("ni povezave", server.Status2AtStart);
			Assert.Equal("T = 0", server.StepsAtStart);
			// A client that has not signed in still gets the greeting.
			Assert.StartsWith("LovNaZaklade ", Connect().Read());
		}

		[Fact]
		public void SignInFillsPlayer1ThenPlayer2()
		{
			SignIn("Jure");
			WaitFor("labIme1", "Jure");
			WaitFor("labStatus1", Outside);
			SignIn("Mojca");
			WaitFor("labIme2", "Mojca");
			WaitFor("labStatus2", Outside);
		}

		[Fact]
		public void SignInDropsABadFirstLineAndClosesAThirdClient()
		{
			Client bad = Connect();
			bad.Read();
			bad.Send("HELLO Ana");
			// A wrong first word closes the connection, so ReadLine returns null.
			Assert.Null(bad.Read());
			WaitFor("labStatus1", "ni povezave");
			SignIn("Ana");
			SignIn("Bor");
			// With both slots taken, a third client is closed without a greeting.
			Assert.Null(Connect().Read());
		}

		[Fact]
		public void NewGameWakesBothOnFreeTilesAndEndsTheRunningGameFirst()
		{
			Client a, b;
			Game g = NewGame(out a, out b);
			Assert.Equal(20, g.W);
			Assert.Equal(10, g.Treasures.Count);
			Assert.False(g.X1 == g.X2 && g.Y1 == g.Y2, "both players start on one tile");
			// Start tiles are distinct and hold no treasure.
			Assert.DoesNotContain(g.Treasures, t => Distance(g.X1, g.Y1, t) == 0 || Distance(g.X2, g.Y2, t) == 0);

			SetChecked("rbIgraVelika", true);
			// A new game while one is running first sends KONEC_IGRE to both players, then wakes
			// them again.
			Click("btnNovaIgra");
			Assert.Equal("KONEC_IGRE", a.Read());
			Assert.Equal("KONEC_IGRE", b.Read());
			g = Wake(a, b);
			Assert.Equal(100, g.W);
			Assert.Equal(100, g.Treasures.Count);
		}

		[Fact]
		public void OneStepAsksBothPlayersAndCountsTheStep()
		{
			Client a, b;
			Game g = NewGame(out a, out b);
			// The first QV reports the start positions unchanged.
			Assert.Equal(new[] { g.X1, g.Y1, g.X2, g.Y2 }, Ask(a, b));
			Answer(a, b, "QVR 0 0", "QVR 0 0");
			Assert.Equal("T = 1", Text("labSteps"));
		}

		[Fact]
		public void MoveIsReducedToItsSignAndClampedToTheBoard()
		{
			Client a, b;
			Game g = NewGame(out a, out b);
			// Moves larger than 1 check that only the sign is used, and they head away from the
			// nearer edge.
			int x = g.X1, y = g.Y1, dx = x < 10 ? 7 : -7, dy = y < 10 ? 3 : -3;
			Ask(a, b);
			// Player 1 heads for the far corner, at least 10 tiles away on each axis: 19 steps reach
			// it from anywhere, the last one pushes against it.
			for (int i = 0; i < 20; i++)
			{
				Answer(a, b, "QVR " + dx + " " + dy, "QVR 0 0");
				// The expected position mirrors the clamp: at x = 19 with dx = 7, x stays 19.
				x = Math.Max(0, Math.Min(19, x + Math.Sign(dx)));
				y = Math.Max(0, Math.Min(19, y + Math.Sign(dy)));
				Assert.Equal(new[] { x, y, g.X2, g.Y2 }, Ask(a, b));
			}
		}

		[Fact]
		public void MalformedMoveDropsThatConnection()
		{
			Client a, b;
			NewGame(out a, out b);
			Ask(a, b);
			// A move with one number instead of two.
			a.Send("QVR 1");
			Assert.Null(a.Read());
			WaitFor("labStatus1", "ni povezave");
		}

		[Fact]
		public void TreasureScoresOneAloneAndHalfEachWhenShared()
		{
			Client a, b;
			Game g = NewGame(out a, out b);
			int[] shared = g.Treasures[0];
			// The player farther away moves until both are as far, then both move: they land on it in one step.
			while (true)
			{
				int[] p = Ask(a, b);
				g.Treasures.RemoveAll(t => Distance(p[0], p[1], t) == 0 || Distance(p[2], p[3], t) == 0);
				int d1 = Distance(p[0], p[1], shared), d2 = Distance(p[2], p[3], shared);
				double s1 = Score("labTocke1"), s2 = Score("labTocke2"), t1 = Score("labTockeSkupaj1"), t2 = Score("labTockeSkupaj2");
				// The farther player moves, or both when tied: with d1 = 5 and d2 = 3, only player
				// 1 moves until both are at 3.
				Answer(a, b, d1 >= d2 ? Toward(p[0], p[1], shared) : "QVR 0 0", d2 >= d1 ? Toward(p[2], p[3], shared) : "QVR 0 0");
				// Both at distance 1 after equal moves, so this step lands them together on the
				// treasure.
				if (d1 > 1 || d2 > 1)
					continue;
				Assert.Equal(new[] { Points(s1 + 0.5), Points(s2 + 0.5), Points(t1 + 0.5), Points(t2 + 0.5) },
					new[] { Text("labTocke1"), Text("labTocke2"), Text("labTockeSkupaj1"), Text("labTockeSkupaj2") });
				break;
			}
			// The shared treasure is taken, so it is no target for TakeAlone.
			g.Treasures.Remove(shared);
			TakeAlone(a, b, g.Treasures);
		}

		[Fact]
		public void AutoRunPlaysUntilTheLastTreasureIsTaken()
		{
			Client a, b;
			Game g = NewGame(out a, out b);
			// With auto-run on, QV lines arrive without clicks, and the loop answers until
			// KONEC_IGRE.
			SetChecked("cbAutoRun", true);
			for (string qa = a.Read(); qa != "KONEC_IGRE"; qa = a.Read())
			{
				// Each player goes for the treasure nearest to it.
				int[] p = ReadQV(qa, b.Read());
				g.Treasures.RemoveAll(t => Distance(p[0], p[1], t) == 0 || Distance(p[2], p[3], t) == 0);
				a.Send(Toward(p[0], p[1], g.Treasures.OrderBy(t => Distance(p[0], p[1], t)).First()));
				b.Send(Toward(p[2], p[3], g.Treasures.OrderBy(t => Distance(p[2], p[3], t)).First()));
			}
			Assert.Equal("KONEC_IGRE", b.Read());
			WaitFor("labStatus1", Outside);
			WaitFor("labStatus2", Outside);
			// All 10 treasures of the small game are shared out between the two scores.
			Assert.Equal(Points(10), Points(Score("labTocke1") + Score("labTocke2")));
		}

		[Fact]
		public void DisconnectSaysAdijoKeepsTheNameAndFreesTheSlot()
		{
			Client a = SignIn("Ana");
			SignIn("Bor");
			Click("btnDisconnect1");
			Assert.Equal("ADIJO", a.Read());
			// After ADIJO the server closes the connection.
			Assert.Null(a.Read());
			WaitFor("labStatus1", "ni povezave");
			// The name stays on the form after the slot is freed.
			Assert.Equal("Ana", Text("labIme1"));
			// The freed slot 1 is filled by the next sign-in, and slot 2 is left alone.
			SignIn("Cene");
			WaitFor("labIme1", "Cene");
			Assert.Equal("Bor", Text("labIme2"));
		}

		[Fact]
		public void ResetClearsGameScoresAndTotals()
		{
			Client a, b;
			Game g = NewGame(out a, out b);
			TakeAlone(a, b, g.Treasures);
			// Reset zeroes both the game scores and the totals.
			Click("btnResetScore");
			foreach (string name in new[] { "labTocke1", "labTocke2", "labTockeSkupaj1", "labTockeSkupaj2" })
				WaitFor(name, Points(0));
		}
	}
}
