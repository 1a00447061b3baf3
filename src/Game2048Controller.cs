/*
 * Runs a timed 2048 round on a square UI grid with pooled tiles. A swipe from Swiper merges equal
 * neighbours, compacts each line toward the swipe direction, waits for the slide animations,
 * refreshes the labels, spawns a tile and checks for the end. Reaching GameTarget wins, and
 * running out of time or moves loses. End passes a reward and a block to the Fungus flowchart and
 * then disables the object; OnEnable restarts the round each time the object is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Fungus;

public class Game2048Controller : MonoBehaviour
{
	public Flowchart GameFlowchart;
	public int GameTarget = 64;
	public RelationLevelController RelationsController;
	public int FieldSize = 4;
	public Swiper swiper;

	/// <summary>
	/// Indexed [x, y], with x going right and y going down from the top-left cell; null marks an
	/// empty cell. Each tile's X and Y must match its cell, and SetTile keeps them in step.
	/// </summary>
	public Game2048Tile[,] GameField;
	public Transform[,] Positions;
	public Text Timer, Score, BestScore;
	public string Win, Lose, Surrendered;

	public RectTransform FieldContainer;
	public Game2048Tile TilePrefab;
	/// <summary>
	/// Holds the inactive tiles; Awake fills it with one tile per cell.
	/// </summary>
	private Queue<Game2048Tile> Pool;
    public float LeftPadding = 180;
	public float TopPadding = 180;
	public float Spacing = 50;
	public float TileSize = 180;

	private bool gameStarted;
	private Player winner = Player.None;
	private SavedInt score;
	private int bestScore;
	private float time;
	private float animationTime = 0.15f;
	/// <summary>
	/// canTurn blocks new swipes while a move resolves. animationsCompleted is shared by every
	/// running slide and merge coroutine: each sets it false every frame and true when it finishes.
	/// </summary>
	private bool canTurn, animationsCompleted;

	private void Awake()
	{
		GameField = new Game2048Tile[FieldSize, FieldSize];
		Pool = new Queue<Game2048Tile> ();
		for (int i = 0; i < FieldSize * FieldSize; i++)
		{
			Game2048Tile tile = Instantiate(TilePrefab, FieldContainer, false);
			BackToPool(tile);
		}

		swiper.OnSwipe += OnSwipe;
	}

	private void FixedUpdate()
	{
		if (gameStarted)
		{
			time -= Time.fixedDeltaTime;
			if (time <= 0)
			{
				time = 0;
				// Time running out ends the round as lost, through the same check as a move.
				StartCoroutine(TestEnd());
			}
		}
	}

	private void OnGUI()
	{
		Timer.text = ((int)(time)) + string.Empty;	
		Score.text = score + string.Empty;	
		BestScore.text = bestScore + string.Empty;
	}

	private void OnEnable()
	{
		StopAllCoroutines ();
		StartCoroutine (Restart());
	}

	private bool HasNum(int num)
	{
		for (int x = 0; x < FieldSize; x++)
		{
			for (int y = 0; y < FieldSize; y++)
			{
				Game2048Tile currentTile = GetTile(x, y);
				if (currentTile != null && currentTile.Num == num)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A move exists if any cell is empty or any tile has an equal orthogonal neighbour; GetTile
	/// returns null off the grid, so edges need no special case.
	/// </summary>
	private bool HasTurns()
	{
		for (int x = 0; x < FieldSize; x++)
		{
			for (int y = 0; y < FieldSize; y++)
			{
				Game2048Tile currentTile = GetTile(x, y);
				Game2048Tile tileRight = GetTile(x + 1, y);
				Game2048Tile tileLeft = GetTile(x - 1, y);
				Game2048Tile tileTop = GetTile(x, y + 1);
				Game2048Tile tileBottom = GetTile(x, y - 1);
				if (currentTile == null || (tileRight != null && tileRight.Num == currentTile.Num
					|| tileLeft != null && tileLeft.Num == currentTile.Num
					|| tileTop != null && tileTop.Num == currentTile.Num
					|| tileBottom != null && tileBottom.Num == currentTile.Num))
					return true;
			}
		}
		return false;
	}

	private void End()
	{
		gameStarted = false;
		canTurn = false;
		if (score.Value > bestScore){
			bestScore = score.Value;
			SavedPrefs.SetInt (GameTarget + "-bestScore", bestScore);
		}
		// Win is the fallback block, with reward 10, when the round ends with no winner.
		string block = Win;
		if (winner == Player.Human)
		{
			// For a win with 40 seconds left, score 30 and relation level 12: (int)(40 * 0.75 +
			// 30) = 60, plus (int)(12 / 1.2) = 10, gives 70.
			GameFlowchart.SetIntegerVariable("gameReward", (int)(time * 0.75f + score.Value) + (int)(RelationsController.RelationLevel / 1.2f));
			block = Win;
		}
		else if (winner == Player.AI)
		{
			// For a loss with score 50 and relation level 12: (int)Mathf.Sqrt(25) = 5, plus
			// (int)(12 / 2) = 6, gives 11.
			GameFlowchart.SetIntegerVariable("gameReward", (int)Mathf.Sqrt(score.Value * 0.5f) + (int)(RelationsController.RelationLevel / 2f));
			block = Lose;
		}
		else
		{
			GameFlowchart.SetIntegerVariable("gameReward", 10);
		}
		GameFlowchart.ExecuteBlock(block);
		Close (true);
	}

	private IEnumerator Restart()
	{
		for (int x = 0; x < FieldSize; x++)
		{
			for (int y = 0; y < FieldSize; y++)
			{
				if (!IsEmpty(x, y))
				{
					Game2048Tile tile = GetTile(x, y);
					BackToPool(tile);
				}
			}
		}		
		// A tile merged away is off the grid until its animation ends, so one left shown by a
		// round that closed mid-merge goes back to the pool here.
		foreach (Game2048Tile tile in FieldContainer.GetComponentsInChildren<Game2048Tile>())
		{
			BackToPool(tile);
		}

		canTurn = false;
		animationsCompleted = false;
		winner = Player.None;
		// The round allows two seconds per target value, so a target of 64 gives 128 seconds.
		time = GameTarget * 2;
		score = new SavedInt(0);
		bestScore = SavedPrefs.GetInt(GameTarget + "-bestScore", 0);
		// The first spawn takes its cell before its first yield, so the second, awaited spawn
		// picks a different cell; input opens only after both have spawned.
		StartCoroutine( SpawnTile());
		yield return StartCoroutine (SpawnTile());
		gameStarted = true;
		canTurn = true;
	}

	public void Close(bool hasWinner)
	{
		if (!hasWinner){
			GameFlowchart.SetIntegerVariable ("gameReward", -5);
			GameFlowchart.ExecuteBlock (Surrendered);
		}
		gameObject.SetActive (false);
	}

	public void OnSwipe(Direction direction)
	{
		if (canTurn && gameStarted)
		{
			StartCoroutine (Swipe (direction));
		}
	}

	private IEnumerator Swipe(Direction direction)
	{
		if (canTurn && gameStarted)
		{
			int xStart = 0, yStart = 0, xDelta = 0, yDelta = 0, xTarget = 0, yTarget = 0;
			canTurn = false;

			bool hasTurn = false;
			// Each axis gets a merge pass and then a compaction pass; Start, Delta and Target make
			// each line be read starting from the side that tiles move toward.
			if (direction == Direction.Left || direction == Direction.Right) {
				if (direction == Direction.Left) {
					xStart = 0;
					yStart = 0;
					xDelta = 1;
					yDelta = 1;
					xTarget = FieldSize;
					yTarget = FieldSize;
				} else if (direction == Direction.Right) {
					xStart = FieldSize - 1;
					yStart = 0;
					xDelta = -1;
					yDelta = 1;
					xTarget = -1;
					yTarget = FieldSize;
				}
                // Merge pass: a tile equal to the last unpaired tile merges into it and leaves the
                // grid, and the merged pair cannot merge again this move. For a row 2,2,4,_ swiped
                // left, the second 2 merges into the first, and the old 4 becomes the new unpaired
                // tile.
                for (int y = yStart; y < yTarget; y += yDelta)
                {
					Game2048Tile lastTile = null;
					for (int x = xStart; x != xTarget; x += xDelta)
                    {
						Game2048Tile tile = GetTile (x, y);
						if (lastTile == null && tile != null)
						{
							lastTile = tile;
						}
						else if (tile != null && tile.Num == lastTile.Num)
						{
							hasTurn = true;
							// The assignment inside the call sets Num to the doubled value at
							// once, so HasNum sees it; the label waits for UpdateNum after the
							// animations.
							SetTileNum(lastTile, lastTile.Num = lastTile.Num + lastTile.Num);
							SetTile(tile.X, tile.Y, null);
							// SetTile with null leaves the merged tile's X and Y alone, so its
							// animation starts from its old cell.
							StartCoroutine (TileToTile (tile, lastTile));
							lastTile = null;
						}
						else if (tile != null)
						{
							lastTile = tile;
						}
					}
				}

				// Compaction pass: target is the next free cell from the leading edge. Continuing
				// the example, the 4 at x 0 stays and the 4 at x 2 slides to x 1, giving 4,4,_,_.
				for (int y = yStart; y < yTarget; y += yDelta)
				{
					int target = xStart;
					for (int x = xStart; x != xTarget; x += xDelta)
					{
						Game2048Tile tile = GetTile (x, y);
						if (tile != null && target == x)
							target += xDelta;
						else if (tile != null)
						{
							hasTurn = true;
							// The slide starts before SetTile, so it reads the tile's old
							// coordinates as its start position before SetTile overwrites them.
							StartCoroutine (MoveTile(tile, target, y));
							SetTile(target, y, tile);
							target += xDelta;
						}
					}
				}
			} else {
				if (direction == Direction.Top) {
					xStart = 0;
					yStart = 0;
					xDelta = 1;
					yDelta = 1;
					xTarget = FieldSize;
					yTarget = FieldSize;
				} else if (direction == Direction.Down) {
					xStart = 0;
					yStart = FieldSize - 1;
					xDelta = 1;
					yDelta = -1;
					xTarget = FieldSize;
					yTarget = -1;
				}
                for (int x = xStart; x < xTarget; x += xDelta)
                {
					Game2048Tile lastTile = null;
					for (int y = yStart; y != yTarget; y += yDelta)
                    {
						Game2048Tile tile = GetTile (x, y);
						if (lastTile == null && tile != null)
						{
							lastTile = tile;
						}
						else if (tile != null && tile.Num == lastTile.Num)
						{
							hasTurn = true;
							SetTileNum(lastTile, lastTile.Num = lastTile.Num + lastTile.Num);
							SetTile(tile.X, tile.Y, null);
							StartCoroutine (TileToTile (tile, lastTile));
							lastTile = null;
						}
						else if (tile != null)
						{
							lastTile = tile;
						}
					}
				}

				for (int x = xStart; x < xTarget; x += xDelta)
				{
					int target = yStart;
					for (int y = yStart; y != yTarget; y += yDelta)
					{
						Game2048Tile tile = GetTile (x, y);
						if (tile != null && target == y)
							target += yDelta;
						else if (tile != null)
						{
							hasTurn = true;
							StartCoroutine (MoveTile(tile, x, target));
							SetTile(x, target, tile);
							target += yDelta;
						}
					}
				}
			}

			// A swipe that neither merges nor moves any tile changes nothing, and it gets no spawn
			// and no end check.
			if (hasTurn)
			{
				animationsCompleted = false;
				// Polls every 0.4 seconds, longer than the 0.15-second animations, until a poll
				// finds the flag true.
				while(!animationsCompleted){
					yield return new WaitForSeconds(0.4f);
				}
				for (int x = 0; x < FieldSize; x++)
				{
					for (int y = 0; y < FieldSize; y++)
					{
						Game2048Tile t = GetTile(x, y);
						if (t != null)
							t.UpdateNum();
					}
				}
				yield return new WaitForSeconds(0.1f);
				yield return StartCoroutine(SpawnTile());
				yield return StartCoroutine(TestEnd());
			}
			canTurn = true;
		}
	}

	private IEnumerator TileToTile(Game2048Tile tile, Game2048Tile toTile)
	{
		float startTime = Time.time;	
		float finishTime = Time.time + animationTime;
		Vector3 startPosition = GetPosition (tile.X, tile.Y);

		while (Time.time <= finishTime)
		{
			float progress = (Time.time - startTime) / (finishTime - startTime);
			tile.RectTransform.anchoredPosition = Vector3.Lerp (startPosition, toTile.RectTransform.anchoredPosition, progress);
			animationsCompleted = false;
			yield return new WaitForEndOfFrame ();
		}

		tile.RectTransform.anchoredPosition = Vector3.Lerp (startPosition, toTile.RectTransform.anchoredPosition, 1);
		BackToPool (tile);
		animationsCompleted = true;
	}

	/// <summary>
	/// Slides linearly from the old cell to the new one; the final assignment puts the tile exactly
	/// on the cell, since the last loop frame may stop short of progress 1.
	/// </summary>
	private IEnumerator MoveTile(Game2048Tile tile, int newX, int newY)
	{
		float startTime = Time.time;	
		float finishTime = Time.time + animationTime;
		Vector3 startPosition = GetPosition (tile.X, tile.Y);
		Vector3 endPosition = GetPosition (newX, newY);

		while (Time.time <= finishTime)
		{
			float progress = (Time.time - startTime) / (finishTime - startTime);
			tile.RectTransform.anchoredPosition = Vector3.Lerp (startPosition, endPosition, progress);
			animationsCompleted = false;
			yield return new WaitForEndOfFrame ();
		}

		tile.RectTransform.anchoredPosition = Vector3.Lerp (startPosition, endPosition, 1);
		tile.X = newX;
		tile.Y = newY;
		animationsCompleted = true;
	}

	private IEnumerator SpawnTile()
	{
		int x = UnityEngine.Random.Range(0, FieldSize);
		int y = UnityEngine.Random.Range(0, FieldSize);
		while (!IsEmpty(x, y))
		{
			x = UnityEngine.Random.Range(0, FieldSize);
			y = UnityEngine.Random.Range(0, FieldSize);
			yield return new WaitForEndOfFrame();
		}

		Game2048Tile tile = SpawnTile(x, y); 
		Color startColor = new Color(0, 0, 0, 0);
		Color tileColor = tile.Image.color;
		tile.Image.color = startColor;

		float startTime = Time.time;	
		float finishTime = Time.time + animationTime / 2;
		while (Time.time <= finishTime)
		{
			float progress = (Time.time - startTime) / (finishTime - startTime);
			tile.Image.color = Color.Lerp(startColor, tileColor, progress);
			yield return new WaitForEndOfFrame();
		}
		tile.Image.color = Color.Lerp(startColor, tileColor, 1);
	}

	private IEnumerator TestEnd()
	{
		// A loss is checked before a win, so a grid with no moves left counts as lost even if it
		// holds the target.
		if (time <= 0 || !HasTurns())
		{
			winner = Player.AI;
			gameStarted = false;
		}
		else if (HasNum(GameTarget))
		{
			winner = Player.Human;
			gameStarted = false;
		}
		if (!gameStarted)
		{
			End();
			yield return new WaitForSeconds(0.1f);
		}
	}

	private Vector3 GetPosition(int x, int y)
	{
		// With the default sizes, cell (1, 1) sits at (180 + 230, -180 - 230) = (410, -410), since
		// y grows downward.
		return new Vector3(LeftPadding + x * (TileSize + Spacing), -TopPadding + -y * (TileSize + Spacing));
	}

	private void PrintField()
	{
		for (int y = 0; y < FieldSize; y++)
		{
			string s = string.Empty;
			for (int x = 0; x < FieldSize; x++)
			{
				s += GetTile(x, y) != null ? " " +  GetTile(x, y).Num : " 0";
			}
		}
	}

	private Game2048Tile SpawnTile(int x, int y)
	{
		Game2048Tile tile = GetFromPool();
		// Random.Range(0, 100) gives 0 to 99, so values 0 to 91 (92 in 100) spawn a 2 and the rest
		// spawn a 4.
		tile.SetNum(UnityEngine.Random.Range(0, 100) <= 91 ? 2 : 4 );
		tile.gameObject.SetActive(true);
		tile.RectTransform.anchoredPosition = GetPosition(x, y);	
		SetTile(x, y, tile);
		return tile;
	}

	private void SetTileNum(Game2048Tile tile, int num)
	{
		// Score grows by the square root of the merged value, so making a 16 adds 4.
		score.Change ((int)Mathf.Sqrt (num));
		tile.NewNum = num;
	}

	private void SetTile(int x, int y, Game2048Tile tile)
	{
		if (tile != null)
		{
			if (GameField[tile.X, tile.Y] == tile)
				GameField[tile.X, tile.Y] = null;
			tile.X = x;
			tile.Y = y;
		}
		GameField[x, y] = tile;
	}

	private Game2048Tile GetTile(int x, int y)
	{
		if (x < 0 || y < 0 || x >= FieldSize || y >= FieldSize)
			return null;
		return GameField[x, y];
	}

	private bool IsEmpty(int x, int y)
	{
		return GameField[x, y] == null;
	}

	private Game2048Tile GetFromPool()
	{
		Game2048Tile tile = Pool.Dequeue();
		tile.gameObject.SetActive(true);
		return tile;
	}

	private void BackToPool(Game2048Tile tile)
	{
		if (GetTile (tile.X, tile.Y) == tile)
			SetTile (tile.X, tile.Y, null);
		tile.gameObject.SetActive(false);
		Pool.Enqueue(tile);
	}
}
