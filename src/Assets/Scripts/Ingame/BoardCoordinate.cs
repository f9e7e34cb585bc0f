/*
 * Converts between backgammon point numbers and places on a board drawn from a pixel layout.
 * Points 1–24 are the triangles, 0 is a side's goal and 25 its bar, and most methods mirror
 * black's numbers as 25 − point onto one layout. Region rectangles are kept in pixels with y
 * growing downward; loadScripts fills them from JSON. They are turned into world offsets from the
 * board's center, scaled by boardGameObject's lossyScale. NearestDropPoint and NearestValidPoint
 * build on the point, column and row mappings to pick where a dragged piece lands.
 */
using UnityEngine;
using System;

public class BoardCoordinate : MonoBehaviour {

	public MonoBehaviour boardGameObject;

	private float Width { get { return BoardSize.x; } }
	private float Height { get { return BoardSize.y; } }

	/// <summary>
	/// Total layout size in pixels and the divisor of every pixel-to-world conversion. It stays
	/// zero until loadScripts reads the Board entry.
	/// </summary>
	private Vector2 BoardSize = new Vector2(0,0);

	/// <summary>
	/// Default pixel rectangles, each a top-left origin plus a size; loadScripts overwrites the
	/// ones named in the JSON. Bar is the whole middle strip used for hit tests, while WhiteBar and
	/// BlackBar hold each side's stack.
	/// </summary>
	private Vector2 OuterBoardOrigin = new Vector2(90, 12);
	private Vector2 OuterBoardSize = new Vector2(360, 744);
	private Vector2 WhiteGoalOrigin = new Vector2(872, 512);
	private Vector2 WhiteGoalSize = new Vector2(60, 240);
	private Vector2 BlackGoalOrigin = new Vector2(872, 12);
	private Vector2 BlackGoalSize = new Vector2(60, 245);
	private Vector2 InnerBoardOrigin = new Vector2(500, 12);
	private Vector2 InnerBoardSize = new Vector2(360, 744);
	private Vector2 BarOrigin = new Vector2(450, 12);
	private Vector2 BarSize = new Vector2(50, 744);
	private Vector2 WhiteBarOrigin = new Vector2(432, 12);
	private Vector2 WhiteBarSize = new Vector2(69, 300);
	private Vector2 BlackBarOrigin = new Vector2(432, 455);
	private Vector2 BlackBarSize = new Vector2(69, 302);

	private Vector2 mPieceSize = new Vector2(60, 60);
	private Vector2 mGoalPieceSize = new Vector2(60, 60);
	private Vector2 mDiceSize = new Vector2(200, 200);

	/// <summary>
	/// Picks which of toPoints a piece dragged from fromPoint drops on, or returns -1. A drag under
	/// 0.2 world units that is still over fromPoint returns fromPoint. Otherwise it compares
	/// columns: a finger right of fromCol searches rightward for the first target column at or past
	/// the finger, and a finger to the left searches leftward. Example: fromCol 3 with targets in
	/// columns 5 and 9 and the finger in column 7 gives the column-9 target.
	/// </summary>
	public int NearestDropPoint(int fromPoint, Vector2 startPosition, Vector2 currentPosition, int [] toPoints, bool black){
		
		if(toPoints.Length == 0)
			return -1;

		int currentPoint = Point (currentPosition, black);
		if (Vector2.Distance (startPosition, currentPosition) < 0.2f) {
			if (currentPoint == fromPoint)
				return fromPoint;
		}

		int currentCol = Col (currentPoint, black);
		int currentRow = Row (currentPoint, black);

		int fromCol = Col (fromPoint, black);
		
		// Counts targets per row and column; 15 columns cover the indices 0–13 that Col returns.
		int [] cols = new int [toPoints.Length];
		int [,] rowcols = new int[2,15];
		for (int i = 0; i < toPoints.Length; i++) {
			int col = Col (toPoints [i], black);
			int row = Row (toPoints [i], black);
			cols [i] = col;
			if(col != -1 && row != -1) rowcols[ row, col]++;
		}
		
		// Turns a sorted column slot into a target point. If both rows of that column hold a
		// target, the finger's row decides; otherwise the row that has one is used.
		Func<int, int> PointFromRowCol = (int i) => {
			if(rowcols[0,cols[i]] > 0 && rowcols[1,cols[i]] > 0) return Point(currentRow, cols[i], black);
			if(rowcols[0,cols[i]] > 0) return Point(0, cols[i], black);
			if(rowcols[1,cols[i]] > 0) return Point(1, cols[i], black);
			return -1;
		};
		
		//움직여 좁아질 때
		float edge = 0.5f;
		Func<int> isNarrow = () => {
			
			Array.Sort (cols);
			
			//가까운 박스 찾기
			for(int i=0; i<cols.Length; i++) {
				if(cols[i] >= currentCol) {
					return PointFromRowCol(i);
				}
			}
			
			//손가락이 오른쪽 끝에 있는 경우 맨 끝 박스
			int lastPoint = Point(0, cols[cols.Length-1], black);
			// Past the rightmost target column, the drop is still accepted if the finger is within
			// edge (0.5 world units) horizontally of that column's top-row center.
			if(Math.Abs(WorldPositionOfAreaCenter(lastPoint, black).x - currentPosition.x) <= edge) {
				return PointFromRowCol(cols.Length-1);
			}
			
			return -1;
			
		};
		
		//움직여 넓어질 때
		Func<int> isWide = () => {
			
			// Mirror of isNarrow: takes the rightmost target column at or left of the finger, or
			// the leftmost column when the finger is within edge of it.
			Array.Sort (cols);
			
			for(int i=cols.Length-1; i>=0; i--) {
				if(cols[i] <= currentCol) {
					return PointFromRowCol(i);
				}
			}
			
			//손가락이 왼쪽 끝 있는 경우 맨 끝 박스
			int firstPoint = Point(0, cols[0], black);
			if(Math.Abs(WorldPositionOfAreaCenter(firstPoint, black).x - currentPosition.x) <= edge) {
				return PointFromRowCol(0);
			}
			
			return -1;
			
		};
		
		//culCol < fromCol narrow , culCol > fromCol Wide,  culCol == fromCol currentPoint
		if(currentCol > fromCol) {
			return isNarrow();
		}
		if(currentCol < fromCol) {
			return isWide();
		}

		if (Array.IndexOf (toPoints, currentPoint) != -1) {
			return currentPoint;
		}
		
		//culCol == fromCol and currentPoint is Invalid Point
		if(WorldPositionOfAreaCenter(fromPoint, black).x < (currentPosition.x)) {
			// Same column but not on a target: a finger right of fromPoint's center searches
			// rightward, otherwise leftward.
			return isNarrow ();
		}

		return isWide ();
	}

	/// <summary>
	/// Inverse of Col and Row: turns a layout column (0–13) and row (0 top, 1 bottom) into a point,
	/// and any other row gives -1. Columns 6 and 13 hold points 25 and 0 in white numbering, so for
	/// black they swap. Example: row 0, column 8 gives 8 + 13 − 1 = 20 for white and 5 for black.
	/// </summary>
	static private int Point(int row, int col, bool black) {

		int result = 0;

		if (col == 13) {
			return black ? 25: 0;
		}

		if (col == 6) {
			return black ? 0 : 25;
		}

		if (row == 0) {
			result = col + 13;
			if (7 <= col && col <= 12)
				result -= 1;
		} else if (row == 1) {
			result = 12 - col;
			if (7 <= col && col <= 12)
				result += 1;
		} else {
			return -1;
		}

		return black ? 25 - result : result; 
	}
	
	/// <summary>
	/// Columns run left to right: 0–5 for the outer half, 7–12 for the inner half. Top points 13–18
	/// map to 0–5 and 19–24 to 7–12; bottom points 12–7 map to 0–5 and 6–1 to 7–12. Out-of-range
	/// points give -1.
	/// </summary>
	static private int Col(int point, bool black) {

		if(black) {
			point = 25 - point;
		}
		
		if(13 <= point && point <= 18) {
			return point - 13;
		}
		
		if(19 <= point && point <= 24) {
			return point - 13 + 1;
		}
		
		if(1 <= point && point <= 6) {
			return 12 - point + 1;
		}
		
		if(7 <= point && point <= 12) {
			return 12 - point;
		}
		
		if(point == 25) {
			return 6;
		}
		
		if(point == 0) {
			return 13;
		}

		return -1;
	}

	/// <summary>
	/// After mirroring for black, row 0 holds points 13–24 and row 1 holds 1–12. Bar and goal count
	/// as row 0, and anything else gives -1.
	/// </summary>
	static private int Row(int point, bool black) {

		if(black) {
			point = 25 - point;
		}

		if(13 <= point && point <= 24) {
			return 0;
		}

		if(1 <= point && point <= 12) {
			return 1;
		}

		if(point == 25) {	//bar위치 y=0
			return 0;
		}
		
		if(point == 0) {
			return 0;
		}

		return -1;
	}
	
	public float ExpandColliderRate() {
		return 1.2f;
	}
	
	public float UnexpandColliderRate() {
		return 0.8f;
	}

	//Dice

	public Vector2 WorldPositionOfDiceOpposite(bool isBlack)
	{
		return WorldPositionOfDiceCenter(!isBlack);
	}

	/// <summary>
	/// Black's dice sit at the center of the outer board, white's at the center of the inner board.
	/// </summary>
	public Vector2 WorldPositionOfDiceCenter(bool black) {

		Vector2 origin, size;
		
		if(black) {
			origin = OuterBoardOrigin;
			size = OuterBoardSize;
		} else {
			origin = InnerBoardOrigin;
			size = InnerBoardSize;
		}
		
		Vector3 position = new Vector3(origin.x + size.x/2, origin.y + size.y/2, 0);

		return pixelPositionToWorldPosition(position);
	}

	// 주사위가 멀리 날아간 위치
	public Vector2 WorldPositionOfThrow(bool isBlack)
	{
		// Off-board spots: black uses 200 pixels above the layout's top-left, white 200 pixels
		// below its bottom-right.
		if (isBlack) {
			Vector3 pixelPosition = new Vector3(0, -200, 0);
			return pixelPositionToWorldPosition(pixelPosition);
		} else {
			Vector3 pixelPosition = new Vector3(BoardSize.x, BoardSize.y+200, 0);
			return pixelPositionToWorldPosition(pixelPosition);
		}
	}

	public Vector3 WorldPositionOfDice(bool left, bool black) {
		Vector2 origin, size;
		
		if(black) {
			origin = OuterBoardOrigin;
			size = OuterBoardSize;
		} else {
			origin = InnerBoardOrigin;
			size = InnerBoardSize;
		}
		
		Vector3 position;
		// The pair sits at 2/5 and 3/5 across the half, vertically centered. With the default
		// outer board the left die's pixel x is 90 + 360·2/5 = 234.
		if(left) {
			position = new Vector3(origin.x + size.x * 2/5, origin.y + size.y/2, 0);
		} else {
			position = new Vector3(origin.x + size.x * 3/5, origin.y + size.y/2, 0);
		}

		Vector3 result = pixelPositionToWorldPosition(position);
		result.z = -0.2f;
		return result;

	}

	public Vector2 WorldPositionOfDoublingCenter() {
		Vector3 position = new Vector3(BarOrigin.x + BarSize.x / 2, BarOrigin.y + BarSize.y / 2, 0);
		return pixelPositionToWorldPosition(position);
	}

	/// <summary>
	/// Pixel y = BarOrigin.y becomes the bar's upper edge in world space, because
	/// pixelPositionToWorldPosition flips y.
	/// </summary>
	public Vector2 WorldPositionOfDoublingTopEdge() {
		Vector3 position = new Vector3(BarOrigin.x + BarSize.x / 2, BarOrigin.y, 0);
		return pixelPositionToWorldPosition(position);
	}

	public Vector2 WorldPositionOfDoublingBottomEdge() {
		Vector3 position = new Vector3(BarOrigin.x + BarSize.x / 2, BarOrigin.y + BarSize.y, 0);
		return pixelPositionToWorldPosition(position);
	}

	public Vector3 WorldDiceSize() {
		Vector3 size = mDiceSize;
		size.z = 1;
		return pixelSizeToWorldScale(size);
	}

	//Piece // 말을 놓기 위한 말판 설정// pixel
	public Vector3 LocalPieceSize() {
		Vector3 size = mPieceSize;
		size.z = 1;
		return size;
	}
	
	//Goal //퇴장 공간에 놓을 말 설정 //pixel 
	public Vector3 LocalGoalPieceSize() {
		Vector3 size = mGoalPieceSize;
		size.z = 1;
		return size;
	}

	// pixel, loadScripts -> LoadJsonObject
	void LoadJsonObject(JSONObject json) {

		// Each entry is read as an origin object and a size object, each with x and y numbers in
		// pixels. Board, Piece and GoalPiece carry only a size.
		LoadJsonObject (json ["OuterBoard"], ref OuterBoardOrigin, ref OuterBoardSize);
		LoadJsonObject (json ["InnerBoard"], ref InnerBoardOrigin, ref InnerBoardSize);
		LoadJsonObject (json ["WhiteGoal"], ref WhiteGoalOrigin, ref WhiteGoalSize);
		LoadJsonObject (json ["BlackGoal"], ref BlackGoalOrigin, ref BlackGoalSize);
		LoadJsonObject (json ["Bar"], ref BarOrigin, ref BarSize);
		LoadJsonObject (json ["Board"], ref BoardSize);
		LoadJsonObject (json ["Piece"], ref mPieceSize);
		LoadJsonObject (json ["GoalPiece"], ref mGoalPieceSize);
		LoadJsonObject (json ["WhiteBar"], ref WhiteBarOrigin, ref WhiteBarSize); 
		LoadJsonObject (json ["BlackBar"], ref BlackBarOrigin, ref BlackBarSize); 
	}
	
	//pixel
	void LoadJsonObject(JSONObject json, ref Vector2 size) {
		size.x = (float)json ["size"] ["x"].n;
		size.y = (float)json ["size"] ["y"].n;
	}
	
	//pixel
	void LoadJsonObject(JSONObject json, ref Vector2 origin, ref Vector2 size) {
		origin.x = (float)json ["origin"] ["x"].n;
		origin.y = (float)json ["origin"] ["y"].n;
		size.x = (float)json ["size"] ["x"].n;
		size.y = (float)json ["size"] ["y"].n;
	}

	public void loadScripts(string path) {

		// The Resources asset at path is cast to TextAsset and copied with Instantiate, and its
		// text is parsed as the layout JSON.
		TextAsset textAsset = (TextAsset)Instantiate (Resources.Load ( path));
		JSONObject json = new JSONObject (textAsset.text);
		
		LoadJsonObject (json);
	}

	// 인자 pos의 위치가 타겟의 pixel 위치, 사이즈로 구획된 영역안에 있으면 true
	bool IsIn(Vector3 pos, Vector2 targetPixelOrigin, Vector2 targetPixelSize) {
		
		Vector3 worldTargetOrigin = pixelPositionToWorldPosition(targetPixelOrigin);
		Vector3 worldTargetSize = pixelSizeToWorldScale(targetPixelSize);

		// World y grows upward, so the rectangle runs from its converted top-left down by its
		// height. The bounds are strict, so a position exactly on an edge counts as outside.
		return ( ( worldTargetOrigin.x < pos.x) && (pos.x < (worldTargetOrigin.x + worldTargetSize.x))
			&& ( worldTargetOrigin.y - worldTargetSize.y < pos.y) && (pos.y < worldTargetOrigin.y ));

	}


	//Unity pixel좌표계를 world좌표계로 변경
	public Vector3[] pixelToWorld(Vector3[] p) {
		
		// Takes a pixel frame as [top-left origin, size] and returns a new world frame as [center,
		// size], keeping the origin's z.
		Vector3[] result = new Vector3 [2];
		Vector3 origin = new Vector3 (p [0].x + p [1].x / 2, p [0].y + p [1].y / 2, p[0].z);
		result [0] = pixelPositionToWorldPosition (origin);
		result [1] = pixelSizeToWorldScale (p [1]);
		return result;
	}

	public Vector3[] WorldFrameOfPieceOnGoal(int index, bool isBlack) {
	
		Vector2 goalOrigin = isBlack ? BlackGoalOrigin : WhiteGoalOrigin;
		Vector2 goalSize = isBlack ? BlackGoalSize : WhiteGoalSize;
		bool up = isBlack;

		
		// The goal column is split into 15 equal slots; black fills from the top of its goal,
		// white from the bottom. Example with the default white goal (y 512, height 240): each
		// slot is 16 high, and index 0 starts at 512 + 240 − 16 = 736.
		Vector3 wSize = new Vector3(goalSize.x, goalSize.y / 15);
		
		Vector3 [] result = new Vector3[2];
		result [1] = wSize;

		Vector3 wOrigin;
		if (up) {
			wOrigin = new Vector3 (goalOrigin.x, goalOrigin.y + wSize.y * index);
		} else { 
			wOrigin = new Vector3(goalOrigin.x, goalOrigin.y + goalSize.y - wSize.y * (index + 1));
		}

		wOrigin.z = -0.005f;
		result [0] = wOrigin;
		result = pixelToWorld(result);
		return result;
	}

	/*
		pixel좌표계에서 point영역 위치 구하기
		point -> col, row
		point, up방향 <-> point, 아래방향
		col의 3번째까지는 origin은 board origin,  col의 3번째 ~ 6번째 까지는 origin = innerboard origin
	 */
	Vector3[] PixelFrameOfPoint(int point) {
		
		// This helper numbers differently from Row and Col. Points 1–12 form pixel row 0, with
		// point 1 at the far right (col 11); points 13–24 form row 1, left to right. Columns 0–5
		// use the outer origin and 6–11 the inner one. With the defaults, point 1 starts at pixel
		// (800, 12) and is 60 by 372.
		int row = (point - 1) / 12;
		int col = (row == 0 ? 11 - (point - 1) % 12 : (point - 1) % 12);
		
		//한칸의 크기
		float length = OuterBoardSize.x / 6;
		float width = OuterBoardSize.y / 2;
		
		//outerBoard
		float x = col < 6 ? OuterBoardOrigin.x : InnerBoardOrigin.x;
		float y = col < 6 ? OuterBoardOrigin.y : InnerBoardOrigin.y;
		
		col %= 6;
		Vector3 pOrigin = new Vector3 (x + col * length, y + row * width);
		Vector3 pSize = new Vector3 ( length, width);
		
		return new Vector3[] { pOrigin, pSize };
	}
	
	public Vector3[] WorldFrameOfPieceOnBoard(int point, int index, int numberOfPiece, bool isBlack) {
		if (!isBlack) {
			// Mirroring white lines PixelFrameOfPoint's numbering up with
			// WorldPositionOfAreaCenter, where white point 1 is the bottom-right area.
			point = (25 - point); //isBlack이 아니라면 24부터 계산된다.
		}
		
		return pixelToWorld(PixelFrameOfPieceOnBoard(point, index, numberOfPiece));
	}
	
	public Vector3 WorldPositionOfAreaOnBoard(int point, bool isBlack) {
		if (!isBlack) {
			point = (25 - point); //isBlack이 아니라면 24부터 계산된다.
		}
		return pixelToWorld(PixelFrameOfPoint(point))[0];
	}
	
	Vector3[] PixelFrameOfPieceOnBoard(int point, int index, int numberOfpiece) { //point, index는 0 부터
		
		Vector3 [] frame = PixelFrameOfPoint(point); // point 영역을 잡는다.
		float length = (OuterBoardSize.x / 6); //한칸 넓이
		float height = length;	//조각의 크기 피스 1개 크기 고정
		float hOfPoint =frame[1].y / numberOfpiece;	//처음 말을 놓을 경우 크기
		
		float changedPosition = 0;
		// When numberOfpiece full-height slots don't fit the area, the step shrinks to leave 20
		// pixels spare, and changedPosition re-centers each piece in its smaller step. Example
		// with a 372-pixel area and 7 pieces: 372/7 ≈ 53 < 60, so the step is (372 − 60 − 20)/6 ≈
		// 48.7 and the shift is ≈ 5.7.
		if(hOfPoint < height)
		{
			height = (frame [1].y - LocalPieceSize ().y - 20) / (numberOfpiece - 1);
			changedPosition = (LocalPieceSize().y - height)/2;
		}
		
		Vector3 wSize = new Vector3 (length, height);
		
		Vector3 [] result = new Vector3 [2];
		
		Vector3 wOrigin;
		wOrigin = new Vector3 (frame [0].x, frame [0].y + height * index + changedPosition);
		// Points above 12 are the bottom row here, so the origin is reflected about the area's
		// middle and the stack grows upward from the bottom edge: y' = 2·mid − y − height.
		if (point > 12) {
			
			float movingDistance = ((frame [0].y + frame [1].y / 2) - wOrigin.y);
			wOrigin.y = wOrigin.y + ((2 * movingDistance) - height);
		}

		// Each higher index gets a slightly smaller z, keeping overlapping pieces at distinct
		// depths.
		wOrigin.z = -0.2f - 0.001f * index;
		result [0] = wOrigin;
		result [1] = wSize;
		return result;
	}
	
	public Vector2 WorldPositionOfAreaTop(int point, bool black) {
		Vector2 wCenter = WorldPositionOfAreaCenter (point, black);

		int row = Row (point, black);
		Vector3[] w = WorldFrameOfPointArea (point, black);
		ref Vector3 wSize = ref w [1];
		
		float height;
		height = wSize.y / 5;
		wSize.y = height;
		
		// Moves the center one fifth of the area's world height toward the board's middle: down
		// for row 0 (which includes bar and goal), up for row 1.
		if (row == 0) { //up
			wCenter.y -= height;
		} else if (row == 1) {  //down
			wCenter.y += height;
		}
		
		return wCenter;
	}
	
	/// <summary>
	/// Goal and bar use the side's own rectangles. Other points are mirrored for black, put in the
	/// top row when above 12, and use the outer board for 7–18. Example: white point 20 gives
	/// column 1, row 0, inner board, so its pixel center is (500 + 60 + 30, 12 + 186) = (590, 198).
	/// </summary>
	public Vector2 WorldPositionOfAreaCenter(int point, bool black) {
		Vector2 pOrigin;
		Vector2 pSize;
		
		if (point == 0) {
			pOrigin = black ? BlackGoalOrigin : WhiteGoalOrigin;
			pSize = black ? BlackGoalSize : WhiteGoalSize;
		} else if (point == 25) {
			pOrigin = black ? BlackBarOrigin : WhiteBarOrigin;
			pSize = black ? BlackBarSize : WhiteBarSize;
		} else {
			
			//한칸의 크기
			float pLength = OuterBoardSize.x / 6;
			float pWidth = OuterBoardSize.y / 2;
			pSize = new Vector2 (pLength, pWidth);
			
			//지점의 origin판단
			point = black ? (25 - point) : point;
			int col = point > 12 ? (point - 1) % 6 : 5 - (point - 1) % 6; //col -> 경기판의 작은 칸 순차값
			int row = point > 12 ? 0 : 1;
			
			//outerBoard
			pOrigin = 6 < point && point < 19 ? OuterBoardOrigin : InnerBoardOrigin;
			pOrigin.x += pLength * col;
			pOrigin.y += pWidth * row;
		}
		
		Vector3 pos = new Vector3 (pOrigin.x + pSize.x / 2, pOrigin.y + pSize.y / 2);
		return pixelPositionToWorldPosition (pos);
	}
	
	// point0 과 point1이 region상에서 같은 row인지 확인
	public static bool IsSameRow(int point0, int point1, bool isBlack) {
		if(point0 == 25 || point1 == 25) return true;
		return Row (point0, isBlack) == Row (point1, isBlack);
	}
	
	public int NearestValidPoint(int point, int[] validPoints, Vector3 worldPosition, bool isBlack) {
		Vector2 src = WorldPositionOfAreaCenter (point, isBlack);
		float min = 100;
		int match = -1;
		
		// Finds the valid point whose area center is nearest the area center of point; only
		// candidates closer than 100 world units count, and a tie keeps the earlier one.
		for(int i=0; i<validPoints.Length; i++) {
			int dest = validPoints[i];
			Vector2 wp = WorldPositionOfAreaCenter (dest, isBlack);
			float length = Math.Abs(Vector2.Distance(src, wp));
			if(length < min)  {
				min = length;
				match = dest;
			}
		}
		
		//보드판의 같은 row, 같은 column일 때 근처 지점으로 drop
		if (IsSameRow (match, point, isBlack)
		    && Math.Abs (Col (match, isBlack) - Col (point, isBlack)) < 2) {
			// The nearest match counts only in the same row and at most one column away; otherwise
			// the result is -1.
			return match;
		}
		
		return -1;
	}
	
	//지점의 범위에 worldPosition이 속합니까?
	public int Point(Vector3 worldPosition, bool isBlack) {
		
		// Checks run in order: the side's own goal gives 0, then the shared middle bar gives 25
		// for either side, then the two board halves.
		if (IsGoal (worldPosition, isBlack)) {
			return 0;
		} 
		if (IsBar (worldPosition)) {
			return 25;
		}
		
		bool isOuterBoard = IsOuterBoard (worldPosition);
		bool isInnerBoard = IsInnerBoard (worldPosition);
		Vector3 o, s;
		
		if (isOuterBoard) {
			o = pixelPositionToWorldPosition (OuterBoardOrigin);
			s = pixelSizeToWorldScale (OuterBoardSize);
		} else if (isInnerBoard) {
			o = pixelPositionToWorldPosition (InnerBoardOrigin);
			s = pixelSizeToWorldScale (InnerBoardSize);
		} else {
			return -1;
		}
		
		// World y falls toward the bottom, so after truncation toward zero y is 0 in the top half
		// and -1 in the bottom half.
		int x = (int)((worldPosition.x - o.x) / (s.x / 6));  //상대위치 column파악
		int y = (int)((worldPosition.y - o.y) / (s.y / 2));  //상대위치 row파악
		
		int col; 
		// col holds a point number. Left to right, the bottom half runs 12–7 (outer) or 6–1
		// (inner) and the top half 13–18 or 19–24. Example: a white finger in the inner top half,
		// third column (x = 2), gives 21.
		if (y == (-1)) {
			if (isInnerBoard) {
				col = 6 - x;
			}
			else { 
				col = 12 - x;
			}
		} else if (y == 0) {
			if (isInnerBoard) { 
				col = 19 + x;		
			} else { 
				col = 13 + x;
			}
		} else {
			return -1;
		}
		
		return isBlack ? 25 - col : col;
	}
	
	// point 영역의 world 좌표계 반환
	public Vector3[] WorldFrameOfPointArea(int point, bool isblack) {
		
		// Uses the same placement rules as WorldPositionOfAreaCenter but returns the whole area as
		// a world [center, size] frame.
		Vector3[] pixel;
		
		if (point == 25) {
			if(isblack) {
				pixel = new Vector3[] { BlackBarOrigin, BlackBarSize };
			}
			else {
				pixel = new Vector3[] { WhiteBarOrigin, WhiteBarSize };
			}
		} else if (point == 0) {
			if(isblack) {
				pixel = new Vector3[] { BlackGoalOrigin, BlackGoalSize };
			}
			else { 
				pixel = new Vector3[] { WhiteGoalOrigin, WhiteGoalSize };
			}
		} else {
			
			//한 삼각형의 넓이
			Vector2 pSize = new Vector2(OuterBoardSize.x / 6, OuterBoardSize.y / 2);
			
			point = isblack ? (25-point) : point;
			int col = point > 12 ? (point -1) % 6 : 5-(point - 1) %6;
			int row = point > 12 ? 0 : 1; // point 13~24 -> upper(0)
			
			Vector2 pOrigin = (6 < point && point < 19) ? OuterBoardOrigin : InnerBoardOrigin;
			pOrigin.x += pSize.x * col;
			pOrigin.y += pSize.y * row;
			
			pixel = new Vector3[] { pOrigin, pSize };
		}
		
		return pixelToWorld (pixel);
	}
	
	//wBar ~ 유닛이 쌓이는 Bar부근
	public Vector3[] WorldFrameOfPieceOnBar(int index, int numberOfPiecesOnBar, bool isBlack) {

		Vector3[] pixel = new Vector3[2];
		
		Vector2 lSize = LocalPieceSize ();
		Vector3 lOrigin = new Vector3();
		Vector2 bOrigin = isBlack ? BlackBarOrigin : WhiteBarOrigin;
		Vector2 bSize = isBlack ? BlackBarSize : WhiteBarSize;
		
		lOrigin.x = bOrigin.x + bSize.x / 2 - lSize.x / 2; //x좌표
		
		float height = bSize.y / numberOfPiecesOnBar;
		float height_ = lSize.y;
		
		// Pieces are spaced a full piece height apart unless that overflows the bar; then the step
		// is squeezed to fit exactly.
		if(height < height_) {
			height_ = (bSize.y - lSize.y) / (numberOfPiecesOnBar-1);
		}
		
		float offset = bOrigin.y + bSize.y / 2;
		
		// Both branches start the stack at middle − step·n/2, because integer n/2 plus half a step
		// equals n/2 for odd n. Example with the default white bar (y 12, height 300) and 3
		// pieces: step 60, middle 162, first piece at 72.
		if(numberOfPiecesOnBar % 2 == 0) {
			lOrigin.y = offset - height_ * (numberOfPiecesOnBar / 2); 
		}
		else {
			lOrigin.y = offset - height_ * (numberOfPiecesOnBar / 2) - height_ / 2; 
		}
		
		lOrigin.y += index * height_;
		lOrigin.z = -0.2f - 0.01f * index;
		
		pixel [0] = lOrigin;
		pixel [1] = lSize;
		return pixelToWorld (pixel);
	}
	
	public bool IsOuterBoard(Vector3 worldPosition) {
		return IsIn (worldPosition, OuterBoardOrigin, OuterBoardSize);
	}
	
	public bool IsBar(Vector3 worldPosition, bool isBlack) {
		
		Vector2 origin = isBlack ? BlackBarOrigin : WhiteBarOrigin;
		Vector2 size = isBlack ? BlackBarSize : WhiteBarSize;
		return IsIn(worldPosition, origin, size);
	}
	
	/// <summary>
	/// Tests the whole middle strip, unlike the per-side overload.
	/// </summary>
	public bool IsBar(Vector3 worldPosition) {
		return IsIn (worldPosition, BarOrigin, BarSize);
	}
	
	public bool IsInnerBoard(Vector3 worldPosition) {
		return IsIn (worldPosition, InnerBoardOrigin, InnerBoardSize);
	}
	
	public bool IsGoal(Vector3 worldPosition, bool IsBlack) {
		if (IsBlack) {
			return IsBlackGoal (worldPosition);
		}
		return IsWhiteGoal (worldPosition);
	}
	
	bool IsWhiteGoal(Vector3 worldPosition) {
		return IsIn (worldPosition, WhiteGoalOrigin, WhiteGoalSize);
	}
	
	bool IsBlackGoal(Vector3 worldPosition) {
		return IsIn (worldPosition, BlackGoalOrigin, BlackGoalSize);
	}

	//unity pixel 좌표계, position을 기준으로 world 좌표계로 변환
	Vector3 pixelPositionToWorldPosition(Vector3 position) {
		Vector3 wPos = new Vector3(0, 0);
		Vector3 boardScale = boardGameObject.transform.lossyScale;

		// Maps pixel 0..Width to −scale/2..+scale/2 and flips y. The result is an offset from the
		// board's center, without the board's position or rotation. Example: pixel x = Width/2
		// becomes 0.
		wPos.x = position.x / Width * boardScale.x - ( boardScale.x / 2);
		wPos.y = position.y / Height * boardScale.y - ( boardScale.y / 2);
		wPos.y = -wPos.y;
		wPos.z = position.z;

		return wPos;
	}

	// pixel 단위 size를 world 단위로
	Vector3 pixelSizeToWorldScale(Vector2 size) {
		
		Vector3 calculatedSize = new Vector3(0, 0);
		calculatedSize.x = size.x / Width * boardGameObject.transform.lossyScale.x;
		calculatedSize.y = size.y / Height * boardGameObject.transform.lossyScale.y;
		
		return calculatedSize;
	}

	//lossy size를 받아서 개체의 local size로 바꾸어 줌
	public Vector3 LossyScaleToLocalScale(Vector3 size) 
	{
		// Inverse of pixelSizeToWorldScale, with z copied from x.
		Vector3 result = new Vector3(0, 0);
		result.x = size.x * Width / boardGameObject.transform.lossyScale.x;
		result.y = size.y * Height / boardGameObject.transform.lossyScale.y;
		result.z = result.x;
		return result;

	}

}
