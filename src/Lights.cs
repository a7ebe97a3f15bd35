/*
 * Animates a light strip by shifting the main texture offset of the renderer's material on a
 * timer. Animate stops whatever coroutine is running and starts an endless loop for the chosen
 * animation type. Each loop calls a setter that picks a texture cell: X is a step index times
 * LightChangeStep, and Y is a row index times about one sixth. All coroutines share the material
 * cached in Awake, and WalkingAnts3 also reads the direction flag that Animate sets just before
 * starting it.
 */
using UnityEngine;
using System.Collections;

public class Lights : MonoBehaviour {
    public enum AnimationType {
        WalkingAnts2,
        WalkingAnts3,
        WalkingAnts3Rev,
        Blink,
    }

    public bool  AutoStart;
    public AnimationType  DefaultType;

    public float  LightChangeStep = 0.25f;
    public int  TurnedOnStep = 1;
    public int  TurnedOffStep = 0;
    public int  OffOnStep = 2;
    public int  OffOffStep = 3;

    public float  WalkingAntsDelay = 0.5f; // seconds
    public float  BlinkDelay = 0.30f; // seconds

    Material  _material;
    bool  _revAnimation;

    void  Awake() {
        _material = GetComponent<Renderer>().material;
    }

    void  OnEnable() {
        // Awake runs before OnEnable, so the material is already cached when auto start fires
        // here.
        if (AutoStart) {
            Animate(DefaultType);
        }
    }

    public void  Animate(AnimationType type) {
        // Without a cached material the setters could not write an offset, so nothing is started.
        if (_material == null) {
            return;
        }

        // Stop previous animation
        StopAllCoroutines();

        // Start animation
        switch (type) {
            case AnimationType.WalkingAnts2:
                StartCoroutine(AnimateWalkingAnts2());
                break;
            case AnimationType.WalkingAnts3:
                // Set before StartCoroutine because the coroutine reads the flag once, before its
                // first yield.
                _revAnimation = false;
                StartCoroutine(AnimateWalkingAnts3());
                break;
            case AnimationType.WalkingAnts3Rev:
                _revAnimation = true;
                StartCoroutine(AnimateWalkingAnts3());
                break;
            case AnimationType.Blink:
                StartCoroutine(AnimateBlink());
                break;
        }
    }

    IEnumerator  AnimateBlink() {
        while (true) {
            PlayTurnedOff();
            yield return new WaitForSeconds(BlinkDelay);
            PlayTurnedOn();
            yield return new WaitForSeconds(BlinkDelay);
        }
    }

    IEnumerator  AnimateWalkingAnts2() {
        while (true) {
            PlayOffOn(0);
            yield return new WaitForSeconds(WalkingAntsDelay);
            PlayOffOn(1);
            yield return new WaitForSeconds(WalkingAntsDelay);
        }
    }

    IEnumerator  AnimateWalkingAnts3() {
        int  dir = 1;

        if (_revAnimation) {
            dir = -1;
        }

        while (true) {
            // Forward rows run 2, 3, 4 and reversed rows run 2, 1, 0; for example, row 3 gives a Y
            // offset of about 0.5.
            PlayOffOffOn(0*dir+2);
            yield return new WaitForSeconds(WalkingAntsDelay);
            PlayOffOffOn(1*dir+2);
            yield return new WaitForSeconds(WalkingAntsDelay);
            PlayOffOffOn(2*dir+2);
            yield return new WaitForSeconds(WalkingAntsDelay);
        }
    }

    void  PlayTurnedOff() {
        // With the defaults, off is column 0 (X offset 0) and on is column 1 (X offset 0.25).
        _material.SetTextureOffset("_MainTex", new Vector2(TurnedOffStep * LightChangeStep, 0.0f));
    }

    void  PlayTurnedOn() {
        _material.SetTextureOffset("_MainTex", new Vector2(TurnedOnStep * LightChangeStep, 0.0f));
    }

    void  PlayOffOn(int change) {
        _material.SetTextureOffset("_MainTex", new Vector2(2 * LightChangeStep, change * 0.166666f));
    }

    void  PlayOffOffOn(int change) {
        _material.SetTextureOffset("_MainTex", new Vector2(3 * LightChangeStep, change * 0.166666f));
    }
}
