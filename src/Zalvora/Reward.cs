/*
 * Holds a reward's type, amount and target screen. A reward is built directly or from a hashtable
 * whose "type", "amount" and "for" entries are converted through SafeConvert.
 */
using System.Collections;
using System.Linq;

namespace Zalvora
{
	class Reward
	{
		public RewardType Type;
		public int Amount;
		public RewardScreenType RewardFor;

		public Reward(Hashtable data)
		{
			Type = SafeConvert.ToEnum<RewardType>(data["type"]);
			Amount = SafeConvert.ToInt32(data["amount"]);
			RewardFor = SafeConvert.ToEnum<RewardScreenType>(data["for"]);
		}

		public Reward(RewardType type, int amount, RewardScreenType rewardFor)
		{
			Type = type;
			Amount = amount;
			RewardFor = rewardFor;
		}

		/// <summary>
		/// If "rewards" is missing or is not an ArrayList, the result is an empty array, not null.
		/// </summary>
		public static Reward[] Parse(Hashtable hashtable)
		{
			var rewardsArray = hashtable["rewards"] as ArrayList;
			if (rewardsArray != null)
				return Parse(rewardsArray);

			return new Reward[0];
		}

		public static Reward[] Parse(ArrayList list)
		{
			// Cast throws if any element of the list is not a Hashtable.
			return list.Cast<Hashtable>().Select(reward => new Reward(reward)).ToArray();
		}
	}
}
