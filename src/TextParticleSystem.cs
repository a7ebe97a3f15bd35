/*
 * Emits floating text by cycling a pool of child TextParticles. Play sizes the pool to
 * ceil(LifeTime / SpawnRate) and starts the Spawn coroutine. Spawn then plays the next pooled
 * particle every SpawnRate seconds and wraps around the pool. That count lets a particle finish
 * its lifetime before it is reused: LifeTime 2 with SpawnRate 0.75 gives ceil(2.67) = 3 particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextParticleSystem : MonoBehaviour
{
    public TextParticle TextParticlePrefab;
    public Color32 FromColor;
    public Color32 ToColor;
    public Easing.EaseType MovementEase = Easing.EaseType.Circular;

    public string ParticleText = "Hello";
    public float SpawnRate = 1;
    public bool PlayOnStart = true;
    public Vector2 TargetDelta = new Vector2(0, 50);
    public Vector2 TargetScale = Vector2.one;
    public AnimationCurve ScaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public AnimationCurve XMovementOverTime = AnimationCurve.Linear(0, 0, 1, 1);
    public AnimationCurve YMovementOverTime = AnimationCurve.Linear(0, 0, 1, 1);
    public AnimationCurve ColorChange = AnimationCurve.Linear(0, 0, 1, 1);
    public float LifeTime = 2;

    private readonly List<TextParticle> _textParticles = new List<TextParticle>();
    private int _particleIndex;

    void Start()
    {
        if (PlayOnStart)
        {
            Play();
        }
    }

    public void Play()
    {
        Stop();
        _particleIndex = 0;

        float changeTextParticlesAmount = Mathf.Ceil(LifeTime/SpawnRate);
        // A negative count arises when LifeTime and SpawnRate have opposite signs. The method logs
        // an error and returns after Stop, so nothing spawns.
        if (changeTextParticlesAmount < 0)
        {
            Debugger.Log("Text particle system tried running with negative amount of particles.", Debugger.LogLevelType.Error);

            return;
        }
        
        // Surplus particles are destroyed from the end of the list. Missing ones are created at
        // this transform and parented to it with a zero local offset.
        while (_textParticles.Count > changeTextParticlesAmount)
        {
            Destroy(_textParticles[_textParticles.Count - 1].gameObject);
            _textParticles.RemoveAt(_textParticles.Count - 1);
        }

        while (_textParticles.Count < changeTextParticlesAmount)
        {
            var textParticle = (TextParticle)Instantiate(TextParticlePrefab, transform.position, transform.rotation);
            var textParticleTransform = textParticle.transform;
            textParticleTransform.parent = transform;
            textParticleTransform.localPosition = Vector3.zero;
            _textParticles.Add(textParticle);
        }

        StartCoroutine(Spawn());
    }

    /// <summary>
    /// Halts only the spawn coroutine on this component; particles already playing run their own
    /// tweens to completion.
    /// </summary>
    public void Stop()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Destroys every pooled particle and empties the list, so the next Play rebuilds the whole
    /// pool.
    /// </summary>
    public void Clear()
    {
        Stop();
        foreach (var textParticle in _textParticles)
        {
            Destroy(textParticle.gameObject);
        }

        _textParticles.Clear();
    }

    /// <summary>
    /// Each pass waits, plays one particle, advances the index with wraparound, then yields a new
    /// nested Spawn. The chain runs until Stop.
    /// </summary>
    IEnumerator Spawn()
    {
        yield return new WaitForSeconds(SpawnRate);
        // _particleIndex is reset in Play, so it stays within the pool after it is resized.
        _textParticles[_particleIndex].Play(this);

        _particleIndex++;
        if (_particleIndex >= _textParticles.Count)
        {
            _particleIndex = 0;
        }

        yield return StartCoroutine(Spawn());
    }
}
