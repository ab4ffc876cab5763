/*
 * Builds reward records, each with a type, an amount and the screen it is for, either from a
 * hashtable with "type", "amount" and "for" keys or from values given directly; Parse turns a
 * "rewards" list into an array of them.
 */
using System;
using System.Collections;

internal class Reward
{
	public RewardType Type;

	public int Amount;

	public RewardScreenType RewardFor;

	public Reward(Hashtable data)
	{
		Type = SafeConvert.ToEnum<RewardType>(data["type"]);
		Amount = SafeConvert.ToInt32(data["amount"], 0);
		RewardFor = SafeConvert.ToEnum<RewardScreenType>(data["for"]);
	}

	public Reward(RewardType type, int amount, RewardScreenType rewardFor)
	{
		Type = type;
		Amount = amount;
		RewardFor = rewardFor;
	}

	public static Reward[] Parse(Hashtable hashtable)
	{
		ArrayList arrayList = hashtable["rewards"] as ArrayList;
		// A missing "rewards" entry, or one that is not an ArrayList, gives an empty array rather
		// than null.
		return (arrayList == null) ? new Reward[0] : Parse(arrayList);
	}

	public static Reward[] Parse(ArrayList list)
	{
		// Each list element is cast to Hashtable and passed to the hashtable constructor.
		return LinqHack.LinqUtils.ToArray(LinqHack.LinqUtils.Select(LinqHack.LinqUtils.Cast<Hashtable>(list), (Hashtable reward) => new Reward(reward)));
	}
}
