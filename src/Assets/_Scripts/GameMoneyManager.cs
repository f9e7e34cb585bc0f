/*
 * Per-player money and ace counters. The values start at -1 until loaded.
 */
using System;
using UnityEngine;

public class GameMoneyManager {
	public int CurrentMoney = -1;
	public int Terasen = -1;
	public int Bet = -1;
	
	public int MoveAceCost = 1;
	public int ActionAceCost = 1;
	public int ReactionAceCost = 1;
	public int CurrentAce = -1;
	
	/// <summary>
	/// The Adbent methods subtract the cost without checking the balance, so callers test the
	/// matching CanAdbent method first.
	/// </summary>
	public void AdbentMoveAce() {
		CurrentAce -= MoveAceCost;
	}
	
	public void AdbentActionAce() {
		CurrentAce -= ActionAceCost;
	}
	
	public void AdbentReactionAce() {
		CurrentAce -= ReactionAceCost;
	}
	
	public bool CanAdbentMoveAce() {
		return (CurrentAce >= MoveAceCost);
	}
	
	public bool CanAdbentActionAce() {
		return (CurrentAce >= ActionAceCost);
	}
	
	public bool CanAdbentReactionAce() {
		return (CurrentAce >= ReactionAceCost);
	}
	
	/// <summary>
	/// Doubling needs twice the bet times the rate, for example a bet of 100 at rate 3 requires at
	/// least 600.
	/// </summary>
	public bool HasEnoughMoneyToDouble(int rate) {
		return (CurrentMoney >= Bet * rate * 2);
	}
	
	public string CurrentMoneyShortRepresentation() {
		return ShortRepresentation(CurrentMoney);
	}
	
	public string CurrentAceShortRepresentation() {
		return ShortRepresentation(CurrentAce);
	}
	
	/// <summary>
	/// Values below 1000, including all negatives, are printed whole. Larger values are scaled to
	/// k, M or B and truncated rather than rounded. For example, 1234 gives 1.234, then tmp 12,
	/// giving "1.2k", and 15,600,000 gives "15M". An int caps at about "2.1B".
	/// </summary>
	public static string ShortRepresentation(int count) {
		if (count < Math.Pow(10, 3)) {
			return string.Empty + count;
		}
		// formats the first decimal number
		string format = "{0:f1}";
		string suffix = string.Empty;
		double convertedCount;
		
		if (count >= Math.Pow(10, 9)) {
			convertedCount = 1.0 * count / Math.Pow(10, 9);
			suffix = "B";
		} else if (count >= Math.Pow(10, 6)) {
			convertedCount = 1.0 * count / Math.Pow(10, 6);
			suffix = "M";
		} else if (count >= Math.Pow(10, 3)) {
			convertedCount = 1.0 * count / Math.Pow(10, 3);
			suffix = "k";
		} else {
			return string.Empty + count;
		}
		
		if (convertedCount < 10) {
			// do casting to currect to first decimal number
			var tmp = (int)(convertedCount * 10);
			return string.Empty + (tmp / 10) + "." + (tmp % 10) + suffix;
		} else {
			var tmp = (int)(convertedCount);
			return string.Empty + (tmp) + suffix;
		}
	}
}
