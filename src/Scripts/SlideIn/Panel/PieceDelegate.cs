// What a Piece reports of the touches it gets (GameSceneController takes them).
using UnityEngine;

public interface PieceDelegate {
	void DidTap(Piece piece, Vector3 position);
	void DidPressDown(Piece piece, Vector3 position);
	void DidPressUp(Piece piece, Vector3 position);
	void DidStartDrag(Piece piece, Vector3 startPosition);
	void Dragging(Piece piece);
	void DidEndDrag(Piece piece, Vector3 startPosition, Vector3 endPosition, float dragTime);
}
