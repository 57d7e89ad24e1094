using ModdingUtils.MonoBehaviours;
using Sonigon;
using Sonigon.Internal;
using UnityEngine;

namespace CustomCards.Effects;

/// <summary>
/// The bullet's damage and shake grow as it flies, until it has covered a set distance
/// (with an explosion sfx where it hits).
/// </summary>
public class BalloonGrow : MonoBehaviour
{
    /// <summary>Growth factor.</summary>
    public float multiplier = 1f;

    /// <summary>
    /// Growth stops after removeAt / referenceSpeed seconds. At relative speed 1 that is 30 s, and
    /// at 2 it is 15 s.
    /// </summary>
    public float removeAt = 30f;
    public SoundEvent soundGrowExplosion;
    public SoundEvent soundGrowWail;

    /// <summary>
    /// Its intensity runs from 0 to 1 over the growth time and is passed to the explosion sound.
    /// </summary>
    private readonly SoundParameterIntensity soundIntensity = new(0f, UpdateMode.Continuous);
    private bool soundGrowExplosionPlayed;
    private bool soundGrowWailPlayed;
    private MoveTransform move;
    private float elapsed;
    private ProjectileHit projectileHit;
    private ScaleTrailFromDamage trail;
    private float referenceSpeed = -1f;

    private void Awake()
    {
        // Looked up from the root, since the trail may sit on a sibling of this object.
        trail = transform.root.GetComponentInChildren<ScaleTrailFromDamage>();
    }

    private void Start()
    {
        projectileHit = GetComponentInParent<ProjectileHit>();
        move = GetComponentInParent<MoveTransform>();
        if (projectileHit == null)
        {
            return;
        }

        if (soundGrowExplosion != null)
        {
            projectileHit.AddHitActionWithData(SoundPlayGrowExplosion);
        }

        if (soundGrowWail != null && projectileHit.ownPlayer != null)
        {
            // Recorded so the first hit can stop the wail.
            soundGrowWailPlayed = true;
            SoundManager.Instance.Play(soundGrowWail, projectileHit.ownPlayer.transform);
        }
    }

    public void SoundPlayGrowExplosion(HitInfo hit)
    {
        // Only the first hit plays the explosion, so later hits on the same bullet stay silent.
        if (soundGrowExplosionPlayed || projectileHit.ownPlayer == null)
        {
            return;
        }

        soundGrowExplosionPlayed = true;
        SoundManager.Instance.PlayAtPosition(soundGrowExplosion, projectileHit.ownPlayer.transform, hit.point, soundIntensity);
        if (soundGrowWailPlayed)
        {
            SoundManager.Instance.Stop(soundGrowWail, projectileHit.ownPlayer.transform);
        }
    }

    private void Update()
    {
        if (projectileHit == null || move == null)
        {
            return;
        }

        // measured once: the bullet's speed relative to the gun's muzzle speed
        if (referenceSpeed < 0f)
        {
            var gun = projectileHit.ownWeapon ? projectileHit.ownWeapon.GetComponent<Gun>() : null;
            // The 0.01 floor avoids dividing by zero. With no gun, the raw speed is used.
            var muzzleSpeed = gun ? Mathf.Max(gun.projectileSpeed, 0.01f) : 1f;
            var travelSpeed = move.velocity.magnitude / muzzleSpeed;
            // wait until the bullet moves at least at muzzle speed
            if (travelSpeed < 1f)
            {
                return;
            }
            // Fixed from here on, so later speed changes do not alter the growth rate.
            referenceSpeed = travelSpeed;
        }

        var dt = TimeHandler.deltaTime;
        elapsed += dt;
        var finalTime = removeAt / referenceSpeed;
        if (elapsed > finalTime)
        {
            // Only this component is removed, and the bullet keeps the damage it has grown.
            Destroy(this);
            return;
        }
        soundIntensity.intensity = elapsed / finalTime;

        // grows with the relative speed, the frame time and the bullet's scale, at the rate it has at 60 frames a second
        var factor = 1f + (referenceSpeed * dt / 60f * transform.localScale.x * multiplier);
        projectileHit.damage *= factor;
        projectileHit.shake *= factor;

        if (trail)
        {
            trail.Rescale();
        }
    }
}
