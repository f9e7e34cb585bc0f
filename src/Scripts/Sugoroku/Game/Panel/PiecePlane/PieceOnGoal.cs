using UnityEngine;

public class PieceOnGoal : Piece {

}
