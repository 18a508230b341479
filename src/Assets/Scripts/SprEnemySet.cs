/*
 * Holds enemy sprites in five lists and returns the sprite at a given index from the list that the
 * enemy type selects; each type reads only its own list.
 */
using UnityEngine;
using System.Collections.Generic;
[CreateAssetMenu]
public class SprEnemySet : ScriptableObject
{
	[Header("1x1")]
	public List<Sprite> enemies_1x1=new List<Sprite>();
	[Header("2x2")]
	public List<Sprite> enemies_2x2=new List<Sprite>();
	[Header("3x3")]
	public List<Sprite> enemies_3x3=new List<Sprite>();
	[Header("5x5")]
	public List<Sprite> enemies_5x5=new List<Sprite>();
	[Header("Hive Spawners")]
	public List<Sprite> enemies_hive_1=new List<Sprite>();

	public Sprite GetSprite (Cell.ENEMYTYPE enemyType, int id)
	{

		switch (enemyType) {
		case Cell.ENEMYTYPE.E_NONE:
			break;
		case Cell.ENEMYTYPE.E_1x1:
				// Only the upper bound is checked, so an index past the end gives null but a
				// negative index throws.
				if (this.enemies_1x1.Count > id) {
					return this.enemies_1x1 [id];
				}
			break;
		case Cell.ENEMYTYPE.E_2x2:
			if (this.enemies_2x2.Count > id) {
				return this.enemies_2x2 [id];
			}
			break;
		case Cell.ENEMYTYPE.E_3x3:
			if (this.enemies_3x3.Count > id) {
				return this.enemies_3x3 [id];
			}
			break;
		case Cell.ENEMYTYPE.E_Hive_1:
			if (this.enemies_hive_1.Count > id) {
				return this.enemies_hive_1 [id];
			}
			break;
		case Cell.ENEMYTYPE.E_5x5:
			if (this.enemies_5x5.Count > id) {
				return this.enemies_5x5 [id];
			}
			break;
		}

		// Reached for E_NONE, for types without a case and for indexes past the end.
		return null;
	}
}
