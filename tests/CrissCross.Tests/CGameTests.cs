/*
 * Drives the game form as a user would, after passing the trial check, and reads the board back
 * from the colour of each tile's top-left pixel. Clicks and key presses reach protected handlers
 * through reflection, menu items are chosen by their text, and each test runs in its own process
 * and $HOME via COwnHome.Run. Boards are nine characters, squares 1 to 9 left to right, top to
 * bottom.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace CrissCross.Tests
{
	// The game, through the form as Main builds it after the trial check
	public class CGameTests
	{
		// What each shape's colour stands for: blank, cross, circle, cross and circle checked, cursor
		private static Dictionary<int, char> marks = new Dictionary<int, char>
		{
			{ Color.White.ToArgb(), '.' }, { Color.Red.ToArgb(), 'X' }, { Color.Blue.ToArgb(), 'O' },
			{ Color.Salmon.ToArgb(), 'x' }, { Color.LightSkyBlue.ToArgb(), 'o' }, { Color.Yellow.ToArgb(), '+' }
		};

		/// <summary>
		/// Cancelling the trial dialog still lets VApp pass with 30 days, so the form is built on a
		/// started trial.
		/// </summary>
		private static FrmCrissCross Start()
		{
			CAppCommon appCommon = new CAppCommon("CrissCross", "CRSX2007");
			using (new CDialogs(CDialogs.Press("Cancel")))
			{
				Assert.True(appCommon.VApp(30));
			}
			FrmCrissCross form = new FrmCrissCross(appCommon);
			form.Show();
			return form;
		}

		// The board, row by row
		private static string Board(FrmCrissCross form)
		{
			string board = "";
			foreach (PictureBox tile in Tiles(form))
			{
				// Only pixel (0,0) is read, so a tile colour missing from marks throws
				// KeyNotFoundException.
				board += marks[((Bitmap)tile.Image).GetPixel(0, 0).ToArgb()];
			}
			return board;
		}

		private static PictureBox[] Tiles(FrmCrissCross form)
		{
			return new PictureBox[] { form.game.Tile11, form.game.Tile12, form.game.Tile13, form.game.Tile21,
				form.game.Tile22, form.game.Tile23, form.game.Tile31, form.game.Tile32, form.game.Tile33 };
		}

		// Click squares 1 to 9
		private static void Click(FrmCrissCross form, params int[] squares)
		{
			foreach (int square in squares)
			{
				// OnClick is protected on Control, so it is found and invoked by reflection;
				// square 5 maps to index 4, Tile22.
				Raise(Tiles(form)[square - 1], "OnClick", EventArgs.Empty);
			}
		}

		private static void Key(FrmCrissCross form, Keys key)
		{
			Raise(form, "OnKeyDown", new KeyEventArgs(key));
		}

		private static void Raise(Control control, string name, EventArgs e)
		{
			typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
		}

		private static void Choose(Menu menu, string text)
		{
			// Every item whose text matches is clicked, at any depth, because the walk recurses
			// into each item whether or not it matched.
			foreach (MenuItem item in menu.MenuItems)
			{
				if (item.Text == text)
				{
					item.PerformClick();
				}
				Choose(item, text);
			}
		}

		private static int Count(string board, char mark)
		{
			// Splitting gives one more piece than there are marks: "xxxOO...." split on 'O' gives
			// three pieces, so 2.
			return board.Split(mark).Length - 1;
		}

		[Fact]
		public void MachineAnswersACrossWithACircle()
		{
			COwnHome.Run(delegate
			{
				FrmCrissCross form = Start();
				Click(form, 5);
				string board = Board(form);
				Assert.Equal('X', board[4]);
				Assert.Equal(1, Count(board, 'X'));
				Assert.Equal(1, Count(board, 'O'));
			});
		}

		[Fact]
		public void LineOfThreeEndsTheGameAndScores()
		{
			COwnHome.Run(delegate
			{
				FrmCrissCross form = Start();
				Choose(form.Menu, "Two Players");
				Click(form, 1, 4, 2, 5, 3);
				// Crosses on 1, 2 and 3 make the line and turn to checked lower-case; circles stay
				// on 4 and 5.
				Assert.Equal("xxxOO....", Board(form));
				Assert.Equal("Me: 1", form.game.lblScore1.Text);
				Assert.Equal("You: 0", form.game.lblScore2.Text);
			});
		}

		[Fact]
		public void FullBoardWithNoLineIsATie()
		{
			COwnHome.Run(delegate
			{
				FrmCrissCross form = Start();
				Choose(form.Menu, "Two Players");
				// Moves alternate X and O: X on 1, 3, 4, 8, 9 and O on 2, 5, 6, 7, which leaves no
				// line of three.
				Click(form, 1, 2, 3, 5, 4, 6, 8, 7, 9);
				Assert.Equal("XOXXOOOXX", Board(form));
				Assert.Equal("Tie: 1", form.game.lblTie.Text);
				Assert.Equal("Me: 0", form.game.lblScore1.Text);
			});
		}

		[Fact]
		public void TwoPlayersAlternateAsMeAndYou()
		{
			COwnHome.Run(delegate
			{
				FrmCrissCross form = Start();
				Choose(form.Menu, "Two Players");
				Assert.Equal("Me: 0", form.game.lblScore1.Text);
				Assert.Equal("You: 0", form.game.lblScore2.Text);
				Click(form, 1, 2, 3);
				Assert.Equal("XOX......", Board(form));
			});
		}

		[Fact]
		public void KeysOccupySquares()
		{
			COwnHome.Run(delegate
			{
				FrmCrissCross form = Start();
				// Right from the start puts the cursor on square 1.
				Key(form, Keys.Right);
				Assert.Equal("+........", Board(form));
				Key(form, Keys.Enter);
				// the machine takes the middle
				Assert.Equal("X...O....", Board(form));
				Key(form, Keys.D9);
				Assert.Equal('X', Board(form)[8]);
			});
		}

		[Fact]
		public void NewGameClearsTheBoardAndSwapsTheLeader()
		{
			COwnHome.Run(delegate
			{
				FrmCrissCross form = Start();
				Assert.True(form.game.Flag1.Visible);
				Click(form, 1);
				Choose(form.Menu, "New Game");
				// the machine leads, with a cross, before the first click
				string board = Board(form);
				Assert.Equal(1, Count(board, 'X'));
				Assert.Equal(8, Count(board, '.'));
				Assert.False(form.game.Flag1.Visible);
				Assert.True(form.game.Flag2.Visible);
			});
		}

		[Fact]
		public void ClickOnAnOccupiedSquareOrAfterTheEndChangesNothing()
		{
			COwnHome.Run(delegate
			{
				FrmCrissCross form = Start();
				Choose(form.Menu, "Two Players");
				// The repeated click on square 1 is ignored, so the circle goes to square 2.
				Click(form, 1, 1, 2);
				Assert.Equal("XO.......", Board(form));
				// X wins down 1, 4, 7; the later click on 9 comes after the end and leaves that
				// square blank.
				Click(form, 4, 3, 7, 9);
				Assert.Equal("xOOx..x..", Board(form));
				Assert.Equal("Me: 1", form.game.lblScore1.Text);
			});
		}
	}
}
