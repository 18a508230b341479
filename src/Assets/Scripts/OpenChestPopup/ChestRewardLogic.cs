/*
 * Holds per-chest reward tables set in the Inspector and rolls them into reward lists.
 * GetRewardsFromChest maps a chest id to its table and hands it to PickRewards, which sums money
 * and diamond counts and draws items from the weapon and armor presets the level allows, using
 * PickItem's weighted choice. Results come back money first, diamonds next, then items.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class ChestRewardLogic : ScriptableObject
{
	[Header("70000 old chest")]
	public List<ChestItemGroup> itemGroupsChest_1 = new List<ChestItemGroup>();
	[Header("70001 wooden chest")]
	public List<ChestItemGroup> itemGroupsChest_2 = new List<ChestItemGroup>();
	[Header("70002 silver chest")]
	public List<ChestItemGroup> itemGroupsChest_3 = new List<ChestItemGroup>();
	[Header("70003 golden chest")]
	public List<ChestItemGroup> itemGroupsChest_4 = new List<ChestItemGroup>();
	[Header("70006 amethyst chest")]
	public List<ChestItemGroup> itemGroupsChest_5 = new List<ChestItemGroup>();
	[Header("70004 money bag")]
	public List<ChestItemGroup> itemGroupsChest_6 = new List<ChestItemGroup>();
	[Header("70005 diamonds bag")]
	public List<ChestItemGroup> itemGroupsChest_7 = new List<ChestItemGroup>();

	/// <summary>
	/// Ids 70004 and 70006 map to lists 6 and 5, so list numbers don't follow id order; an unknown
	/// id logs an error and yields an empty list, which PickRewards turns into no rewards.
	/// </summary>
	List<ChestItemGroup> GetItemGroups(int chestId)
	{
		switch (chestId)
		{
		case 70000: return itemGroupsChest_1;
		case 70001: return itemGroupsChest_2;
		case 70002: return itemGroupsChest_3;
		case 70003: return itemGroupsChest_4;
		case 70004: return itemGroupsChest_6;
		case 70005: return itemGroupsChest_7;
		case 70006: return itemGroupsChest_5;
		}
		Debug.LogError("ChestRewardLogic: no rewards for chest " + chestId);
		return new List<ChestItemGroup>();
	}

	public List<ItemReward> GetRewardsFromChest(int chestId, int level)
	{
		return PickRewards(GetItemGroups(chestId), level, 0, 0, true);
	}

	/// <summary>
	/// Rolls every group: money and diamonds add up into one reward each, items are picked
	/// from the weapon and armor presets allowed at this level, weighted by findChance.
	/// </summary>
	public List<ItemReward> PickRewards(List<ChestItemGroup> groups, int level, int bonusMoney, int bonusDiamonds, bool allowDuplicates)
	{
		List<ItemReward> rewards = new List<ItemReward>();
		List<ItemReward> items = new List<ItemReward>();
		int money = bonusMoney;
		int diamonds = bonusDiamonds;

		ItemsPresetsManager presets = ASingleton<GameManager>.Instance.itemsPresetsManager;
		List<ItemPreset> pool = new List<ItemPreset>();
		pool.AddRange(presets.weaponPresets.FindAll(p => p.levelReq <= level));
		pool.AddRange(presets.armorPresets.FindAll(p => p.levelReq <= level));

		for (int i = 0; i < groups.Count; i++)
		{
			ChestItemGroup group = groups[i];
			// The int overload of Random.Range excludes its upper bound, hence the +1: minCount 2
			// and maxCount 4 give 2, 3 or 4.
			int count = UnityEngine.Random.Range(group.minCount, group.maxCount + 1);

			if (group.rewardType == RewardType.Money)
			{
				money += count;
			}
			else if (group.rewardType == RewardType.Diamond)
			{
				diamonds += count;
			}
			else
			{
				for (int j = 0; j < count; j++)
				{
					ItemPreset preset = PickItem(pool);
					if (preset == null)
					{
						break;
					}

					// Repeated picks of one preset stack into a single reward's count instead of
					// adding another entry.
					ItemReward same = items.Find(r => r.itemId == preset.id);
					if (same != null)
					{
						same.itemCount++;
					}
					else
					{
						items.Add(new ItemReward(preset.id, 1));
					}

					// Without duplicates a picked preset leaves the shared pool for the rest of
					// this roll, across all groups, and an emptied pool stops further item picks.
					if (!allowDuplicates)
					{
						pool.Remove(preset);
					}
				}
			}
		}

		if (money > 0)
		{
			rewards.Add(new ItemReward(-1, money));
		}
		if (diamonds > 0)
		{
			rewards.Add(new ItemReward(-2, diamonds));
		}
		rewards.AddRange(items);
		return rewards;
	}

	ItemPreset PickItem(List<ItemPreset> pool)
	{
		if (pool.Count == 0)
		{
			return null;
		}

		float total = 0f;
		for (int i = 0; i < pool.Count; i++)
		{
			total += pool[i].findChance;
		}
		if (total <= 0f)
		{
			return pool[UnityEngine.Random.Range(0, pool.Count)];
		}

		// Weighted pick: with chances 1 and 3 the total is 4; a roll of 2.5 drops to 1.5 after the
		// first and -1.5 after the second, so the second is chosen.
		float roll = UnityEngine.Random.Range(0f, total);
		for (int i = 0; i < pool.Count; i++)
		{
			roll -= pool[i].findChance;
			if (roll < 0f)
			{
				return pool[i];
			}
		}
		// The float roll can equal the total, leaving nothing below zero, so the last preset is
		// returned.
		return pool[pool.Count - 1];
	}
}
