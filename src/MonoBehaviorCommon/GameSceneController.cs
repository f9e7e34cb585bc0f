/*
 * Runs the interactive backgammon board: touch callbacks from piece sprites and the full-board
 * collider are turned into point numbers by boardCoordinate, checked against the Backgammon model
 * and sent to it as moves. The model reports back through the delegate methods (DidMove,
 * DidChangeTurn, DidDouble, DidTake, DidEndGame and others). Those callbacks move sprites between
 * the per-colour board, bar and goal lists, play arrows, highlights and sounds, and update the
 * dice, the doubling cube, the undo and change-turn buttons and the turn clock. Points are
 * numbered 0 for goal, 1 to 24 on the board and 25 for the bar, counted from the given colour's
 * own side, and -1 means no point. Start must run first, because it creates the model, wires the
 * delegates and builds the piece lists that every other method reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using VelteVia;
using UnityEngine;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;

/// <summary>
/// Acts as delegate for the game model, the doubling cube, the board collider and every piece it
/// creates; the virtual members are hooks that subclasses override for other game modes.
/// </summary>
public class GameSceneController : MonoBehaviour, Backgammon.BackGammonDelegate, DoublingDiceDelegate, PieceDelegate {
	
	/// <summary>
	/// Source point picked by a first tap, waiting for a destination tap; -1 when no tap selection
	/// is pending.
	/// </summary>
	private int tapSelectFromPoint = -1;
	/// <summary>
	/// Pending destination point whose source is still awaited; DidTap, DidStartDrag and
	/// DidPressDown test it, and PieceMoveStateReset sets it back to -1.
	/// </summary>
	private int tapSelectToPoint = -1;			
	/// <summary>
	/// DidTap uses slot 0 as the source, slot 1 as the destination and slots 2 and 3 as the two
	/// candidate middle points of a two-step move; only slot 0 is cleared, and -1 there means no
	/// two-step choice is pending.
	/// </summary>
	private int[] twoMoveSelectPoint = new int[]{-1,-1, -1, -1};
	/// <summary>
	/// Effect ids created by HighlightTwos and erased by DehighlightTwos.
	/// </summary>
	private int[] twoHighlights = new int[0];
	
	protected User WhiteUser = new User();
	protected User BlackUser = new User();
	
	protected float activeAlpha = 1.0f;
	protected float nonactiveAlpha = 0.3f;
	
	protected Color nonactiveColor = new Color(1,1,1,0.5f);
	protected Color activeColor = new Color(1,1,1,1);
	
	protected bool lastRunBGM;
	private bool timeoutSend;
	protected bool takePlayDoubleBGMOn = true;
	
	/// <summary>
	/// Ids of board effects that _DismissAllEffect erases together; the highlight helpers append to
	/// it.
	/// </summary>
	private List<int> effectIDs = new List<int>();
	/// <summary>
	/// Small dice copies drawn over point areas by ShowUsedDiceOnArea; _DismissAllEffect fades them
	/// out and empties the list.
	/// </summary>
	private List<DiceEffect> tmpDices = new List<DiceEffect>();
	
	/// <summary>
	/// One stack per board point at index point-1, seen from that colour's side; the last element
	/// is the top piece. The same spot seen by the other colour is point 25-point.
	/// </summary>
	protected ArrayList[] mBlackPiecesOnBoard = new ArrayList[24];
	protected ArrayList[] mWhitePiecesOnBoard = new ArrayList[24];
	/// <summary>
	/// Goal and bar lists for each colour; the last element is the most recently added piece.
	/// </summary>
	protected ArrayList mBlackPiecesOnGoal = new ArrayList();
	protected ArrayList mWhitePiecesOnGoal = new ArrayList();
	protected ArrayList mBlackPiecesOnBar = new ArrayList();
	protected ArrayList mWhitePiecesOnBar = new ArrayList();
	
	[SerializeField] protected GameObject BoardSprite = null; 
	public GameSceneReferences gref;
	
	public UIAtlas BoardAtlas;
	
	public UIButton AutoButton;	
	public GameObject FadeInOutPrefab;
	
	private GameObject DicePrefab{
		get{
			return gref.DicePrefab;
		}
	}
	public GameObject ResignButtonGameObject{
		get{
			return gref.ResignButton;
		}
	}
	
	
	public Piece PiecePrefab;
	
	protected UILabel BlackTimeLabel {
		get {
			return gref.BlackTimeLabel.GetComponent<UILabel>();
		}
	}
	protected UILabel WhiteTimeLabel {
		get {
			return gref.WhiteTimeLabel.GetComponent<UILabel>();
		}
	}
	
	protected bool isShowDecideDouble = false;
	
	/// <summary>
	/// Looks the camera up by object name on every access.
	/// </summary>
	public UnityEngine.Camera BGCamera{
		get{
			return GameObject.Find("BGCamera").GetComponent<Camera>();
		}
	}
	
	public DiceEffect dice0;
	public DiceEffect dice1;
	public DoublingDice doublingDice;
	
	public UIPanel maskPanel = null;
	
	public GameObject[] TakeOrPassUIs = null;
	
	public PieceOnGoal BlackOnGoalPrefab;
	public PieceOnGoal WhiteOnGoalPrefab;
	
	public Board EventBoard;
	public BoardCoordinate boardCoordinate;
	
	
	public UIPanel mainUIPanel;   	  	
    	
	protected Backgammon backgammon;	
	public EndModalView EndModalPrefab{
		get{
			return gref.EndModalPrefab;
		}
	}
	protected EndModalView endModalView;	
	
	protected bool canUserInteractionEnabled = false;	
	private Piece selectedPiece = null;	
	private bool isShowMovableArea = false;	
	
	public UIButton UndoButton;	
	public UIButton ChangeTurnButton;
	
	protected bool isAce = false;	
	
	public float ConfettiRate = 0.3f;
	
	protected GameSoundEffect gameSoundEffect{
		get{
			return GameBGM.SoundEffect();
		}
	}
	
	protected GameObject modalUIPanelGameObject{
		get{
			return gref.ModalUIPanelGameObject;
		}
	}
	
	public UIButton RollButton{
		get{
			return gref.RollButton;
		}
	}
	public UIButton DoubleButton{
		get{
			return gref.DoubleButton;
		}
	}
    	
    	
       	
       	
	/// <summary>
	/// Arrow colours for black and white moves, and the tints used for ghost pieces while a drag
	/// previews a destination.
	/// </summary>
	Color EFFECT_BLACK_MOVE_COLOR = new Color(0,1,1,1);
	Color EFFECT_WHITE_MOVE_COLOR = new Color(0,1,40f/255,1);
	Color PredicatePieceColor = new Color(1,1,1,0.5f);
	Color PredicateOriginPieceColor = new Color(1,1,1,0.5f);
	Color PredicateSelectPieceColor = new Color(1,1,1,1);
	
	/// <summary>
	/// Handles a tap in one of four modes, checked in this order: a pending two-step choice, a
	/// pending source, a pending destination, or a fresh tap. Board-tagged taps come from the
	/// full-board collider, so the touch position stored on that object is used; taps on a piece
	/// sprite use the reported position.
	/// </summary>
	public virtual void DidTap(Piece piece, UnityEngine.Vector3 position){

		bool isBlack = backgammon.IsBlackTurn();
		int toPointRaw = piece.MyStringTag == "Board" ? boardCoordinate.Point(piece.CurrentTouchPosition, isBlack) : boardCoordinate.Point(position, isBlack);
		
		int toPoint = boardCoordinate.NearestValidPoint(toPointRaw, backgammon.PiecePoints(isBlack), piece.MyStringTag == "Board" ? piece.CurrentTouchPosition : position, isBlack);
		
		// A two-step move is waiting for its middle point: the tap is snapped to whichever of the
		// candidates in slots 2 and 3 is nearest.
		if(this.twoMoveSelectPoint[0] != -1){
			
			int twoToPoint = boardCoordinate.NearestValidPoint(toPointRaw, new int[]{this.twoMoveSelectPoint[2], this.twoMoveSelectPoint[3]}, piece.CurrentTouchPosition, isBlack);
			
			// The move is played only when the model accepts the snapped point as the middle of
			// this move; otherwise the pieces slide back. Either way, all selection state and
			// effects are cleared afterwards.
			if(backgammon.IsMidPointWhenTwoMove(this.twoMoveSelectPoint[0], twoToPoint, this.twoMoveSelectPoint[1])){
				backgammon.Move(this.twoMoveSelectPoint[0], twoToPoint, this.twoMoveSelectPoint[1]);	
			}else{
				AdjustPiecePosition();	
			}
			
			PieceMoveStateReset();
			RemoveAllNullPiece();
			DismissAllEffect(true);
			
			return;
		}
		//***
		else if(tapSelectFromPoint != -1){
			
			// Second tap of a tap-then-tap move: the tap is snapped to the nearest legal
			// destination from the selected source.
			int toTapPoint = boardCoordinate.NearestValidPoint(toPointRaw, backgammon.MovableToPoints(tapSelectFromPoint), piece.CurrentTouchPosition, piece.IsBlack);
			
			// The snapped area is highlighted only when snapping changed the point, so the player
			// can see the tap was moved to a legal spot.
			if(toPointRaw != toTapPoint){
            	HighlightCurrentSelecteArea(toTapPoint);
			}
			
			// Tapping the selected source again cancels the selection.
			if(toPointRaw == tapSelectFromPoint){
				PieceMoveStateReset();
				RemoveAllNullPiece();
				AdjustPiecePosition();				
			}else if(this.Select(tapSelectFromPoint, toTapPoint, piece) != Backgammon.ValidMoves.MoveState.DOUBLE_NEED_MID_AND_SELECT){
				PieceMoveStateReset();
				RemoveAllNullPiece();
				AdjustPiecePosition();
			}			
			return;
		}
		//***
		else if(tapSelectToPoint != -1){
			
			// A destination is already chosen, so the tap is snapped to the nearest source that
			// can reach it.
			int fromTapPoint = boardCoordinate.NearestValidPoint(toPointRaw, backgammon.MovableFromPoints(tapSelectToPoint, 0), piece.CurrentTouchPosition, piece.IsBlack);
						
			if(toPointRaw != fromTapPoint){
				HighlightCurrentSelecteArea(fromTapPoint);
			}
			
			this.Select(fromTapPoint, tapSelectToPoint, piece);
			PieceMoveStateReset();
			
			return;
		}
		//***
		else{
			
			// Fresh tap: any stale two-step source is dropped before the tap is read.
			this.twoMoveSelectPoint[0] = -1;
			
			if(toPointRaw == 0){ // Goalについた。
				
				PieceMoveStateReset();
				RemoveAllNullPiece();
				// If the model reports a move to goal through HasDwimMoveToGoal, it is played at
				// once; otherwise a press on the goal area opens the white player's info.
				if(backgammon.HasDwimMoveToGoal()){
					backgammon.DwimMoveToGoal();	
				}else{
					if(boardCoordinate.IsGoal(piece.PressPositionWhenPressDown, backgammon.IsBlackTurn())){ // 背景のnullかもしれないので、下向きのgoal
						ShowWhitePlayerInfo();
					}	
				}
			
			
			}else{
				// Boardについた。
				if(piece.MyStringTag == "Board"){
					
					// Holds the index of the top piece in the tapped point's stack, not a point
					// number; -1 when the tap is off the board or the stack is empty.
					int fromPoint = toPointRaw != -1 ? Pieces(toPointRaw).Count - 1 : -1;
					// The top piece is read only when the model's turns array also shows pieces at
					// that point, so a view stack out of step with the model yields null.
					Piece pieceTopOnTapPoint = toPointRaw != -1 && backgammon.turns[toPointRaw] > 0 && fromPoint >= 0 ? (Piece)Pieces(toPointRaw)[fromPoint] : null;
					
					if(toPointRaw != -1){ 
						
						if(pieceTopOnTapPoint != null && pieceTopOnTapPoint.Enabled()){
	                        
							TapInPiece(toPointRaw, pieceTopOnTapPoint);
							
						}else{
							
							// When the model reports a move that needs two pieces at once ending
							// on this point, it is played right away and marked with a hop effect.
							if(backgammon.HasTwoMoveSameTiming(toPointRaw)){
								
	                            PieceMoveStateReset();
								
								backgammon.TwoMoveSameTiming(toPointRaw);
								
								// twomoveをハイライトエフェクト
								HighlightHopTwosEffect(toPointRaw);
							}else{
								// Otherwise the tap is snapped to the nearest such two-piece
								// target and tried again.
								int inSensitivityToPoint = boardCoordinate.NearestValidPoint(toPointRaw, backgammon.ToPointsWithTwoSameTiming(), piece.CurrentTouchPosition, isBlack);
								if(backgammon.HasTwoMoveSameTiming(inSensitivityToPoint)){
									
									HighlightCurrentSelecteArea(inSensitivityToPoint);
									
	                                PieceMoveStateReset();
									
									backgammon.TwoMoveSameTiming(inSensitivityToPoint);
									
									// twomoveをハイライトエフェクト
									HighlightHopTwosEffect(inSensitivityToPoint);
									
								}else{
									
									// Last fallback: the tap is snapped to the nearest source that
									// has moves other than backward ones, measured from the
									// press-down position; if that source shows any destination,
									// it is treated as a tap on its top piece.
									int inSensitivityFromPoint = boardCoordinate.NearestValidPoint(toPointRaw, backgammon.MovableFromPointsWithoutBackMove(), piece.PressPositionWhenPressDown, isBlack);
									if(inSensitivityFromPoint != -1 && HighlightMovableAreaWithFromPoint(inSensitivityFromPoint, isBlack, -1)){
										
										TapInPiece(inSensitivityFromPoint, (Piece)Pieces(inSensitivityFromPoint)[Pieces(inSensitivityFromPoint).Count-1]);
										
									}
								}
							}
						}
					}else{
						
						// A tap outside every point opens the black player's info when it was
						// pressed on the other colour's goal; otherwise it only clears the
						// selection.
						if(boardCoordinate.IsGoal(piece.PressPositionWhenPressDown, !backgammon.IsBlackTurn())){ // 背景のnullかもしれないので、下向きのgoal
							ShowBlackPlayerInfo();
						}else{
							PieceMoveStateReset();
						}
					}
				}else{
					TapInPiece(toPointRaw, piece);
				}
			}
		}
	}
	
	/// <summary>
	/// Plays a move straight away when HasDwimMove reports one for the point. Otherwise it shows
	/// the destinations and stores the point as the pending source; if there are none, it flashes
	/// every piece that can use an unused die.
	/// </summary>
	protected void TapInPiece(int tapPoint, Piece piece){
		
		if(backgammon.HasDwimMove(tapPoint)){
			PieceMoveStateReset();
			backgammon.DwimMove(tapPoint);
		}else{
		
			if(HighlightMovableAreaWithFromPoint(tapPoint, piece.IsBlack)){
				effectIDs.Add(piece.Highlight());
				tapSelectFromPoint = tapPoint;
			}else{
				HighlightMovable();
			}
		}
		
	}
	
	/// <summary>
	/// Works out where a dragged piece drops. The point under the touch is used when it is a legal
	/// destination; otherwise the nearest legal drop that is not a backward move is taken, then the
	/// nearest legal drop of any kind, and if nothing fits, the source itself, which means no move.
	/// </summary>
	private int NearestPoint(int fromPoint, Piece piece){
		int toPointRaw = boardCoordinate.Point(piece.CurrentTouchPosition, piece.IsBlack);
		int[] movableToPoints = backgammon.MovableToPoints(fromPoint);
		if(Array.IndexOf(movableToPoints, toPointRaw) >= 0){
			return toPointRaw;
		}else{
			int insensitivityNoBackToPoint = boardCoordinate.NearestDropPoint(fromPoint, piece.positionWhenPressDown, piece.CurrentTouchPosition, backgammon.MovableToPointsWithoutBackMove(fromPoint), piece.IsBlack);
			if(insensitivityNoBackToPoint == -1){
				insensitivityNoBackToPoint = boardCoordinate.NearestDropPoint(fromPoint, piece.positionWhenPressDown, piece.CurrentTouchPosition, movableToPoints, piece.IsBlack);	
			}
			if(insensitivityNoBackToPoint == -1){
				insensitivityNoBackToPoint = fromPoint;
			}
			
			return insensitivityNoBackToPoint;
		}
	}
	
	/// <summary>
	/// Starts a drag. Any pending tap selection is cancelled instead, so a drag never mixes with
	/// tap mode.
	/// </summary>
	public virtual void DidStartDrag(Piece piece, UnityEngine.Vector3 startPosition){

		RemoveAllNullPiece();
		
		DismissAllEffect(true);
	
		if(tapSelectFromPoint != -1 || this.twoMoveSelectPoint[0] != -1 || tapSelectToPoint != -1){
			PieceMoveStateReset();
			return;
		}
		
		// The source point comes from where the press began, not from where the drag is now.
		int fromPoint = boardCoordinate.Point(piece.PressPositionWhenPressDown, piece.IsBlack);
		
                if(fromPoint == -1) return;
		
		// A drag that starts on the board collider has no piece of its own, so the top piece of
		// the pressed point is found and used in its place.
		if(piece.MyStringTag == "Board"){ // boardコリジョンにあった。self handlingなので、ターンと/opp色。
			
			bool picked = true;
			// A point counts as picked only when the model shows pieces there and the top sprite
			// is enabled, that is, it belongs to a movable source.
			if(backgammon.turns[fromPoint] > 0 && Pieces(fromPoint).Count > 0){
				Piece pieceTopOnFromPoint = (Piece)Pieces(fromPoint)[Pieces(fromPoint).Count-1];
				if(!pieceTopOnFromPoint.Enabled()){
	 				picked = false;
	 			}
			}else{
 				picked = false;
 			}
			
			
			if(!picked){
				// A near miss is snapped to the nearest movable source; the area highlight drawn
				// for the tap is erased because the source changed.
				int insensitivityFromPoint = boardCoordinate.NearestValidPoint(fromPoint, backgammon.MovableFromPoints(), piece.PressPositionWhenPressDown, piece.IsBlack);
				if(insensitivityFromPoint != -1){
					picked = true;
					// こっちが本来適当判定にdropすべき点。
					fromPoint = insensitivityFromPoint;
					// 再出力する。
					SingletonMonoBehaviour<BoardEffect>.Instance.Erase(currentHighlightAreaID, 0.0f);
				}
			}
			
			
			
			// A drag that starts on the goal is never a move: when the model allows it and the
			// goal holds pieces, it undoes the last move.
			if(fromPoint == 0){
				if(backgammon.CanUndo() && Pieces(fromPoint).Count > 0){
					Undo();
				}
				return;
			}
			
			 
			// The real top piece is moved under the finger and stored in selectedPiece; Dragging
			// and DidEndDrag work on it rather than on the collider proxy.
			if(picked){
				
                                Piece pickedPiece = (Piece)Pieces(fromPoint)[Pieces(fromPoint).Count-1];
				piece.positionWhenPressDown = pickedPiece.transform.position;
				pickedPiece.positionWhenPressDown = piece.positionWhenPressDown;
				pickedPiece.transform.position = piece.PressPositionWhenPressDown;
				// そのピースにすり替える。
				selectedPiece = pickedPiece;
				selectedPiece.PressPositionWhenPressDown = piece.PressPositionWhenPressDown;
				piece = this.selectedPiece;
				
			}else{
				HighlightMovable();
				return;
			}
		}else{
			
			// Sprite drags of the colour not on turn are ignored.
			if(piece.IsBlack != backgammon.IsBlackTurn()){
				return;
			}
			
		}
		
	 
		// A disabled placeholder copy is left at the source (on the bar list when the source is
		// 25) and drawn faded, so the origin stays visible while the real piece travels;
		// RemoveNullPiece destroys such placeholders later.
		Piece copiedPiece = fromPoint == 25 ? AddPieceOnBar(piece.IsBlack) : AddPieceOnBoard(fromPoint, piece.IsBlack);
               	copiedPiece.transform.position = piece.positionWhenPressDown;
		copiedPiece.IsDammy = true;
		copiedPiece.SetEnabled(false);	
		
		copiedPiece.OnStartAction = (Piece p) => {
            		p.widget.color = PredicateOriginPieceColor;
        	};
		
	}
	
	/// <summary>
	/// Point whose top piece is outlined during a drag; -1 when none.
	/// </summary>
	private int currentHighlightPieceOutlinePoint = -1;
	
	/// <summary>
	/// Outline effect id, erased in DidEndDrag and _DismissAllEffect and reset to -1.
	/// </summary>
	private int currentHighlightPieceOutlineID = -1;
	
	/// <summary>
	/// Id of the single area rectangle managed by HighlightCurrentSelecteArea.
	/// </summary>
	private int currentHighlightAreaID = -1;
	
	/// <summary>
	/// Called on each drag update. For a collider drag the chosen piece follows the touch and the
	/// proxy takes the colour on turn. While destinations are shown, the outline moves only when
	/// the snapped drop point changes; the first update draws the destinations instead.
	/// </summary>
	public virtual void Dragging(Piece piece){
		
		if(piece.MyStringTag == "Board"){
			if(this.selectedPiece != null){
				this.selectedPiece.transform.position = piece.CurrentTouchPosition;
				piece.IsBlack = backgammon.IsBlackTurn();
			}else{
				return;
			}
		}
		
		/// ***
		
		if(isShowMovableArea){
			
			int fromPoint = boardCoordinate.Point(piece.positionWhenPressDown, piece.IsBlack);
			int currentPoint = NearestPoint(fromPoint, piece);
								
			if(currentHighlightPieceOutlinePoint != currentPoint){
				
				Piece releaseOldPiece = null;
				if(currentHighlightPieceOutlinePoint != -1){
					// If the other colour has pieces on this spot (point 25-x from its side), its
					// top piece is the one outlined, because landing there hits it; otherwise the
					// mover's own top piece is used. The old outline is removed and its tint
					// restored first.
					if(1 <= currentHighlightPieceOutlinePoint && currentHighlightPieceOutlinePoint <= 24 && Pieces(25-currentHighlightPieceOutlinePoint, !piece.IsBlack).Count > 0){ // reverse point
						releaseOldPiece = (Piece)Pieces(25-currentHighlightPieceOutlinePoint, !piece.IsBlack)[Pieces(25-currentHighlightPieceOutlinePoint, !piece.IsBlack).Count-1];
					}else if(Pieces(currentHighlightPieceOutlinePoint).Count > 0){ // orign point
						releaseOldPiece = (Piece)Pieces(currentHighlightPieceOutlinePoint)[Pieces(currentHighlightPieceOutlinePoint).Count-1];
						if(fromPoint == currentHighlightPieceOutlinePoint){
							releaseOldPiece.widget.color = PredicateOriginPieceColor;
						}else{
							releaseOldPiece.widget.color = PredicatePieceColor;
						}
					}
					
					if(releaseOldPiece != null){
						releaseOldPiece.DehighlightBack();
						releaseOldPiece.BackEffectParticleSystem.gameObject.SetActive(false);
						releaseOldPiece.Emphasize(false);
					}
				}
				
				currentHighlightPieceOutlinePoint = currentPoint;
				
				Piece highlightPiece = null;
				// Same rule for the new point. Only an own-colour piece is tinted fully opaque; a
				// piece that would be hit keeps its colour and gets only the back effect.
				if(1 <= currentHighlightPieceOutlinePoint && currentHighlightPieceOutlinePoint <= 24 && Pieces(25-currentHighlightPieceOutlinePoint, !piece.IsBlack).Count > 0){ // reverse point
					highlightPiece = (Piece)Pieces(25-currentHighlightPieceOutlinePoint, !piece.IsBlack)[Pieces(25-currentHighlightPieceOutlinePoint, !piece.IsBlack).Count-1];
				}else if(Pieces(currentHighlightPieceOutlinePoint).Count > 0){ // orign point
					highlightPiece = (Piece)Pieces(currentHighlightPieceOutlinePoint)[Pieces(currentHighlightPieceOutlinePoint).Count-1];
                    highlightPiece.widget.color = PredicateSelectPieceColor;

                }

				if(highlightPiece != null && highlightPiece.BackEffectParticleSystem!=null){
					highlightPiece.BackEffectParticleSystem.startColor = Color.white;
					highlightPiece.BackEffectParticleSystem.gameObject.SetActive(true);
					highlightPiece.HighlightBack(true);
					highlightPiece.Emphasize(true);
				}
				
			}
		}else{
			
			// Shows destinations on the first drag update; this sets isShowMovableArea when any
			// exist, so later updates take the outline branch.
			int fromPoint = boardCoordinate.Point(piece.positionWhenPressDown, piece.IsBlack);
			
			HighlightMovableAreaWithFromPoint(fromPoint, piece.IsBlack);
		}
	}

	
	/// <summary>
	/// Ends a drag. fromPoint0 is the source; fromPoint and toPoint both hold the snapped drop
	/// point from NearestPoint.
	/// </summary>
	public virtual void DidEndDrag(Piece draggedPiece, UnityEngine.Vector3 startPosition, UnityEngine.Vector3 endPosition, float dragTime){
		
		Piece piece;
		
		Action backToOrigin = () => {
			AdjustPiecePosition();
			PieceMoveStateReset();
		};
		
        // A collider drag with no piece picked snaps everything back.
        if(draggedPiece.MyStringTag == "Board"){
			if(this.selectedPiece != null){
				piece = selectedPiece;
			}else{
				backToOrigin();
				return;
			}
		}else{
			piece = draggedPiece;
		}
		// Only objects whose exact type is Piece are handled here; any other type ends the drag
		// with no action.
		if(piece.GetType() == typeof(Piece)){ // Boardにある場合

			
			int fromPoint0 = boardCoordinate.Point(startPosition, piece.IsBlack);
			int fromPoint = NearestPoint(fromPoint0, piece);
			int toPoint = fromPoint;
			
			// A source with no legal destination snaps back without asking the model.
			if(backgammon.MovableToPoints(fromPoint0).Length == 0){
				backToOrigin();
                                return;
			}
			
			if(currentHighlightPieceOutlineID != -1){
				SingletonMonoBehaviour<BoardEffect>.Instance.Erase(currentHighlightPieceOutlineID, 0.1f);
			}
			currentHighlightPieceOutlinePoint = -1;
			DismissAllEffect();
			
			//***
			
			selectedPiece = piece;
			
			
			// selectedPiece is kept only after a DOUBLE_NEED_MID_AND_SELECT result, so the next
			// move animation can use that same sprite; any other result clears it.
			if(this.Select(fromPoint0, toPoint, piece) == Backgammon.ValidMoves.MoveState.DOUBLE_NEED_MID_AND_SELECT){
				
			}else{
				selectedPiece = null;
			}
		}
	}
	
	public void DidPressUp(Piece piece, UnityEngine.Vector3 position){
        	return;
    	}
	
    	/// <summary>
    	/// Board-collider presses take the colour on turn, so later colour checks against the turn
    	/// pass for them.
    	/// </summary>
    	public virtual void DidPressDown(Piece piece, UnityEngine.Vector3 position){
        
	    	if(!this.enabled){
		    	return;
	    	}
	    
	    	if(piece.MyStringTag == "Board"){
            		piece.IsBlack = backgammon.IsBlackTurn(); 
	    	}
	
	    	if(piece.IsBlack == backgammon.IsBlackTurn() && tapSelectFromPoint == -1 && this.twoMoveSelectPoint[0] == -1 && tapSelectToPoint == -1){
		
	    	}
    	}
	
	
	
	
    	/// <summary>
    	/// Asks validMoves.MovePattern how to play source to destination and sends it to the model:
    	/// NORMAL, MORE_DOUBLE_NEED_NO, BACK and ONE_OR_TWO move directly, DOUBLE_NEED_MID goes
    	/// through twoMove[0], BACK_FORWARD calls BackForwardMove, and NONE snaps the pieces back.
    	/// A -1 on either end snaps back and returns NONE. The state is returned so callers can
    	/// decide whether to keep the selection.
    	/// </summary>
    	protected Backgammon.ValidMoves.MoveState Select(int fromPoint, int toPoint, Piece piece){
	
		if(fromPoint != -1 && toPoint != -1){
			int[] twoMove = null;
			int[] diceMidPoints = null;
			Backgammon.ValidMoves.MoveState moveState = backgammon.validMoves.MovePattern(fromPoint, toPoint, out twoMove, out diceMidPoints);
			if(moveState == Backgammon.ValidMoves.MoveState.NORMAL){ // One move by new points
				backgammon.Move(fromPoint, toPoint);
			}else if(moveState == Backgammon.ValidMoves.MoveState.DOUBLE_NEED_MID){
				backgammon.Move(fromPoint, twoMove[0], toPoint);
			}else if(moveState == Backgammon.ValidMoves.MoveState.DOUBLE_NEED_MID_AND_SELECT){
                
				// 片側しかいないとき、合流地点が一個しかない時は、自動的にそこへ移動する。
				if(diceMidPoints.Length == 1){
					// With one candidate middle point it is used; with more, the larger of
					// twoMove[0] and twoMove[1] is used, so twoMove {5, 8} goes through point 8.
					backgammon.Move(fromPoint, diceMidPoints[0], toPoint);
				}else{
					// 思い切って二個目の目に合わせて置いて見る。
					backgammon.Move(fromPoint, Mathf.Max(twoMove[1], twoMove[0]), toPoint);	
				}
			}else if(moveState == Backgammon.ValidMoves.MoveState.MORE_DOUBLE_NEED_NO){
				backgammon.Move(fromPoint, toPoint); // Hit、色チェンジ
			}else if(moveState == Backgammon.ValidMoves.MoveState.BACK){
				// 戻る動きも合流地点を作りに行く。
				backgammon.Move(fromPoint, toPoint);
			}else if(moveState == Backgammon.ValidMoves.MoveState.BACK_FORWARD){
				// 戻る動きも合流地点を作りに行く。
				backgammon.BackForwardMove(fromPoint, toPoint);
			}else if(moveState == Backgammon.ValidMoves.MoveState.NONE){
				AdjustPiecePosition();
            		}else if(moveState == Backgammon.ValidMoves.MoveState.ONE_OR_TWO){
                		backgammon.Move(fromPoint, toPoint);
            		}else{
                
            		}
			return moveState;
			
		}else{
			AdjustPiecePosition();
			return Backgammon.ValidMoves.MoveState.NONE;
		}
	}
	
	
	/// <summary>
	/// Clears all three selection modes, the selected piece and the effects; callers run it before
	/// starting a new interaction or after finishing one.
	/// </summary>
	protected void PieceMoveStateReset(){
		this.twoMoveSelectPoint[0] = -1;
		DismissAllEffect();
		
		tapSelectFromPoint = -1;
		tapSelectToPoint = -1; 
        	selectedPiece = null;
	}
	
	/// <summary>
	/// Keeps at most one selection rectangle: the previous id is erased before the new one is
	/// stored.
	/// </summary>
	private void HighlightCurrentSelecteArea(int point){ // areaだけ特殊処理したいので、ハードコードしてしまう。
		
		SingletonMonoBehaviour<BoardEffect>.Instance.Erase(currentHighlightAreaID, 0.0f);
		currentHighlightAreaID = ShowPointAreaEffects(point, backgammon.IsBlackTurn());
	}
	
	
	
	/// <summary>
	/// A tap on the cube offers a double only when the side on turn holds the right to double.
	/// </summary>
	public virtual void DidTapDoubleDice(DoublingDice dice){
		
		if(backgammon.HasDoubleRight()){		
			backgammon.Double(CountDownTime());		
		}
	}
	
	protected void ThrowDoublingDice(int rate){
		ThrowDoublingDice(rate, backgammon.rightToDouble);
	}
	
	/// <summary>
	/// Slides the cube toward its owner: BLACK to the top, WHITE to the bottom. EVERY (cube not yet
	/// owned) leaves it where it is.
	/// </summary>
	protected void ThrowDoublingDice(int rate, Backgammon.RightToDouble right){
		switch(right){
		
		case Backgammon.RightToDouble.EVERY:
			return;
		
		case Backgammon.RightToDouble.BLACK:			
			doublingDice.MoveTopAndChangeRate(rate);
			break;
		
		case Backgammon.RightToDouble.WHITE:			
			doublingDice.MoveBottomAndChangeRate(rate);			
			break;
		}
	}
	
	protected void SetDoublingDice(){
		SetDoublingDice(backgammon.Rate, backgammon.rightToDouble);
	}
	
	/// <summary>
	/// Places the cube without animation; EVERY puts it in the centre.
	/// </summary>
	protected void SetDoublingDice(int rate, Backgammon.RightToDouble right){			
	
		switch(right){
		case Backgammon.RightToDouble.EVERY:
			doublingDice.SetCenter(rate);
			break;
		
		case Backgammon.RightToDouble.BLACK:
			doublingDice.SetTop(rate);
			break;
		
		case Backgammon.RightToDouble.WHITE:
			doublingDice.SetBottom(rate);
			break;
		}
	}
	
	protected void ShowFadeSprite(string spriteName, bool black, float scale = 1.0f){
		GetFadeSprite(spriteName, black, scale).GetComponent<FadeInOut>().Show();
	}
	
	/// <summary>
	/// Builds a fade-in/out banner under the "Panel5" object using the game atlas. For black, the y
	/// of the centre, start and end positions is flipped, so the banner plays on black's half.
	/// </summary>
	protected GameObject GetFadeSprite(string spriteName, bool black, float scale = 1.0f){

		GameObject doubleSprite = (GameObject)Instantiate(FadeInOutPrefab);
		doubleSprite.transform.parent = GameObject.Find("Panel5").gameObject.transform;
		doubleSprite.layer = GameObject.Find("Panel5").layer;
		
		doubleSprite.GetComponent<UISprite>().atlas = gref.RefGameAtlas.GetComponent<UIAtlas>();
		doubleSprite.GetComponent<UISprite>().spriteName = spriteName;
		doubleSprite.GetComponent<FadeInOut>().SpriteScale = scale;
		if(black){
			doubleSprite.GetComponent<FadeInOut>().centerPosition.y *= -1;
			doubleSprite.GetComponent<FadeInOut>().fromPosition.y *= -1;
			doubleSprite.GetComponent<FadeInOut>().toPosition.y *= -1;
		}
		doubleSprite.transform.position = doubleSprite.GetComponent<FadeInOut>().centerPosition;
		return doubleSprite;
	}
	
	protected void TakeResponse(bool black){
		ShowFadeSprite("take", black, 1.3f);				
	}
	protected void DoubleResponse(bool black){
		ShowFadeSprite("double", black, 1.3f);			
	}
	
    	/// <summary>
    	/// Hides both clocks and fades out the music when the model starts a game.
    	/// </summary>
    	public virtual void DidStartGame(Backgammon backgammon, int whiteDice, int blackDice, int[] automaticDoubleDices){
		
		BlackTimeLabel.gameObject.SetActive(false);
		WhiteTimeLabel.gameObject.SetActive(false);

		GameBGM gameBGM = SingletonMonoBehaviour<GameBGM>.Instance.GetComponent<GameBGM>();
		gameBGM.FadeOut(0.3f);
		

    }
   
    public virtual void DidMove(Backgammon backgammon, Backgammon.MoveInfo info){
      
		Move(info, backgammon.IsBlackTurn());
    }
	
	//Copy of DidMove added isBlackTurn argument.
	//This method used from Review
	public virtual void Move(Backgammon.MoveInfo info, bool isBlackTurn, bool countPip=true){
		// Applies one model move to the sprites in two phases. First every TmpMove is moved in the
		// lists right away and end-of-path hits are sent to the bar, so the lists match the model.
		// Then one table per path step is built for FireEffectInfo, which plays the steps one
		// after another.
		if(countPip)
      		{
        		UpdatePipLabel();
      		}
      
      		// Ends as the length of the longest Moves path. With paths of lengths 3 and 2 it
      		// becomes 3, giving three tables: step 0 holds both first segments, step 1 holds the
      		// longer path's second segment, and step 2 is empty.
      		int fromIndex=0;
      
      		int hitCount = 0;
		
		RemoveAllNullPiece();
		
		for(int i=0;i<info.tmpMoves.Length;++i){
			Backgammon.TmpMove move = info.tmpMoves[i];
			
			// The dragged sprite, if any, is used for the first TmpMove only and then cleared;
			// later moves take the top piece of their source.
			if(this.selectedPiece != null){
				
				MovePiece(this.selectedPiece, move.FromPoint, move.ToPoint, isBlackTurn);	
			}else{
				MovePiece(move.FromPoint, move.ToPoint, isBlackTurn);
			}
			this.selectedPiece = null;
			
			// When the last step lands on a lower number than the step before it and ToHit is set,
			// the opponent piece on the mirrored spot goes to the bar: a final step 8 to 3 sends
			// the piece on the opponent's point 22 to 25.
			if(move.Moves[move.Moves.Length-2] > move.ToPoint){ // Back
				if(move.ToHit){
					//Hit play
					MovePiece(25-move.ToPoint, 25, !isBlackTurn);
					ShowPieceMoveHitEffects(25-move.ToPoint, 25, !isBlackTurn);
					hitCount = 1;
				}
			}
			
			// When the first step goes up in number and HitPoints[0] is set, an opponent piece
			// comes back from its bar to the mirrored source: from 4 it returns to the opponent's
			// point 21.
			if(move.FromPoint < move.Moves[1]){ // from forward to
				if(move.HitPoints[0]){
					// Back Forward hit play
					MovePiece(25, 25-move.FromPoint, !isBlackTurn);
					ShowPieceMoveHitEffects(25, 25-move.FromPoint, !isBlackTurn);
				}
			}
			

			// One hit sound covers the whole move; otherwise the normal move sound plays.
			fromIndex = move.Moves.Length > fromIndex ? move.Moves.Length : fromIndex;
		}
		if(hitCount == 1){
			gameSoundEffect.PlayOneShot(gameSoundEffect.HitMove);
		}else{
			gameSoundEffect.PlayOneShot(gameSoundEffect.NormalMove);
		}

		// Table i holds segment i of every path that is long enough, plus any delayed hit actions
		// for that step.
		List<Hashtable> allMove = new List<Hashtable>();
		for(int i=0;i<fromIndex;++i){
			List<int> toIndexPoints = new List<int>();
			List<int> fromIndexPoints = new List<int>();
			List<Action> actions = new List<Action>();
				
			for(int j=0;j<info.tmpMoves.Length;++j){
				Backgammon.TmpMove move = info.tmpMoves[j];
				if(move.Moves.Length > i + 1){
					int from = move.Moves[i];
					int to = move.Moves[i+1];
					fromIndexPoints.Add(from);
					toIndexPoints.Add(to);
					
					
					// On a downward segment, an opponent piece hit by the previous step is sent to
					// the bar here, except on the last step, which the end-of-path handling above
					// covers. The piece is marked isDelayAdjust so AdjustPiecePosition leaves it
					// in place until its action runs with the step's arrows.
					if(from > to){
						

						// arrowが動いた結果、hitが重なって出ないように
						if(move.HitPoints.Length > i-1 && i-1 >= 0 && move.HitPoints[i-1] && i!=fromIndex-1){

							// If the opponent piece is no longer on that spot, the delayed hit is
							// skipped.
							if(Pieces(25 - from, !isBlackTurn).Count < 1){
								continue;
							}

							Piece hittedPiece = (Piece)Pieces(25 - from, !isBlackTurn)[0];
							hittedPiece.isDelayAdjust = true;
							MovePiece(25 - from, 25, !isBlackTurn);
							
							actions.Add(()=>{
								ShowPieceMoveHitEffects(25 - from, 25, !isBlackTurn);
								gameSoundEffect.PlayOneShot(gameSoundEffect.HitMove);
								hittedPiece.isDelayAdjust = false;
								AdjustPiecePosition();
							});
							
							
						}	
					}else if(move.HitPoints[i] && from != move.FromPoint){
						// Hittingしている。
						Piece hittedPiece = (Piece)Pieces(25, !isBlackTurn)[0];
						// Upward segment with a hit flag away from the source: an opponent piece
						// returns from its bar to the mirrored spot, again delayed until its step
						// plays.
						hittedPiece.isDelayAdjust = true;
						
						MovePiece(25, 25-from, !isBlackTurn);
						
						actions.Add(()=>{
							ShowPieceMoveHitEffects(25, 25-from, !isBlackTurn);
							hittedPiece.isDelayAdjust = false;
							AdjustPiecePosition();
    					});
					}
				}
			}
			
			// Keys read by FireEffectInfo; optional keys it also reads (colors, dismiss, end,
			// fromIndexPlus, toIndexPlus) are not set here.
			Hashtable table = new Hashtable();
			table["isBlack"] = isBlackTurn;
			table["toPoints"] = toIndexPoints.ToArray();
			table["fromPoints"] = fromIndexPoints.ToArray(); 
			table["actions"] = actions.ToArray();
			
			allMove.Add(table);
		}
		
		// Snaps every piece not marked isDelayAdjust, starts the stepped effects, then refreshes
		// the undo and change-turn buttons for the new model state.
		AdjustPiecePosition();
		StartCoroutine(FireEffectInfo(allMove.ToArray()));
		UpdateUndoButtonStatus(); 
		UpdateChangeTurnButtonStatus();
		
	}
	
	public virtual void DidActiveBestAction(bool isActive, Backgammon backgammon){ 
		
	}
	public virtual void DidSetBestAction(int actionid, Backgammon backgammon){ 
		
	}
    
	
	/// <summary>
	/// Clears the finished turn's dice, highlights, effects, placeholders and buttons and disables
	/// all pieces; the null check covers a call before the dice exist.
	/// </summary>
	public virtual void WillChangeTurn(Backgammon backgammon, bool isYourTurnEnd){
		
		if(dice0 == null) return;
			
		dice0.Dismiss();
		dice1.Dismiss();
			
		dice0.highlight(false);
		dice1.highlight(false);
			
		ChangeTurnButton.gameObject.SetActive(false);
		
		UpdateAllPieceDisable();
		
		DehighlightTwos(); 
		
		DismissAllEffect(true);
		
		RemoveAllNullPiece();
		
		DismissUndoButton();
		
	}
	
	/// <summary>
	/// Rolls the next turn's dice here with GetDice and hands them to the model before the
	/// roll-or-double choice is shown, then starts the clock.
	/// </summary>
	public virtual void DidChangeTurn(Backgammon backgammon, bool isYouTurn){
		
		int[] dices = GetDice();
		backgammon.SetDice(dices[0], dices[1]);
		
		
		CountDownStart();
		ShowDecideDouble();
		UpdateUndoButtonStatus();
		
		RemoveDammyPieces();
	}
	
	protected void UpdatePipLabel(){
      		gref.WhitePipLabel.GetComponent<UILabel>().text = ""+backgammon.Pip(false);
      		gref.BlackPipLabel.GetComponent<UILabel>().text = ""+backgammon.Pip(true);
	}
	
    /// <summary>
    /// Runs when the clock switches sides. Music starts only if none is playing and the cube is
    /// still at 1. The side on the clock is shown at full strength and the other is dimmed, and the
    /// board halves and background colour follow the side to move.
    /// </summary>
    public virtual void DidChangeUseTime(Backgammon backgammon, bool nextTurnBlack){
		
		gref.SuggestMeter.SetActive(false);
		
	    	GameBGM gameBGM = SingletonMonoBehaviour<GameBGM>.Instance.GetComponent<GameBGM>();
	    	if(!gameBGM.IsPlaying() && backgammon.Rate == 1){
		    	BackgammonBGM.PlayGame(gameBGM);
	    	}
		
		foreach(GameObject go in gref.DeactiveObjectsTillStartGame){
			go.SetActive(true);
		}
		
	    
	    	DeactivateAllBestParticles();
	    	
		UpdatePipLabel();    
		canUserInteractionEnabled = true;
		
		float animeDuration = 0.15f;
		
		
		// isWhite follows whose clock runs, while the background sprites and board halves follow
		// nextTurnBlack.
		bool isWhite = !backgammon.IsUseBlackTime;
		
		GameObject blackBGSprite = GameObject.Find("BlackBGSprite").gameObject;
		GameObject whiteBGSprite = GameObject.Find("WhiteBGSprite").gameObject;
		
		GameObject activeGO = nextTurnBlack ? blackBGSprite : whiteBGSprite;
		GameObject nonActiveGO = !nextTurnBlack ? blackBGSprite : whiteBGSprite;
		
		TweenAlpha.Begin(activeGO, animeDuration, 1);
		TweenAlpha.Begin(nonActiveGO, animeDuration, 0);
		
		gref.WhiteAvatarTexture.GetComponent<UITexture>().color =isWhite ? activeColor : nonactiveColor; 
		gref.BlackAvatarTexture.GetComponent<UITexture>().color = !isWhite ? activeColor : nonactiveColor; 
		
		
		NGUIUtility.SetUILabelAlpha(gref.WhiteRatingLabel, isWhite ? 1 : 0.5f);
		NGUIUtility.SetUILabelAlpha(gref.BlackRatingLabel, !isWhite ? 1 : 0.5f);
		NGUIUtility.SetUILabelAlpha(gref.WhiteNameLabel, isWhite ? 1 : 0.5f);
		NGUIUtility.SetUILabelAlpha(gref.BlackNameLabel, !isWhite ? 1 : 0.5f);
		
		TweenAlpha.Begin(isWhite ? WhiteTimeLabel.gameObject : BlackTimeLabel.gameObject, animeDuration, activeAlpha);
		TweenAlpha.Begin(!isWhite ? WhiteTimeLabel.gameObject : BlackTimeLabel.gameObject, animeDuration, nonactiveAlpha);
		
		GameObject blackDown = GameObject.Find("Board(Black_Upper)").gameObject;
		GameObject blackUp = GameObject.Find("Board(White_Upper)").gameObject;
		GameObject whiteDown = GameObject.Find("Board(Black_Lower)").gameObject;
		GameObject whiteUp = GameObject.Find("Board(White_Lower)").gameObject;
		// For an active half it enables a TweenAlpha from 1 to 0.3; for an inactive half it
		// replays, resets and disables the tween, which leaves it at its start value.
		Action<GameObject, bool> tweenUpdate = (GameObject b, bool active)=>{
			TweenAlpha tween = b.GetComponent<TweenAlpha>();
			if(active){
				tween.from = 1;
				tween.to = 0.3f;
				tween.enabled = true;
			}else{
				tween.Play(true);
				tween.Reset();
				tween.enabled = false;
			}

		};
		
		tweenUpdate(blackDown, nextTurnBlack);
		tweenUpdate(whiteDown, nextTurnBlack);
		tweenUpdate(blackUp, !nextTurnBlack);
		tweenUpdate(whiteUp, !nextTurnBlack);
		
		UnityEngine.Camera mainCamera = GameObject.Find("BGCamera").GetComponent<UnityEngine.Camera>();
		
		mainCamera.backgroundColor = nextTurnBlack ? new Color32(212,30,30,255) : new Color32(197,197,197,255);
    }
	
	public virtual void DidSetDice(Backgammon backgammon, int d0, int d1){
		
		
	}


	
	/// <summary>
	/// Shows the undo button, then rolls the dice once the roll/double choice has faded out.
	/// </summary>
	public virtual void DidRoll(Backgammon backgammon){
		
		ShowUndoButton();
		
		DismissDecideDouble(()=>{
			DiceRoll();		
		});
	}
	
	protected void DidDoubleCommonAction(){
		gameSoundEffect.PlayOneShot(gameSoundEffect.Double);
	}
    
	/// <summary>
	/// Moves the cube toward the side that now holds the right to double with the new rate, then
	/// swaps the roll/double choice for the take/pass choice.
	/// </summary>
	public virtual void DidDouble(Backgammon backgammon, bool isNextRightBlack, int nextRate){
		
		DidDoubleCommonAction();
		
		UpdateChangeTurnButtonStatus(false);
		
		doublingDice.IsAceEffect = isAce;	
		if(isNextRightBlack){
			doublingDice.MoveTopAndChangeRate(nextRate, true);
		}else{
			doublingDice.MoveBottomAndChangeRate(nextRate, true);	    	
		}
		
		DismissDecideDouble();
		ShowDecideDoubleTakeOrPass();
	}
	/// <summary>
	/// Switches to the doubling music after a take, unless it is turned off or the last-run music
	/// has already started.
	/// </summary>
	protected void DidTakeCommonAction(){
		gameSoundEffect.PlayOneShot(gameSoundEffect.Take);
		
		if(takePlayDoubleBGMOn && !lastRunBGM){
			GameBGM bgm = SingletonMonoBehaviour<GameBGM>.Instance.GetComponent<GameBGM>();
			bgm.FadeOut(0.2f, ()=>{
				BackgammonBGM.PlayDouble(bgm, backgammon.Rate);
			});
		}
	}
	
    	public virtual void DidTake(Backgammon backgammon){
        	
		DidTakeCommonAction();

		TakeResponse(backgammon.IsBlackTurn());

		DismissDecideDoubleTakeOrPass();

		// After a take, a player for whom IsDance reports true passes the turn straight away;
		// otherwise the dice are rolled.
		if(backgammon.IsDance()){
			backgammon.ChangeTurn(CountDownTime());
		}else{
			ShowUndoButton();
			DiceRoll();
		}
    	}
	
	protected void DidPassCommonAction(){
		gameSoundEffect.PlayOneShot(gameSoundEffect.Pass);
	}
    	
	

    	public virtual void DidPass(Backgammon backgammon){
        
		DidPassCommonAction();

		DismissDecideDoubleTakeOrPass();


		doublingDice.doublingDiceEffect.Roll(backgammon.Rate, 0.5f);
    	}

	
    	/// <summary>
    	/// Fills the end screen from white's side. An UNDECIDED kind is replaced by
    	/// PossibleMaxResignType for the side whose clock runs. totalPoint is GetRate(kind) times
    	/// double_rate, so a kind worth 2 with a double rate of 4 gives 8.
    	/// </summary>
    	public virtual void DidEndGame(Backgammon backgammon, Backgammon.GameResult blackResult, Backgammon.GameResult whiteResult, Backgammon.ResultReason reason, Backgammon.ResultKind kind, int double_rate, int final_rate)	{	

        
		ShowGameEnd((obj) => {
            
			obj.SetDataComplete();
			if(kind == Backgammon.ResultKind.UNDECIDED){
				kind = backgammon.PossibleMaxResignType(backgammon.IsUseBlackTime);			
			}
			obj.result = whiteResult; // WhiteSidePerspective												
			obj.reason = reason;						
			obj.kind = kind;						
			obj.totalPoint = Backgammon.GetRate(kind) * double_rate;		
		});
    	}
	
	
	
	// callback
	/// ****
	
	protected void DiceRoll0(){
		
		// Rolls the model's current dice on the existing dice objects, both in the colour on turn,
		// with no extra delay.
		DiceRollInStart(backgammon.Dice[0], backgammon.Dice[1], backgammon.IsBlackTurn(), backgammon.IsBlackTurn(), null, 0, true);     
	}
	
	
	/// <summary>
	/// Rolls fresh dice objects for the new turn; only the second die gets an end action, so
	/// DidRollAnimation runs once per roll.
	/// </summary>
	protected void DiceRoll(){

		ChangeDice();
		int dnum0 = backgammon.Dice[0];
     		int dnum1 = backgammon.Dice[1];

		DiceRollAndStop(dice0, dnum0, false);
		DiceRollAndStop(dice1, dnum1, true);
		    
	}
	
	
	
	/// <summary>
	/// Creates new dice for the side on turn and points dice0 and dice1 at them; the old ones are
	/// un-highlighted and destroyed one second later so their animation can finish.
	/// </summary>
	protected void ChangeDice(){
	    
	    	GameObject preDice0 = dice0.transform.parent.gameObject;
	    	GameObject preDice1 = dice1.transform.parent.gameObject;
	    
	    	dice0 = CreateDice(backgammon.IsBlackTurn(), false);
	    	dice1 = CreateDice(backgammon.IsBlackTurn(), true);
	    
	    	DelayAction(() => {
		    	
	            	preDice0.GetComponentInChildren<DiceEffect>().highlight(false);
		    	preDice1.GetComponentInChildren<DiceEffect>().highlight(false);
		    
		    	GameObject.Destroy(preDice0);
		    	GameObject.Destroy(preDice1);
	    	}, 1);
	    
	}
	
	private DiceEffect CreateDice(bool black, bool left){
	    	GameObject dicePrefab = DicePrefab;
	    	GameObject dice = (GameObject)Instantiate(dicePrefab);
	    	DiceEffect diceEffect = dice.GetComponentInChildren<DiceEffect>();
                diceEffect.left = left;
	    	dice.GetComponent<UIButtonMessage>().target = gameObject;
		// The tap message sent depends on the left flag and goes to this controller, which handles
		// TapLeftDice and TapRightDice.
		dice.GetComponent<UIButtonMessage>().functionName = left ? "TapRightDice" : "TapLeftDice";
	    	diceEffect.board = boardCoordinate;
	    	diceEffect.SetBlackTexture(black);
	    	diceEffect.IsAceEffect = isAce;
	    	// Parents the dice next to the change-turn button, keeping their local scale and
	    	// position.
	    	NGUIUtility.SetParentRemainLocalScaleAndPosition(diceEffect.gameObject.transform.parent.gameObject, ChangeTurnButton.gameObject.transform.parent.gameObject);
	    
	    	return diceEffect;
	}
		
	private void DiceRollAndStop(DiceEffect dice, int dnum, bool endaction){
		if(endaction){
			dice.EndRollAction = () => {
                		DidRollAnimation();
	    		};
		}
		dice.RollAndStop(dnum);
	}
	
	protected static float START_DICE_ENDROLL_DELAY = 0.1f;
	
	/// <summary>
	/// Rolls both dice for the opening. Only dice0's end drives what follows: after the delay,
	/// endrollaction runs, then DidRollAnimation unless isDidRollAnimationDo is false.
	/// </summary>
	protected void DiceRollInStart(int d0, int d1, bool dice0black, bool dice1black, Action endrollaction, float delay = 0, bool isDidRollAnimationDo = true){		
		
		dice0.SetBlackTexture(dice0black);
		dice1.SetBlackTexture(dice1black);
						
		dice0.Show();
		dice1.Show();
						
		dice0.RollAndStop(d0);
		dice1.RollAndStop(d1);
						
		dice0.EndRollAction = () => {
							
			DelayAction( () => {
								
				if(endrollaction != null){
		  			endrollaction();
				}
								
				if(isDidRollAnimationDo){
					DidRollAnimation();
				}
			}, delay);							
		};
	}
	
	
	/// <summary>
	/// Unlocks the turn after the dice settle: enables movable pieces, refreshes the buttons and
	/// starts the clock.
	/// </summary>
	protected virtual void DidRollAnimation(){
		UpdateAllTurnedPieceEnable();
		UpdateChangeTurnButtonStatus();
		UpdateUndoButtonStatus();
		
		CountDownStart();
	}
	  
	/// <summary>
	/// Timing in seconds for move arrows and their lifetime, also used as the gap between stepped
	/// effects.
	/// </summary>
	private static float EffectLifeTime = 0.3f;
	private static float EffectMoveTime = 0.3f;
	
	/// <summary>
	/// Flashes a centred banner naming the side on turn, shrunk to a third of its pixel-perfect
	/// size.
	/// </summary>
	private void ShowDirection(){
		GameObject showCharacter = (GameObject)Instantiate(FadeInOutPrefab);
		showCharacter.GetComponent<FadeInOut>().centerPosition = new Vector3(0,0,0);
		showCharacter.GetComponent<FadeInOut>().fromPosition = showCharacter.GetComponent<FadeInOut>().centerPosition;
		showCharacter.GetComponent<FadeInOut>().toPosition = showCharacter.GetComponent<FadeInOut>().centerPosition;
		showCharacter.layer = GameObject.Find("Panel5").layer;
		showCharacter.transform.parent = GameObject.Find("Panel5").gameObject.transform;
		showCharacter.GetComponent<UISprite>().atlas = gref.RefGameAtlas.GetComponent<UIAtlas>();
		showCharacter.GetComponent<UISprite>().spriteName = backgammon.IsBlackTurn() ? "black_turn" : "white_turn";
		showCharacter.GetComponent<UISprite>().MakePixelPerfect();
		showCharacter.transform.localScale /= 3;
		showCharacter.GetComponent<FadeInOut>().ShowReverse();
	}
	
	/// <summary>
	/// Briefly highlights every piece on the points returned by validMoves.Points(), then shows the
	/// turn banner.
	/// </summary>
	private void Highlight(){
		RemoveAllNullPiece();
		DismissAllEffect(true);
		
		int[] points = backgammon.validMoves.Points();
		for(int i=0;i<points.Length;++i){
			ArrayList arr = Pieces(points[i]);
			for(int e=0;e<arr.Count;++e){
				if(arr[e] is Piece){
					((Piece)arr[e]).TmpHighlight(0.5f);
				}
			}
		}
		
		ShowDirection();
	}
	

    	/// <summary>
    	/// Setup order matters: the model and all delegates exist before InitGames, the piece lists
    	/// are built by SetBeforeStartGameBoard before DidGameSetting moves pieces out of goal, and
    	/// every piece stays disabled until the opening finishes.
    	/// </summary>
    	public virtual void Start(){
        
		modalUIPanelGameObject.SetActive(true); // Disableで配備しておく。
		
		gref.BestSuggestCurrentAceLabel.SetActive(false);
		gref.BestActionCurrentAceLabel.SetActive(false);
		gref.BestSuggestHintSprite.SetActive(false);
		gref.BestActionHintSprite.SetActive(false);
		gref.MenuObjects.SetActive(false);
		
        	backgammon = new Backgammon();
		
		

		ChangeTurnButton.gameObject.SetActive(false);
		BlackTimeLabel.gameObject.SetActive(false);
		WhiteTimeLabel.gameObject.SetActive(false);

		// Loads the board geometry that every later point and position lookup relies on.
		boardCoordinate.loadScripts("1152_1/board_data");
		EventBoard.Delegate = this;
		doublingDice.Delegate = this;

		backgammon.Delegate = this; 
      	
		backgammon.playerSide = Backgammon.PlayerSide.NoRelation;
    
		dice0.Hide();
		dice1.Hide();
	
		SetBeforeStartGameBoard();
		backgammon.InitGames();
		canUserInteractionEnabled = false;
		
		DidGameSetting();
		
		UpdateAllPieceDisable();
		
		foreach(GameObject go in gref.DeactiveObjectsTillStartGame){
			go.SetActive(false);
		}
		foreach(GameObject go in gref.DeactiveObjectsOnStart){
			go.SetActive(false);
		}
	}
	
	/// <summary>
	/// Re-rolls until the two dice differ, so the opening roll is never a double, then starts the
	/// game with them.
	/// </summary>
	protected virtual void DidGameSetting(){
		int[] dices;
		
		do{
			dices = GetDice();
		}while(dices[0] == dices[1]);
		
		StartGames(dices[0], dices[1]);
	}

	/// <summary>
	/// Creates empty board stacks and puts all 15 pieces of each colour in goal; SetStartGameBoard
	/// later moves them to their starting points.
	/// </summary>
	protected void SetBeforeStartGameBoard(){
		
		for(int i=0;i<24;++i){
			// [point][index]
         		mBlackPiecesOnBoard[i] = new ArrayList();
			mWhitePiecesOnBoard[i] = new ArrayList();
      		}
      
		
		for(int j=0;j<15;++j){
			AddGoalPiece(true);
			AddGoalPiece(false);
		}
		
		
		dice0.HighlightDefaultOff();
		dice1.HighlightDefaultOff();
				
	}
	
	/// <summary>
	/// Once the last opening piece lands, startDiceRoll is invoked by name 0.3 s later.
	/// </summary>
	protected void StartGames(int d0, int d1){
		backgammon.StartGames(d0, d1);
		SetStartGameBoard(() => {
			Invoke("startDiceRoll", 0.3f);
		});
	}
    	
    	
	/// <summary>
	/// Animates each colour's starting pieces out of goal, points 1 to 25 in order, each 0.06 s
	/// after the one before. Goal sprites are taken from the end of the list: the third piece moved
	/// (moveCount 2) uses goal index 12 with a 0.12 s delay. Each goal sprite flies to its slot
	/// and, on arrival, a real board or bar piece is created and moved to its place.
	/// </summary>
	protected void SetStartGameBoard(Action endAction = null){
		
		dice0.Show();
		dice1.Show();
		
		ThrowDoublingDice(backgammon.Rate); 
		
    	bool[] isBlacks = new bool[]{true, false};
		// The loop removes moved goal sprites from copies, so indexing into the original lists
		// stays stable; the copies replace the lists after the loop.
		ArrayList mBlackPiecesOnGoalCopy = new ArrayList(mBlackPiecesOnGoal);
      	ArrayList mWhitePiecesOnGoalCopy = new ArrayList(mWhitePiecesOnGoal);
      		
		for(int i=0;i<2;++i){
			int moveCount = 0;
			for(int point = 1;point <= 25;++point){
				int numberOfPieces = backgammon.NumberOfPieces(point, isBlacks[i]);
				for(int t=0;t<numberOfPieces;++t){
		            	// Loop values are copied into locals so each callback closure keeps its
		            	// own values instead of the loop's final ones.
		            	bool isBlack = isBlacks[i];
					
					int index = 14-moveCount;
					int currentPoint = point;
					int index0 = i;
					int t0 = t;
					int numberOfPieces0 = numberOfPieces;
					
					ArrayList goalPieces = isBlacks[i] ? mBlackPiecesOnGoal : mWhitePiecesOnGoal;
					ArrayList goal = isBlacks[i] ? mBlackPiecesOnGoalCopy : mWhitePiecesOnGoalCopy;
					
					PieceOnGoal pieceOnGoal = (PieceOnGoal)goalPieces[index];
		            	Vector3 fromPosition = pieceOnGoal.transform.position; // 初期位置
					fromPosition.x -= 0.01f;
		            	float delay = moveCount * 0.06f;
					
					goal.Remove(pieceOnGoal);
					
					pieceOnGoal.Move(fromPosition, toGoalAdd:true, delay:delay, durationAdd:0.02f, action:null, callback: ()=>{ 
						gameSoundEffect.PlayOneShot(gameSoundEffect.NormalMove);
						                      
						Piece addedPiece;
						Vector3 toPosition;
						
						if(currentPoint == 25){ // On Bar
							addedPiece = AddPieceOnBar(isBlack);
							toPosition = boardCoordinate.WorldFrameOfPieceOnBar(t0, numberOfPieces0, isBlack)[0];
						}else{
							addedPiece = AddPieceOnBoard(currentPoint, isBlack);
							toPosition = boardCoordinate.WorldFrameOfPieceOnBoard(currentPoint, t0, numberOfPieces0, isBlack)[0]; 
						}
						
						addedPiece.SetEnabled(false);
						// The new piece starts at the goal slot it came from. Only the piece
						// matching the following condition gets endAction: the last piece on its
						// point, of white (index0 == 1), whose goal index equals the goal count
						// the model reports; every other piece just moves.
						addedPiece.transform.position = boardCoordinate.WorldFrameOfPieceOnGoal(index, isBlack)[0];
						
						// まとめ終わった時だけ、End Actionを呼ぶ。
						if(t0 == numberOfPieces-1 && index0 == 1 && index == backgammon.NumberOfPieces(0, isBlack) && endAction != null){				
							addedPiece.Move(toPosition, false, endAction);
						}else{
							addedPiece.Move(toPosition);	
						}
					});
					
					
		            		moveCount++;
				}
			}
		}
						
		// From here on, the goal lists hold only the sprites that stayed in goal.
		mBlackPiecesOnGoal = mBlackPiecesOnGoalCopy;
		mWhitePiecesOnGoal = mWhitePiecesOnGoalCopy;
	}
	
	// Cut Inで使用
    	/* ***** ***** Avatar ***** ***** */
	private GameCutIn gameCutIn(bool black){
		// Cut-in panel shown for the given colour at the start of the game.
		return (black ? gref.CutInBlack : gref.CutInWhite).GetComponent<GameCutIn>();
	}
	/// <summary>
	/// Entries that Unity treats as false, such as destroyed components, are skipped.
	/// </summary>
	private void SetTextures(Texture texture, MonoBehaviour[] monos){
		foreach(var mono in monos){
       		
			if(mono){
				mono.gameObject.GetComponent<UITexture>().mainTexture = texture;
			}
		}
	}
	/// <summary>
	/// Each colour's avatar appears on its cut-in panel and on the board, so both get the same
	/// texture.
	/// </summary>
	protected AvatarTexture[] WhiteAvatarTextures(){
		return new AvatarTexture[]{gameCutIn(false).AvatarTexture.GetComponent<AvatarTexture>(), gref.WhiteAvatarTexture.GetComponent<AvatarTexture>()};
	}
	protected AvatarTexture[] BlackAvatarTextures(){
		return new AvatarTexture[]{gameCutIn(true).AvatarTexture.GetComponent<AvatarTexture>(), gref.BlackAvatarTexture.GetComponent<AvatarTexture>()};
	}
   
	protected void SetWhiteTexture(Texture texture){
		SetTextures(texture, WhiteAvatarTextures());
	}
	protected void SetBlackTexture(Texture texture){
		SetTextures(texture, BlackAvatarTextures());
	}
	/* ***** Avatar ***** */
    	
	//**** NAME
	private void SetName(string uname, GameObject[] gos){
		// Writes the name to every label given: the cut-in label and the board label.
		foreach(var go in gos){
			go.GetComponent<UILabel>().text = uname;
		}
	}
	protected void SetWhiteName(string text){
		SetName(text, new GameObject[]{gameCutIn(false).NameLabel, gref.WhiteNameLabel});
	}
	protected void SetBlackName(string text){
		SetName(text, new GameObject[]{gameCutIn(true).NameLabel, gref.BlackNameLabel});	
	}
	
	// ****  Rating 
	protected void SetRating(int rating, bool black){
		// A negative rating hides the cut-in rating. Otherwise the cut-in shows the number and the
		// board label adds a prefix: 1500 becomes "1500" and "R 1500".
		if(rating < 0){
			gameCutIn(black).Ratings.SetActive(false);
		}else{
			gameCutIn(black).RatingLabel.GetComponent<UILabel>().text = "" + rating;
			(black ? gref.BlackRatingLabel : gref.WhiteRatingLabel).GetComponent<UILabel>().text = "R " + rating;
		}
	}
	protected void SetWhiteRating(int rating){
		SetRating(rating, false);
	}
	
	protected void SetBlackRating(int rating){
		SetRating(rating, true);
	}
	
	// ****  Level 
	protected void SetLevel(float level, bool black){ // level = -1 eq None
		// The level is cut to an integer for display, so 3.7 shows as "3".
		if(level < 0){
			gameCutIn(black).Levels.SetActive(false);
		}else{
			gameCutIn(black).LevelLabel.GetComponent<UILabel>().text = "" + (int)level;
		}
	}
	
	protected void SetWhiteLevel(float level){
		SetLevel(level, false);
	}
	
	protected void SetBlackLevel(float level){
		SetLevel(level, true);
	}
	
	/* ***** ***** ***** ***** comments ***** ***** ***** ***** */
	
	protected void SetComment(string comment, bool black){ // comment = null eq None
		
		// A null comment hides the cut-in comment block.
		if(comment == null){
			gameCutIn(black).Comments.SetActive(false);
		}else{
			gameCutIn(black).CommentLabel.GetComponent<UILabel>().text = "" + comment;
		}
	}
   
	protected void SetWhiteMessage(string message){
		SetComment(message, false);
	}
	
	protected void SetBlackMessage(string message){
		SetComment(message, true);	
	}
	
	/* ***** ***** ***** ***** streak ***** ***** ***** ***** */
	
	protected void SetStreak(int streak, bool black){
		// A negative streak hides the cut-in streak block.
		if(streak < 0){
			gameCutIn(black).Streaks.SetActive(false);
		}else{
			gameCutIn(black).StreakLabel.GetComponent<UILabel>().text = ""+streak;
		}
	}
	
	protected void SetWhiteStreak(int streak){
		SetStreak(streak, false);
	}
	
	protected void SetBlackStreak(int streak){
		SetStreak(streak, true);
	}
	// **** **** **** ****
	
	// **** User Data
	protected void SetUserData(){
		// Turns on the interaction flag when the cut-in ends.
		canUserInteractionEnabled = true;
		
		DelayAction(() => {
		}, 0.2f);
		DelayAction(() => {
		}, 0.01f);
	
	}
    	
	
	/// <summary>
	/// Shows a centred banner for 2.5 s: bname when white is on turn, wname when black is. If
	/// animate is set, its colour tween runs until the banner time ends.
	/// </summary>
	protected void showTurnSprite_(string bname, string wname, float scale, bool animate){
		GameObject doubleSprite = (GameObject)Instantiate(FadeInOutPrefab);
		doubleSprite.GetComponent<FadeInOut>().centerPosition = new Vector3(0.0f, 0f, 0f);
		

		if(!backgammon.IsBlackTurn()){
			doubleSprite.GetComponent<UISprite>().spriteName = bname;
		}else{
			doubleSprite.GetComponent<UISprite>().spriteName = wname;
		}
		
		doubleSprite.GetComponent<UISprite>().atlas = gref.RefGameAtlas.GetComponent<UIAtlas>();
		
		doubleSprite.GetComponent<FadeInOut>().centerPosition = new Vector3(-0.1f, 0, -1.0f);
		doubleSprite.GetComponent<FadeInOut>().fromPosition = doubleSprite.GetComponent<FadeInOut>().centerPosition;
		doubleSprite.GetComponent<FadeInOut>().toPosition = doubleSprite.GetComponent<FadeInOut>().centerPosition;
		

		doubleSprite.layer = GameObject.Find("Panel5").layer;
		doubleSprite.transform.parent = GameObject.Find("Panel5").gameObject.transform;
		
		doubleSprite.GetComponent<FadeInOut>().SpriteScale = scale;
		
		float time = 2.5f;
		doubleSprite.GetComponent<TweenColor>().enabled = animate;
		doubleSprite.GetComponent<FadeInOut>().AppearTime = time;
		doubleSprite.GetComponent<FadeInOut>().ShowReverse();
		
		DelayAction(() => {
			doubleSprite.GetComponent<TweenColor>().enabled = false;
		}, time);

		
	}
	
	/// <summary>
	/// Timeline after the opening dice settle: at 0.8 s the order banner and a voice line chosen by
	/// who is on turn play; at 2.1 s the cut-ins close, the clock side is applied and
	/// startGameAction runs, and at the same moment the dice move to the side on turn.
	/// </summary>
	protected void DismissCutInAction(Action startGameAction){
			
		Action fadeoutReverseCharacter = () => {
			showTurnSprite_("white_turn", "black_turn", 1, true);
            		
			if(backgammon.IsBlackTurn()){
		        	GameBGM.SoundEffect().PlayOneShot(GameBGM.SoundEffect().YouGoSecond);
		    	}else{
		        	GameBGM.SoundEffect().PlayOneShot(GameBGM.SoundEffect().YouGoFirst);
		    	}
	    	};
		
			
		Action afterCutin = () => {
		    	
			gameSoundEffect.PlayOneShot(gameSoundEffect.CutInEnd);
			
			SetUserData();
		    
			DidChangeUseTime(backgammon, backgammon.IsBlackTurn());
			
			startGameAction();	
		    
			foreach(var cutin in new GameCutIn[]{gameCutIn(false), gameCutIn(true)}){
				cutin.Dismiss();
			}
		};
		
		
		Action setOppositeDice = () => {			
		   dice0.GoPosition(backgammon.IsBlackTurn());
		   dice1.GoPosition(backgammon.IsBlackTurn());
		};
		
		if(backgammon.IsBlackTurn()){
			dice0.HelloParticleSystem.Play();
		}else{
			dice1.HelloParticleSystem.Play();
		}
		
		// delay is increased before each call, so each time is the sum of the steps so far.
		float delay = 0;
		DelayAction(fadeoutReverseCharacter, delay+=0.8f);
		
		DelayAction(afterCutin, delay+=1.3f);
		
		// 先行のRollDice
		DelayAction(setOppositeDice, delay+=0);
	}
		
    	/// <summary>
    	/// Invoked by name from StartGames: shows the versus banner and both cut-ins, then 1.2 s
    	/// later rolls the opening dice with dice0 in black and dice1 in white. DidRollAnimation is
    	/// held back from DiceRollInStart and run by DismissCutInAction through startGameAction, so
    	/// it runs once.
    	/// </summary>
    	protected virtual void startDiceRoll()
	{	
        	showTurnSprite_("vs", "vs", 1.3f, true);
	
		gameSoundEffect.PlayOneShot(gameSoundEffect.CutInBegin);
		
		foreach(var cutin in new GameCutIn[]{gameCutIn(false), gameCutIn(true)}){
			cutin.Show();
		}
		
		
		Action startGameAction = () => {
			DidRollAnimation();
		};
		
		Action d = () => {
			DiceRollInStart(backgammon.Dice[0], backgammon.Dice[1], true, false, ()=>{
				DismissCutInAction(startGameAction);
			}, START_DICE_ENDROLL_DELAY, false);
		};
		DelayAction(d, 1.2f);
		
	}
	
	//-------------------------------------------------------------
	
	/* ***** ***** Dice Roll and DecideDouble ***** ***** */
	
	public float DICE_ROLL_DELAY = 0.2f;
	public float DISMISS_DOUBLE_OR_ROLL_FADEOUT_TIME = 0.15f;
	
	/// <summary>
	/// Fades the mask panel to alpha t over DISMISS_DOUBLE_OR_ROLL_FADEOUT_TIME. The callback fires
	/// after DICE_ROLL_DELAY, a separate timer from the fade, and nothing happens when no mask
	/// panel is set.
	/// </summary>
	protected void ShowMaskPanel(float f, float t, Action callback = null){
	
		if(maskPanel == null) return;
		float time = DISMISS_DOUBLE_OR_ROLL_FADEOUT_TIME;
		TweenAlpha.Begin(maskPanel.gameObject, time, t);
		
		if(callback != null){
			DelayAction(callback, DICE_ROLL_DELAY);
		}
	}
	
	protected virtual void UpdateAllTurnedPieceEnable(){

		EnableMovablePieceOnly();
	}
	
	/// <summary>
	/// Disables every piece sprite and the board collider, so no touch reaches the game until
	/// pieces are enabled again.
	/// </summary>
	protected virtual void UpdateAllPieceDisable(){
	
		ArrayList AllPieces = AllPiecesOnGame();
		
		for(int i=0;i<AllPieces.Count;++i){
			Piece p = (Piece)AllPieces[i];
			p.SetEnabled(false);
		}
		
		// タッチ関連
        	EventBoard.SetEnabled(false);
	}
	
	/// <summary>
	/// For points 0 to 25, the side on turn's pieces are enabled only on points the model lists as
	/// movable sources; the other side's pieces are always disabled. The board collider is turned
	/// back on.
	/// </summary>
	protected virtual void EnableMovablePieceOnly(){
	
		int[] movableFromPoints = backgammon.MovableFromPoints();
				
		for(int p = 0;p <= 25;p++){
			ArrayList myPieces = Pieces(p, backgammon.IsBlackTurn());
		    ArrayList mEnemyPieces = Pieces(p, !backgammon.IsBlackTurn());	
			
			bool active = !(Array.IndexOf(movableFromPoints, p) == -1);
			for(int i=0;i<myPieces.Count;++i){
				Piece myPiece = (Piece)myPieces[i];
				myPiece.SetEnabled(active);
			}
			for(int i=0;i<mEnemyPieces.Count;++i){
				Piece enemyPiece = (Piece)mEnemyPieces[i];
				enemyPiece.SetEnabled(false);
			}
				
		}
	
		// タッチ関連
        	EventBoard.SetEnabled(true);
   	}
	
	
	protected virtual void ShowDecideDoubleTakeOrPass(){
		
		CountDownStart();
		UpdateAllPieceDisable();
		
		for(int i=0;i<TakeOrPassUIs.Length;++i){
			TakeOrPassUIs[i].SetActive(true);
		}
		
		ShowMaskPanel(0.0f, 1.0f);
		// TakeOrPassUIs needs at least three entries, and the third needs a TweenAlpha, which is
		// restarted on each show.
		TakeOrPassUIs[2].GetComponent<TweenAlpha>().Reset(); // resets the animation to its beginning
		TakeOrPassUIs[2].GetComponent<TweenAlpha>().Play(true); //Starts the playback of the animation
	}
	
	protected virtual void DismissDecideDoubleTakeOrPass(){

		UpdateAllTurnedPieceEnable();
		
		for(int i=0;i<TakeOrPassUIs.Length;++i){
			TakeOrPassUIs[i].SetActive(false);
		}
		ShowMaskPanel(1.0f, 0.0f);
	}
	
	
	/// <summary>
	/// Locks the pieces and shows Roll over the side on turn's dice position and Double over the
	/// opposite one, Double only when the right to double is held.
	/// </summary>
	protected virtual void ShowDecideDouble(){
		
		UpdateAllPieceDisable();
		
		doublingDice.topDirectionEnable = !backgammon.IsBlackTurn();
		
		RollButton.gameObject.SetActive(true);
		DoubleButton.gameObject.SetActive(backgammon.HasDoubleRight());
		
		Vector3 rollPosition = boardCoordinate.WorldPositionOfDiceCenter(backgammon.IsBlackTurn());
		Vector3 doublePosition = boardCoordinate.WorldPositionOfDiceCenter(!backgammon.IsBlackTurn());
		
		RollButton.transform.position = rollPosition;
		// The local z is set back to 0 after placing by world position, so the button stays on its
		// panel's plane.
		RollButton.transform.localPosition = new Vector3(RollButton.transform.localPosition.x, RollButton.transform.localPosition.y, 0);
		
		DoubleButton.transform.position = doublePosition;
		DoubleButton.transform.localPosition = new Vector3(DoubleButton.transform.localPosition.x, DoubleButton.transform.localPosition.y, 0);
		
		// isShowDecideDouble becomes true only in the mask callback; UpdateUndoButtonStatus reads
		// it to keep undo hidden while the choice is shown.
		UndoButton.gameObject.SetActive(false);
		
		
		// call [didShow]
		ShowMaskPanel(0.0f, 1.0f, () => {isShowDecideDouble = true;});
	}
	
	
	protected virtual void DismissDecideDouble(Action callback = null){
		
		UpdateAllTurnedPieceEnable();
		
		DoubleButton.gameObject.SetActive(false);
		RollButton.gameObject.SetActive(false);

		// The flag is cleared and the callback runs only after DICE_ROLL_DELAY, so a roll started
		// from here waits for the choice to leave.
		ShowMaskPanel(1.0f, 0.0f, () => {isShowDecideDouble = false; if(callback != null) callback();});
	}
	
	/// <summary>
	/// Repositions the undo button and disables it, leaving whether it is shown as it was.
	/// </summary>
	protected void ShowUndoButton(){
		UpdateUndoButtonStatus(false);
	}
	
	protected void DismissUndoButton(){
		UpdateUndoButtonStatus(false);
	}
	
	
	/// <summary>
	/// The undo button is shown only while a side is moving or in the first turn and the
	/// roll/double choice is not up; it is enabled only when the model can undo.
	/// </summary>
	protected virtual void UpdateUndoButtonStatus(){
		
		if(!this.enabled || UndoButton == null) return;
		if(backgammon.gameState == Backgammon.GameState.WhiteMoving || backgammon.gameState == Backgammon.GameState.BlackMoving || backgammon.gameState == Backgammon.GameState.FirstTurn){
			if(!isShowDecideDouble){
				UndoButton.gameObject.SetActive(true);
				UpdateUndoButtonStatus(backgammon.CanUndo());
				return;
			}
		}
		
		UndoButton.gameObject.SetActive(false);
	}
	/// <summary>
	/// Places the button at the opposite dice position and moves it to local z -100 so it draws in
	/// front of the board.
	/// </summary>
	protected void UpdateUndoButtonStatus(bool e){
		
		if(UndoButton == null) return;
		
		UndoButton.isEnabled = e;
		Vector3 undoPosition = boardCoordinate.WorldPositionOfDiceOpposite(backgammon.IsBlackTurn());
		UndoButton.transform.position = undoPosition;
		Vector3 lpos = UndoButton.transform.localPosition; lpos.z = -100;
		UndoButton.transform.localPosition = lpos;
	}

	//**** Current available Dice 
	protected void UpdateCurrentDiceStatus(){
		
		// With doublets the four moves are drawn as halves of the two dice, used from dice0 first:
		// 3 unused leaves dice1 whole and dice0 half, and 1 unused leaves dice1 half and dice0
		// gone.
		if(backgammon.IsDiceDoublets()){ // doublets times
			int unUsedRolsCount = backgammon.UnusedRolls.Length;
			switch(unUsedRolsCount){
			default: break;
			case 4: dice1.EraseNone();dice0.EraseNone(); break;
			case 3: dice1.EraseNone(); dice0.EraseHalf(); break;
			case 2: dice1.EraseNone(); dice0.EraseFull(); break;
			case 1: dice1.EraseHalf(); dice0.EraseFull(); break;
			case 0: dice1.EraseFull();dice0.EraseFull(); break;
			}
		}else{ // normal
			dice0.EraseFull();
			dice1.EraseFull();
			
			// Otherwise both dice are erased, then each die whose number is still unused is
			// restored: with dice0 = 5, dice1 = 2 and only 2 unused, only dice1 reappears.
			int[] unusedRolls = backgammon.UnusedRolls;
			for(int i=0;i<unusedRolls.Length;++i){
				if(dice0.Number == unusedRolls[i]){
					dice0.EraseNone();
				}else if(dice1.Number == unusedRolls[i]){
					dice1.EraseNone();
				}
			}
			
		}
		// The dice animate when the turn can be ended.
		dice0.highlight(backgammon.CanChangeTurn()); // only switching the animation.
		dice1.highlight(backgammon.CanChangeTurn());
	}
	
	/// <summary>
	/// Updates the dice, shows change-turn only when the turn can end and places it at the dice
	/// centre; the two-piece markers are redrawn one frame later, then movable pieces are enabled
	/// again.
	/// </summary>
	protected virtual void UpdateChangeTurnButtonStatus(){
	
		// ここでCurrentのDiceの状態が終えるようになる。
		UpdateCurrentDiceStatus();
		
		UpdateChangeTurnButtonStatus(backgammon.CanChangeTurn());
		
		Vector3 position = boardCoordinate.WorldPositionOfDiceCenter(backgammon.IsBlackTurn());
		ChangeTurnButton.transform.position = position;
		
		Vector3 lpos = ChangeTurnButton.transform.localPosition; lpos.z = -100;
		ChangeTurnButton.transform.localPosition = lpos;
		
		DelayOneFrameAction(()=>{
			DehighlightTwos();
			HighlightTwos();
		});
		UpdateAllTurnedPieceEnable();
	}
	
	
	protected void UpdateChangeTurnButtonStatus(bool enable){
		
		ChangeTurnButton.gameObject.SetActive(enable);
	  	
	} 
	
	/// <summary>
	/// Rolls for the turn, passing the remaining clock time.
	/// </summary>
	public virtual void NotDouble(){
      		if(!this.enabled) return;
     		
		if(backgammon.IsDance()){ // ダンスのHandling.
	  		backgammon.Roll(CountDownTime());
		}else{
	  		backgammon.Roll(CountDownTime());
		}
  	}
 	
	
	/// <summary>
	/// Each button action checks that the controller is enabled and passes CountDownTime, which
	/// also stops the clock.
	/// </summary>
	public virtual void Double(){
		if(!this.enabled) return;
		
		if(backgammon.HasDoubleRight()){
	  		backgammon.Double(CountDownTime());
		}
	}
	
	
	public virtual void ChangeTurn(){
		if(!this.enabled) return;
	
		backgammon.ChangeTurn(CountDownTime());
	}

	public virtual void DoubleTake(){
		if(!this.enabled) return;
		
		backgammon.TakeDouble(CountDownTime());
	}
	
	
	/// <summary>
	/// A pass is sent to the model as a loss with reason PASS.
	/// </summary>
	public virtual void DoublePass(){ // 負けの処理
		if(!this.enabled) return;
	
		backgammon.Lose(CountDownTime(), Backgammon.ResultReason.PASS);
	}

	// ***** *****
	
	public virtual void TapLeftDice(){
		
		// Shows moves for the left die's number and briefly highlights that die.
		HighlightMovable(dice0.Number);		
		dice0.TmpHighlight(1f);
	}
	public virtual void TapRightDice(){
		
		HighlightMovable(dice1.Number);
		dice1.TmpHighlight(1f);
	}
	/// <summary>
	/// Undo runs only while the controller is enabled and the model allows it.
	/// </summary>
	public void Undo(){
		if(this.enabled){
	        if(backgammon.CanUndo()){
			    backgammon.Undo();
			}
		}
    }
	
	
	/// <summary>
	/// Animates both ways to play a two-step move: a yellow path through midPoints[0] and a cyan
	/// one through midPoints[1], each as two segments 0.5 s apart. After the last segment the whole
	/// cycle repeats 1.5 s later, until slot 0 of twoMoveSelectPoint goes back to -1.
	/// </summary>
	private void MoveEffectTwoSelect(int fromPoint, int toPoint, int[] midPoints){
		SingletonMonoBehaviour<BoardEffect>.Instance.Erase(BoardEffect.Type.PieceComplementOutline, 0.0f);
		bool isBlackTurn = backgammon.IsBlackTurn();
		int[,] points = new int[2,3]{{fromPoint, midPoints[0], toPoint},{fromPoint, midPoints[1], toPoint} };
		
		for(int i=0;i<2;++i){
			for(int j=0;j<2;++j){
				Vector2 startPosition = EndPiecePosition(points[i,j], isBlackTurn, j==0 ? -1 : 0, -1); 
				Vector2 endPosition = EndPiecePosition(points[i,j+1], isBlackTurn, 0);
				Color color = i == 0 ? Color.yellow : Color.cyan;
				color.a = 0.7f;
				bool isEnd = i==1 && j==1;
				int j0 = j;
				DelayAction(()=>{
					// Checked inside every delayed step, so clearing the selection stops the loop
					// at its next step.
					if(twoMoveSelectPoint[0] == -1){
	                	return;
	            	}
					effectIDs.Add(SingletonMonoBehaviour<BoardEffect>.Instance.Set(BoardEffect.Type.PieceMove, startPosition, endPosition, color, 0.5f, 0.5f));
					if(j0 == 1){
						SingletonMonoBehaviour<BoardEffect>.Instance.Set(BoardEffect.Type.PieceComplementOutline, startPosition, 0.5f, tmp:true, color:color);
					}
					
					if(isEnd){
						DelayAction(()=>{
							if(twoMoveSelectPoint[0] == -1){
	                			return;
							}
							MoveEffectTwoSelect(fromPoint, toPoint, midPoints); 
						}, 1.5f);
					}
					
				}, j*0.5f);
			}
		}
	}
	/// <summary>
	/// Puts a marker at the top of each point that the model says two pieces can reach together;
	/// the ids replace the previous set, so DehighlightTwos can remove them.
	/// </summary>
	protected virtual void HighlightTwos(){
		
		if(backgammon.gameState == Backgammon.GameState.AfterGame){
			return;
		}  
	   	
		DehighlightTwos();   	
   		List<int> ids = new List<int>();
		int[] toPoints = backgammon.ToPointsWithTwoSameTiming();
		for(int i=0;i<toPoints.Length;++i){
			Vector2 effectPosition = boardCoordinate.WorldPositionOfAreaTop(toPoints[i], backgammon.IsBlackTurn());
			int id = SingletonMonoBehaviour<BoardEffect>.Instance.Set(BoardEffect.Type.PieceMove2, effectPosition, 1f);
            		ids.Add(id);
			
		}
		twoHighlights = ids.ToArray();
   	}
	
	private void DehighlightTwos(){
		for(int i=0;i<twoHighlights.Length;++i){
			int twoHighlight = twoHighlights[i];
			SingletonMonoBehaviour<BoardEffect>.Instance.Erase(twoHighlight, 0.3f);
		}
		twoHighlights = new int[0];
	}
	
	/// <summary>
	/// Plays a yellow hop effect at the top of the point's area.
	/// </summary>
	private void HighlightHopTwosEffect(int point){
	    Vector2 toPosition = boardCoordinate.WorldPositionOfAreaTop(point, backgammon.IsBlackTurn());
		Vector2 fromPosition = boardCoordinate.WorldPositionOfAreaCenter(point, backgammon.IsBlackTurn());
		fromPosition = toPosition;
		SingletonMonoBehaviour<BoardEffect>.Instance.Set(BoardEffect.Type.PieceMove2, fromPosition, toPosition, Color.yellow, EffectMoveTime, EffectLifeTime);
	}
	
	/// <summary>
	/// Highlights every source that can reach toPoint, shows which dice each would use (FromPoints
	/// fills the table with source to dice) and puts a ghost piece on toPoint when any source
	/// exists.
	/// </summary>
	private bool HighlightMovableAreaWithToPoint(int toPoint, bool isBlack){
		if(isBlack != backgammon.IsBlackTurn()){
			return false;
		}
		bool hadMovable = false;
		Hashtable table = new Hashtable();
		int[] points = backgammon.validMoves.FromPoints(toPoint, 0, table);
		for(int i=0;i<points.Length;++i){
			ArrayList arr = Pieces(points[i]);
			effectIDs.Add(((Piece)arr[arr.Count-1]).Highlight());
			ShowPointAreaEffects(points[i], isBlack);
			hadMovable = true;
			ShowUsedDiceOnArea(points[i], isBlack, (int[])table[points[i]]);
		}
		if(hadMovable){
			ShowToPointPieceEffect(toPoint, isBlack, new Color(68f/255, 0, 53f/255, 1f));
		}
		return hadMovable;
	}
	
	
	/// <summary>
	/// Draws one group of destinations. ignorePoints is shared between calls, so a point drawn by
	/// an earlier group is not drawn again; used dice are shown only when useRollfromPoint is
	/// given.
	/// </summary>
	private bool HighlightMovableAreaWithFromPoint(int[] points, bool isBlack, Color areaColor, Color pointColor, List<int> ignorePoints, int useRollfromPoint = -1){
		bool exists = false;
		foreach(int p in points){
			if(ignorePoints.Contains(p)){
		    	continue;
			}
			ShowPointAreaEffects(p, isBlack, areaColor, false, true);
			ShowToPointPieceEffect(p, isBlack, pointColor);
			if(useRollfromPoint != -1){
				ShowUsedDiceOnArea(p, isBlack, backgammon.validMoves.UsedRolls(useRollfromPoint, p));
			}
			exists = true;
			ignorePoints.Add(p);
		}
		return exists;
	}
	
	protected bool HighlightTopPiece(int tapPoint){
		
		// Holds the index of the top piece in the stack, not a point number; -1 when tapPoint is
		// -1 or the stack is empty.
		int fromPoint = tapPoint != -1 ? Pieces(tapPoint).Count - 1 : -1;
		// point 0未満になると、pointerが狂うのでprotected
		Piece pieceTopOnTapPoint = tapPoint != -1  && backgammon.turns[tapPoint] > 0 && fromPoint >= 0 ? (Piece)Pieces(tapPoint)[fromPoint] : null;
		
		if(pieceTopOnTapPoint != null){
			effectIDs.Add(pieceTopOnTapPoint.Highlight());
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Draws the destinations from fromPoint in order: single-die moves and moves of two or more
	/// dice in full colours, then backward and back-forward moves in faint colours. Because the
	/// ignore list is shared, a point in several groups keeps the first, stronger style. emp marks
	/// a base point, and any result sets isShowMovableArea, which puts Dragging into outline mode.
	/// </summary>
	protected virtual bool HighlightMovableAreaWithFromPoint(int fromPoint, bool isBlack, int emp = -1){
		
		if(isBlack != backgammon.IsBlackTurn()){
			return false;
		}

		bool exists = false;
		
		Color areaColor = new Color(255f/255, 255f/255f, 255f/255f, 1f);
		Color pointColor = new Color(68f/255, 0, 53f/255, 0.6f);
		
		Color areaColor2 = new Color(255f/255, 255f/255f, 255f/255f, 0.1f);
		Color pointColor2 = new Color(68f/255, 0, 53f/255, 0.2f);

		List<int> ignore = new List<int>();
		
		exists |= HighlightMovableAreaWithFromPoint(backgammon.MovableToPointsWithOneDice(fromPoint), isBlack, areaColor, pointColor, ignore, fromPoint);
		
		exists |= HighlightMovableAreaWithFromPoint(backgammon.MovableToPointsWithMoreTwoDice(fromPoint), isBlack, areaColor, pointColor, ignore, fromPoint);
		
		exists |= HighlightMovableAreaWithFromPoint(backgammon.BackToPoints(fromPoint), isBlack, areaColor2, pointColor2, ignore);
		
		exists |= HighlightMovableAreaWithFromPoint(backgammon.BackForwardToPoints(fromPoint), isBlack, areaColor2, pointColor2, ignore);
		
		if(emp != -1){ // base point
			ShowPointAreaEffects(emp, isBlack, areaColor2, false, true);
			exists = true;
		}
		
		//***
		
		if(exists){
			isShowMovableArea = true;
		}
		
		return exists;
	}
	
	

	
	/// <summary>
	/// With doublets every unused die has the same number, so one pass is enough; otherwise each
	/// unused die gets a pass.
	/// </summary>
	private void HighlightMovable(){	
		if(backgammon.IsDiceDoublets()){
			if(backgammon.UnusedRolls.Length > 0){
				HighlightMovable(backgammon.UnusedRolls[0]);
			}
		}else{
			for(int i=0;i<backgammon.UnusedRolls.Length;++i){
				HighlightMovable(backgammon.UnusedRolls[i]);
			}
		}
	}
	
	/// <summary>
	/// For each point in validMoves.Points(dice), the top piece there is flashed and an arrow is
	/// drawn between that point and the point dice lower: with a 3 and point 10, the other end is
	/// point 7.
	/// </summary>
	private void HighlightMovable(int dice){
		
		DismissAllEffect();
		
		int[] points = backgammon.validMoves.Points(dice);
		
		float pieceHighlightTime = 0.5f;
		
	    for(int i=0;i<points.Length;++i){
			
			bool isBlackTurn = backgammon.IsBlackTurn();
            int toPoint = points[i];
			int fromPoint = points[i] - dice;
			
			ArrayList arr = Pieces(points[i]);
			((Piece)arr[arr.Count-1]).TmpHighlight(pieceHighlightTime);
			    
			Vector3 fromPosition = EndPiecePosition(fromPoint, isBlackTurn, 1);
			Vector3 toPosition = EndPiecePosition(toPoint, isBlackTurn, 0);
			SingletonMonoBehaviour<BoardEffect>.Instance.Set(BoardEffect.Type.PieceMove, toPosition, fromPosition, 0.5f, 0.5f, true, color:Color.cyan, delay:0);
			SingletonMonoBehaviour<BoardEffect>.Instance.Set(BoardEffect.Type.PieceComplementOutline, fromPosition, pieceHighlightTime, true, color:Color.magenta, delay:0);
			
			// moveするピース以外のarr
			for(int e=0;e<arr.Count;++e){
				if(arr[e] is Piece){
					((Piece)arr[e]).TmpHighlight(pieceHighlightTime);
				}
			}
		}
	}
	
	
	// ピースを移動させる。
    	protected void MovePiece(int fromPoint, int toPoint, bool isBlack)
    	{
	    	// Takes the top piece of the bar for 25 or of the board stack otherwise; for goal (0)
	    	// the piece stays null, because the other overload creates a new piece when leaving
	    	// goal.
	    	Piece pieceTop = null;
	    	if(fromPoint == 25){
            		pieceTop = (Piece)PiecesOnBar(isBlack)[PiecesOnBar(isBlack).Count-1];
		}else if(fromPoint != 0){
            		ArrayList arr = PiecesOnBoard(isBlack)[fromPoint-1];
			pieceTop = (Piece)arr[arr.Count-1];
		}
		
		MovePiece(pieceTop, fromPoint, toPoint, isBlack);
		
	}
	
	/// <summary>
	/// Updates list membership for one move; positions are applied later by AdjustPiecePosition,
	/// except for moves from and to the goal, which are placed here.
	/// </summary>
	protected void MovePiece(Piece piece, int fromPoint, int toPoint, bool isBlack)
    	{
		
		ArrayList[] mPiecesOnBoard = PiecesOnBoard(isBlack);
		ArrayList mPiecesOnBar = PiecesOnBar(isBlack);
		int pointIndex = fromPoint - 1;
		int toIndex = toPoint - 1;
      		
		// Moves from the bar to the bar or to goal change nothing.
		if(fromPoint == 25){
        		if(toPoint == 25){ // not move
				toPoint = fromPoint;
			}else if(toPoint == 0){
				toPoint = fromPoint;
			}else{ // normal moving
				mPiecesOnBar.Remove(piece);
		    		mPiecesOnBoard[toIndex].Add(piece);
			}
			
		}else if(fromPoint == 0){
	    
	    		if(toPoint == 25){
				toPoint = fromPoint;
			}else if(toPoint == 0){
				toPoint = fromPoint;
			}else{
				// Leaving goal destroys the last goal sprite and creates a real board piece,
				// placed at the goal slot of the model's current goal count so it visibly starts
				// from there.
				RemovePieceOnGoal(isBlack);
				
				Piece addedPiece = AddPieceOnBoard(toPoint, isBlack);
				addedPiece.IsStartEnabled = true;
				
				addedPiece.transform.position =  boardCoordinate.WorldFrameOfPieceOnGoal(backgammon.NumberOfPieces(0, isBlack), isBlack)[0];
				
			}
		
		}else if(toPoint == 25){
		
			// Board to bar: the sprite only changes lists.
			mPiecesOnBoard[pointIndex].Remove(piece);
		    mPiecesOnBar.Add(piece);
			
		}else if(toPoint == 0){ // eq Goal
		
			// Board to goal: the piece leaves its stack and flies to the next goal slot, and a
			// goal sprite is added when it arrives.
			mPiecesOnBoard[pointIndex].Remove(piece);
		    Vector3 toPosition = boardCoordinate.WorldFrameOfPieceOnGoal(backgammon.NumberOfPieces(0, isBlack), isBlack)[0];
		    Action callback = () =>{	
			    AddGoalPiece(isBlack); // 画面に出す
			};		
			piece.Move(toPosition, true, callback);
		}else{
            
			mPiecesOnBoard[pointIndex].Remove(piece);
		    
		    mPiecesOnBoard[toIndex].Add(piece);
		}
    	}
	
	
	/// <summary>
	/// Draws the arrow for a piece being hit, from one slot above the top of the source stack to
	/// the top of the destination, in the colour of the hit piece's side.
	/// </summary>
	private void ShowPieceMoveHitEffects(int fromPoint, int toPoint, bool isBlack){
		BoardEffect.Type effect = isAce ? BoardEffect.Type.PieceMoveAce : BoardEffect.Type.PieceMove;
		Vector3 startPosition = EndPiecePosition(fromPoint, isBlack, plusIndex: 1, countPlus: 1);
		Vector3 endPosition = EndPiecePosition(toPoint, isBlack, 0);
		Color? moveColor = isBlack ? EFFECT_BLACK_MOVE_COLOR : EFFECT_WHITE_MOVE_COLOR;
		SingletonMonoBehaviour<BoardEffect>.Instance.Set(effect, startPosition, endPosition, EffectMoveTime, EffectLifeTime, true, color: moveColor);
	}
	
	
	/// <summary>
	/// Draws one arrow and a source outline. fromCount and toCount offset the ends so several
	/// pieces moving from or to the same point get separate arrows, and maxFromSum sizes the source
	/// stack for that offset.
	/// </summary>
	private void ShowPieceMoveEffects(int fromPoint, int toPoint, bool isBlack, bool end, int fromCount = 0, int toCount = 0,  Color? moveColor = null, bool dismissWhenAllDismiss = false, int maxFromSum = 1){
		BoardEffect.Type effect = isAce ? BoardEffect.Type.PieceMoveAce : BoardEffect.Type.PieceMove;
		Vector3 startPosition = EndPiecePosition(fromPoint, isBlack, plusIndex: fromCount + 1, countPlus: maxFromSum);
		Vector3 endPosition = EndPiecePosition(toPoint, isBlack, plusIndex: (end ? 0: 1) - toCount);
		
		
		// A colour passed in wins; otherwise the mover's colour is used, but an upward move
		// (fromPoint < toPoint) is always drawn in a fixed purple.
		moveColor = moveColor != null ? moveColor : isBlack ? EFFECT_BLACK_MOVE_COLOR : EFFECT_WHITE_MOVE_COLOR;
		
		if(fromPoint < toPoint){
			moveColor = new Color(105f/255, 79f/255, 145f/255, 0.7f);
		}
		
		
		int ai = SingletonMonoBehaviour<BoardEffect>.Instance.Set(effect, startPosition, endPosition, EffectMoveTime, EffectLifeTime, true, color: moveColor);
		int ai2 = SingletonMonoBehaviour<BoardEffect>.Instance.Set(BoardEffect.Type.PieceComplementOutline, startPosition, EffectMoveTime, tmp: true, color:moveColor);
		// Arrow ids are queued for the next dismiss only on request, followed by a 0 entry.
		if(dismissWhenAllDismiss){
			effectIDs.AddRange(new int[]{ai, ai2, 0}); 
		}
		
		// On the last step, after the arrow's travel time, the piece that landed (counted toCount
		// below the top) gets a back glow in the arrow's colour.
		if(end){
			DelayAction(()=>{
				int lastPieceIndex = Pieces(toPoint, isBlack).Count-1-toCount;
				if(lastPieceIndex >= 0){
					Piece lastPiece = (Piece)Pieces(toPoint, isBlack)[lastPieceIndex];
					if(lastPiece.GetType() == typeof(Piece)){
						lastPiece.BackEffectParticleSystem.startColor = moveColor.Value;
						lastPiece.HighlightBack();						
					}	
				}
			}, EffectMoveTime);
		}
	}
	
	private void ShowPointAreaTmpEffects(int point, bool isBlack, float time){
		Vector3 position = boardCoordinate.WorldPositionOfAreaOnBoard(point, isBlack);
		SingletonMonoBehaviour<BoardEffect>.Instance.Set(BoardEffect.Type.PiecesArea, position, time, tmp:true);
	}
	
	/// <summary>
	/// Puts a ghost piece on toPoint to preview a drop. When the other colour is on the mirrored
	/// spot, meaning a hit, the ghost is deactivated and made clear. Goal and bar get no ghost.
	/// </summary>
	private void ShowToPointPieceEffect(int toPoint, bool isBlack, Color? color = null, Color? hitColor = null){ 
		
		if(toPoint == 0){
		}else if(toPoint == 25){
		}else{ 
			RemoveNullPiece(toPoint, isBlack);
			
			Piece addedPiece = AddPieceOnBoard(toPoint, isBlack);
			addedPiece.IsDammy = true;
			AdjustBoardPiecePosition(toPoint, isBlack);
			if(Pieces(25-toPoint, !isBlack).Count == 0){
				addedPiece.OnStartAction = (piece)=>{ 
					piece.SetEnabled(true);
					piece.widget.color = PredicatePieceColor;
				};
			}else{ // hit
				addedPiece.gameObject.SetActive(false);
				addedPiece.OnStartAction = (piece)=>{ 
					piece.SetEnabled(true);
					piece.widget.color = Color.clear;
				};
				
				hitColor = hitColor.HasValue ? hitColor : color;
				
			}
		}
	}
	
	/// <summary>
	/// Places small copies of the dice that a move would use over a point's area; goal and bar are
	/// skipped. Each copy takes the number and colour of the matching real die.
	/// </summary>
	private void ShowUsedDiceOnArea(int point, bool isBlack, int[] dices){
		
		if(point == 0 || point == 25){
			return;
		}
		
		Vector3[] frame = boardCoordinate.WorldFrameOfPointArea(point, isBlack);
		
		Vector3 center = frame[0];
		center.y -= center.y/1.6f;
		
		// With doublets each die image stands for two moves, so the copies are half the moves
		// rounded up: 3 moves give 2 copies, the second half-erased.
		int dLength = backgammon.IsDiceDoublets() ? (dices.Length+1)/2 : dices.Length;
		
		float scale = frame[1].x/4.5f;
		
		for(int i=0;i<dLength;++i){
			DiceEffect diceEffect = null;
			if(dice0.Number == dices[i]){
				diceEffect = dice0;
			}
			if(dice1.Number == dices[i]){
				diceEffect = dice1;
			}
			DiceEffect m = (DiceEffect)Instantiate(diceEffect);
			m.IsBlack = diceEffect.IsBlack;
            m.Number = diceEffect.Number;
			
			Vector3 pos = center;
			// Two copies sit a quarter of the area width left and right of the centre.
			if(dLength == 2){ // move two points
				pos.x += i == 0 ? frame[1].x/4 : -frame[1].x/4;
			}
			pos.z = -1;
			
			
			if(backgammon.IsDiceDoublets()){
				if(i == 0){
					if(dices.Length == 1){
						m.EraseHalf();
					}else{
						m.EraseNone();
					}
				}else{
					if(dices.Length == 3){
						m.EraseHalf();
					}else{
						m.EraseNone();
					}
				}
			}else{ // normal
				m.EraseNone();
			}
			
			m.transform.parent = mainUIPanel.transform;
			m.transform.position = pos;
			m.transform.localScale = boardCoordinate.LossyScaleToLocalScale(new Vector3(scale, scale, scale));
			
			tmpDices.Add(m);
		}
	}
	
	/// <summary>
	/// Draws a rectangle over a point's area, scaled by the camera fix factor, and records it for
	/// dismissal unless addHisotry is false; -1 draws nothing and returns -1.
	/// </summary>
	protected int ShowPointAreaEffects(int point, bool isBlack, Color? color = null, bool tmp = false, bool addHisotry = true){
		if(point == -1){
			return -1;
		}
		
		Vector3[] frame = boardCoordinate.WorldFrameOfPointArea(point, isBlack);
		Vector3 position = frame[0];
		Vector3 size = frame[1];
		
		size.x *= 2.5f * FixCameraSize.fixShowPointAreaEffectRate;
		size.y *= 2.55f * FixCameraSize.fixShowPointAreaEffectRate;
		int key = SingletonMonoBehaviour<BoardEffect>.Instance.Set(BoardEffect.Type.RectEffect, position, 0.3f, tmp, size, color, 0.1f);
		
		if(addHisotry){
			effectIDs.Add(key);
		}
		return key;
	}
	
	/// <summary>
	/// When immediately is false, the clearing runs one frame later.
	/// </summary>
	protected virtual void DismissAllEffect(bool immediately = true){
		
		if(immediately){
			_DismissAllEffect();
		}else{
			DelayOneFrameAction(()=>{
				_DismissAllEffect();
			});
		}
		
	}
	/// <summary>
	/// Clears all effects: the movable-area flag, every recorded effect id, the drag outline and
	/// the temporary dice, then restores the look of all pieces through RemoveDammyPieces.
	/// </summary>
	protected void _DismissAllEffect(){
		
		isShowMovableArea = false;
		
		float dismissTime = 0.1f;
		
		for(int i=0;i<effectIDs.Count;++i){
			SingletonMonoBehaviour<BoardEffect>.Instance.Erase(effectIDs[i], dismissTime);
		}
		
		
		
		effectIDs.RemoveRange(0, effectIDs.Count);
		
		if(currentHighlightPieceOutlineID != -1){
			SingletonMonoBehaviour<BoardEffect>.Instance.Erase(currentHighlightPieceOutlineID, dismissTime);
			currentHighlightPieceOutlineID = -1;
		}
		
		for(int i=tmpDices.Count-1;i>=0;--i){
			tmpDices[i].Fadeout();
			tmpDices.RemoveAt(i);
		}
		
		RemoveDammyPieces();
		
	}
	
	/// <summary>
	/// Gives every piece that is not a placeholder its white tint back, removes its back glow and
	/// reactivates its back-effect object; placeholders themselves are destroyed in
	/// RemoveNullPiece.
	/// </summary>
	protected void RemoveDammyPieces(){
		ArrayList AllPieces = AllPiecesOnGame();
		
		for(int i=0;i<AllPieces.Count;++i){
			Piece p = (Piece)AllPieces[i];
			if(p != null && !p.IsDammy){
                		if(p.widget != null){ 
					p.widget.color = Color.white;
				}
				p.DehighlightBack();
				if(p.BackEffectParticleSystem != null) p.BackEffectParticleSystem.gameObject.SetActive(true);
			}
		}
	}
	
	
	private int ShowPointAreaEffects(int point){
		return ShowPointAreaEffects(point, backgammon.IsBlackTurn());
	}
	
	/// <summary>
	/// Coroutine that plays the step tables from Move in order, waiting EffectMoveTime between
	/// tables and not after the last. Optional keys override colours, dismissal, the last-step flag
	/// and offsets.
	/// </summary>
	private IEnumerator FireEffectInfo(Hashtable[] effectInfos){
		for(int e=0;e<effectInfos.Length;++e){
	
			Hashtable effectInfo = effectInfos[e];
			int[] fromPoints = (int[])effectInfo["fromPoints"];
			int[] toPoints = (int[])effectInfo["toPoints"];
			Action[] actions = (Action[])effectInfo["actions"];
			bool isBlack = (bool)effectInfo["isBlack"];
			
	        // Arrays of 26 cover points 0 to 25; the counters give the nth arrow from or to the
	        // same point an offset of n.
	        int[] fromCounts = new int[26];
			int[] toCounts = new int[26];
			
			Color[] colors = (Color[])effectInfo["colors"];
			
			bool dismiss = effectInfo["dismiss"] == null ? false : (bool)effectInfo["dismiss"];
			// By default only the second-to-last table is the final step, because the last table
			// Move builds is empty.
			bool isEnd = effectInfo["end"] == null ? effectInfos.Length-2 == e : (bool)effectInfo["end"];
			
			// Totals per source point, passed as maxFromSum so stacked arrows from one point are
			// spaced for all of them.
			int[] fromSums = new int[26]; // (index 1 == point 1)
			int[] toSums = new int[26];
			for(int i=0;i<fromPoints.Length;++i){
				fromSums[fromPoints[i]]++;
				toSums[toPoints[i]]++;
			}
			
			for(int i=0;i<fromPoints.Length;++i){
				int fromCount = effectInfo["fromIndexPlus"] != null ? (int)effectInfo["fromIndexPlus"] : fromCounts[fromPoints[i]];
				int toCount = effectInfo["toIndexPlus"] != null ? -(int)effectInfo["toIndexPlus"] : toCounts[toPoints[i]];
				Color? color = colors != null ? colors[i] : (Color?)null;
				
				ShowPieceMoveEffects(fromPoints[i], toPoints[i], isBlack, isEnd, fromCount, toCount, color, dismiss, fromSums[fromPoints[i]]);
		        
				fromCounts[fromPoints[i]]++;
				toCounts[toPoints[i]]++;
			}
			
			if(actions != null){
				for(int i=0;i<actions.Length;++i){
					actions[i]();
				}
			}
			
			if(e != effectInfos.Length-1){
				yield return new WaitForSeconds(EffectMoveTime);
			}
		}
		
	}
	
	/// <summary>
	/// Creates sprites for piece counts indexed 0 to 25 (goal, board, bar) for each colour and
	/// places the cube; the lists are expected to be empty first.
	/// </summary>
	protected void DrawAllGameStatus(int[] blacks, int[] whites, Backgammon.RightToDouble right, int rate){
     	
		bool[] isBlacks = new bool[]{true, false};
		for(int i=0;i<2;++i){
			for(int point = 0;point <= 25;++point){
				
				int numberOfPieces = isBlacks[i] ? blacks[point] : whites[point];
				
				for(int t=0;t<numberOfPieces;++t){
					if(point == 25){
						AddPieceOnBar(isBlacks[i]);
					}else if(point == 0){
						AddGoalPiece(t, isBlacks[i]);
					}else{
						AddPieceOnBoard(point, isBlacks[i]);
					}
				}
			}
		}
		SetDoublingDice(rate, right);
		
	}
	
	/// <summary>
	/// Same, counting from the model; board pieces start at a fixed spot so a later adjust can move
	/// them into place.
	/// </summary>
	protected void DrawAllGameStatus2(){
				
		bool[] isBlacks = new bool[]{true, false};
		for(int i=0;i<2;++i){
			for(int point = 0;point <= 25;++point){
				
				int numberOfPieces = backgammon.NumberOfPieces(point, isBlacks[i]);
				for(int t=0;t<numberOfPieces;++t){
					if(point == 25){
						AddPieceOnBar(isBlacks[i]);
					}else if(point == 0){
						AddGoalPiece(t, isBlacks[i]);
					}else{
						Piece p = AddPieceOnBoard(point, isBlacks[i]);
						p.transform.position = new Vector3(1.5f, 0, 0);
					}
				}
			}
		}
	}
	
	protected void ForceUpdateAllBoardData(){
		ForceUpdateAllBoardData(backgammon.Blacks, backgammon.Whites, backgammon.rightToDouble, backgammon.Rate);
	}
	
	/// <summary>
	/// Destroys every sprite, rebuilds empty lists and draws the given state, snapping positions
	/// without animation.
	/// </summary>
	protected void ForceUpdateAllBoardData(int[] blacks, int[] whites, Backgammon.RightToDouble right, int rate){
		
		ArrayList AllPieces = AllPiecesOnGame();
		
		for(int i=0;i<AllPieces.Count;++i){
			Piece p = (Piece)AllPieces[i];
			UnityEngine.Object.Destroy(p.gameObject);
		}
		
		mBlackPiecesOnBoard = new ArrayList[24];
		mWhitePiecesOnBoard = new ArrayList[24];		
		mBlackPiecesOnGoal = new ArrayList();
		mWhitePiecesOnGoal = new ArrayList();		
		mBlackPiecesOnBar = new ArrayList();
		mWhitePiecesOnBar = new ArrayList();
		for(int i=0;i<24;++i){
			
			mBlackPiecesOnBoard[i] = new ArrayList();
			mWhitePiecesOnBoard[i] = new ArrayList();
		}
		
		
		DrawAllGameStatus(blacks, whites, right, rate);
		AdjustPiecePosition(false);
		
	}
	
	/// <summary>
	/// Maps a point to its list: 0 goal, 25 bar, 1 to 24 board stack point-1; -1 returns null,
	/// which callers must check before use.
	/// </summary>
	private ArrayList Pieces(int index, bool isBlack){
		if(index == -1) return null;
		if(index == 0){
			return PiecesOnGoal(isBlack);
		}else if(index == 25){
			return PiecesOnBar(isBlack);
		}
		return PiecesOnBoard(isBlack)[index-1];
		
	}
	
	private ArrayList Pieces(int index){
		return Pieces(index, backgammon.IsBlackTurn());
	}
	
	
	
	
	/// <summary>
	/// Collects board, bar and goal lists of both colours into one new list.
	/// </summary>
	protected ArrayList AllPiecesOnGame(){
		ArrayList pieces = new ArrayList();
		
		for(int i=0;i<24;++i){
			pieces.AddRange(mBlackPiecesOnBoard[i]);
			pieces.AddRange(mWhitePiecesOnBoard[i]);
		}
		
		pieces.AddRange(mBlackPiecesOnBar);
		pieces.AddRange(mBlackPiecesOnGoal);
			
		pieces.AddRange(mWhitePiecesOnBar);
		pieces.AddRange(mWhitePiecesOnGoal);

		return pieces;
	}
	
	
    	/// <summary>
    	/// The slot is worked out for the count after adding, before the piece joins the list: with
    	/// 2 on the bar the new one takes slot 2 of 3.
    	/// </summary>
    	private Piece AddPieceOnBar(bool isBlack)
    	{
    		ArrayList pieces = isBlack ? mBlackPiecesOnBar : mWhitePiecesOnBar;
    	
    		Vector3[] frame = boardCoordinate.WorldFrameOfPieceOnBar(pieces.Count, pieces.Count + 1, isBlack);
    		
    		Vector3 lastPosition = frame[0];
    
		Piece piece = (Piece)Instantiate(PiecePrefab);
		if (BoardAtlas != null)
	    		piece.GetComponent<UISprite>().atlas = BoardAtlas;
	    	if (!isBlack)
	        		piece.GetComponent<UISprite>().spriteName = "piece_white";
    	
		piece.transform.parent = mainUIPanel.transform;
	   	piece.transform.position = lastPosition;
	   	
	   	piece.Delegate = this;
	    	
	    	piece.transform.localScale = boardCoordinate.LocalPieceSize();
    
	    	piece.IsBlack = isBlack;
	    
	    	pieces.Add(piece);
	    	return piece;
    	}
	
	private ArrayList PiecesOnBar(bool isBlack)
    	{
    		return isBlack ? mBlackPiecesOnBar : mWhitePiecesOnBar;
    	}
	
	private Piece AddPieceOnBoard(int point, bool isBlack)
    	{
    		ArrayList[] pieces = isBlack ? mBlackPiecesOnBoard : mWhitePiecesOnBoard;
    	
    		ArrayList piece = pieces[point - 1];
		
		int lastIndex = piece.Count;
		// Same pattern on a board point: slot Count of Count+1.
		Vector3[] frame = boardCoordinate.WorldFrameOfPieceOnBoard(point, lastIndex, piece.Count+1, isBlack);
		
    		Vector3 lastPosition = frame[0];
    
		Piece p = (Piece)Instantiate(PiecePrefab);
		if (!isBlack)
			p.GetComponent<UISprite>().spriteName = "piece_white";
		
		if (BoardAtlas != null)
	    		p.GetComponent<UISprite>().atlas = BoardAtlas;
	    	
	    	p.transform.parent = mainUIPanel.transform;
	    	p.transform.position = lastPosition;
	   		
	   	
	   		p.Delegate = this;
	    	p.transform.localScale = boardCoordinate.LocalPieceSize();
    
	    	p.IsBlack = isBlack;
	   	piece.Add(p);
	    	return p;
    	}
	private ArrayList[] PiecesOnBoard(bool isBlack)
    	{
    		return isBlack ? mBlackPiecesOnBoard : mWhitePiecesOnBoard;
    	}
	
	
    	/// <summary>
    	/// index picks the goal slot for the new sprite.
    	/// </summary>
    	private PieceOnGoal AddGoalPiece(int index, bool isBlack)
    	{
	    	PieceOnGoal prefab = isBlack ? BlackOnGoalPrefab : WhiteOnGoalPrefab;
    	
    		Vector3[] frame = boardCoordinate.WorldFrameOfPieceOnGoal(index, isBlack);
    		  	
		PieceOnGoal p = (PieceOnGoal)Instantiate(prefab);
		if (BoardAtlas != null)
	    		p.GetComponent<UISprite>().atlas = BoardAtlas;
	    	
		p.transform.parent = mainUIPanel.transform;
		p.transform.position = frame[0];
	   	p.IsBlack = isBlack;
	   	
		p.transform.localScale = boardCoordinate.LocalGoalPieceSize();
	    	p.Delegate = this;
	    	ArrayList pieces = PiecesOnGoal(isBlack);
	    	pieces.Add(p);
	    	return p;
    	}
    	
    	
    	/// <summary>
    	/// The next free goal slot is the current count.
    	/// </summary>
    	private PieceOnGoal AddGoalPiece(bool isBlack)
    	{
    		ArrayList pieces = PiecesOnGoal(isBlack);
    	
    		return AddGoalPiece(pieces.Count, isBlack);
    	}
    	
    	private ArrayList PiecesOnGoal(bool isBlack)
    	{
    		return isBlack ? mBlackPiecesOnGoal : mWhitePiecesOnGoal;
    	}
    	
    	
    	/// <summary>
    	/// Removes and destroys the last goal sprite; expects at least one to be present.
    	/// </summary>
    	private void RemovePieceOnGoal(bool isBlack)
    	{
    		ArrayList pieces = PiecesOnGoal(isBlack);
    	
    		PieceOnGoal p = (PieceOnGoal)pieces[pieces.Count - 1];
    		
	    	pieces.Remove(p);
	    	
    		GameObject.Destroy(p.gameObject);
    	}
    	
    	
    	/// <summary>
    	/// Cleans every point from 0 to 25 for both colours.
    	/// </summary>
    	protected void RemoveAllNullPiece()
    	{
    		for(int i=0;i<=25;i++)
    		{
    			RemoveNullPiece(i, false);
    			RemoveNullPiece(i, true);
    		}
    	}
    	
    	private void RemoveNullPiece(int point, bool isBlack)
    	{
    		ArrayList pieces = null;
    		if(point == 0)
    		{
    			pieces = PiecesOnGoal(isBlack);
    		}else if(point == 25){
    			pieces = PiecesOnBar(isBlack);
    			
    		}else{
    			ArrayList[] mPiecesOnBoard = isBlack ? mBlackPiecesOnBoard : mWhitePiecesOnBoard;
    			pieces = mPiecesOnBoard[point-1];
    		}
    		
    		// Walks backward so RemoveAt does not shift entries not yet visited; null entries are
    		// dropped, placeholders are destroyed and removed, and any other piece loses its
    		// emphasis.
    		for(int i=pieces.Count-1;i>=0;i--)
    		{
    			if(pieces[i] == null){
    				pieces.RemoveAt(i);
    			}else if(((Piece)pieces[i]).IsDammy){
    				GameObject.Destroy(((Piece)pieces[i]).gameObject);
    				pieces.RemoveAt(i);	
    			}else{
				((Piece)pieces[i]).Emphasize(false);
			}
    		}
    		
    	}
	
	
	/// <summary>
	/// Gives the world position of a stack slot. For goal it is the next free slot; for the bar,
	/// slot Count-1+plusIndex of Count+countPlus.
	/// </summary>
	private UnityEngine.Vector3 EndPiecePosition(int toPoint, bool isBlack, int plusIndex, int countPlus = 0)
	{ 
	
		Vector3 lastPosition;
		if(toPoint == 0){
			lastPosition = boardCoordinate.WorldFrameOfPieceOnGoal(PiecesOnGoal(isBlack).Count, isBlack)[0];
		}else if(toPoint == 25){
			lastPosition = boardCoordinate.WorldFrameOfPieceOnBar(PiecesOnBar(isBlack).Count - 1 + plusIndex, PiecesOnBar(isBlack).Count + countPlus, isBlack)[0];
		}else{
			ArrayList arr = PiecesOnBoard(isBlack)[toPoint-1];
			ArrayList op = PiecesOnBoard(!isBlack)[23-(toPoint-1)];
			
			// When the stack is empty or the other colour sits on the mirrored spot (its stack
			// 23-(toPoint-1)), the slot is plusIndex-1, not below 0, in a stack of countPlus+1.
			if(arr.Count == 0 || op.Count > 0){
				lastPosition = boardCoordinate.WorldFrameOfPieceOnBoard(toPoint, plusIndex-1 >= 0 ? plusIndex-1 : 0, countPlus+1, isBlack)[0];	
			}else{
				int d  = arr.Count - 1 + plusIndex;
				int e = arr.Count + countPlus;
				
				// A slot past the fourth in a stack of four or fewer is moved to slot 4 of 5: 4
				// pieces with plusIndex 1 give d 4 and e 4, which becomes 4 and 5.
				if(e <= 4 && d >= 4){
					e = 5;
					d = 4;
				}	
				lastPosition = boardCoordinate.WorldFrameOfPieceOnBoard(toPoint, d, e, isBlack)[0];
			}
		}
		
		return lastPosition;
	}
	
	
	// slow adjust
	private void AdjustBoardPiecePositionOnDelay(){
		// Slides pieces one after another, 0.3 s apart, starting over for each colour.
		bool[] isBlack = new bool[]{false, true};
		float delay = 0;
	    for(int i=0;i<2;i++)
	    {
	    	delay = 0;
	    	ArrayList[] mPiecesOnBoard = isBlack[i] ? mBlackPiecesOnBoard : mWhitePiecesOnBoard;
	        for(int point=0;point<24;point++)
	        {
	            for(int chain=0;chain<mPiecesOnBoard[point].Count;chain++)
	            {
					Vector3[] frame = boardCoordinate.WorldFrameOfPieceOnBoard(point+1, chain, mPiecesOnBoard[point].Count, isBlack[i]);
					
					Piece piece = (Piece)mPiecesOnBoard[point][chain];
					if(piece != null){
	                  	piece.Move(frame[0], false, delay, 1, null);
						
					  	piece.transform.localScale = boardCoordinate.LocalPieceSize();
					
						delay += 0.3f;
					}
					
	            }
	        }
	    }
	}
	
	/// <summary>
	/// Places each piece of one stack in its slot; pieces marked isDelayAdjust are left for their
	/// delayed hit action.
	/// </summary>
	private void AdjustBoardPiecePosition(int point, bool isBlack, bool animate = true)
	{
		int index = point - 1;
		ArrayList[] mPiecesOnBoard = isBlack ? mBlackPiecesOnBoard : mWhitePiecesOnBoard;
		for(int chain=0;chain<mPiecesOnBoard[index].Count;chain++)
	    {
			Vector3[] frame = boardCoordinate.WorldFrameOfPieceOnBoard(index+1, chain, mPiecesOnBoard[index].Count, isBlack);
			
			Piece piece = (Piece)mPiecesOnBoard[index][chain];
			if(piece != null && !piece.isDelayAdjust){
	            		if(animate){
					piece.Move(frame[0]);
				}else{
					piece.transform.position = frame[0];
				}
					
			  	piece.transform.localScale = boardCoordinate.LocalPieceSize();
			  	// Depth follows stack order, so higher pieces draw over lower ones.
			  	if(piece.widget != null) piece.widget.depth = chain;
			}
	    }
	}
	
	
	private void AdjustBoardPiecePosition(bool animate = true)
    	{
    		for(int point=1;point<25;point++)
    		{
        		AdjustBoardPiecePosition(point, true, animate);
          		AdjustBoardPiecePosition(point, false, animate);
          		
		}
    	}
	
	
	
	private void AdjustPiecePosition(bool animate = true)
    	{
    		// Placeholders are removed first so they do not take stack slots.
    		RemoveAllNullPiece();
    		AdjustBoardPiecePosition(animate);
    		
    		AdjustBarPiecePosition(animate);
    	}
    	
    	/// <summary>
    	/// The bar slot index grows only for pieces actually placed, while the total used for
    	/// spacing is the full list count.
    	/// </summary>
    	private void AdjustBarPiecePosition(bool animation = true)
    	{
    		bool[] isBlacks = new bool[]{true, false};
    		for(int i=0;i<2;i++)
    		{
    			int index = 0;
    			
				ArrayList pieces = isBlacks[i] ? mBlackPiecesOnBar : mWhitePiecesOnBar;
    			int lastIndex = isBlacks[i] ? mBlackPiecesOnBar.Count : mWhitePiecesOnBar.Count;
    			for(int chain=0;chain<pieces.Count;chain++)
	    		{
        			Vector3[] frame = boardCoordinate.WorldFrameOfPieceOnBar(index, lastIndex, isBlacks[i]);
					
					Piece piece = (Piece)pieces[chain];
					if(piece != null && !piece.isDelayAdjust){
						if(animation){
	    						piece.Move(frame[0]);
						}else{
							piece.transform.position = frame[0];
						}
						piece.transform.localScale = boardCoordinate.LocalPieceSize();
						index++;
					}
	    		}
    		}
    	}
    	
	
	//All===============
	private void SetTime(float f, bool isBlack)
	{
		// Shows whole minutes and seconds, so 125.9 s becomes "02:05"; zero or less shows "--:--".
		string timeString;
		if(f > 0){
			int min = ((int)f) / 60;
	    	int sec = ((int)f) % 60;
			timeString = string.Format("{0:00}", min) + ":" + string.Format("{0:00}", sec);
		}else{
			timeString = "--:--";
		}
		
		if(isBlack){
			BlackTimeLabel.text = timeString;
		}else{
			WhiteTimeLabel.text = timeString;
		}
	}
	
	
	
	
	//===
	private float time = 0;
	/// <summary>
	/// Stops the ticking and returns the model's CurrentTime minus the seconds since
	/// CountDownStart: 300 with 12.5 s elapsed gives 287.5.
	/// </summary>
	protected virtual float CountDownTime(){
		CountDownEnd();
		float resTime = Time.realtimeSinceStartup - time;
		return backgammon.CurrentTime - resTime;
	}
	
	
	/// <summary>
	/// Restarts the clock and refreshes the label every 0.2 s through CountDowning, called by name.
	/// </summary>
	protected virtual void CountDownStart(){
		CountDownEnd();
		time = Time.realtimeSinceStartup;
		InvokeRepeating("CountDowning", 0.01f, 0.2f);
	}
	
	/// <summary>
	/// Resets the start time without restarting the ticking.
	/// </summary>
	protected void CountDownReset(){
		CountDownEnd();
		time = Time.realtimeSinceStartup;
	}
	
	
	
	/// <summary>
	/// Shows the running side's time minus elapsed time. DidTimeout runs once, because nothing here
	/// clears timeoutSend, and the last-run music starts once when under 120 s remain on the local
	/// player's clock.
	/// </summary>
	protected virtual void CountDowning(){
		if(backgammon == null) return;
		float t = Time.realtimeSinceStartup - time;
		float restTime = backgammon.IsUseBlackTime ? backgammon.BlackTime - t : backgammon.WhiteTime - t;
		SetTime(restTime, backgammon.IsUseBlackTime);
		
		if(restTime < 0 && backgammon.IsYourUseTime && !timeoutSend && backgammon.gameState != Backgammon.GameState.AfterGame){
			DidTimeout();
			timeoutSend = true;
		}
		
		if(restTime < 120 && backgammon.IsYourUseTime && backgammon.gameState != Backgammon.GameState.AfterGame && !lastRunBGM){
			GameBGM.Instance.FadeOut(0.2f, ()=>{
				BackgammonBGM.PlayLastRun(GameBGM.Instance);
			});
			lastRunBGM = true;
		}
	}
	
	
	protected virtual void CountDownEnd(){
		CancelInvoke("CountDowning");
	}
	
	
	/// <summary>
	/// Shows both stored times without counting down.
	/// </summary>
	protected void UpdateCountDownStatus(){
		SetTime(backgammon.WhiteTime, false);
		SetTime(backgammon.BlackTime, true);
	}
	
	
	protected virtual void DidTimeout(){
	}
	
    	//==================================

    	/* Game End **  */
	
	protected void DismissGameObjectsWhenGameEnd(){
	
		// Hides the mask panels, dice and buttons. The undo button is destroyed and nulled, which
		// is why the undo methods check for null.
		GameObject.Find("Panel4(OverMask)").gameObject.GetComponent<UIPanel>().alpha = 0;
		GameObject.Find("Panel2(UnderMask)").gameObject.GetComponent<UIPanel>().alpha = 0;
		
		dice0.highlight(false);
		dice1.highlight(false);
		
		dice0.Dismiss();
		dice1.Dismiss();
		
		if(UndoButton != null) UnityEngine.Object.Destroy(UndoButton.gameObject);
		UndoButton = null;

		RollButton.gameObject.SetActive(false);
		DoubleButton.gameObject.SetActive(false);
		
		CountDownEnd(); // これで変更が走らなくなる。
	}
	
	/// <summary>
	/// The first call builds the end screen from the board names and avatars; later calls only pass
	/// new data to the existing screen.
	/// </summary>
	protected virtual void ShowGameEnd(Action<EndModalView> setDataAction = null){
		
		// later call
        	if(endModalView != null){ 
            
			if(setDataAction != null) setDataAction(endModalView);
            	
		}else{
		
			DismissGameObjectsWhenGameEnd();
			
		        EndModalView endModal = (EndModalView)Instantiate(EndModalPrefab);
			
			endModal.playerName = gref.WhiteNameLabel.GetComponent<UILabel>().text;
			endModal.opponentName = gref.BlackNameLabel.GetComponent<UILabel>().text;
			
			endModal.playerTexture = gref.WhiteAvatarTexture.GetComponent<UITexture>().mainTexture;
			endModal.opponentTexture = gref.BlackAvatarTexture.GetComponent<UITexture>().mainTexture;
		   
		        if(setDataAction != null) setDataAction(endModal);
		   
		        // The three callbacks lead to leaving, a rematch and a replay.
		        endModal.Show(() => {
				GameEnd();
			}, ()=>{
				RechallegeGame();
			}, ()=>{
				ReplayGame();
			});
			
			endModalView = endModal;
            }
	}
    	
    	protected virtual void RegisterCancel(){
        	CountDownEnd();
        	SingletonMonoBehaviour<SceneManager>.Instance.LoadOldScene();
    	}
	
    	/// <summary>
    	/// A friend game sends a challenge to the same user and mode; any other game reloads this
    	/// scene with the same scene info, after an optional video.
    	/// </summary>
    	public virtual void RechallegeGame(){
		
        	CountDownEnd();
		
		System.Collections.Hashtable nowSceneInfo = SingletonMonoBehaviour<SceneManager>.Instance.nowSceneInfo;
		
		if(nowSceneInfo.Contains("friend") && (bool)nowSceneInfo["friend"]){
			NoticeManager.Instance.Challenge((string)nowSceneInfo["user_id"], (string)nowSceneInfo["game_mode"]);
		}else{
			PlayClass.showVideoBeforeGameIfNeeded(()=>{
				SingletonMonoBehaviour<SceneManager>.Instance.LoadNewSceneWithReplacing(BackgammonSceneID.GameSceneID(SingletonMonoBehaviour<SceneManager>.Instance), new object[]{nowSceneInfo});
			});
		}
	}
    	
    	
    	public virtual void ReplayGame(){
    	}
    	
    	public virtual void GameEnd(){
        	SingletonMonoBehaviour<SceneManager>.Instance.LoadNewSceneWithReplacing(BackgammonSceneID.OpeningSceneID(SingletonMonoBehaviour<SceneManager>.Instance));
    	}
    	
	/// <summary>
	/// Resigning loses immediately with no time passed and reason RESIGN, but only after the player
	/// confirms.
	/// </summary>
	public virtual void Menu(){
		DismissMenu();
		Menu(()=>{
			backgammon.Lose(0, Backgammon.ResultReason.RESIGN);
		});
	}
	protected virtual void Menu(System.Action okAction){
        	if(!this.enabled) return;
		DismissMenu();

		
		Alert alert = new Alert();
		string message;
		
        	message = "Do you want to resign?\nCPU will calculate your loss rate each time you lose.";
		
		// Button index 0 is OK; Cancel does nothing.
		alert.Show("Resign", message, new string[]{"OK", "Cancel"}, (int index)=>{
			if(index == 0){
				okAction();
			}
		});
    	}
	
	
	protected virtual void ShowBlackPlayerInfo(){
	}
	protected virtual void ShowWhitePlayerInfo(){
	}
	
    	/// <summary>
    	/// Random.Range with integers excludes the upper bound, so each die is 1 to 6.
    	/// </summary>
    	protected int[] GetDice(){
    		int d0 = UnityEngine.Random.Range(1, 7);
    		int d1 = UnityEngine.Random.Range(1, 7);
    		return new int[]{d0, d1};
    	}
    	
	/// <summary>
	/// Both helpers run on this object's coroutines, so pending actions stop if the object is
	/// destroyed or deactivated.
	/// </summary>
	protected void DelayOneFrameAction(Action action){
		StartCoroutine(_DelayOneFrameAction(action));
	}
	private IEnumerator _DelayOneFrameAction(Action action){
		yield return null;
		action();
	}
	
	protected void DelayAction(Action action, float delay){
		StartCoroutine(_DelayAction(action, delay));
	}

	private IEnumerator _DelayAction(Action action, float delay){
		yield return new WaitForSeconds(delay);
		action();
	}
	
	/* ************************* Menu  ************************* */
	
	private void UpdateSoundOnOff(){
        	// The sound button sprite follows the saved sound setting.
        	bool isOn = GameConfig.GetSoundOn();
        	gref.SoundOnOffBackgroundSprite.GetComponent<UISprite>().spriteName = isOn ? "menu_sound_on" : "menu_sound_off";
    	}
    	
    	protected void ShowMenu(){
		gref.MenuObjects.SetActive(true);
        	UpdateSoundOnOff();
    	}
    	protected void DismissMenu(){
        	gref.MenuObjects.SetActive(false);
    	}
    	
    	protected void ToggleSoundOnOff(){
    		GameConfig.ToggleSoundOnOff();
    		UpdateSoundOnOff();
    	}
    	
    	/// <summary>
    	/// Hides the four halo particles each time the clock changes sides.
    	/// </summary>
    	protected void DeactivateAllBestParticles(){
		foreach(GameObject go in new GameObject[]{gref.TakeHaloParticle, gref.DoubleHaloParticle, gref.PassHaloParticle, gref.RollHaloParticle}){
			go.SetActive(false);
		}
    	}
	
}
