// Stand-in for the game's web server: the in-memory state and the answer to each action the game sends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServerStandIn
{
	public class PlayerState
	{
		public string Id;
		public string MusId;
		public string Name;
		public int Coin;
		public int Crystal;
		public int Ammo;
		public int Booster;
		public int Xp;
		public bool Liked;
		public bool HasPurchased;
		public string PushToken;
		public string ActiveShip;
		public string ActiveAddon = "";
		public readonly HashSet<string> Owned = new HashSet<string>();
		public int QuestIndex;
		public int QuestCurrent;
	}

	public class CatalogueItem
	{
		public string ServerId;
		public int IntId;
		public int Category;
		public string Name;
		public string BundleName;
		public int Price;
		public int Currency;
		public int UnlockLevel;
		public int PrevItem = -1;
		public int SalePrice;
		public int SaleTime;
		public bool Sale;
		public bool CanBuyWithAd;
		public int AmmoBonus;
		public bool Hidden;
		public double ItemParam;
	}

	public class TrackRecord
	{
		public string Id;
		public string FpHash;
		public string Fingerprint;
		public string Artist;
		public string Title;
		public int Duration;
		public int Plays;
		// max_score of the first game per difficulty: the track's norm score (firstGameEasy/Normal/Hard).
		public readonly Dictionary<int, int> FirstGame = new Dictionary<int, int>();
	}

	public class GameRecord
	{
		public string Id;
		public string PlayerId;
		public string TrackId;
		public int Difficulty;
		public int Score;
		public int MaxScore;
		public long Date;
		public string Projection;
	}

	class Session
	{
		public string Id;
		public PlayerState Player;
		public int Nonce;
	}

	public partial class GameServer
	{
		// Enum numbers as in src: AssetCategory Ship 0, Addon 1, Ammo 2, Booster 3, Crystal 4;
		// AssetCurrency Coin 0, Crystal 1, RealMoney 2, Ad 3; RewardType Coin 1, Crystal 2; RewardScreenType LevelUp 1.
		const int Ship = 0, Addon = 1, Ammo = 2, Booster = 3, Crystals = 4;
		const int ByCoin = 0, ByCrystal = 1, RealMoney = 2, ByAd = 3;
		public const int MaxAmmo = 200, MaxBooster = 10, LikeReward = 10, QuestReward = 10, DefaultPerformanceIndex = 3;
		// Active quests in turn: {objectiveType, objectiveTarget} (Quest.ObjectiveType numbers).
		static readonly int[][] Quests = { new[] { -3, 3 }, new[] { 2, 1 }, new[] { 5, 1 }, new[] { 13, 500 } };

		readonly List<PlayerState> players = new List<PlayerState>();
		readonly Dictionary<string, PlayerState> byTpId = new Dictionary<string, PlayerState>();
		readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
		readonly List<CatalogueItem> items = new List<CatalogueItem>();
		readonly List<TrackRecord> tracks = new List<TrackRecord>();
		readonly List<GameRecord> games = new List<GameRecord>();
		readonly HashSet<string> usedReceipts = new HashSet<string>();
		readonly Dictionary<string, int> perfByDevice = new Dictionary<string, int>();
		readonly Random random = new Random();
		int nextId = 1;

		// Inspection for tests (live objects; read them once the request that changes them has answered).
		public PlayerState GetPlayer(string id) { lock (sync) { return players.FirstOrDefault(p => p.Id == id); } }
		public PlayerState GetPlayerByTpId(string tpId) { lock (sync) { PlayerState p; return byTpId.TryGetValue(tpId ?? "", out p) ? p : null; } }
		public PlayerState[] Players { get { lock (sync) { return players.ToArray(); } } }
		public CatalogueItem[] Catalogue { get { lock (sync) { return items.ToArray(); } } }
		public TrackRecord[] Tracks { get { lock (sync) { return tracks.ToArray(); } } }
		public GameRecord[] GamesOf(string playerId) { lock (sync) { return games.Where(g => g.PlayerId == playerId).ToArray(); } }
		public PlayerState PlayerOfSession(string sessionId) { lock (sync) { Session s; return sessions.TryGetValue(sessionId ?? "", out s) ? s.Player : null; } }

		void BuildCatalogue()
		{
			Item("ship-0", 0, Ship, "Starter", "Ship1", 0, ByCoin, 0, 1);
			Item("ship-1", 1, Ship, "Falcon", "Ship2", 800, ByCoin, 0, 1.5).AmmoBonus = 25;
			Item("ship-2", 2, Ship, "Comet", "Ship3", 1500, ByCoin, 0, 2);
			Item("addon-10", 10, Addon, "Magnet", "Addon1", 400, ByCoin, 1, 3);
			Item("addon-11", 11, Addon, "Magnet II", "Addon2", 15, ByCrystal, 2, 5).PrevItem = 10;
			Item("ammo-20", 20, Ammo, "Ammo pack", "Ammo1", 100, ByCoin, 1, 50).CanBuyWithAd = true;
			Item("booster-21", 21, Booster, "Booster", "Booster1", 5, ByCrystal, 1, 1).CanBuyWithAd = true;
			Item("crystal-30", 30, Crystals, "Free crystals", "Crystal1", 0, ByAd, 0, 5).CanBuyWithAd = true;
			Item("crystal-63", 63, Crystals, "Crystal pack, no ads", "Crystal2", 0, RealMoney, 0, 100);
			Item("crystal-64", 64, Crystals, "Big crystal pack", "Crystal3", 0, RealMoney, 0, 250);
			// The donation that the level-up popup offers: its param is CrystalType.Basic, so it gives no crystals.
			Item("crystal-65", 65, Crystals, "Donation", "Crystal4", 0, RealMoney, 0, 0);
		}

		CatalogueItem Item(string serverId, int intId, int category, string name, string bundle, int price, int currency, int unlock, double param)
		{
			var item = new CatalogueItem { ServerId = serverId, IntId = intId, Category = category, Name = name, BundleName = bundle, Price = price, Currency = currency, UnlockLevel = unlock, ItemParam = param };
			items.Add(item);
			return item;
		}

		// The level table of ProgressionData: 26 thresholds, each level costing 500 more plus 550 x i.
		static readonly int[] LevelXp = BuildLevels();

		static int[] BuildLevels()
		{
			int[] xp = new int[26];
			int perLevel = 500, total = 0;
			for (int i = 1; i < xp.Length; i++) {
				perLevel += (int)(500 * (i / 10f + i));
				total += perLevel;
				xp[i] = total;
			}
			return xp;
		}

		public static int LevelForXp(int xp)
		{
			int level = 0;
			while (LevelXp[level] <= xp && level < LevelXp.Length - 1) {
				level++;
			}
			return level;
		}

		string NewId(string prefix)
		{
			return prefix + (nextId++);
		}

		string RandomHex(int bytes)
		{
			byte[] b = new byte[bytes];
			random.NextBytes(b);
			return Convert.ToHexString(b).ToLowerInvariant();
		}

		static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		// 10000: finds the player by tp_id (a platform id, or the mus_id the Zalvora platform sends) or creates one.
		Dictionary<string, object> Login(JsonElement m, int nonce, out PlayerState p)
		{
			p = null;
			if (Int(m, "ws_version", 2000) < 2000) {
				return Ok("version_ok", 0);
			}
			string tp = Str(m, "tp_id") ?? "";
			string name = Str(m, "name");
			if (tp != "") {
				byTpId.TryGetValue(tp, out p);
			}
			if (p == null) {
				p = new PlayerState { Id = NewId("p"), MusId = "m" + RandomHex(6), Coin = 1000, Crystal = 20, Ammo = 50, Booster = 2, ActiveShip = "ship-0" };
				p.Name = "Player " + p.Id;
				p.Owned.Add("ship-0");
				players.Add(p);
				byTpId[p.MusId] = p;
				if (tp != "") {
					byTpId[tp] = p;
				}
			}
			if (!string.IsNullOrEmpty(name)) {
				p.Name = name;
			}
			var s = new Session { Id = RandomHex(16), Player = p, Nonce = nonce };
			sessions[s.Id] = s;
			return Ok("version_ok", 1, "session_id", s.Id, "coin", p.Coin, "p_curr", p.Crystal, "ammo", p.Ammo, "booster", p.Booster, "xp", p.Xp,
				"id", p.Id, "like", p.Liked ? 1 : 0, "name", p.Name, "mus_id", p.MusId, "active_ship", p.ActiveShip, "active_addon", p.ActiveAddon, "purchase", p.HasPurchased ? 1 : 0);
		}

		Dictionary<string, object> Act(int action, JsonElement m, PlayerState p)
		{
			switch (action) {
			case 10001: {
				TrackRecord t = tracks.FirstOrDefault(x => x.FpHash == Str(m, "fp_hash"));
				if (t == null) {
					return Ok("found", 0);
				}
				return Ok("found", 1, "track_id", t.Id, "artist", t.Artist, "title", t.Title, "firstGameEasy", First(t, 0), "firstGameNormal", First(t, 1), "firstGameHard", First(t, 2));
			}
			case 10002:
				return Upload(m, p);
			case 10003: {
				TrackRecord t = FindTrack(Str(m, "track_id"));
				var rows = new List<object>();
				if (t != null) {
					List<GameRecord> rank = Ranking(t.Id, Int(m, "difficulty", 0));
					int from = Int(m, "from", 10), around = Int(m, "to", 10);
					int own = rank.FindIndex(g => g.PlayerId == Str(m, "player_id"));
					for (int i = 0; i < rank.Count; i++) {
						if (i < from || (own >= 0 && Math.Abs(i - own) <= around)) {
							rows.Add(Row(rank[i], i + 1, t));
						}
					}
				}
				return Ok("game_list", rows);
			}
			case 10004: {
				var rows = new List<object>();
				var mine = games.Where(g => g.PlayerId == Str(m, "player_id")).GroupBy(g => g.TrackId);
				foreach (var group in mine) {
					// Per track: the best game at the hardest difficulty played (VeryEasy 3 counts lowest).
					GameRecord g = group.OrderByDescending(x => x.Difficulty == 3 ? -1 : x.Difficulty).ThenByDescending(x => x.Score).First();
					TrackRecord t = FindTrack(g.TrackId);
					Dictionary<string, object> row = Row(g, Place(g), t);
					row["duration"] = t.Duration;
					rows.Add(row);
				}
				rows.Sort((a, b) => ((long)((Dictionary<string, object>)b)["date"]).CompareTo((long)((Dictionary<string, object>)a)["date"]));
				return Ok("game_list", rows);
			}
			case 10005: {
				GameRecord g = games.FirstOrDefault(x => x.Id == Str(m, "game_id"));
				return g == null ? Fail("no such game") : Ok("projection", g.Projection ?? "");
			}
			case 10006: {
				var rows = new List<object>();
				TrackRecord t = FindTrack(Str(m, "track_id"));
				if (t != null) {
					List<GameRecord> rank = Ranking(t.Id, Int(m, "difficulty", 0));
					foreach (string id in Strs(m, "player_ids").Distinct()) {
						int i = rank.FindIndex(g => g.PlayerId == id);
						if (i >= 0) {
							rows.Add(Row(rank[i], i + 1, t));
						}
					}
				}
				return Ok("track_list", rows);
			}
			case 10007: {
				int removed = games.RemoveAll(g => g.Id == Str(m, "game_id") && g.PlayerId == p.Id);
				return removed == 0 ? Fail("no such game of this player") : Ok();
			}
			case 10008:
				return TrackInfo(m, p);
			case 10010: {
				var ids = new List<object>();
				foreach (string tp in Strs(m, "tp_ids").Distinct()) {
					PlayerState other;
					if (byTpId.TryGetValue(tp, out other)) {
						ids.Add(new Dictionary<string, object> { { "tp_id", tp }, { "player_id", other.Id } });
					}
				}
				return Ok("ids", ids);
			}
			case 10012: {
				var scores = new Dictionary<string, object>();
				TrackRecord t = FindTrack(Str(m, "track_id"));
				if (t != null) {
					List<GameRecord> rank = Ranking(t.Id, Int(m, "difficulty", 0));
					foreach (int place in new[] { 1, 2, 3, 10, 25, 50, 100 }) {
						if (place <= rank.Count) {
							scores[place.ToString()] = rank[place - 1].Score;
						}
					}
				}
				return Ok("scores", scores);
			}
			case 10015:
				p.PushToken = Str(m, "token");
				return Ok();
			case 10016:
				return Buy(m, p);
			case 10017: {
				var list = items.Select(i => (object)new Dictionary<string, object> {
					{ "_id", i.ServerId }, { "int_id", i.IntId }, { "category", i.Category }, { "name", i.Name }, { "bundle_name", i.BundleName },
					{ "price", i.Price }, { "c_type", i.Currency }, { "unlock_lvl", i.UnlockLevel }, { "prev_item", i.PrevItem },
					{ "sale_price", i.SalePrice }, { "sale_time", i.SaleTime }, { "sale", i.Sale ? 1 : 0 }, { "can_buy_with_ad", i.CanBuyWithAd ? 1 : 0 },
					{ "ammo_bonus", i.AmmoBonus }, { "hidden", i.Hidden ? 1 : 0 }, { "item_param", i.ItemParam }, { "purchased", p.Owned.Contains(i.ServerId) ? 1 : 0 } }).ToList();
				return Ok("server_time", Now(), "max_ammo", MaxAmmo, "max_booster", MaxBooster, "items", list);
			}
			case 10019: {
				int[] q = Quests[p.QuestIndex % Quests.Length];
				return Ok("objectiveType", q[0], "objectiveCurrent", p.QuestCurrent, "objectiveTarget", q[1]);
			}
			case 10021:
				return Receipt(m, p);
			case 10024: {
				string ship = Str(m, "shipId"), addon = Str(m, "addonId") ?? "";
				if (!p.Owned.Contains(ship ?? "") || (addon != "" && !p.Owned.Contains(addon))) {
					return Fail("item not owned");
				}
				p.ActiveShip = ship;
				p.ActiveAddon = addon;
				return Ok();
			}
			case 10028:
				if (!p.Liked) {
					p.Liked = true;
					p.Crystal += LikeReward;
				}
				return Ok("p_curr", p.Crystal);
			case 10030: {
				string tp = Str(m, "tp_id") ?? "";
				PlayerState other;
				if (tp == "" || (byTpId.TryGetValue(tp, out other) && other != p)) {
					return Ok("unique_database_entry", false);
				}
				byTpId[tp] = p;
				return Ok("unique_database_entry", true);
			}
			case 10033: {
				string device = Str(m, "device_id") ?? "";
				JsonElement gpu;
				if (m.TryGetProperty("gpu_score", out gpu)) {
					// The Android benchmark's GPU score tops out near 670: ten even steps give 0-9.
					perfByDevice[device] = Math.Clamp(Int(m, "gpu_score", 0) * 10 / 670, 0, 9);
				}
				int index;
				return Ok("index", perfByDevice.TryGetValue(device, out index) ? index : DefaultPerformanceIndex);
			}
			}
			return Fail("unknown action " + action);
		}

		TrackRecord FindTrack(string id)
		{
			return tracks.FirstOrDefault(t => t.Id == id);
		}

		static int First(TrackRecord t, int difficulty)
		{
			int score;
			return t.FirstGame.TryGetValue(difficulty, out score) ? score : -1;
		}

		// Each player's best game on a track and difficulty, best first (ties: the earlier game).
		List<GameRecord> Ranking(string trackId, int difficulty)
		{
			return games.Where(g => g.TrackId == trackId && g.Difficulty == difficulty)
				.GroupBy(g => g.PlayerId)
				.Select(grp => grp.OrderByDescending(g => g.Score).ThenBy(g => g.Date).First())
				.OrderByDescending(g => g.Score).ThenBy(g => g.Date).ThenBy(g => g.Id, StringComparer.Ordinal).ToList();
		}

		int Place(GameRecord g)
		{
			return Ranking(g.TrackId, g.Difficulty).FindIndex(x => x.PlayerId == g.PlayerId) + 1;
		}

		// A toplist row: the five fields Highscore2.Create requires, plus the rest it and KnownTrack read.
		Dictionary<string, object> Row(GameRecord g, int place, TrackRecord t)
		{
			PlayerState owner = players.FirstOrDefault(x => x.Id == g.PlayerId);
			return new Dictionary<string, object> {
				{ "place", place }, { "date", g.Date }, { "game_id", g.Id }, { "score", g.Score }, { "has_replay", 0 }, { "max_score", g.MaxScore },
				{ "uname", owner == null ? "" : owner.Name }, { "player_id", g.PlayerId }, { "difficulty", g.Difficulty },
				{ "artist", t.Artist }, { "title", t.Title }, { "track_id", t.Id },
				{ "firstGameEasy", First(t, 0) }, { "firstGameNormal", First(t, 1) }, { "firstGameHard", First(t, 2) } };
		}

		// 10002: stores the game; xp = score, coin = score/100, both x2.5 (rounded up) when a booster is used up;
		// levels gained give 100 coins and 5 crystals each
		// (for LevelUp); a finished quest gives 10 crystals and the next quest starts.
		Dictionary<string, object> Upload(JsonElement m, PlayerState p)
		{
			TrackRecord t = null;
			JsonElement data;
			if (!string.IsNullOrEmpty(Str(m, "track_id"))) {
				t = FindTrack(Str(m, "track_id"));
			} else if (m.TryGetProperty("track_data", out data) && !string.IsNullOrEmpty(Str(data, "fp_hash"))) {
				t = tracks.FirstOrDefault(x => x.FpHash == Str(data, "fp_hash"));
				if (t == null) {
					t = new TrackRecord { Id = NewId("t"), FpHash = Str(data, "fp_hash"), Fingerprint = Str(data, "fingerprint"), Artist = Str(data, "artist") ?? "", Title = Str(data, "title") ?? "", Duration = Int(data, "duration", 0) };
					tracks.Add(t);
				}
			}
			if (t == null) {
				return Fail("unknown track");
			}
			int difficulty = Int(m, "difficulty", 0), score = Int(m, "score", 0), maxScore = Int(m, "max_score", 0);
			List<GameRecord> before = Ranking(t.Id, difficulty);
			int oldPlace = before.FindIndex(g => g.PlayerId == p.Id) + 1;
			int oldScore = oldPlace > 0 ? before[oldPlace - 1].Score : 0;
			var game = new GameRecord { Id = NewId("g"), PlayerId = p.Id, TrackId = t.Id, Difficulty = difficulty, Score = score, MaxScore = maxScore, Date = Now(), Projection = Str(m, "projection") };
			games.Add(game);
			t.Plays++;
			if (!t.FirstGame.ContainsKey(difficulty)) {
				t.FirstGame[difficulty] = maxScore;
			}
			int xp = Math.Max(0, score), coin = Math.Max(0, score / 100);
			if (p.Booster > 0) {
				p.Booster--;
				xp = (int)Math.Ceiling(xp * 2.5);
				coin = (int)Math.Ceiling(coin * 2.5);
			}
			var rewards = new List<object>();
			int levels = LevelForXp(p.Xp + xp) - LevelForXp(p.Xp);
			int rewardCoin = 0, rewardCrystal = 0;
			if (levels > 0) {
				rewardCoin += 100 * levels;
				rewardCrystal += 5 * levels;
				rewards.Add(Reward(1, 100 * levels, 1));
				rewards.Add(Reward(2, 5 * levels, 1));
			}
			p.QuestCurrent += Math.Max(0, Int(m, "increment", 0));
			if (p.QuestCurrent >= Quests[p.QuestIndex % Quests.Length][1]) {
				p.QuestIndex++;
				p.QuestCurrent = 0;
				rewardCrystal += QuestReward;
				rewards.Add(Reward(2, QuestReward, 0));
			}
			p.Xp += xp;
			p.Coin += coin + rewardCoin;
			p.Crystal += rewardCrystal;
			// The client lowers its own counts the same way after an upload.
			p.Ammo = Math.Max(0, p.Ammo - Int(m, "ammo_used", 0));
			return Ok("rewards", rewards, "pos", Place(game), "xp", xp, "coin", coin, "track_id", t.Id, "score", score,
				"old_pos", oldPlace, "old_score", oldScore, "game_id", game.Id);
		}

		static Dictionary<string, object> Reward(int type, int amount, int rewardFor)
		{
			return new Dictionary<string, object> { { "type", type }, { "amount", amount }, { "for", rewardFor } };
		}

		// 10008: own best score and place per difficulty (0 when none), the track's place by plays,
		// and per difficulty five consecutive places around the player (the top five if unplaced).
		Dictionary<string, object> TrackInfo(JsonElement m, PlayerState p)
		{
			TrackRecord t = FindTrack(Str(m, "track_id"));
			if (t == null) {
				return Fail("unknown track");
			}
			var scores = new List<object>();
			var places = new List<object>();
			var toplists = new Dictionary<string, object>();
			string[] names = { "easy_toplist", "medium_toplist", "hard_toplist" };
			for (int d = 0; d < 3; d++) {
				List<GameRecord> rank = Ranking(t.Id, d);
				int own = rank.FindIndex(g => g.PlayerId == p.Id);
				scores.Add(own >= 0 ? rank[own].Score : 0);
				places.Add(own + 1);
				int start = Math.Max(0, Math.Min(own - 2, rank.Count - 5));
				var window = new Dictionary<string, object>();
				for (int i = start; i < Math.Min(rank.Count, start + 5); i++) {
					PlayerState owner = players.First(x => x.Id == rank[i].PlayerId);
					window[(i + 1).ToString()] = new Dictionary<string, object> { { "player_id", owner.Id }, { "name", owner.Name }, { "score", rank[i].Score } };
				}
				toplists[names[d]] = window;
			}
			int hot = tracks.OrderByDescending(x => x.Plays).ThenBy(x => x.Id, StringComparer.Ordinal).ToList().IndexOf(t) + 1;
			return Ok("player_score", scores, "positions", places, "hotlist_position", hot, "toplists", toplists);
		}

		// 10016: price (sale price while a sale runs) against the balance of the item's currency; with_ad=1 buys
		// free when the item allows ads. Refused: unknown, not unlocked (level or previous tier), owned, too poor, full.
		Dictionary<string, object> Buy(JsonElement m, PlayerState p)
		{
			CatalogueItem item = items.FirstOrDefault(i => i.ServerId == Str(m, "itemID"));
			if (item == null) {
				return Fail("unknown item");
			}
			bool permanent = item.Category == Ship || item.Category == Addon;
			if (LevelForXp(p.Xp) < item.UnlockLevel || (item.PrevItem != -1 && !items.Any(i => i.IntId == item.PrevItem && p.Owned.Contains(i.ServerId)))) {
				return Fail("not unlocked");
			}
			if (permanent && p.Owned.Contains(item.ServerId)) {
				return Fail("already owned");
			}
			int amount = (int)item.ItemParam;
			if ((item.Category == Ammo && p.Ammo + amount > MaxAmmo) || (item.Category == Booster && p.Booster + amount > MaxBooster)) {
				return Fail("maxed out");
			}
			if (Int(m, "with_ad", 0) == 1) {
				if (!item.CanBuyWithAd && item.Currency != ByAd) {
					return Fail("not buyable with an ad");
				}
			} else {
				int price = item.Sale && (item.SaleTime == 0 || Now() < item.SaleTime) ? item.SalePrice : item.Price;
				if (item.Currency == ByCoin && p.Coin >= price) {
					p.Coin -= price;
				} else if (item.Currency == ByCrystal && p.Crystal >= price) {
					p.Crystal -= price;
				} else {
					return Fail(item.Currency == RealMoney || item.Currency == ByAd ? "wrong way to buy" : "not enough money");
				}
			}
			if (permanent) {
				p.Owned.Add(item.ServerId);
				p.Ammo = Math.Min(MaxAmmo, p.Ammo + item.AmmoBonus);
			} else if (item.Category == Ammo) {
				p.Ammo += amount;
			} else if (item.Category == Booster) {
				p.Booster += amount;
			} else {
				p.Crystal += amount;
			}
			return Ok("coin", p.Coin, "p_curr", p.Crystal, "ammo", p.Ammo, "booster", p.Booster);
		}

		// 10021: valid only for a real-money item and a Google receipt (originalJson) with purchaseState 0
		// whose orderId (or purchaseToken) was not redeemed before. Unpaid, unknown or reused: valid 0.
		Dictionary<string, object> Receipt(JsonElement m, PlayerState p)
		{
			CatalogueItem item = items.FirstOrDefault(i => i.ServerId == Str(m, "item_id") && i.Currency == RealMoney);
			string key = null;
			try {
				using (JsonDocument doc = JsonDocument.Parse(Str(m, "receipt") ?? "")) {
					JsonElement r = doc.RootElement;
					if (Int(r, "purchaseState", -1) == 0) {
						key = Str(r, "orderId") ?? Str(r, "purchaseToken");
					}
				}
			} catch (JsonException) {
			}
			if (item == null || string.IsNullOrEmpty(key) || !usedReceipts.Add(key)) {
				return Ok("valid", 0, "p_curr", p.Crystal);
			}
			p.Crystal += (int)item.ItemParam;
			p.HasPurchased = true;
			return Ok("valid", 1, "p_curr", p.Crystal);
		}
	}
}
