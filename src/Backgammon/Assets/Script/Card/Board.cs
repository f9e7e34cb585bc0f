/*
 * A board piece that turns itself on once its DidStart hook runs.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class Board : Piece
{
	public Board()
	{
	}

	protected override void DidStart()
	{
		SetEnabled( true );
	}
}
