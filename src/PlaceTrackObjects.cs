/*
 * Places decorative planets around the current track. Start seeds a System.Random from the track
 * seed and decides with two draws whether planets appear. Placement finds the track points nearest
 * to and farthest from the world origin and spawns the light. It then walks each planet along the
 * track until it fits without touching the track octree or another planet. Each placed planet is
 * added to the octree so later queries see it. Material choice uses the seeded generator, while
 * planet distances use UnityEngine.Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

class PlaceTrackObjects : MonoBehaviour
{
    const string PlanetMaterialPath = "Planets/Materials/";
    const string MoonMaterialPath = "Moons/Materials/";
    const int PlanetMaterialCount = 10;
    const int MoonMaterialCount = 8;

    public float MaxDistance;
    public float MinDistance;
    public int MaxPlanetCount = 2;

    [Range(0.00001f, 10f)]
    public float MinSunScaleMultiplier = 1f;

    [Range(0.00001f, 10f)]
    public float MaxSunScaleMultiplier = 4f;

    [Range(0f, 1f)]
    public float IncrementWhenCollide = 0.05f;
    public float Lambda = 1f;

    public GameObject Sun;
    public List<GameObject> Planets;
    public GameObject fakeSunlight;

    bool ShouldPlacePlanets = true;
    bool ShouldSunBePlaced = true;

    Bounds[] PlanetBounds;

    System.Random Generator;


    /// <summary>
    /// Largest of the width and height of the first planet's bounds, or 1 with no planets.
    /// </summary>
    float PlanetScale
    {
        get
        {
            if (Planets != null && Planets.Count > 0)
            {
                var bounds = Utils.GetBounds(Planets[0].transform);
                return Mathf.Max(bounds.size.x, bounds.size.y);
            }

            return 1f;
        }
    }

    void Start()
    {
        if (MusicData.Current != null && MusicData.Current.Palya != null)
        {
            Generator = new System.Random(MusicData.Current.Seed);

            var bounds2 = MusicData.Current.Palya.TrackBounds;

            ShouldPlacePlanetsAndSun();
            PlanetBounds = new Bounds[Planets.Count];
            if (ShouldPlacePlanets)
            {
                PlacePlanets();
            }
        }
    }

    private void ShouldPlacePlanetsAndSun()
    {
        // Both numbers are drawn every time, keeping the generator sequence fixed; planets appear
        // when the first exceeds 20, and the sun flag changes only when they do not.
        int one = Generator.Next(0, 101);
        int two = Generator.Next(0, 101);
        ShouldPlacePlanets = one > 20;
        if (!ShouldPlacePlanets)
        {
            ShouldSunBePlaced = two > 50;
        }
    }


    void PlacePlanets()
    {
        TrackPosition[] positions = MusicData.Current.Palya.Positions;
        // min and max are single track points, the ones nearest to and farthest from the world
        // origin, not per-axis extremes.
        Vector3[] minMaxVectors = GetMinMaxVectors(positions); //number[0] == min, [1] == max

        Vector3 min = minMaxVectors[0];
        Vector3 max = minMaxVectors[1];

        Vector3 farthestPoint = min + max;
        Instantiate(fakeSunlight);

        PlacePlanets(positions, min, max);
    }

    void PlaceSun(Vector3 toFarthest, Vector3 min, Vector3 max)
    {
        //Ez a kodresz miatt lesz mindig ugyan olyan merettu a nap johet palanettak is rakulonben nem lenne deterministic
        UnityEngine.Random.seed = MusicData.Current.Seed;

        float scaleMultiplier = UnityEngine.Random.Range(MinSunScaleMultiplier, MaxSunScaleMultiplier);
        Vector3 sunScale = Vector3.one;
        // The sun is scaled uniformly to 1.5 times the min–max distance times a random multiplier:
        // distance 100 and multiplier 2 give 300 on every axis.
        sunScale *= Vector3.Distance(min, max) * scaleMultiplier * 1.5f;

        // The sun is pushed out along toFarthest by one full scale (2·direction·scale/2), then its
        // height is mirrored.
        Vector3 sunPosition = toFarthest + Vector3.Scale(toFarthest.normalized * 2, sunScale / 2);
        sunPosition.y = -sunPosition.y;
        SetPlanet(Sun, true, sunPosition, sunScale);
    }

    Vector3[] GetMinMaxVectors(TrackPosition[] positions)
    {
        // With no positions both vectors stay zero.
        Vector3 min = new Vector3();
        Vector3 max = new Vector3();
        float minDistance = float.MaxValue;
        float maxDistance = 0f;

        for (int i = 0; i < positions.Length; i++)
        {
            var distance = Vector3.Distance(Vector3.zero, positions[i].Position);
            if (distance < minDistance)
            {
                minDistance = distance;
                min = positions[i].Position;
            }
            if (distance > maxDistance)
            {
                maxDistance = distance;
                max = positions[i].Position;
            }
        }

        return new Vector3[2] { min, max };
    }

    int GetPlanetCountFromTrackSize(Vector3 minPoint, Vector3 maxPoint)
    {
        // Track span over planet size, times Lambda, truncated and clamped to 1..Planets.Count:
        // span 100, size 20 and Lambda 1 give 5.
        return Utils.Clamp((int)(UnityEngine.Vector3.Distance(minPoint, maxPoint) / PlanetScale * Lambda), 1, Planets.Count);
    }

    int GetRandomPlanetCountClamped(int minCount, int maxCount)
    {
        // maxCount is inclusive because Next's upper bound is exclusive; the result is clamped to
        // 0..Planets.Count.
        return Utils.Clamp(Generator.Next(minCount, maxCount + 1), 0, Planets.Count);
    }

    void SetRandomPlanetTextures(int planetCount)
    {
        // Two distinct planet indices and two distinct moon indices are drawn by redrawing the
        // second until it differs; the arrays hold two entries, so planetCount must not exceed 2.
        int[] planetTextureIndices = new int[] { Generator.Next(0, PlanetMaterialCount), -1 };
        while (planetTextureIndices[1] == -1 || planetTextureIndices[1] == planetTextureIndices[0])
        {
            planetTextureIndices[1] = Generator.Next(0, PlanetMaterialCount);
        }

        int[] moonTextureIndices = new int[] { Generator.Next(0, MoonMaterialCount), -1 };
        while (moonTextureIndices[1] == -1 || moonTextureIndices[1] == moonTextureIndices[0])
        {
            moonTextureIndices[1] = Generator.Next(0, MoonMaterialCount);
        }

        for (int i = 0; i < planetCount; i++)
        {
            // Materials load by folder plus index, for example PlanetMaterialPath followed by 3.
            var matPlanet = Resources.Load<Material>(PlanetMaterialPath + planetTextureIndices[i]);
            var matMoon = Resources.Load<Material>(MoonMaterialPath + moonTextureIndices[i]);

            // Each planet needs a child named Planet whose first child carries the moon renderer.
            var pivot = Planets[i].transform.Find("Planet");
            pivot.GetComponent<MeshRenderer>().material = matPlanet;
            pivot.GetChild(0).GetComponent<MeshRenderer>().material = matMoon;
        }
    }

    void PlacePlanets(TrackPosition[] positions, Vector3 min, Vector3 max)
    {
        Vector3 trackLength = max - min;
        float trackDistance = UnityEngine.Vector3.Distance(min, max);
        int planetCount = GetRandomPlanetCountClamped(1, 2);
        SetRandomPlanetTextures(planetCount);
        // With one or two planets the divisor is 3, so the first candidate starts a third of the
        // way from min to max and the second one step further, after any shifts made for the
        // first.
        Vector3 part = trackLength / Mathf.Clamp(planetCount + 1, 3, float.MaxValue); //a Track hosszat felosztom 3 reszre vagyis a legkisebb bolygo cucsanal lesz 2 bolygo
        Vector3 position = Vector3.zero;
        //find positions
        for (int i = 0; i < planetCount; i++)
        {
            position += part;
            int iteration = 0;
            int safePlacementCount = 0;
            float distance;
            float distanceFromPlanet;
            TrackPosition trackPosition = null;
            TrackPosition lastTrackPosition;
            Vector3 directionVector = Vector3.zero;
            Vector3 absolutePosition;
            bool canPlacePlanet = false;
            bool canContinue = false;
            Planets[i].SetActive(true);
            while (!canPlacePlanet)
            {
                // Each retry pushes the candidate further: with IncrementWhenCollide 0.05 the
                // shifts are 0, 0.05 and 0.10 parts, 0.15 part in total after the third try.
                position += iteration * IncrementWhenCollide * part;
                absolutePosition = min + position;
                lastTrackPosition = trackPosition;
                trackPosition = GetNearestTrackPosition(absolutePosition, positions);

                distance = UnityEngine.Random.Range(MinDistance, MaxDistance);
                Bounds planetBounds = GetPlanetBounds(Planets[i]);
                float planetScale = System.Math.Max(planetBounds.size.x, planetBounds.size.y);
                distanceFromPlanet = distance * planetScale;

                // The planet is set from the nearest track point toward the candidate, at a random
                // multiple of its own size.
                directionVector = absolutePosition - trackPosition.Position;
                Vector3 distanceVector = directionVector.normalized * distanceFromPlanet;

                directionVector = trackPosition.Position + distanceVector;

                Planets[i].transform.position = directionVector;
                planetBounds = GetPlanetBounds(Planets[i]);
                PlanetBounds[i] = planetBounds;

                canPlacePlanet = IsPlanetPlacable(Planets[i], planetBounds);

                Planets[i].SetActive(true);
                iteration++;
                // safePlacementCount counts retries whose nearest track point equals the previous
                // one, not only consecutive ones; after more than 3 with no fit the planet is
                // hidden and skipped.
                if (trackPosition == lastTrackPosition)
                {
                    safePlacementCount++;
                }
                if (safePlacementCount > 3 && !canPlacePlanet)
                {
                    Planets[i].SetActive(false);
                    canContinue = true;
                    break;
                }
            }

            if (canContinue)
            {
                continue;
            }

            SetPlanet(Planets[i], true, directionVector, Planets[i].transform.localScale);
            Octleaf<int> octTree = MusicData.Current.Palya.Octree;
            var bps = Utils.GetBoundsPoints(PlanetBounds[i]);
            for (int j = 0; j < bps.Length; j++)
            {
                // Each bound point is stored under a negative key built from planet and point
                // index: planet 1, point 3 gives −1003.
                octTree.Add(bps[j], -(i * 1000 + j));
            }

            octTree.Prune();
        }


    }

    Bounds GetPlanetBounds(GameObject go)
    {
        return go.GetComponent<BoxCollider>().bounds;
    }

    /// <summary>
    /// A fit needs an empty octree query over the bounds and no intersection with any other
    /// planet's stored bounds.
    /// </summary>
    bool IsPlanetPlacable(GameObject planet, Bounds bounds)
    {
        Octleaf<int> octTree = MusicData.Current.Palya.Octree;

        Bounds2 bPosAndSize = new Bounds2(bounds.center, bounds.size);
        BestList<OctObject<int>> bestList = new BestList<OctObject<int>>();
        octTree.Query(bPosAndSize, bestList);
        bool intersection = false;
        for (int i = 0; i < Planets.Count; i++)
        {
            if (Planets[i] == planet)
            {
                continue;
            }
            if (PlanetBounds[i].Intersects(bounds))
            {
                intersection = true;
                break;
            }
        }

        return bestList.Count == 0 && !intersection;
    }

    TrackPosition GetNearestTrackPosition(Vector3 position, TrackPosition[] trackPositions)
    {
        int index = 0;
        // Linear scan from the first point; ties keep the earlier point, and the array must not be
        // empty.
        float length = Utils.GetDistanceFrom(position, trackPositions[0].Position);
        for (int i = 1; i < trackPositions.Length; i++)
        {
            float tmpLength = Utils.GetDistanceFrom(position, trackPositions[i].Position);
            if (tmpLength < length)
            {
                index = i;
                length = tmpLength;
            }
        }

        return trackPositions[index];
    }

    void SetPlanet(GameObject planet, bool enabled, Vector3 position, Vector3 scale)
    {
        Transform tmpTransform = planet.transform;
        planet.SetActive(enabled);
        tmpTransform.position = position;
        tmpTransform.localScale = scale;
    }
}
