/*
 * Builds the main game window around a CGame that owns the tiles, flags and score labels; the form
 * only positions those controls, wires their events and menu items to CGame, and loads the shape
 * images. Construction order matters: the game is created first so its key handler and controls
 * can be wired, then images are put into the tiles before Initialize and ResetGame run under a
 * wait cursor. Main opens the window only when CAppCommon.VApp(30) returns true, and About and
 * Exit are handed to that same CAppCommon instance.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Game;
using IXVALIO.Utilities.Display;

namespace CrissCross
{
	/// <summary>
	/// Main window: the board, the scores and the menu.
	/// </summary>
	public class FrmCrissCross : Form
	{
		internal CGame game;
		private CAppCommon app;

		private MenuItem mnuPlayWithMachine;
		private MenuItem mnuTwoPlayers;

		// Constructor
		public FrmCrissCross(CAppCommon appCommon)
		{
			app = appCommon;
			game = new CGame();

			this.Text = "CrissCross";
			this.ClientSize = new Size(240, 268);
			// With KeyPreview on, the form sees key presses before the focused tile or label, so
			// game.OnKeyDown gets every key whatever control has focus.
			this.KeyPreview = true;
			this.KeyDown += new KeyEventHandler(game.OnKeyDown);

			// Board: 3 by 3 tiles
			PictureBox[] tiles = { game.Tile11, game.Tile12, game.Tile13,
									 game.Tile21, game.Tile22, game.Tile23,
									 game.Tile31, game.Tile32, game.Tile33 };
			for (int i = 0; i < tiles.Length; i++)
			{
				// Tiles sit on a 62-pixel grid, each 56 pixels square with a 6-pixel gap; for
				// example i=5 gives column 2, row 1, so x=28+124=152 and y=8+62=70, and the bottom
				// row ends at y=188, above the scores at 200.
				tiles[i].SetBounds(28 + (i % 3) * 62, 8 + (i / 3) * 62, 56, 56);
				tiles[i].Click += new EventHandler(Tile_Click);
				this.Controls.Add(tiles[i]);
			}

			// Scores: a flag beside the player who leads
			game.Flag1.SetBounds(28, 200, 16, 16);
			game.lblScore1.SetBounds(50, 200, 160, 18);
			game.Flag2.SetBounds(28, 222, 16, 16);
			game.lblScore2.SetBounds(50, 222, 160, 18);
			game.lblTie.SetBounds(50, 244, 160, 18);
			game.Flag1.SizeMode = PictureBoxSizeMode.StretchImage;
			game.Flag2.SizeMode = PictureBoxSizeMode.StretchImage;
			this.Controls.AddRange(new Control[] { game.Flag1, game.lblScore1, game.Flag2, game.lblScore2, game.lblTie });

			// Menu
			MenuItem mnuNewGame = new MenuItem("New Game", new EventHandler(mnuNewGame_Click));
			mnuPlayWithMachine = new MenuItem("Play Device", new EventHandler(mnuPlayers_Click));
			mnuTwoPlayers = new MenuItem("Two Players", new EventHandler(mnuPlayers_Click));
			mnuPlayWithMachine.RadioCheck = true;
			mnuTwoPlayers.RadioCheck = true;
			mnuPlayWithMachine.Checked = true;
			MenuItem mnuMenu = new MenuItem("Menu", new MenuItem[] {
				mnuPlayWithMachine,
				mnuTwoPlayers,
				new MenuItem("-"),
				new MenuItem("About", new EventHandler(mnuAbout_Click)),
				new MenuItem("Exit", new EventHandler(mnuExit_Click)) });
			this.Menu = new MainMenu(new MenuItem[] { mnuNewGame, mnuMenu });

			using (new CWaitCursor())
			{
				// Shapes, in the tiles where CGame.Initialize reads them
				game.Tile11.Image = LoadImage("Blank.png");
				game.Tile12.Image = LoadImage("Circle.png");
				game.Tile13.Image = LoadImage("Cross.png");
				game.Tile21.Image = LoadImage("CircleChecked.png");
				game.Tile22.Image = LoadImage("CrossChecked.png");
				game.Tile23.Image = LoadImage("Cursor.png");
				// The lead player plays cross
				game.Flag1.Image = game.Tile13.Image;
				game.Flag2.Image = game.Tile13.Image;

				game.Initialize();
				game.ResetGame();
			}
		}

		/// <summary>
		/// The resource name is the fixed prefix plus the file name, so a renamed or missing
		/// resource gives a null stream and the Bitmap constructor throws during form construction.
		/// </summary>
		private static Image LoadImage(string name)
		{
			return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("CrissCross.Common.Resource." + name));
		}

		private void Tile_Click(object sender, EventArgs e)
		{
			game.OnTileClicked(sender);
		}

		private void mnuNewGame_Click(object sender, EventArgs e)
		{
			game.NewGame();
		}

		// Play the device or a second player
		private void mnuPlayers_Click(object sender, EventArgs e)
		{
			// Both player items share this handler, so the sender decides the mode: only
			// mnuPlayWithMachine turns machine play on, and any other sender selects two players;
			// the game is then reset so the new mode starts from a fresh board.
			game.bPlayWithMachine = (sender == mnuPlayWithMachine);
			mnuPlayWithMachine.Checked = game.bPlayWithMachine;
			mnuTwoPlayers.Checked = !game.bPlayWithMachine;
			game.ResetGame();
		}

		private void mnuAbout_Click(object sender, EventArgs e)
		{
			app.AppAbout();
		}

		private void mnuExit_Click(object sender, EventArgs e)
		{
			app.AppExit();
		}

		[STAThread]
		static void Main()
		{
			// 30-day trial
			CAppCommon appCommon = new CAppCommon("CrissCross", "CRSX2007");
			if (appCommon.VApp(30))
			{
				Application.Run(new FrmCrissCross(appCommon));
			}
		}
	}
}
