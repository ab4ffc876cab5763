/*
 * Fades a set of triangle sprites between white and a shared static color whenever the gauge fill
 * crosses this instance's threshold. It uses Lerpable's lerp coroutine for the fade. A static list
 * of instances, kept up to date in Awake and OnDestroy, lets the TriangleColor setter recolor
 * every live instance at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class GaugeTriangles : Lerpable {
	[SerializeField]
    private UISprite[] Sprites;
    private float lastGaugeStatus;
	[SerializeField]
    private float gaugeTreshold;
    /// <summary>
    /// Shared by all instances; every instance's Start resets it to cyan, overwriting any value set
    /// before.
    /// </summary>
    private static Color triangleColor;

    private static List<GaugeTriangles> instances = new List<GaugeTriangles>();

    public static Color TriangleColor {
        get {
            return triangleColor;
        }
        set {
            triangleColor = value;
            ChangeColors(value);
        }
    }
    
    static void ChangeColors(Color value) {
        foreach (var instance in instances) {
            foreach (var sprite in instance.Sprites) {
                sprite.color = value;
            }
        }
    }

    void Awake() {
        if (!instances.Contains(this)) {
            instances.Add(this);
        }
    }

	void Start (){
        triangleColor = Color.cyan;
        lastGaugeStatus = GaugeManager.Gauge.fillAmount;
        lerp = 0.0f;
	}

	void Update() {
        // Polls the gauge sprite each frame; only a crossing of the threshold, in either
        // direction, starts a fade.
        if (lastGaugeStatus == GaugeManager.Gauge.fillAmount) {
            return;
        }

        if (lastGaugeStatus < gaugeTreshold && GaugeManager.Gauge.fillAmount >= gaugeTreshold) {
            // At 9 per second a fade takes about a ninth of a second; lerp may overshoot 1
            // slightly, but Color.Lerp clamps it.
            Lerp(() => lerp < 1.0f, 9.0f, () => {
                foreach (var sprite in Sprites) {
                    sprite.color = Color.Lerp(Color.white, TriangleColor, lerp);
                }
            });
        } else if (lastGaugeStatus >= gaugeTreshold && GaugeManager.Gauge.fillAmount < gaugeTreshold) {
            Lerp(() => lerp > 0.0f, -9.0f, () => {
                foreach (var sprite in Sprites) {
                    sprite.color = Color.Lerp(Color.white, TriangleColor, lerp);
                }
            });
        }

        lastGaugeStatus = GaugeManager.Gauge.fillAmount;
	}

    void OnDestroy() {
        instances.Remove(this);
    }
}
