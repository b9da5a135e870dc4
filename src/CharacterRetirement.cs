/*
 * Records a character's previous level, gem cost and table row.
 */
using Big;
using UnityEngine;

public class CharacterRetirement {
	public long previousLevel;
	public BigDouble gemCost;
	public CharacterData characterData;
}
