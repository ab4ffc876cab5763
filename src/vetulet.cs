/*
 * Draws a 2D height profile of a track and places the camera that shows it. The input points are
 * averaged into 500 buckets. The heights are rescaled to span 140 units with the highest point at
 * zero, and the result is drawn as a VectorLine. Awake publishes the instance through Current, and
 * OnDestroy clears it.
 */
using MeldeNor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class vetulet : MonoBehaviour
{

    public static vetulet Current;
    [SerializeField]
    private Material mat;
    void Awake()
    {
        Current = this;
    }

    void OnDestroy()
    {
        Current = null;
    }

    public  Vector2[] calculate (IList<TrackPosition> TombE)
    {
        return calculate (TombE, new Vector3 (1.273f, 1.0f, 1.0f), new Vector3 (444.64f, 66.4f, 0.0f));
    }

    public  Vector2[] calculate (IList<TrackPosition> TombE,
                               Vector3 localScale, Vector3 localPosition)
    {
        float min = int.MaxValue;
        float max = -(float) int.MaxValue;

        float M = 140.0f; //-öööö.nek szöveg magassága 140 méret

        Vector2[] TombO = new Vector2[500];//A rajzberendezés Tömbje.
        //Ez lesz az érték hogy hány EVlefolyásit vegyen egybe
        float vetuletho = TombE.Count / (float) TombO.Length;
        float ko = 0.0f;
        int ho = 0;

        // The fractional ko is truncated for indexing, so with width 0.5 each input point starts
        // two buckets.
        while (ko < TombE.Count && ho < TombO.Length) {
            float SegedX = 0.0f, PozMagas = 0.0f;

            // Sums z and y over the bucket and stops at the end of the input; the sums are then
            // divided by vetuletho.
            for (int j = 0; j < vetuletho && (int) ko + j < TombE.Count; j++) {
                SegedX = SegedX + TombE[(int) ko + j].z;
                PozMagas = PozMagas + TombE[(int) ko + j].y;
            }

            TombO[ho] = new Vector2 (SegedX / vetuletho, PozMagas / vetuletho);
                                            // az X a kilómétert jelenti
                                            // Y meg a magasságot a vízsíntól

            if (TombO[ho].y > max) {
                //A vetület minimum és maximum pontját ellenőrzöm
                max = TombO[ho].y;
            }

            if (TombO[ho].y < min) {
                min = TombO[ho].y;
            }

            ho++;
            ko = ko + vetuletho;
        }

        // Scale that makes max minus min span M units; flat input gives scale 0.
        float Emelkedes = (max != min) ? (M / (max - min)) : 0.0f;
        Emelkedes = Mathf.Abs (Emelkedes);
        // For example, heights 10..20 scale by 14 and shift by -280, so 20 maps to 0 and 10 maps
        // to -140.
        float Tolas = (max * Emelkedes) * -1.0f;

        for (int i = 0; i < TombO.Length; i++) {
            // X becomes the bucket index 0..499 in place of the averaged z.
            TombO[i] = new Vector2 (i, TombO[i].y * Emelkedes + Tolas);
        }

        VectorLine line = new VectorLine ("Palya2D", TombO, mat, 3.0f,
                                          LineType.Continuous, Joins.Weld);
        line.Draw ();

        line.vectorObject.transform.localScale = localScale;
        // The camera is looked up by name on each call; on a 480-pixel-wide screen its field of
        // view is set to 127.
        GameObject Kamera = GameObject.Find ("VectorCam");

        if (Screen.width == 480) {
            Kamera.GetComponent<Camera>().fieldOfView = 127.0f;
        }


        Kamera.transform.localPosition = localPosition;

        return TombO;
    }
}
