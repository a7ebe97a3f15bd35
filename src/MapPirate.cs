/*
 * Animates one pirate figure. Setting CurrentState picks an animation clip named after the state
 * and the pirate letter, and starts or stops the cash and sleep text particles. Initialize runs
 * from Awake and again from the setter, guarded by _isInit, so the spawn-rate jitter is applied
 * exactly once even if the state is set before Awake.
 */
using UnityEngine;

public class MapPirate : MonoBehaviour
{
    public enum PirateState
    {
        Unset,
        Standby,
        Working,
        Sleeping
    }

    public enum PirateTypes
    {
        /// <summary>
        /// IslandMapScrollableItem casts list indexes to this enum, so the order A=0 to E=4
        /// matters.
        /// </summary>
        A,
        B,
        C,
        D,
        E
    }

    public tk2dSpriteAnimator AnimatedSprite;
    public PirateTypes PirateType;
    public TextParticleSystem CashTextParticles;
    public TextParticleSystem SleepTextParticles;
    private bool _isInit;
    private PirateState _currentState;

    /// <summary>
    /// Each spawn rate is shifted by a random amount within plus or minus this value; with 0.1, a
    /// rate of 1.0 becomes something between 0.9 and 1.1.
    /// </summary>
    public float TextParticleRandomRange = 0.1f;

    private void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        if (_isInit)
        {
            return;
        }

        _isInit = true;
        CashTextParticles.SpawnRate = Random.Range(CashTextParticles.SpawnRate - TextParticleRandomRange, CashTextParticles.SpawnRate + TextParticleRandomRange);
        SleepTextParticles.SpawnRate = Random.Range(SleepTextParticles.SpawnRate - TextParticleRandomRange, SleepTextParticles.SpawnRate + TextParticleRandomRange);
    }

    public PirateState CurrentState
    {
        get
        {
            return _currentState;
        }

        set
        {
            Initialize();
            _currentState = value;
            tk2dSpriteAnimationClip clip = null;
            // Unset has no case, so the clip stays null and the particles are left as they were.
            switch (_currentState)
            {
                case PirateState.Standby:
                    clip = AnimatedSprite.GetClipByName(string.Format("Standby {0}", GetPirateTypeString()));
                    CashTextParticles.Stop();
                    SleepTextParticles.Stop();
                    break;

                case PirateState.Working:
                    clip = AnimatedSprite.GetClipByName(string.Format("Working {0}", GetPirateTypeString()));
                    CashTextParticles.Play();
                    SleepTextParticles.Stop();
                    break;

                case PirateState.Sleeping:
                    clip = AnimatedSprite.GetClipByName(string.Format("Sleep {0}", GetPirateTypeString()));
                    CashTextParticles.Stop();
                    SleepTextParticles.Play();
                    break;
            }

            // A clip that is already playing is not restarted, so setting the same state again
            // keeps the animation going. Play starts at a random time from Random.value (0 to 1)
            // so figures do not move in step.
            if (clip != null && !AnimatedSprite.IsPlaying(clip))
            {
                AnimatedSprite.Play(clip, Random.value, clip.fps);
            }
        }
    }

    /// <summary>
    /// The letter matches the clip name suffix; for example, Working with C gives "Working C".
    /// </summary>
    private string GetPirateTypeString()
    {
        switch (PirateType)
        {
            case PirateTypes.A:
                return "A";

            case PirateTypes.B:
                return "B";

            case PirateTypes.C:
                return "C";

            case PirateTypes.D:
                return "D";

            case PirateTypes.E:
                return "E";

            default:
                Debugger.Log("Error! Unhandled pirate type!", Debugger.LogLevelType.Error);
                return string.Empty;    
        }    
    }
}
