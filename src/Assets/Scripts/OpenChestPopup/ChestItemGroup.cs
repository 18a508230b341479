/*
 * One chest reward line: a reward kind and an inclusive count range.
 */
using System;

[Serializable]
public class ChestItemGroup
{
	public RewardType rewardType;
	public int minCount;
	public int maxCount;
}
