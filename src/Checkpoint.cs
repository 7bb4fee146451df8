/*
 * Drives one checkpoint as the player nears it along z. Within distances set by CheckpointsManager
 * from speed, it plays a confetti launch sound, then releases the banner cloth and starts its
 * confetti particle systems. It plays an explosion sound as each system first shows particles, and
 * counts itself once in Results when the player reaches it. Each stage runs at most once, guarded
 * by its own flag, and passing is only checked after activation.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Classe gérant le comportement d'un checkpoint individuel.
/// </summary>
public class Checkpoint : MonoBehaviour
{
    [Header("GameObjects")]
    [SerializeField] private GameObject _CPSParent;
    [SerializeField] private GameObject _banner;
    [SerializeField] private GameObject _glowingZone;  // Le halo rouge du checkpoint
    [SerializeField] private GameObject _ground;
    [SerializeField] private List<AudioClip> _bannerReleaseSounds;
    [SerializeField] private AudioClip _confettisLaunchingSound;
    [SerializeField] private List<AudioClip> _confettisExplosionSound;
    [SerializeField] private AudioClip _checkpointPassedSound;

    /// <summary>
    /// Filled on activation; each system is removed once its explosion sound has played, so the
    /// list empties and later frames return early.
    /// </summary>
    private List<ParticleSystem> _CPSList = new List<ParticleSystem>();
    private bool _confettisLaunch = false;
    private bool _activated = false;
    private bool _passed = false;

    public GameObject Banner { get => _banner; set => _banner = value; }

    void Start()
    {
        ProjectUtils.ShuffleList(_bannerReleaseSounds);
        ProjectUtils.ShuffleList(_confettisExplosionSound);

        foreach (Transform CPS in _CPSParent.transform)
        {
            GameObject child = CPS.gameObject;
            // Raises each confetti emitter by a random 0.1 to 1.5 units, stops it until
            // activation, and sets the ground as trigger collider slot 0.
            child.transform.position += new Vector3(0, Random.Range(0.1f, 1.5f), 0);

            ParticleSystem confettiSystem = child.GetComponent<ParticleSystem>();
            confettiSystem.Stop();
            confettiSystem.trigger.SetCollider(0, _ground.transform);
        }
    }

    void Update()
    {
        ActivateWhenCloseToPlayer();
        PlayConfettisExplosionSoundsWhenNeeded();
        DetectWhenPassedByPlayer();
    }

    private void ActivateWhenCloseToPlayer()
    {
        if (_activated)
        {
            return;
        }

        // Measured on z only and negative once the player is past; the launch sound can fire
        // before activation when its distance is the larger one.
        var distanceToPlayer = transform.position.z - PlayerController.Instance.PlayerPos.z;
        if (distanceToPlayer <= CheckpointsManager.Instance.CheckpointsConfettisLaunchingSoundDistance)
        {
            PlayConfettisLaunchingSound(distanceToPlayer);
        }
        if (distanceToPlayer <= CheckpointsManager.Instance.CheckpointsActivationDistance)
        {
            EnableCheckpoint(distanceToPlayer);
        }
    }

    private void PlayConfettisLaunchingSound(float distanceToCheckpoint)
    {
        if (_confettisLaunch)
        {
            return;
        }

        _confettisLaunch = true;
        ProjectUtils.PlaySound(_confettisLaunchingSound, transform.position, NormalizeVolume(distanceToCheckpoint));
    }

    private void EnableCheckpoint(float distanceToCheckpoint)
    {
        if (_activated)
        {
            return;
        }

        _activated = true;
        _banner.GetComponent<Cloth>().enabled = true;
        ProjectUtils.PlayRandomSound(_bannerReleaseSounds, transform.position, NormalizeVolume(distanceToCheckpoint));

        foreach (Transform CPS in _CPSParent.transform)
        {
            ParticleSystem confettiSystem = CPS.gameObject.GetComponent<ParticleSystem>();
            _CPSList.Add(confettiSystem);
            confettiSystem.Play();
        }
    }

    private void PlayConfettisExplosionSoundsWhenNeeded()
    {
        if (_CPSList.Count == 0)
        {
            return;
        }

        var distanceToPlayer = transform.position.z - PlayerController.Instance.PlayerPos.z;
        // Iterates backwards so RemoveAt does not skip the next entry.
        for (int i = _CPSList.Count - 1; i >= 0; i--)
        {
            if (_CPSList[i].particleCount > 0)
            {
                ProjectUtils.PlayRandomSound(_confettisExplosionSound, transform.position, NormalizeVolume(distanceToPlayer));
                _CPSList.RemoveAt(i);
            }
        }
    }

    private void DetectWhenPassedByPlayer()
    {

        if (_passed)
        {
            return;
        }
        if (!_activated)
        {
            return;
        }

        // Fires once the player is within 1 unit of the checkpoint's z, or anywhere past it.
        if (transform.position.z - 1 <= PlayerController.Instance.PlayerPos.z)  // Le lien marque le milieu du checkpoint
        {
            _passed = true;
            Results.Instance.PassedCheckpoints++;
            this.GetComponent<Animator>().Play("Passed Checkpoint Animation");
            ProjectUtils.PlaySound(_checkpointPassedSound, transform.position, 0.15f);
        }
    }

    private void OnDestroy()
    {
        // Frees the texture that CheckpointsManager rendered for this banner alone.
        if (_banner.GetComponent<SkinnedMeshRenderer>().material.mainTexture is RenderTexture bannerTexture)
        {
            bannerTexture.Release();
        }
    }

    /// <summary>
    /// Linear in distance: 0 gives about 0.111, 45 about 0.911 and 50 gives 1.0, so a farther
    /// trigger passes a larger volume.
    /// </summary>
    private float NormalizeVolume(float distanceToSource)
    {
        return 0.017777778f * distanceToSource + (10f / 90f);
    }
}
