using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The track generator. trackData is the song's loudness, one RMS value per 10 ms (PCMProcesser),
/// so the course gets one position per value. Its speed and slope follow the music's intensity,
/// its bends come from MusicData.Seed, and UpdateCubes puts the cubes of the current difficulty on
/// the loudness peaks. A song always gives the same course, and per difficulty the same cubes.
/// </summary>
class MusicAnalyzer
{
	public static MusicAnalyzer Current;

	// Course shape: distance per sample, and degrees of slope, bend and bank.
	private const float MinSpeed = 1f, MaxSpeed = 6f;
	private const float MaxClimb = 8f, MaxDive = 20f, MaxBend = 60f, MaxBank = 30f;
	// Quiet stretches become tunnels; each rise into a loud part gets a gate.
	private const float TunnelLevel = 0.3f, MinTunnelTime = 4f, GateLevel = 0.75f, MinGateGap = 5f;
	// No tunnel or gate this close (in samples) to either runway.
	private const int EndMargin = 300;
	// Track points nearer than this that are not neighbours along the track collide.
	private const float CollisionRange = 100f;
	private const int Lanes = 3;

	private readonly float[] _loudness;
	private readonly float[] _intensity;
	private readonly int _seed;
	private PalyaData _palya;

	public MusicAnalyzer(float[] trackData)
	{
		Current = this;
		_seed = MusicData.Current.Seed;
		_loudness = Normalize(trackData);
		// The intensity is the loudness averaged over a second.
		_intensity = Normalize(Average(trackData, 50));
	}

	public PalyaData GetLevel()
	{
		if (_palya == null) {
			_palya = BuildCourse();
		}
		return _palya;
	}

	/// <summary>
	/// Replaces the cubes of the level with those of DifficultyLevel.CurrentDifficulty.
	/// </summary>
	public Work UpdateCubes()
	{
		return Work.Do(UpdateCubesE(), true);
	}

	private IEnumerator UpdateCubesE()
	{
		var sort = CubeSortDataManager.Active;
		var cubes = FindCubes(CubeDataManager.Active, sort);
		SortCubes(cubes, sort, CubeDataManager.Active.MaxConsecutive,
			new System.Random(unchecked(_seed * 31 + (int)DifficultyLevel.CurrentDifficulty)));
		GetLevel().Cubes = cubes.ToArray();
		Debug.Log("MusicAnalyzer: " + DifficultyLevel.CurrentDifficulty + ": " + cubes.Count + " cubes, "
			+ cubes.FindAll(c => c.Type == KockaType.Jo).Count + " good");
		yield break;
	}

	private PalyaData BuildCourse()
	{
		int n = _loudness.Length;
		var rnd = new System.Random(_seed);
		// Two slow waves of seeded period and phase give the bends.
		float p1 = 20f + 20f * (float)rnd.NextDouble(), p2 = 6f + 6f * (float)rnd.NextDouble();
		float f1 = 2 * Mathf.PI * (float)rnd.NextDouble(), f2 = 2 * Mathf.PI * (float)rnd.NextDouble();
		var palya = new PalyaData {
			Positions = new TrackPosition[n],
			Distances = new float[n],
			Heights = new float[n],
			Speeds = new float[n]
		};
		var position = Vector3.zero;
		var rotation = Quaternion.identity;
		float distance = 0, pitch = 0, yaw = 0;
		for (int i = 0; i < n; i++) {
			float t = i / 100f;
			float speed = Mathf.Lerp(MinSpeed, MaxSpeed, _intensity[i]);
			// Loud parts dive (positive pitch points down), quiet parts climb.
			float newPitch = Mathf.Lerp(-MaxClimb, MaxDive, _intensity[i]);
			float newYaw = MaxBend * (0.6f * Mathf.Sin(2 * Mathf.PI * t / p1 + f1) + 0.4f * Mathf.Sin(2 * Mathf.PI * t / p2 + f2));
			float dYaw = i == 0 ? 0 : newYaw - yaw;
			float dPitch = i == 0 ? 0 : newPitch - pitch;
			// Banks into the bend: 1.5 degrees per degree per second of turning.
			float roll = Mathf.Clamp(-dYaw * 150f, -MaxBank, MaxBank);
			if (i > 0) {
				position += rotation * Vector3.forward * speed;
				distance += speed;
			}
			pitch = newPitch;
			yaw = newYaw;
			rotation = Quaternion.Euler(pitch, yaw, roll);
			palya.Positions[i] = new TrackPosition(position, rotation, distance, speed, dYaw, dPitch, roll);
			palya.Distances[i] = distance;
			palya.Speeds[i] = speed;
			palya.Heights[i] = _loudness[i];
		}
		palya.LastDistance = distance;
		palya.Gates = FindGates();
		palya.Tunnels = FindTunnels();
		if (RunwayData.Start != null) {
			palya.StartRunway = RunwayData.Start.Calculate(palya);
		}
		if (RunwayData.End != null) {
			palya.EndRunway = RunwayData.End.Calculate(palya);
		}
		FindCollisions(palya);
		palya.Cubes = new DobozData[0];
		return palya;
	}

	private int[] FindGates()
	{
		var gates = new List<int>();
		int last = int.MinValue / 2;
		for (int i = EndMargin; i < _intensity.Length - EndMargin; i++) {
			if (_intensity[i - 1] < GateLevel && GateLevel <= _intensity[i] && i - last >= MinGateGap * 100) {
				gates.Add(i);
				last = i;
			}
		}
		return gates.ToArray();
	}

	/// <summary>
	/// Tunnel times are in seconds, as TerrainManager reads them.
	/// </summary>
	private PalyaData.Tunnel[] FindTunnels()
	{
		var tunnels = new List<PalyaData.Tunnel>();
		int start = -1, end = _intensity.Length - EndMargin;
		for (int i = EndMargin; i <= end; i++) {
			bool quiet = i < end && _intensity[i] < TunnelLevel;
			if (quiet && start < 0) {
				start = i;
			} else if (!quiet && start >= 0) {
				if (i - start >= MinTunnelTime * 100) {
					tunnels.Add(new PalyaData.Tunnel { Start = start / 100f, End = i / 100f });
				}
				start = -1;
			}
		}
		return tunnels.ToArray();
	}

	/// <summary>
	/// Puts track points every CollisionSampleRate of distance (payload: the index) and the runway
	/// points (payload: -1, -2) into the octree. Where the track passes near another part of
	/// itself or a runway, that part is hidden while the ship goes by.
	/// </summary>
	private void FindCollisions(PalyaData palya)
	{
		var runways = new[] { palya.StartRunway, palya.EndRunway };
		Vector3 min = palya.Positions[0].Position, max = min;
		foreach (var p in palya.Positions) {
			min = Vector3.Min(min, p.Position);
			max = Vector3.Max(max, p.Position);
		}
		foreach (var runway in runways) {
			if (runway != null) {
				min = Vector3.Min(min, Vector3.Min(runway.StartPosition, runway.EndPosition));
				max = Vector3.Max(max, Vector3.Max(runway.StartPosition, runway.EndPosition));
			}
		}
		palya.TrackBounds = Bounds2.FromMinMax(min, max);
		float rate = MusicDataManager.Current.CollisionSampleRate;
		var margin = Vector3.one * CollisionRange;
		palya.Octree = new Octleaf<int>(Bounds2.FromMinMax(min - margin, max + margin), 8, rate / 2);

		var samples = new List<int>();
		float next = 0;
		for (int i = 0; i < palya.Positions.Length; i++) {
			if (palya.Distances[i] >= next) {
				samples.Add(i);
				palya.Octree.Add(palya.Positions[i].Position, i);
				next = palya.Distances[i] + rate;
			}
		}
		foreach (var runway in runways) {
			if (runway != null) {
				runway.GatherPoints(palya.Octree, Vector3.zero);
			}
		}

		var found = new BestList<OctObject<int>>();
		var collisions = new List<TrackCollision>();
		foreach (int i in samples) {
			found.Clear();
			palya.Octree.Query(new Bounds2(palya.Positions[i].Position, Vector3.one * (2 * CollisionRange)), found);
			TrackCollision collision = null;
			for (int j = 0; j < found.size; j++) {
				int other = found.buffer[j].Object;
				float along = other >= 0 ? Mathf.Abs(palya.Distances[other] - palya.Distances[i])
					: other == (int)RunwayData.RunwayPosition.Start ? palya.Distances[i]
					: palya.LastDistance - palya.Distances[i];
				if (along < 4 * CollisionRange) {
					continue;
				}
				if (collision == null) {
					collision = new TrackCollision(i);
					collisions.Add(collision);
				}
				if (!collision.ToHide.Contains(other)) {
					collision.ToHide.Add(other);
				}
			}
		}
		palya.Collisions = collisions.ToArray();
	}

	/// <summary>
	/// Onsets: a sample that is the loudest of its window and rises above the average before it.
	/// The threshold falls while no cube comes, and after the longest gap any peak will do. The
	/// density limit keeps 100 / CubeDensity of track distance between cubes.
	/// </summary>
	private List<DobozData> FindCubes(CubeDataManager settings, CubeSortDataManager sort)
	{
		var distances = GetLevel().Distances;
		int back = Mathf.Max(1, Mathf.RoundToInt(settings.BackWindowTime * 100));
		int front = Mathf.Max(1, Mathf.RoundToInt(settings.FrontWindowTime * 100));
		float minGap = Mathf.Max(settings.MinimumTimeBetweenCubes, settings.MinTimeInterval / 100f);
		float spacing = Mathf.Max(sort.MinimalDistance, sort.CubeDensity > 0 ? 100f / sort.CubeDensity : 0);
		var cubes = new List<DobozData>();
		float lastTime = -1000f, lastDistance = float.MinValue;
		for (int i = Mathf.Max(back, Mathf.RoundToInt(settings.SearchDelayTime * 100)); i < _loudness.Length - front - 100; i++) {
			float level = _loudness[i];
			if (level < settings.MinHeight || !IsPeak(i, back, front)) {
				continue;
			}
			float time = i / 100f, since = time - lastTime;
			if (since < minGap || distances[i] - lastDistance < spacing) {
				continue;
			}
			float before = 0;
			for (int j = i - back; j < i; j++) {
				before += _loudness[j];
			}
			float strength = level - before / back;
			float threshold = since >= settings.MaximumTimeBetweenCubes ? settings.MinimumStrength
				: Mathf.Max(settings.MinimumStrength, settings.BaseThreshold - settings.SensitivityGainPerSec * since);
			if (strength < threshold) {
				continue;
			}
			cubes.Add(new DobozData(KockaType.None, time, 1, strength));
			lastTime = time;
			lastDistance = distances[i];
		}
		return cubes;
	}

	/// <summary>
	/// The first sample of a plateau counts as the peak.
	/// </summary>
	private bool IsPeak(int i, int back, int front)
	{
		for (int j = i - back; j <= i + front; j++) {
			if (_loudness[j] > _loudness[i] || (j < i && _loudness[j] == _loudness[i])) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// In each segment the strongest GoodRatio of the cubes are good, and no more than maxBad bad
	/// cubes follow each other. Good cubes come in runs on one lane and change lane only when the
	/// player has time to react; a bad cube right after a good one keeps off the player's lane.
	/// </summary>
	private static void SortCubes(List<DobozData> cubes, CubeSortDataManager sort, int maxBad, System.Random rnd)
	{
		int segment = Mathf.Max(1, sort.NumOfCubesInSegment);
		for (int s = 0; s < cubes.Count; s += segment) {
			var part = cubes.GetRange(s, Math.Min(segment, cubes.Count - s)).ToArray();
			Array.Sort(part);
			int good = Mathf.RoundToInt(part.Length * sort.GoodRatio);
			for (int k = 0; k < part.Length; k++) {
				part[k].Type = k >= part.Length - good ? KockaType.Jo : KockaType.Gonosz;
			}
		}
		int badRun = 0;
		foreach (var cube in cubes) {
			if (cube.Type == KockaType.Jo) {
				badRun = 0;
			} else if (++badRun > maxBad) {
				cube.Type = KockaType.Jo;
				badRun = 0;
			}
		}

		float react = sort.ReactionTime * sort.ReactionTimeMulti;
		int lane = 1, run = 0, runLength = RunLength(sort, rnd);
		float lastGood = -1000f;
		foreach (var cube in cubes) {
			float since = cube.Time - lastGood;
			if (cube.Type == KockaType.Jo) {
				if (++run > runLength && since >= react) {
					lane = PickLane(rnd, sort, lane, false, since >= sort.ForceMoveTime);
					run = 1;
					runLength = RunLength(sort, rnd);
				}
				cube.Lane = lane;
				lastGood = cube.Time;
			} else {
				cube.Lane = PickLane(rnd, sort, lane, since < react, true);
			}
		}
	}

	private static int RunLength(CubeSortDataManager sort, System.Random rnd)
	{
		int min = Math.Max(1, sort.MinConsecutive);
		return rnd.Next(min, Math.Max(min, sort.MaxConsece) + 1);
	}

	/// <summary>
	/// The current lane weighs CurrentLaneMultiplier and the others OtherLaneMultiplier; keepOff
	/// leaves the current lane out, and without jump only the neighbouring lanes count.
	/// </summary>
	private static int PickLane(System.Random rnd, CubeSortDataManager sort, int lane, bool keepOff, bool jump)
	{
		var weights = new int[Lanes];
		int total = 0;
		for (int l = 0; l < Lanes; l++) {
			weights[l] = l == lane ? (keepOff ? 0 : sort.CurrentLaneMultiplier)
				: (jump || Math.Abs(l - lane) == 1 ? sort.OtherLaneMultiplier : 0);
			total += weights[l];
		}
		if (total <= 0) {
			return keepOff ? (lane == 1 ? 0 : 1) : lane;
		}
		int r = rnd.Next(total);
		for (int l = 0; ; l++) {
			if (r < weights[l]) {
				return l;
			}
			r -= weights[l];
		}
	}

	private static float[] Average(float[] data, int half)
	{
		var sums = new double[data.Length + 1];
		for (int i = 0; i < data.Length; i++) {
			sums[i + 1] = sums[i] + data[i];
		}
		var result = new float[data.Length];
		for (int i = 0; i < data.Length; i++) {
			int a = Math.Max(0, i - half), b = Math.Min(data.Length, i + half + 1);
			result[i] = (float)((sums[b] - sums[a]) / (b - a));
		}
		return result;
	}

	private static float[] Normalize(float[] data)
	{
		float max = 0;
		foreach (var v in data) {
			max = Math.Max(max, v);
		}
		var result = new float[data.Length];
		for (int i = 0; i < data.Length; i++) {
			result[i] = max > 0 ? data[i] / max : 0;
		}
		return result;
	}
}
