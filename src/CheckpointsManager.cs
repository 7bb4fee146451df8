using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Singleton gérant une file d'attente de bannières de checkpoint (textes) à instancier.
/// Le fait d'attendre une frame entre chaque instanciation permet ainsi de diminuer la réduire les stagnations si jamais plusieurs checkpoints
/// sont instanciés à la suite (cas où la vitesse est trop faible pendant une longue période, ou au lancement du jeu).
/// </summary>
public class CheckpointsManager : MonoBehaviour
{
    private static CheckpointsManager _instance;

    [SerializeField] private GameObject _bannerBackground;  // Le panneau d'arrière-plan du texte
    [SerializeField] private TextMeshPro _renderText;  // L'objet 3D de texte à texturer
    [SerializeField] private RenderTexture _renderTexture;  // L'image à remplir avec le texte via la texture
    [SerializeField] private Camera _textureCapturerCamera;  // La caméra chargée de capturer le texte. Elle doit se trouver en dehors de la playable area

    private int _lastCheckpointColor = -1;
    private const float _checkpointCenteringOffset = 0.51f;

    private Queue<Region> _queuedCheckpointsToCreate = new Queue<Region>();
    /// <summary>
    /// Both distances stay 0 until UpdateCheckpointsActivationDistances runs, so until then a
    /// checkpoint activates only once the player reaches its z.
    /// </summary>
    private float _checkpointsConfettisLaunchingSoundDistance = 0;
    private float _checkpointsActivationDistance = 0;

    public static CheckpointsManager Instance => _instance;
    public float CheckpointsConfettisLaunchingSoundDistance => _checkpointsConfettisLaunchingSoundDistance;
    public float CheckpointsActivationDistance => _checkpointsActivationDistance;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            return;
        }

        // Destroy(this) removes only the duplicate component and leaves its GameObject in place.
        Destroy(this);
    }

    void Start()
    {

        StartCoroutine(CheckpointsSpawnerCoroutine());
    }

    public void EnqueueCheckpointCreation(Region region)
    {

        _queuedCheckpointsToCreate.Enqueue(region);
    }

    public void UpdateCheckpointsActivationDistances()
    {
        // Mean of actual and target speed, converted from m/s to km/h; 2 and 3 m/s give (5 × 3.6)
        // / 2 = 9.
        var averageSpeed = (((PlayerController.Instance.RealSpeed + Variables.Instance.TargetSpeedMps) * 3.6f) / 2);
        // At 9, the sound distance is about 18.4 and the activation distance about 17.1, so the
        // sound starts slightly sooner.
        _checkpointsConfettisLaunchingSoundDistance = 4.6885f * Mathf.Pow(averageSpeed, 0.6233f);
        _checkpointsActivationDistance = 4.6078f * Mathf.Pow(averageSpeed, 0.5954f);
    }

    private IEnumerator CheckpointsSpawnerCoroutine()
    {

        while (true)
        {
            // At most one checkpoint is spawned per frame, even when several regions were queued
            // at once.
            yield return null;

            if (_queuedCheckpointsToCreate.Count == 0)
            {
                continue;
            }

            var region = _queuedCheckpointsToCreate.Dequeue();

            var z = CalculateCheckpointZ(region);
            var newCheckpoint = SpawnCheckpoint(z);

            newCheckpoint.transform.parent = region.transform;
            region.Checkpoint = newCheckpoint;

            // Waits for the banner render, because the text object, background and camera are
            // shared by every checkpoint.
            yield return StartCoroutine(RenderBannerTexture(newCheckpoint.GetComponent<Checkpoint>()));
        }
    }

    private float CalculateCheckpointZ(Region region)
    {
        var regionStart = region.transform.position.z;
        var regionLength = region.RegionLength;

        // Offset 0.51 back from the region's end; RenderBannerTexture adds it back so the distance
        // is measured to the end itself.
        return regionStart + regionLength - _checkpointCenteringOffset;
    }

    private GameObject SpawnCheckpoint(float z)
    {
        var spawned = Instantiate(WorldManager.Instance.CheckpointPrefab, transform);
        spawned.transform.position = new Vector3(0f, 0f, z);

        return spawned;
    }

    /// <summary>
    /// Capture le texte et l'étend sur l'arrière plan de la bannière du checkpoint.
    /// </summary>
    private IEnumerator RenderBannerTexture(Checkpoint checkpoint)
    {
        // A new texture per banner, with the template's settings, so later captures do not
        // overwrite earlier banners.
        RenderTexture renderTexture = new RenderTexture(_renderTexture);
        _textureCapturerCamera.targetTexture = renderTexture;

        // Bannière
        var bannerZ = checkpoint.transform.position.z + _checkpointCenteringOffset;
        var distanceToCheckpoint = bannerZ - PlayerController.Instance.PlayerPos.z;
        // Distance already traveled plus what remains to the banner: 230 traveled and 38 ahead
        // give 268 before RoundOff.
        var roundedDistance = ProjectUtils.RoundOff(Results.Instance.TraveledDistance + distanceToCheckpoint, 10);

        var bannerText = $"{roundedDistance}m";
        _renderText.text = bannerText;
        checkpoint.Banner.transform.parent.name = bannerText;

        // Copie de la texture rendue dans le SkinnedMeshRenderer
        _bannerBackground.GetComponent<MeshRenderer>().material.color = GetRandomPastelColor();  // Couleur d'arrière-plan aléatoire
        _textureCapturerCamera.enabled = true;
        yield return null;  // On attend une frame pour bien synchroniser le changement d'état de la caméra avec son rendu
        checkpoint.Banner.GetComponent<SkinnedMeshRenderer>().material.mainTexture = renderTexture;

        _textureCapturerCamera.enabled = false;
    }

    private Color GetRandomPastelColor()
    {
        var hue = Random.Range(0f, 1f);
        var saturation = Random.Range(0.2f, 0.4f);
        var value = 1f;
        Color color;

        while (true)
        {
            hue = Random.Range(0f, 1f);
            saturation = Random.Range(0.1f, 0.35f);
            // Full value with a low saturation of 0.1 to 0.35 keeps the color pale.
            color = Color.HSVToRGB(hue, saturation, value);

            if (_lastCheckpointColor == 0)
            {
                if (color.r == 1f)
                {
                    continue;
                }
                _lastCheckpointColor = 0;
                break;
            }
            else if (_lastCheckpointColor == 1)
            {
                if (color.g == 1f)
                {
                    continue;
                }
                _lastCheckpointColor = 1;
                break;
            }
            else if (_lastCheckpointColor == 2)
            {
                if (color.b == 1f)
                {
                    continue;
                }
                _lastCheckpointColor = 2;
            }
            break;
        }

        // Records the dominant channel, the one at full value, for the next banner.
        _lastCheckpointColor = color.r == 1f ? 0 : (color.g == 1f ? 1 : 2);
        return color;
    }
}
