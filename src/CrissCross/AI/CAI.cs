using System;

namespace AI
{
	/*/////////////////////////////////////////////////////////////////////////////////////////
	// Position:	(i,j)
	//
	//  [0,0][0,1][0,2]
	//
	//  [1,0][1,1][1,2]
	//
	//  [2,0][2,1][2,2]
	//
	//
	// Board Position:
	//
	//  [1][2][3]
	//	
	//  [4][5][6]
	//	
	//  [7][8][9]
	//
	/////////////////////////////////////////////////////////////////////////////////////////*/
	internal class CAI
	{
		private byte [,,] Board;	// 0 - Free, 1/2 - Player, bit [8] - set by player
		private int numMove;		// Move number

		// Constructor
		public CAI()
		{
			Board = new byte[2,3,3];
			Clear();
		}

		// Clear the baord, for a beginning of a new game
		private void Clear()
		{
			for(int i=0; i<2; i++)
				for(int row=0; row<3; row++)
					for(int col=0; col<3; col++)
						Board[i,row,col] = 0;
			
			// Set the first move number
			this.numMove = 0;
		}

		// Calculate row and col index from nPosition
		private bool ResolvePosition(int nPosition, ref int row, ref int col)
		{
			int index;

			// Validate
			if(nPosition < 1 || nPosition > 9)
				return false;

			index = nPosition - 1;
			row = index / 3;
			col = index % 3;
			return true;
		}

		// Clear for a beginning of a new game
		public void NewGame()
		{
			Clear();
		}

		// Occupy this position
		public bool Occupy(int nPlayer, int nPosition)
		{

			int row;
			int col;
			int player;
			int noplayer;
			byte byteIsplayer;

			// Validate the player and position
			if(nPlayer < 1 || nPlayer > 2)
				return false;

			if(nPosition < 1 || nPosition > 9)
				return false;

			row = 0;
			col = 0;

			if(!ResolvePosition(nPosition, ref row, ref col))
				return false;


			// Resolve load and no load player
			if(nPlayer == 1)
			{
				player = 0;
				noplayer = 1;
			}
			else
			{
				player = 1;
				noplayer = 0;
			}
			
			// Set status for this player
			byteIsplayer = (byte) nPlayer;
			byteIsplayer |= 0x80;
			Board[player, row, col] = byteIsplayer;
			Board[noplayer, row, col] = byteIsplayer;
			
			// Increease move number
			numMove++;
			
			return true;
		}


		// Return the position status
		public byte GetPositionStatus(int nPosition, int nPlayer)
		{
			int row = 0;
			int col = 0;
			int player;

			if(nPlayer == 1 || nPlayer == 2)
				player = nPlayer - 1;
			else
				player = 0;

			// Check validation
			if(!ResolvePosition(nPosition, ref row, ref col))
				return 0xff;
			
			return Board[player, row, col];
		}


		// Make a move
		public int Move(int nPlayer)
		{
			int thissquare = 0;
			int noplayer;

			// Check game has not ended 
			if(this.numMove >= 9)
				return 0;

			// Set players
			if(nPlayer == 1)
			{
				noplayer = 2;
			}
			else
			{
				noplayer = 1;
			}

			// Strategies
			// 1. Try to complete a path
			// 2. Block the opponent's path
			// 3. Random move


			// First move: Random
			if(this.numMove == 0)
			{
				thissquare = RandomMove(nPlayer);

				return thissquare;
			}
			
			// Second move: Middle, Random
			if(this.numMove == 1)
			{
				//middle vacant?
				thissquare = 5;
				if( ( GetPositionStatus(thissquare,0) ) == 0 )
					return thissquare;
				else
					return RandomMove(nPlayer);
			}


			//is any row/col/diag empty except one(mine)?-complete path
			thissquare = CompletePath(nPlayer);
			//is any row/col/diag empty except one(his)?-block
			if(thissquare <= 0)
			{
				thissquare=CompletePath(noplayer);
				// Random
				if(thissquare<=0)
					thissquare = RandomMove(nPlayer);
			}

			return thissquare;
		}


		/// <summary>
		/// checks tie
		/// </summary>
		/// <returns>Success</returns>
		public bool IsTie()
		{
			if (this.numMove >= 9) return true;
			return false;
		}

		/// <summary>
		/// checks complete path
		/// </summary>
		/// <returns>Success</returns>
		private int CompletePath(int nPlayer)
		{
			int n = 0;
			int[] Mine = new int[9];
			int nMine;
			int i = 0;
			for (; i < 9; i++)
				Mine[i] = 0;
			
			nMine = 0;
			n = 1;
			for (; n <= 9; n++)
			{
				if (this.IsMine(n, nPlayer))
				{
					Mine[nMine] = n;
					nMine++;
				}
			}

			if (nMine == 0)
				return 0;

			//are dual combinations possible ?

			n = 0;
			i = 0;
			for (; i < nMine && n == 0; i++)
			{
				switch (Mine[ i ])
				{
					case 1: // = 1 1
						if (this.IsMine(2,nPlayer) && this.IsFree(3))
							n=3;
						else if (this.IsMine(3,nPlayer) && this.IsFree(2))
							n=2;
						else if (this.IsMine(5,nPlayer) && this.IsFree(9))
							n=9;
						else if (this.IsMine(9,nPlayer) && this.IsFree(5))
							n=5;
						else if (this.IsMine(4, nPlayer) && this.IsFree(7))
							n = 7;
						else if (this.IsMine(7, nPlayer) && this.IsFree(4))
							n=4;
						break;
					case 2: // = 2 2
						if(this.IsMine(1,nPlayer) && this.IsFree(3))
							n=3;
						else if(this.IsMine(3,nPlayer) && this.IsFree(1))
							n=1;
						else if(this.IsMine(5,nPlayer) && this.IsFree(8))
							n=8;
						else if(this.IsMine(8,nPlayer) && this.IsFree(5))
							n=5;
						break;
					case 3: // = 3 3
						if(this.IsMine(1,nPlayer) && this.IsFree(2))
							n=2;
						else if(this.IsMine(2,nPlayer) && this.IsFree(1))
							n=1;
						else if(this.IsMine(5,nPlayer) && this.IsFree(7))
							n=7;
						else if(this.IsMine(7,nPlayer) && this.IsFree(5))
							n=5;
						else if(this.IsMine(6,nPlayer) && this.IsFree(9))
							n=9;
						else if(this.IsMine(9,nPlayer) && this.IsFree(6))
							n=6;
						break;
					case 4: // = 4 4
						if(this.IsMine(1,nPlayer) && this.IsFree(7))
							n=7;
						else if(this.IsMine(7,nPlayer) && this.IsFree(1))
							n=1;
						else if(this.IsMine(5,nPlayer) && this.IsFree(6))
							n=6;
						else if(this.IsMine(6,nPlayer) && this.IsFree(5))
							n=5;
						break;
					case 5: // = 5 5
						if(this.IsMine(1,nPlayer) && this.IsFree(9))
							n=9;
						else if(this.IsMine(9,nPlayer) && this.IsFree(1))
							n=1;
						else if(this.IsMine(2,nPlayer) && this.IsFree(8))
							n=8;
						else if(this.IsMine(8,nPlayer) && this.IsFree(2))
							n=2;
						else if(this.IsMine(3,nPlayer) && this.IsFree(7))
							n=7;
						else if(this.IsMine(7,nPlayer) && this.IsFree(3))
							n=3;
						else if(this.IsMine(4,nPlayer) && this.IsFree(6))
							n=6;
						else if(this.IsMine(6,nPlayer) && this.IsFree(4))
							n=4;
						break;
					case 6: // = 6 6
						if(this.IsMine(3,nPlayer) && this.IsFree(9))
							n=9;
						else if(this.IsMine(9,nPlayer) && this.IsFree(3))
							n=3;
						else if(this.IsMine(4,nPlayer) && this.IsFree(5))
							n=5;
						else if(this.IsMine(5,nPlayer) && this.IsFree(4))
							n=4;
						break;
					case 7:	 // = 7 7
						if(this.IsMine(1,nPlayer) && this.IsFree(4))
							n=4;
						else if(this.IsMine(4,nPlayer) && this.IsFree(1))
							n=1;
						else if(this.IsMine(3,nPlayer) && this.IsFree(5))
							n=5;
						else if(this.IsMine(5,nPlayer) && this.IsFree(3))
							n=3;
						else if(this.IsMine(9,nPlayer) && this.IsFree(8))
							n=8;
						else if(this.IsMine(8,nPlayer) && this.IsFree(9))
							n=9;
						break;
					case 8: // = 8 8
						if(this.IsMine(7,nPlayer) && this.IsFree(9))
							n=9;
						else if(this.IsMine(9,nPlayer) && this.IsFree(7))
							n=7;
						else if(this.IsMine(2,nPlayer) && this.IsFree(5))
							n=5;
						else if(this.IsMine(5,nPlayer) && this.IsFree(2))
							n=2;
						break;
					case 9: // = 9 9
						if(this.IsMine(1,nPlayer) && this.IsFree(5))
							n=5;
						else if(this.IsMine(5,nPlayer) && this.IsFree(1))
							n=1;
						else if(this.IsMine(3,nPlayer) && this.IsFree(6))
							n=6;
						else if(this.IsMine(6,nPlayer) && this.IsFree(3))
							n=3;
						else if(this.IsMine(7,nPlayer) && this.IsFree(8))
							n=8;
						else if(this.IsMine(8,nPlayer) && this.IsFree(7))
							n=7;
						break;

				}
			}
			return n;
		}

		/// <summary>
		/// Tells if position at square is free
		/// </summary>
		/// <param name="nPosition">square index</param>
		/// <returns>If square is free</returns>
		public bool IsFree(int nPosition)
		{
			byte c;

			c = this.GetPositionStatus(nPosition,0);
			return (c == 0);
		}

		// check whther square i contains info indicated by c
		private bool IsMine(int nPosition, int nPlayer)
		{
			int c;
			c=	this.GetPositionStatus(nPosition,nPlayer);
			return ((c & 0x0F) == nPlayer);
		}

		/// <summary>
		/// Returns the next random 'free' square
		/// </summary>
		/// <returns>Randon square id</returns>
		private int RandomMove(int nPlayer)
		{
			int player = nPlayer - 1;
			int i;
			int j;
			int[] Free = new int[9];
			int nFree;
			int n = 0;
			for (; n < 9; n++)
				Free[n] = 0;
			
			nFree = 0;
			for (i = 0; i < 3; i++) 
			{
				for (j = 0; j < 3; j++) 
				{
					if (Board[player, i,j] == 0)
					{
						Free[nFree] = this.MakePosition(i,j);
						nFree++;
					}
				}
			}

			if (nFree == 0)
				return 0;

			int thissquare = 0;
			n = 0;
			if(nFree > 1) 
			{
				int seed = (int)System.DateTime.Now.Ticks;
				System.Random rnd = new System.Random(seed);
				n = rnd.Next(nFree);
		    }
			thissquare = Free[n];
			return thissquare;
		}

		/// <summary>
		/// generates 1-9 pos if row-col pos, or 0 if invalid
		/// </summary>
		/// <param name="row">row</param>
		/// <param name="col">col</param>
		/// <returns></returns>
		private int MakePosition(int row, int col)
		{
			int n = 0;

			if(row < 0 || row > 2)
				return 0;

			if(col < 0 || col > 2)
				return 0;

			// pos = 3*row+col+1
			n = row*3;
			n += col + 1;
			return n;
		}
	}
}
