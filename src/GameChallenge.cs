/*
 * Runs a match-three board in a Unity scene. Rows start with a piece near the middle, pairs of
 * pieces are pushed in from the left and right edges onto the active row, and connected groups of
 * three or more equal values are removed. Start sizes the board from the camera view and the
 * relative level, fills the rows and spawns the first pair. Update moves that pair while the
 * Global flags isUpdate and isMakeMove are set, and calls PlayMove once isPumpkinCollide is set.
 * PlayMove places the pair, or clears the row for a bonus, and runs LocalCheck. It then reloads
 * the scene for a level-up, starts the game-over coroutine, or spawns the next pair. Level, score,
 * active row and layout coordinates are shared through the Global singleton.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class GameChallenge : MonoBehaviour {
	
	/// <summary>
	/// One board cell. val indexes the pumpkin prefabs, or the bonus prefabs for a bonus. A null go
	/// marks the cell as empty. side 1 (left) or 2 (right) sets which way neighbours shift when the
	/// cell is deleted.
	/// </summary>
	public struct BoardElem{
		public int val;
		public GameObject go;
		public int side;
		public bool isBonus;
		public bool isToBeDelete;
	}
	
	/// <summary>
	/// Indexed [row, column] and sized in Start from the relative level.
	/// </summary>
	public BoardElem[,] board;
	public GameObject[] pumpkin;
	public GameObject [] bonus;
	
	public GameObject goExplosion;
	/// <summary>
	/// The per-level tables below are indexed by GetRelativeLevel, which runs from 0 to 5. For
	/// example, relative level 3 gives 12 rows by 10 columns at scale 1.1. ProbabilityLevel has
	/// only five entries, so it is read with a modulo.
	/// </summary>
	float[] ScaleLevel = new float[] {0.9f,0.9f,1.1f,1.1f,1.3f,1.5f};
	float[] ProbabilityLevel = new float[] {0.5f,0.55f,0.6f,0.65f,0.7f};
	int[] ROW_NUMBER = new int[] {14,14,14,12,12,10};
	int[] COL_NUMBER = new int[] {12,10,8,10,8,6};
	/// <summary>
	/// Highest piece value, inclusive. Start recomputes it from Level and GameOverAction resets it.
	/// </summary>
	int PUMPKIN_NUMBER = 3;
	/// <summary>
	/// The pending pair moving in from the edges. On bonus turns TempRightElem.go is null.
	/// </summary>
	private BoardElem TempLeftElem;
	private BoardElem TempRightElem;
	const int LEVEL_CFG = 6;
	const int NEXT_LEVEL_REACH = 100;
	private int LastLeftCol,LastRightCol;
	
	/// <summary>
	/// For example, Level 7 maps to table row 1. Start raises Level before any use, so the -1 that
	/// GameOverAction stores becomes 0.
	/// </summary>
	private int GetRelativeLevel(){	return Global.getInstace.Level%LEVEL_CFG; }
	public GameObject cube;
	public Texture exit;
	public TextMesh txtScore;
	Vector3 ObjScale;
	public string stringToEdit = string.Empty;
	bool isAskingForUserName = false;
	public GUIStyle myStyle;
	public GUIStyle textStyle;
	public GUIStyle buttonStyle;
	public GUIStyle exitStyle;
	
	/// <summary>
	/// Row x and column y of a cell. matchGroup.Contains relies on the struct's field-by-field
	/// equality.
	/// </summary>
	public struct DelElem {
		public int x;
		public int y;
	}
	
	/// <summary>
	/// Cells of the group currently being flood-filled. It is cleared after each starting cell.
	/// </summary>
	List<DelElem> matchGroup = new List<DelElem>();
	
	public float Font2ScreenRatio1 = 0.07f;
	public float Font2ScreenRatio2 = 0.15f;
	
	bool isExit = false;
	
	private char FirstLetter;
	Vector3 worldPoint;
	Vector3 worldPoint2;
	/// <summary>
	/// Layout sizes in world units, set once in Start.
	/// </summary>
	float Width, OffsetY, Height, ColStep, RowStep;
	int ActiveRow;
	
	
	public AudioClip acCollision, acDelete, acFail ,acNextLevel,acLaughter;
	public AudioSource auEffect, auBackMusic;
	
	/// <summary>
	/// CalcColCoordinate <- Col
	/// </summary>
	/// <param name="Col"></param>
	/// <returns></returns>
	public float CalcColCoordinate (int Col){
		// Columns are clamped to the board. Col -3 maps to the column 0 position and an index past
		// the end maps to the last column.
		float OffsetX = Global.getInstace.OffsetX;
		float Xmin = Global.getInstace.StartX;
		if (Col >= 0 && Col < COL_NUMBER[GetRelativeLevel()]) return OffsetX+Xmin+Col*ColStep;
		if (Col < 0 ) return OffsetX+Xmin;
		else return OffsetX+Xmin+(COL_NUMBER[GetRelativeLevel()]-1)*ColStep;		
	}
	/// <summary>
	/// CalcRowCoordinate <- Row
	/// </summary>
	/// <param name="Row"></param>
	/// <returns></returns>
	public int CalcRowCoordinate (int Row){
		// Rows run downward from FirstRowY and are clamped like columns. The result is truncated
		// to an int.
		float  Ymax = Global.getInstace.FirstRowY;
		if (Row >= 0 && Row < ROW_NUMBER[GetRelativeLevel()]) return (int)(Ymax-Row*RowStep);
		if (Row < 0) return (int)Ymax;
		else return (int)(Ymax-(ROW_NUMBER[GetRelativeLevel()]-1)*RowStep);		
	}
	
	/// <summary>
	/// Scans leftward from the last column for an occupied cell. It returns -1 once the scan steps
	/// down to column 0.
	/// </summary>
	private int FindLast(int row){
		int result = COL_NUMBER[GetRelativeLevel()]-1;
		while (board[row,result].go == null){
			result--;
			if (result == 0)
				return -1;
		}
		return result;
		
	}
	/// <summary>
	/// Mirror of FindLast. It scans rightward and returns -1 on reaching the last column.
	/// </summary>
	private int FindFirst(int row){
		int result = 0;
		while (board[row,result].go == null){
			result++;
			if (result == COL_NUMBER[GetRelativeLevel()]-1)
				return -1;
		}
		return result;
		
	}		
	/// <summary>
	/// Adds the element on the active row, on the side given by its side field.
	/// </summary>
	/// <param name='el'>
	/// Elem.
	/// </param>
	/// <param name='pos'>
	/// Side. 1 means Left, 2 mean Right
	/// </param>
	public void AddOnRow(BoardElem el, int pos){
		// The left piece goes one column left of the row's first piece, and the right piece one
		// column right of its last. On an empty row the centre columns are used; with 10 columns
		// that is 4 and 5, matching StartFill. The element's object is only moved to its grid
		// position by the next DrawBoard.
		int r = Global.getInstace.ActiveRow;
		int c;
		if (el.side == 1) {
			c = FindFirst(r);
			if (c == -1){
				c = COL_NUMBER[GetRelativeLevel()]/2-1;
			}
			else{
				c --;
			}
			
		}
		else{
			c = FindLast(r);
			if (c == -1){
				c = COL_NUMBER[GetRelativeLevel()]/2;
			}
			else{
				c ++;
			}
			
		}
		board[r,c] = el;
		auEffect.clip = acCollision;
		auEffect.Play();
	}
	
	/// <summary>
	/// A piece in column 0 or in the last column of any row ends the game.
	/// </summary>
	private bool isGameOver() {
		for (int i = 0; i < ROW_NUMBER[GetRelativeLevel()]; i++){
			if (board[i,0].go != null || board[i,COL_NUMBER[GetRelativeLevel()]-1].go != null) return true;
		}
		return false;
	}
	
	// Use this for initialization
	void Start () {
		// Only the first load after a game over shows an interstitial and creates the next one.
		if (Global.getInstace.isAfterGameOver)
		{
			Global.getInstace.isAfterGameOver = false;
			Global.getInstace.ShowInterstital();
			Global.getInstace.CreateInterstitial();
		}
		
		auBackMusic.Play();
		// MoveCnt drives the bonus on every tenth pair, so it restarts with each level.
		Global.getInstace.MoveCnt = 0;
		Global.getInstace.Level ++;
		// Only a level-up loads this scene with a level above 0, so its sound plays here and not on
		// the scene being unloaded.
		if (Global.getInstace.Level > 0) {
			auEffect.clip = acNextLevel;
			auEffect.Play();
		}
		
		int Level = GetRelativeLevel();
		// Piece kinds grow every LEVEL_CFG levels; values run from 0 to PUMPKIN_NUMBER inclusive,
		// so it is capped at the last prefab index.
		PUMPKIN_NUMBER = 3 + Global.getInstace.Level/LEVEL_CFG;
		if (PUMPKIN_NUMBER > pumpkin.Length - 1) 
			PUMPKIN_NUMBER = pumpkin.Length - 1;
		
		txtScore.text = "score: " + Global.getInstace.ChanllengeScore.ToString() +" level: " + Global.getInstace.Level.ToString() + "      best:"+Global.getInstace.getHighChanllengeScore() .ToString() + " by "+ Global.getInstace.getHighChanllengeScoreName().ToString() ;
		ObjScale = new Vector3(ScaleLevel[Level],ScaleLevel[Level],ScaleLevel[Level]);
		
		
		// World positions of the screen's bottom-left and top-right corners at depth 5.
		worldPoint   = Camera.main.ScreenToWorldPoint (new Vector3(0,0,5));
		worldPoint2   = Camera.main.ScreenToWorldPoint (new Vector3(Screen.width,Screen.height,5));
		
		Global.getInstace.StartX = worldPoint.x;
		Global.getInstace.StartY = worldPoint2.y;
		
		Width  = worldPoint2.x-Global.getInstace.StartX; 
		Height = -1.0f*worldPoint.y + Global.getInstace.StartY;
		
		// A tenth of the width is a left margin and a quarter of the height a top margin. For
		// example, width 10 and 12 columns give OffsetX 1 and ColStep 0.75.
		Global.getInstace.OffsetX = Width/10;
		OffsetY = Height/4;
		
		ColStep = (Width - Global.getInstace.OffsetX) / COL_NUMBER[Level]; 
		RowStep = (Height - OffsetY) / ROW_NUMBER[Level];
		Global.getInstace.ColStep = ColStep;
		// The first row sits two thirds of the top margin below the top edge, minus 3 world units.
		Global.getInstace.FirstRowY = Global.getInstace.StartY - OffsetY*2/3-3;
		Global.getInstace.RowStep = RowStep;
		board = new BoardElem[ROW_NUMBER[Level],COL_NUMBER[Level]];
		
		for (int i = 0; i < ROW_NUMBER[Level]; i++){
			for (int j = 0; j < COL_NUMBER[Level]; j++){
				board[i,j].go = null;
				board[i,j].isToBeDelete = false;
			}
		}
		
		// The rows are filled before the first pair spawns. DrawBoard then snaps every piece onto
		// the grid. isUpdate is cleared so Update does not move the pair before any input sets it.
		StartFill(Level);
		AddJob();
		Global.getInstace.isUpdate = false;
		DrawBoard();
	}

	/// <summary>
	/// Walks leftward recursively, giving each new piece the previous value plus one, wrapped to 0
	/// past PUMPKIN_NUMBER. With four or more values, neighbours never match. It stops at the first
	/// failed draw. The Col &gt; 0 test keeps column 0 empty, since isGameOver counts an edge piece
	/// as a loss.
	/// </summary>
	private void AddRandomLeft(int pos, int Row, int Col, int Level){
		// Each further random piece needs a draw above the level probability, so rows are shorter
		// on higher levels; the level wraps around the table.
		if (UnityEngine.Random.Range(0.0f,1.0f) > ProbabilityLevel[Level%ProbabilityLevel.Length])
		{
			if (Col > 0){
				pos ++;
				if (pos > PUMPKIN_NUMBER) pos = 0;
				BoardElem emt = new BoardElem();
				emt.val = pos;
				emt.side = 1;
				emt.go = CreatePrefabAt((int)(Global.getInstace.OffsetX + Global.getInstace.StartX + Col*ColStep),(int)(Global.getInstace.FirstRowY - Row*RowStep), pumpkin[pos], ObjScale);
				board[Row, Col] = emt;
				AddRandomLeft(pos,Row, Col-1,Level);
			}
		}
	}
	private void AddRandomRight(int pos, int Row, int Col, int Level){
		if (UnityEngine.Random.Range(0.0f,1.0f) > ProbabilityLevel[Level%ProbabilityLevel.Length]){
			// Same as AddRandomLeft going rightward. It stops before the last column for the same
			// game-over reason.
			if (Col < COL_NUMBER[GetRelativeLevel()]-1){
				pos ++;
				if (pos > PUMPKIN_NUMBER) pos = 0;
				BoardElem emt = new BoardElem();
				emt.val = pos;
				emt.side = 2;
				emt.go = CreatePrefabAt((int)(Global.getInstace.OffsetX + Global.getInstace.StartX + Col*ColStep),(int)(Global.getInstace.FirstRowY - Row*RowStep), pumpkin[pos], ObjScale);
				board[Row, Col] = emt;
				AddRandomRight(pos,Row, Col+1,Level);
			}
		}
	}
	
	/// <summary>
	/// The value advances once per row. Even rows seed the left centre column on side 1 and odd
	/// rows the right centre column on side 2; with 8 columns these are columns 3 and 4. Random
	/// pieces then extend outward from the seed.
	/// </summary>
	private void StartFill(int Level){
		int pos = 0;
		for (int i = 0; i < ROW_NUMBER[Level]; i++){
			pos ++;
			if (pos > PUMPKIN_NUMBER) pos = 0;
			int Col ;
			if (i % 2 == 0){
				Col = COL_NUMBER[Level]/2-1;
				BoardElem emt = new BoardElem();
				emt.val = pos;
				emt.side = 1;
				emt.go = CreatePrefabAt((int)(Global.getInstace.OffsetX + Global.getInstace.StartX + Col*ColStep),(int)(Global.getInstace.FirstRowY - i*RowStep), pumpkin[pos], ObjScale);
				board[i, Col] = emt;
			} else {
				Col = COL_NUMBER[Level]/2;
				BoardElem emt = new BoardElem();
				emt.val = pos;
				emt.side = 2;
				emt.go = CreatePrefabAt((int)(Global.getInstace.OffsetX + Global.getInstace.StartX + Col*ColStep),(int)(Global.getInstace.FirstRowY - i*RowStep), pumpkin[pos], ObjScale);
				board[i, Col] = emt;
			}	
			AddRandomLeft(pos,i, Col-1,Level);
			AddRandomRight(pos,i, Col+1,Level);
		}
	}
	
	/// <summary>
	/// Moves each occupied cell's object to its grid position, keeping its z. The loop stops one
	/// column short of the last.
	/// </summary>
	private void DrawBoard(){ 
		string str = string.Empty;
	  for (int i = 0; i < ROW_NUMBER[GetRelativeLevel()]; i++){
			for (int j = 0; j < COL_NUMBER[GetRelativeLevel()]-1; j++){
				if (board[i,j].go != null){
					Vector3 pos1 = new Vector3(CalcColCoordinate(j),CalcRowCoordinate(i),board[i,j].go.transform.position.z);
					str += board[i,j].val.ToString(); 
					board[i,j].go.transform.position = pos1;
				}
				else{
					str += "_";
				}
			}
			str+="\n\r";
		}
	}
	
	/// <summary>
	/// Every tenth call spawns a single bonus at the left edge; otherwise it spawns two random
	/// pieces at opposite edges. Both start on row ROW_NUMBER/2-1, for example row 6 with 14 rows.
	/// The float draw is truncated to get a piece value.
	/// </summary>
	private void AddJob(){
		int level = GetRelativeLevel();
		Global.getInstace.MoveCnt++;
		if (Global.getInstace.MoveCnt %10 ==0 ){
			int val = 0;
			int row = ROW_NUMBER[level]/2-1;	
			TempLeftElem = new BoardElem();
			TempLeftElem.go = (CreatePrefabAt((int)(Global.getInstace.OffsetX + Global.getInstace.StartX  + 0*ColStep),
			                                  (int)(Global.getInstace.StartY - row*RowStep-OffsetY*2/3-3), bonus[val],ObjScale));
			TempLeftElem.val = val;
			TempLeftElem.isBonus = true;
			TempLeftElem.side = 1;
			// A null right object marks a bonus turn for Update and PlayMove.
			TempRightElem.go = null;
			Global.getInstace.ActiveRow  = row;
		}
		else{
			int val = (int )UnityEngine.Random.Range(0.0f,PUMPKIN_NUMBER+1.0f);
			int row = ROW_NUMBER[level]/2-1;	
			
			TempLeftElem = new BoardElem();
			TempRightElem = new BoardElem();
			TempLeftElem.go = (CreatePrefabAt((int)(Global.getInstace.OffsetX + Global.getInstace.StartX  + 0*ColStep),
			                                  (int)(Global.getInstace.StartY - row*RowStep-OffsetY*2/3-3), pumpkin[val],ObjScale));
			TempLeftElem.val = val;
			TempLeftElem.isBonus = false;
			TempLeftElem.side = 1;
			
			val = (int )UnityEngine.Random.Range(0.0f,PUMPKIN_NUMBER+1.0f);
			TempRightElem.go = (CreatePrefabAt((int)(Global.getInstace.OffsetX+Global.getInstace.StartX + (COL_NUMBER[level]-1)*ColStep),(int)(Global.getInstace.StartY - row*RowStep-OffsetY*2/3-3), pumpkin[val],ObjScale));
			TempRightElem.val = val;
			TempLeftElem.isBonus = false;
			TempRightElem.side = 2;
			Global.getInstace.ActiveRow = row;
		}
	}
	
	/// <summary>
	/// Scale and kinematic are set on the source prefab before Instantiate, so the clone inherits
	/// them. The coordinates arrive truncated to ints, z is fixed at -2 and the rotation is fixed.
	/// </summary>
	private GameObject CreatePrefabAt(int x, int y, GameObject go, Vector3 scale){
		Vector3 pos1 = new Vector3(x,y,-2);
		go.transform.localScale = scale;
		go.rigidbody.isKinematic = true;
		return (GameObject)Instantiate(go,pos1,Quaternion.Euler(90,180,0));
	}
	
	// Update is called once per frame
	void Update () {
		int row = Global.getInstace.ActiveRow;
		int prevRow = Global.getInstace.PrevActiveRow;
		int Level = GetRelativeLevel();
		// When isUpdate is set and the active row has changed, the pending pair jumps to the new
		// row. This only happens if both the old and new rows are on the board.
		if (Global.getInstace.isUpdate){
			Global.getInstace.isUpdate = false;
			if (row!= prevRow){
				if (row >= 0 && row < ROW_NUMBER[Level] && prevRow >= 0 && prevRow < ROW_NUMBER[Level]){
					Vector3 pos1 = new Vector3(TempLeftElem.go.transform.position.x, CalcRowCoordinate(row), TempLeftElem.go.transform.position.z);
					TempLeftElem.go.transform.position = pos1;
					if (TempRightElem.go != null){
						pos1 = new Vector3(TempRightElem.go.transform.position.x, CalcRowCoordinate(row), TempRightElem.go.transform.position.z);
						TempRightElem.go.transform.position = pos1;
					}
				}
			}
		}
		// While isMakeMove is set, the pair closes in by one world unit per frame, so the speed
		// follows the frame rate.
		if (Global.getInstace.isMakeMove){
			Vector3 pos1 = new Vector3(TempLeftElem.go.transform.position.x + 1.0f, TempLeftElem.go.transform.position.y, TempLeftElem.go.transform.position.z);
			TempLeftElem.go.transform.position = pos1;
			if (TempRightElem.go != null){
				pos1 = new Vector3(TempRightElem.go.transform.position.x - 1.0f, TempRightElem.go.transform.position.y, TempRightElem.go.transform.position.z);
				TempRightElem.go.transform.position = pos1;
			}
			if (TempLeftElem.isBonus && !auEffect.isPlaying) { 
				auEffect.clip = acLaughter;
				auEffect.Play();
			}
		}
		
		if (Global.getInstace.isPumpkinCollide)
			PlayMove ();
	}
	
	/// <summary>
	/// The pair must be on the board before LocalCheck runs. The level-up threshold is
	/// NEXT_LEVEL_REACH*(Level+1); at level 2 the score must exceed 300.
	/// </summary>
	private void PlayMove(){
				if (!TempLeftElem.isBonus){
					AddOnRow(TempLeftElem,1);
					AddOnRow(TempRightElem,2);
				}
				else{
					// A bonus clears the active row and then destroys its own object.
					RemoveRow();
					Destroy(TempLeftElem.go);
				}
				
				// Cleared before anything else so Update does not replay this move on the next
				// frame.
				Global.getInstace.isPumpkinCollide = false;
				LocalCheck();
		
		if (Global.getInstace.ChanllengeScore > NEXT_LEVEL_REACH*(Global.getInstace.Level+1))
		{
			// Loading the same scene again runs Start, which raises the level, plays the level-up
			// sound and resets the board; the score stays in Global.
			Application.LoadLevel("GameChallenge");
		}
		else
		if (isGameOver() ){
			Global.getInstace.isAfterGameOver = true;
			StartCoroutine(GameOverAction());
		} else{
			AddJob();
			DrawBoard();
		}
	}
	
	/// <summary>
	/// Adds 2 points for each column scanned, empty or not. With 10 columns the loop runs 9 times,
	/// giving 18 points.
	/// </summary>
	private void RemoveRow(){
		int r = Global.getInstace.ActiveRow;
		for (int i = 0; i < COL_NUMBER[GetRelativeLevel()]-1; i++)
		{
			Destroy(board[r,i].go);
			board[r,i].go = null;
			Global.getInstace.ChanllengeScore +=2;
		}
	}
	
		
	/// <summary>
	/// Everything before the yield runs at once inside StartCoroutine, so the board is already
	/// shifted when the caller continues. The deleted cell's side neighbours then slide toward it
	/// to close the gap, stopping at the first empty cell. For example, with left-side pieces at
	/// columns 2, 3 and 4, deleting 4 moves 3 to 4 and 2 to 3, and clears column 2.
	/// </summary>
	private IEnumerator DeleteElem(int x, int y){
		if (board[x,y].go != null){
			GameObject go = (GameObject) Instantiate(goExplosion, board[x,y].go.transform.position,Quaternion.identity);
			Destroy(board[x,y].go);
			Destroy(go, 3.0f);
			board[x,y].go = null;
			board[x,y].isToBeDelete = false;
			if (board[x,y].side == 1) {
				for (int i = y-1; i >=0; i--){
					if (board[x,i].go != null){
						board[x,i+1] = board[x,i];
						board[x,i].isToBeDelete = false;
						board[x,i].go = null;
					}
					else{
						board[x,i+1].go = null;
						board[x,i+1].isToBeDelete = false;
						break;
					}
				}
			}else {
				for (int i = y+1; i < COL_NUMBER[GetRelativeLevel()]; i++){
					if (board[x,i].go != null){
						board[x,i-1] = board[x,i];
						board[x,i].isToBeDelete = false;
						board[x,i].go = null;
					}
					else{
						board[x,i-1].isToBeDelete = false;
						board[x,i-1].go = null;
						break;
					}
				}
			}
		}
		
		// This wait delays only the coroutine's end, not the deletion.
		yield return new WaitForSeconds(.5f);
	}
	
	private void DeleteMarkedElement () {
		for (int i = 0; i < ROW_NUMBER[GetRelativeLevel()]; i++){
			for (int j = 0; j < COL_NUMBER[GetRelativeLevel()]-1; j++){
				if (board[i,j].go != null && board[i,j].isToBeDelete){
					StartCoroutine(DeleteElem(i,j));
					// The shift has just filled this column, so the same index is checked again.
					j--;
				}
			}
		}
	}
	
	/// <summary>
	/// Flood-fills from each occupied cell over equal values. A group of three or more scores its
	/// size squared (four cells give 16), is marked and deleted. Setting i to -1 and breaking
	/// restarts the scan from row 0, because the shifts changed the board. The loop ends after a
	/// full pass finds no group.
	/// </summary>
	private void LocalCheck(){
		for (int i = 0; i < ROW_NUMBER[GetRelativeLevel()]; i++){
			for (int j = 0; j < COL_NUMBER[GetRelativeLevel()]-1; j++){
				if (board[i,j].go != null){
					int val = board[i,j].val;
					DelElem de = new DelElem();
					de.x = i;
					de.y = j;
					matchGroup.Add(de);				
					// Each check skips the direction it came from and any cell already in matchGroup, so
					// the flood fill ends.
					LeftCheck(i,j-1,val);
					TopCheck(i-1,j,val);
					RightCheck(i,j+1,val);
					DownCheck(i+1,j,val);
					if (matchGroup.Count>= 3){
						Global.getInstace.ChanllengeScore +=matchGroup.Count*matchGroup.Count;
						foreach (DelElem de1 in matchGroup){
							board[de1.x,de1.y].isToBeDelete = true;
						}
						matchGroup.Clear();
						DeleteMarkedElement();
						
						auEffect.clip = acDelete;
						auEffect.Play();

						i = -1;
						break;					
					}
					else{
						matchGroup.Clear();
					}
				}
			}
		}
		txtScore.text = "score: " + Global.getInstace.ChanllengeScore.ToString() +" level: " + Global.getInstace.Level.ToString() + "      best:"+Global.getInstace.getHighChanllengeScore() .ToString() + " by "+ Global.getInstace.getHighChanllengeScoreName().ToString() ;
	}
	
	/// <summary>
	/// x is a row and y is a column.
	/// </summary>
	private bool isInBounds (int x, int y){
		if (x < 0) return false;
		if (y < 0) return false;
		if (y >=COL_NUMBER[GetRelativeLevel()]) return false;
		if (x >= ROW_NUMBER[GetRelativeLevel()]) return false;
		return true;
	}
	
	/// <summary>
	/// Each directional check recurses in three directions, leaving out the one that leads back.
	/// matchGroup.Contains, a linear search, stops revisits.
	/// </summary>
	private void LeftCheck(int x,int y, int val){
		DelElem de1 = new DelElem();
		de1.x = x; 
		de1.y = y;
			
		if (!isInBounds(x,y)) return;
		if (board[x,y].go == null || matchGroup.Contains(de1)) return;
		if (board[x,y].val == val){
			matchGroup.Add(de1);				
			LeftCheck(x,y-1,val);
			TopCheck(x-1,y,val);
			DownCheck(x+1,y,val);
		}
	}
	private void TopCheck(int x,int y, int val){		
		DelElem de1 = new DelElem();
		de1.x = x; 
		de1.y = y;
		
		if (!isInBounds(x,y)) return;
		if (board[x,y].go == null || matchGroup.Contains(de1)) return;
		if (board[x,y].val == val){
			matchGroup.Add(de1);				
			LeftCheck(x,y-1,val);
			TopCheck(x-1,y,val);
			RightCheck(x,y+1,val);
		}
	}
	private void RightCheck(int x,int y, int val){		
		DelElem de1 = new DelElem();
		de1.x = x; 
		de1.y = y;
		
		if (!isInBounds(x,y)) return;
		if (board[x,y].go == null || matchGroup.Contains(de1)) return;
		if (board[x,y].val == val){
			matchGroup.Add(de1);				
			TopCheck(x-1,y,val);
			RightCheck(x,y+1,val);
			DownCheck(x+1,y,val);
		}
	}
	private void DownCheck (int x,int y, int val){		
		DelElem de1 = new DelElem();
		de1.x = x; 
		de1.y = y;
		
		if (!isInBounds(x,y)) return;
		if (board[x,y].go == null || matchGroup.Contains(de1)) return;
		if (board[x,y].val == val){
			matchGroup.Add(de1);				
			LeftCheck(x,y-1,val);
			RightCheck(x,y+1,val);
			DownCheck(x+1,y,val);
		}
	}
	
	/// <summary>
	/// An escape exit (isExit) skips the fail sound and the five-second wait. Level -1 becomes 0
	/// when Start runs again.
	/// </summary>
	private IEnumerator GameOverAction(){
		auBackMusic.Stop();
		if (!isExit)
		{
			auEffect.clip = acFail;
			auEffect.Play();
			yield return new WaitForSeconds(5.0f);
		}
		
		isAskingForUserName = false;
		
		Global.getInstace.player_name = String.Empty;
		Global.getInstace.Level = -1;
		PUMPKIN_NUMBER = 3;
		// A record score opens the name prompt in OnGUI, which then leaves or restarts; otherwise
		// the score is cleared and this leaves or restarts right away.
		if (Global.getInstace.ChanllengeScore > Global.getInstace.getHighChanllengeScore()) {
			isAskingForUserName = true;
		} 
		else {
			Global.getInstace.ChanllengeScore = 0;
			if (isExit) ExitAction();
			else Application.LoadLevel("GameChallenge");
		}
	}
	
	/// <summary>
	/// Loads the title scene, then shows an interstitial.
	/// </summary>
	private void ExitAction() {
		Application.LoadLevel("title");
		Global.getInstace.ShowInterstital();
	}
	
	/// <summary>
	/// For example, an 800-pixel width gives 56, or 120 on devices with an accelerometer. The size
	/// never drops below 5.
	/// </summary>
	public int GetSizeFromResolution()
	{
		int FontSize = (int) (Screen.width*Font2ScreenRatio1);
		if (SystemInfo.supportsAccelerometer) FontSize = (int) (Screen.width*Font2ScreenRatio2);
		if (FontSize < 5) FontSize = 5;
		return FontSize;
	}
	
	void OnGUI(){
		
		// OnGUI runs several times in a frame, so the key starts the exit once.
		if (Input.GetKeyUp("escape") && !isExit){
			isExit = true;
			StartCoroutine(GameOverAction());
		}
		if (isAskingForUserName){
			// The dialog is centred: a quarter of the screen in from the left and top, half the
			// width wide and a third of the height tall.
			Rect rct = new Rect(Screen.width/4,Screen.height/4,Screen.width/2,Screen.height/3);
			textStyle.fontSize = buttonStyle.fontSize = GetSizeFromResolution();
			GUI.Box(rct, string.Empty,myStyle);
			// Input is limited to 25 characters here and cut to 8 when saved.
			stringToEdit = GUI.TextField(new Rect(rct.x+20,rct.y+30,rct.width-40,textStyle.fontSize), stringToEdit, 25,textStyle);
				if (GUI.Button(new Rect (rct.x + rct.width/2 - textStyle.fontSize*2,rct.y+rct.height/2 - textStyle.fontSize*2, textStyle.fontSize*4, textStyle.fontSize*4), string.Empty, buttonStyle)){
					// A name equal to player_name, which GameOverAction clears, is saved as
					// "Noname". The score is reset only after it is stored.
					if (stringToEdit == Global.getInstace.player_name) stringToEdit = "Noname";
					if (stringToEdit.Length >8 ) stringToEdit = stringToEdit.Substring(0,8);
					Global.getInstace.setHighChanllengeScore(Global.getInstace.ChanllengeScore, stringToEdit);
					Global.getInstace.ChanllengeScore = 0;
					
					if (isExit) ExitAction();
					else Application.LoadLevel("GameChallenge");
				}
		}
		if (Time.frameCount % 30 == 0) System.GC.Collect();
	}
}
