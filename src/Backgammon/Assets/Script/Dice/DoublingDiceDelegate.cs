// What the doubling cube reports when it is tapped (GameSceneController takes it).
public interface DoublingDiceDelegate {
	void DidTapDoubleDice(DoublingDice doublingDice);
}
