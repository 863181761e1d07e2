using System;

using System.Reflection;

using Sound;
using AI;
using System.Drawing;

using System.Windows.Forms;

namespace Game
{
	/// <summary>
	/// Summary description for CGame.
	/// </summary>
	internal class CGame
	{
		// Controls
		public System.Windows.Forms.PictureBox Tile11;
		public System.Windows.Forms.PictureBox Tile12;
		public System.Windows.Forms.PictureBox Tile13;
		public System.Windows.Forms.PictureBox Tile21;
		public System.Windows.Forms.PictureBox Tile22;
		public System.Windows.Forms.PictureBox Tile23;
		public System.Windows.Forms.PictureBox Tile31;
		public System.Windows.Forms.PictureBox Tile32;
		public System.Windows.Forms.PictureBox Tile33;

		public System.Windows.Forms.PictureBox Flag1;
		public System.Windows.Forms.PictureBox Flag2;

		public System.Windows.Forms.Label lblScore1;
		public System.Windows.Forms.Label lblScore2;
		public System.Windows.Forms.Label lblTie;

		public string txtScore1 = "Sc1";
		public string txtScore2 = "Sc2";
		public string txtTie = "T";

		// Score
		public int score1 = 0;
		public int score2 = 0;
		public int tie = 0;

		//Machine
		public bool bPlayWithMachine;

		public bool bMachineMove;
		CAI m_AI;

		//Resource: Shapes
		Image imageBlank;
		Image imageCross;
		Image imageCircle;
		Image imageCross_Checked;
		Image imageCircle_Checked;
		Image imageCursor;
		int cursorPosition;

		// Game status
		int leadPlayer;				//single only: 1 => man, 2 => machine -- > used to decide who plays cross and who plays circle
		// Intit for newgame
		bool currentPlayerIsLead;	// multiplayer only: true when leadPlayer makes a move, When game is over, leadPlayer = leadPlayer!
		bool gameOver;

		// Sounds
		Sound.CSound sndGameOver;
		Sound.CSound sndNotify;
		Sound.CSound sndTie;

		// Constructor
		public CGame()
		{
			m_AI = new CAI();

			Tile11 = new System.Windows.Forms.PictureBox();
			Tile12 = new System.Windows.Forms.PictureBox();
			Tile13 = new System.Windows.Forms.PictureBox();
			Tile21 = new System.Windows.Forms.PictureBox();
			Tile22 = new System.Windows.Forms.PictureBox();
			Tile23 = new System.Windows.Forms.PictureBox();
			Tile31 = new System.Windows.Forms.PictureBox();
			Tile32 = new System.Windows.Forms.PictureBox();
			Tile33 = new System.Windows.Forms.PictureBox();

			Flag1 = new System.Windows.Forms.PictureBox();
			Flag2 = new System.Windows.Forms.PictureBox();
			
			lblScore1 = new System.Windows.Forms.Label();
			lblScore2 = new System.Windows.Forms.Label();
			lblTie = new System.Windows.Forms.Label();

		}


		// Initialize()
		public void Initialize()
		{
			// Set Pictures
			this.imageBlank			 = Tile11.Image;
			this.imageCircle		 = Tile12.Image;
			this.imageCross			 = Tile13.Image;
			this.imageCircle_Checked = Tile21.Image;
			this.imageCross_Checked	 = Tile22.Image;
			this.imageCursor		 = Tile23.Image;

			// Single player Game : Default
			this.bPlayWithMachine = true;

			// Load Sounds
			sndGameOver	= new CSound(Assembly.GetExecutingAssembly().GetManifestResourceStream("CrissCross.Common.Resource.GameOver.wav"));
			sndNotify	= new CSound(Assembly.GetExecutingAssembly().GetManifestResourceStream("CrissCross.Common.Resource.Notify.wav"));
			sndTie		= new CSound(Assembly.GetExecutingAssembly().GetManifestResourceStream("CrissCross.Common.Resource.Tie.wav"));
		}

		public void ResetGame()
		{
			this.score1 = 0;
			this.score2 = 0;
			this.tie = 0;
			
			// Single player : Out of Machine
			if(this.bPlayWithMachine)
			{
                this.txtScore1 = "Me";
                this.txtScore2 = "Device";
			}
			// Multi Player game : Nick Names of Two Players
			else
			{
				this.txtScore1 = "Me";
				this.txtScore2 = "You";
			}
			this.txtTie = "Tie";

			// Update Game User Interface
			this.UpdateScore();

			// NewGame swaps this, so the first game is led by player 1
			this.leadPlayer = 2;

			this.NewGame();
		}

		// new game
		public void NewGame()
		{
			// Prepare and adjust for the first Move
			this.gameOver = false;
			this.currentPlayerIsLead = true;

			// Swap the lead player from one game to the next
			if(this.leadPlayer == 2)
				this.leadPlayer = 1;
			else
				this.leadPlayer = 2;

			// Clear all squares
			ClearTiles();

			//who plays cross, who plays cirlce
			if(this.leadPlayer == 1)
            {
				Flag1.Show();
				Flag2.Hide();
            }
			else
			{
				Flag2.Show();
				Flag1.Hide();
			}

			// Clear AI
			m_AI.NewGame();

			// Prepare for foe opponent
			SetNextMove();

			// Player at this side will make the first move
			NextMove();

			this.cursorPosition = 0;
		}


		// =============================================================
		// User clicks tile with mouse pointer
		// =============================================================
		// onTileClicked() 
		// leadPlayer plays first - who plays first, and who's leadPlayer is swapped from one game to next!
		// leadPlayer plays X(cross) and  the second player plays CIRCLE-single version. That's default
		public void OnTileClicked(object Tile)
		{
			// If the game is over or it is Machine's Turn then do nothing
			if (gameOver || bMachineMove) 
				return;
			
			// PLEASE NOTE: CLICK-CLICK, DOUBLE CLICK problem has been taken care of BY 'gameOver'
			// PLEASE NOTE: Tile cell has been occupied by another player before the player clicked - no has been taken care of with cursorPosition
			// PLEASE NOTE: Question: Player is machine, and cursorPosition and machine next move conflicts: HANDELED!!!!
			Occupy(Tile);
			
			NextMove();
		}

		public void UpdateScore()
		{
			string text;
			text = this.txtScore1 + ": " + this.score1.ToString();
			lblScore1.Text = text;

			text = this.txtScore2 + ": " + this.score2.ToString();
			lblScore2.Text = text;
			
			text = this.txtTie + ": " + this.tie.ToString();
			lblTie.Text = text;
		}


		// =============================================================
		// User clicks tile with mouse pointer
		// Cursor moves with Keyboard
		// =============================================================
		public void OnKeyDown(object sender, KeyEventArgs e)
		{
			// Keyboard
			if (e.KeyCode == Keys.Up)
			{
				int row = this.cursorPosition - 3;
				// @Circular tile: Top row->Bottom Row
				if(row > 9 || row < 1)
					row = 9;

				for(; row>1; row-=3)
					if(m_AI.IsFree(row))
						break;

				if(row < 1 || row > 9)
				{}
				else
					this.MoveCursor(row);
			}

			if (e.KeyCode == Keys.Down)
			{

				if(this.cursorPosition >= 9)
				{
				}
				else
				{
					int row = this.cursorPosition + 3;					

					for(; row<9; row+=3)
						if(m_AI.IsFree(row))
							break;

					if(row < 1|| row > 9)
					{}
					else
						MoveCursor(row);
				}
			}
			
			if (e.KeyCode == Keys.Left)
			{
				int col = this.cursorPosition - 1;
				// @Circular tile: Left most Col->Right most Col
				if(col > 9 || col < 1)
					col = 9;

				for(; col>1; col--)
					if(m_AI.IsFree(col))
						break;

				if(col < 1 || col > 9)
				{}
				else
					this.MoveCursor(col);
			}

			if (e.KeyCode == Keys.Right)
			{
				if(this.cursorPosition >= 9)
				{
				}
				else
				{
					int col = this.cursorPosition + 1;

					for(; col<9; col++)
						if(m_AI.IsFree(col))
							break;

					if(col < 1|| col > 9)
					{}
					else
						MoveCursor(col);
				}
			}


			// Enter Key
			if(e.KeyCode == Keys.Enter)
				if(this.cursorPosition > 0)
				{
					PictureBox tile;
					tile = this.GetTile(cursorPosition);
					OnTileClicked(tile);
				}

			// Occupy the square with appropriate Number Key!

			if(e.KeyCode == Keys.D1)
				OnTileClicked(this.Tile11);
			
			if(e.KeyCode == Keys.D2)
				OnTileClicked(this.Tile12);
						
			if(e.KeyCode == Keys.D3)
				OnTileClicked(this.Tile13);
						
			if(e.KeyCode == Keys.D4)
				OnTileClicked(this.Tile21);
						
			if(e.KeyCode == Keys.D5)
				OnTileClicked(this.Tile22);

			if(e.KeyCode == Keys.D6)
				OnTileClicked(this.Tile23);

			if(e.KeyCode == Keys.D7)
				OnTileClicked(this.Tile31);
			
			if(e.KeyCode == Keys.D8)
				OnTileClicked(this.Tile32);
						
			if(e.KeyCode == Keys.D9)
				OnTileClicked(this.Tile33);
		}



		// =============================================================
		// Next Move [AI]
		// =============================================================
		// nextmove()
		// Let device make a move
		private void NextMove()
		{
			if(this.bMachineMove)
			{
				int position = m_AI.Move(2);	// For Second player
				this.Occupy(position);	// This will automatically set 'machineMove' as SetNextMove()
			}
		}


		// =============================================================
		// Occupy a square on board
		// =============================================================
		// Occupy(Tile Picturebox) 
		// occupy the square with picturbox
		//Occupy(int position)
		// Occupy a square of the board manually |  *overloaded

		private void Occupy(int nPosition)
		{
			object tile;
			switch (nPosition)
			{
				case 1:
					tile = Tile11;
					break;
				case 2:
					tile = Tile12;
					break;
				case 3:
					tile = Tile13;
					break;
				case 4:
					tile = Tile21;
					break;
				case 5:
					tile = Tile22;
					break;
				case 6:
					tile = Tile23;
					break;
				case 7:
					tile = Tile31;
					break;
				case 8:
					tile = Tile32;
					break;
				case 9:
					tile = Tile33;
					break;
				default:
					return;
			}
			Occupy(tile);
		}
		
		private void Occupy(object Tile)
		{
			if(gameOver)
				return;

			PictureBox PicTile = (PictureBox)Tile;

			// Get position from the picbox control
			int position = GetTilePosition(PicTile);
			// Can occupy?
			if(!m_AI.IsFree(position))
				return;

			if(this.currentPlayerIsLead)
				PicTile.Image = imageCross;
			else
				PicTile.Image = imageCircle;

			// Occupy This Square

			int nPlayer = GetCurrentPlayer();
			m_AI.Occupy(nPlayer, position);

			// Set game state and check ended
			CheckGameState();

			// Game ended? OnGameOver was called inside
			if(gameOver)
				return;
			
			// Next move
			// Notify from Single or Multiplayer
			if(this.bMachineMove)
				sndNotify.Play();
			
			// SetNextMove calls Next Move(AI occupy()...)
			SetNextMove();
			
			MoveCursor(0);
		}


		// Convert the tile control to tile position
		private int GetTilePosition(object tile)
		{
			int position = 0;

			if(tile == Tile11) 
				position = 1;
			else if(tile == Tile12) 
				position = 2;
			else if(tile == Tile13) 
				position = 3;
			else if(tile == Tile21) 
				position = 4;
			else if(tile == Tile22) 
				position = 5;
			else if(tile == Tile23) 
				position = 6;
			else if(tile == Tile31) 
				position = 7;
			else if(tile == Tile32) 
				position = 8;
			else if(tile == Tile33) 
				position = 9;
			return position;
		}

		private int GetCurrentPlayer()
		{
			int player;
			if (this.leadPlayer == 1)
			{
				if (this.currentPlayerIsLead)
					player = 1;
				else
					player = 2;
			}
			else
			{
				if (this.currentPlayerIsLead)
					player = 2;
				else
					player = 1;
			}

			return player;
		}




		// Check Game State
		// Win or tie?
		private void CheckGameState()
		{
			bool matched = false;
			int sequence = 0;

			int[] Sequences = { 123, 456, 789, 147, 258, 369, 159, 357 };

			for(int i=0; i < 8; i++)
			{
				sequence = Sequences[ i ];
				matched = MatchTiles(sequence);
				if(matched)
					break;
			}
			
			if(matched)
			{
				OnGameOver(sequence);
				return;
			}

			if(m_AI.IsTie())
			{
                this.sndTie.Play();
				this.tie++;
				this.UpdateScore();
			}
			else
				currentPlayerIsLead = !currentPlayerIsLead;
		}


		// Next player - single player or  multi-player
		private void SetNextMove()
		{
			if(this.bPlayWithMachine)
			{
				int nLead = GetCurrentPlayer();

				// Its Machine's Turn
				if(nLead == 2)
					this.bMachineMove = true;
				else
					this.bMachineMove = false;
			}
				// Multi-Player game
			else
				this.bMachineMove = false;

		}


		// Show cursor on board
		// Move cursor over the board with keyboard anf mouse
		private void MoveCursor(int position)
		{
			PictureBox tile;

			if(position == 0 && cursorPosition > 0)
			{
				// Reset
				tile = GetTile(cursorPosition);
				if(tile.Image == imageCursor)
					tile.Image = imageBlank;
				cursorPosition = position;
				return;
			}

			// Check validation
			
			// Game over
			if(gameOver)
				return;
			
			// Its Machine's Turn
			if(bMachineMove)
				return;

			// Can Move to here
			if(!m_AI.IsFree(position))
				return;
			
			if(cursorPosition > 0)
			{
				tile = GetTile(cursorPosition);
				tile.Image = imageBlank;
			}
			tile = GetTile(position);
			tile.Image = imageCursor;
			cursorPosition = GetTilePosition(tile);
		}


		// Check if their is a winning sequeces on the board
		private bool MatchTiles(int p)
		{
			bool matched = false;

			switch (p)
			{
				case 123:
					// row 1
					if(Tile11.Image != imageBlank && (Tile11.Image == Tile12.Image && Tile11.Image == Tile13.Image))
						matched = true;
					break;
					// row 2
				case 456:
					if(Tile21.Image != imageBlank && (Tile21.Image == Tile22.Image && Tile21.Image == Tile23.Image))
						matched = true;
					break;
					// row 3
				case 789:
					if(Tile31.Image != imageBlank && (Tile31.Image == Tile32.Image && Tile31.Image == Tile33.Image))
						matched = true;
					break;
					// col 1
				case 147:
					if(Tile11.Image != imageBlank && (Tile11.Image == Tile21.Image && Tile11.Image == Tile31.Image))
						matched = true;
					break;
					// col 2
				case 258:
					if(Tile12.Image != imageBlank && (Tile12.Image == Tile22.Image && Tile12.Image == Tile32.Image))
						matched = true;
					break;
					// col 3
				case 369:
					if(Tile13.Image != imageBlank && (Tile13.Image == Tile23.Image && Tile13.Image == Tile33.Image))
						matched = true;
					break;
					// diagnol 1
				case 159:
					if(Tile11.Image != imageBlank && (Tile11.Image == Tile22.Image && Tile11.Image == Tile33.Image))
						matched = true;
					break;
					// diagnol 2
				case 357:
					if(Tile13.Image != imageBlank && (Tile13.Image == Tile22.Image && Tile13.Image == Tile31.Image))
						matched = true;
					break;
				default:
					matched = false;
					break;
			}
			return matched;
		}


		// When game is over
		private void OnGameOver(int sequence)
		{
			Image image;

			if(this.currentPlayerIsLead)
				image = imageCross_Checked;
			else
				image = imageCircle_Checked;

			switch (sequence)
			{
				case 123:
					// row 1
					Tile11.Image = image;
					Tile12.Image = image;
					Tile13.Image = image;
					break;
					// row 2
				case 456:
					Tile21.Image = image;
					Tile22.Image = image;
					Tile23.Image = image;
					break;
					// row 3
				case 789:
					Tile31.Image = image;
					Tile32.Image = image;
					Tile33.Image = image;
					break;
					// col 1
				case 147:
					Tile11.Image = image;
					Tile21.Image = image;
					Tile31.Image = image;
					break;
					// col 2
				case 258:
					Tile12.Image = image;
					Tile22.Image = image;
					Tile32.Image = image;
					break;
					// col 3
				case 369:
					Tile13.Image = image;
					Tile23.Image = image;
					Tile33.Image = image;
					break;
					// diagnol 1
				case 159:
					Tile11.Image = image;
					Tile22.Image = image;
					Tile33.Image = image;
					break;
					// diagnol 2
				case 357:
					Tile13.Image = image;
					Tile22.Image = image;
					Tile31.Image = image;
					break;
				default:
					return;
			}

			// Play Game Over Sound
			sndGameOver.Play();

			// Mark as Game Over
			gameOver = true;
			
			// Score			
			if(this.currentPlayerIsLead)
			{
				if(this.leadPlayer == 1)
					this.score1++;
				else
					this.score2++;
			}
			else
			{
				if(this.leadPlayer == 1)
					this.score2++;
				else
					this.score1++;
			}

			this.UpdateScore();
		}

		// Get Tiles object at position
		private PictureBox GetTile(int position)
		{
			switch (position)
			{
				case 1:
					return Tile11;
				case 2:
					return Tile12;
				case 3:
					return Tile13;
				case 4:
					return Tile21;
				case 5:
					return Tile22;
				case 6:
					return Tile23;
				case 7:
					return Tile31;
				case 8:
					return Tile32;
				case 9:
					return Tile33;
				default:
					return Tile11;
			}
		}

		// clear all tiles
		private void ClearTiles()
		{
			this.Tile11.Image = imageBlank;
			this.Tile12.Image = imageBlank;
			this.Tile13.Image = imageBlank;
			this.Tile21.Image = imageBlank;
			this.Tile22.Image = imageBlank;
			this.Tile23.Image = imageBlank;
			this.Tile31.Image = imageBlank;
			this.Tile32.Image = imageBlank;
			this.Tile33.Image = imageBlank;
		}


	} //end CGame
} //end namespace
