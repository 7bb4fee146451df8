/*
 * Keeps each registered environment chunk in step with global settings in Variables: a simplified
 * mode that hides decorative groups, a floor and ceiling texture scale, and a shelf fill ratio.
 * Chunks join a static list through AddReference and leave through RemoveReference, and
 * UpdateChunks visits each one in turn. Shelf items are toggled one at a time against a static
 * budget shared by all chunks, so a large change in fill ratio is spread over several calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Classe gérant les éléments individuels de l'environnement (lumières, affiches, articles en rayons, ...).
/// </summary>
public class Chunk : MonoBehaviour
{
    [SerializeField] private int _chunkLength;

    // GameObjects contenant le sol, le plafond, l'éclairage, la ventilation, les panneaux de section, les détails d'articles, les étiquettes de promotion, ...
    [SerializeField] private GameObject _floorParent;
    [SerializeField] private GameObject _ceilingParent;
    [SerializeField] private GameObject _lightsParent;
    [SerializeField] private GameObject _ventsParent;
    [SerializeField] private GameObject _sectionSignsParent;
    [SerializeField] private GameObject _articlesParent;  // Seuls les articles peuvent être cachés pour réduire le taux de remplissage des rayon, donc les signes de soldes également
    [SerializeField] private GameObject _discountsSignsParent;
    [SerializeField] private GameObject _detailsParent;

    /// <summary>
    /// Chunks visited by UpdateChunks; membership changes only through AddReference and
    /// RemoveReference.
    /// </summary>
    private static List<Chunk> _chunks = new List<Chunk>();

    private List<GameObject> _floorsAndCeilings = new List<GameObject>();
    /// <summary>
    /// Articles and discount signs together; items up to _propsListIndex are active and the ones
    /// after it inactive.
    /// </summary>
    private List<GameObject> _shelfItems = new List<GameObject>();

    private bool _localSimplifiedEnvironment;
    private float _localTileSizeCoef;
    private float _localShelfFillingCoef;

    /// <summary>
    /// Shelf items that may still be toggled in this pass, shared by every chunk, so chunks earlier
    /// in _chunks use it first.
    /// </summary>
    private static int _remainingArticlesUpdatesForCurrentFrame = 0;
    private int _propsListIndex = 0;

    private GameObjectAdditionalData _goad;

    public int ChunkLength => _chunkLength;
    public GameObjectAdditionalData Goad => _goad;

    void Awake()
    {
        InitFloorsAndCeilings();
        InitDetails();
        InitCanvases();
    }

    /// <summary>
    /// Met à jour l'état des chunks en début de frame.
    /// </summary>
    public static void UpdateChunks()
    {
        _remainingArticlesUpdatesForCurrentFrame = GameManager.Instance.ArticlesToUpdatePerFrame;

        foreach (var chunk in _chunks)
        {
            chunk.UpdateChunk();
        }

        // Refilled after the loop too, so AddReference calls made outside UpdateChunks start from
        // a full budget rather than what the chunks left.
        _remainingArticlesUpdatesForCurrentFrame = GameManager.Instance.ArticlesToUpdatePerFrame;
    }

    public void AddReference()
    {
        _chunks.Add(this);

        _localShelfFillingCoef = -1;  // Pour actualiser l'état du taux de remplissage du chunk
        UpdateShelfFilling();
    }

    public void RemoveReference()
    {
        _chunks.Remove(this);
    }

    /// <summary>
    /// Définit une référence vers le GameObjectAdditionalData associé à ce chunk. Ne peut être appelée qu'une seule fois, juste après la construction du chunk.
    /// </summary>
    public void SetGoad(GameObjectAdditionalData goad)
    {
        if (_goad != null)
        {
            Debug.LogWarning("[" + GetType().Name + "] The Chunk already references a GameObjectAdditionalData component.");
            return;
        }

        _goad = goad;
    }

    private void InitFloorsAndCeilings()
    {

        for (int i = 0; i < _floorParent.transform.childCount; i++)
        {
            _floorsAndCeilings.Add(_floorParent.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < _ceilingParent.transform.childCount; i++)
        {
            _floorsAndCeilings.Add(_ceilingParent.transform.GetChild(i).gameObject);
        }

        _localTileSizeCoef = 1;
    }

    private void InitDetails()
    {

        foreach (Transform child in _articlesParent.transform)
        {
            _shelfItems.Add(child.gameObject);
        }
        foreach (Transform child in _discountsSignsParent.transform)
        {
            _shelfItems.Add(child.gameObject);
        }

        ProjectUtils.ShuffleList(_shelfItems);
        // Assumes every item starts active, so the last index marks the end of the active range.
        _propsListIndex = _shelfItems.Count - 1;
    }

    private void InitCanvases()
    {

        foreach (Canvas canvas in _sectionSignsParent.GetComponentsInChildren<Canvas>())
        {
            // Gives each section sign canvas, and the discount sign canvases below, the player's
            // main camera; PlayerController.Instance must already exist when this Awake runs.
            canvas.worldCamera = PlayerController.Instance.MainCamera;
        }

        foreach (Canvas canvas in _discountsSignsParent.GetComponentsInChildren<Canvas>())
        {
            canvas.worldCamera = PlayerController.Instance.MainCamera;
        }
    }

    private void UpdateChunk()
    {

        if (_localSimplifiedEnvironment != Variables.Instance.SimplifiedEnvironmentIsActivated)
        {
            UpdateSimplifiedEnvironmentActivationState();
        }

        if (_localTileSizeCoef != Variables.Instance.TilesScaleCoef)
        {
            UpdateTileSize();
        }

        if (_localShelfFillingCoef != Variables.Instance.ShelfFillingCoef)
        {
            UpdateShelfFilling();
        }
    }

    private void UpdateSimplifiedEnvironmentActivationState()
    {

        _localSimplifiedEnvironment = Variables.Instance.SimplifiedEnvironmentIsActivated;
        // Simplified mode hides lights, vents, signs and details, but leaves articles, floor and
        // ceiling visible.
        var active = !_localSimplifiedEnvironment;

        _lightsParent.SetActive(active);
        _ventsParent.SetActive(active);
        _sectionSignsParent.SetActive(active);
        _discountsSignsParent.SetActive(active);
        _detailsParent.SetActive(active);
    }

    private void UpdateTileSize()
    {

        foreach (var tile in _floorsAndCeilings)
        {
            foreach (Renderer render in tile.GetComponentsInChildren<Renderer>())
            {
                // Multiplies by old over new coefficient, so the scale stays at the original
                // divided by the current coefficient: going from 1 to 2 halves it, then 2 to 4
                // halves it again, a quarter of the original.
                render.material.mainTextureScale *= _localTileSizeCoef / Variables.Instance.TilesScaleCoef;
            }
        }

        _localTileSizeCoef = Variables.Instance.TilesScaleCoef;
    }

    private void UpdateShelfFilling()
    {

        // Example: 20 items at fill 0.5 give target 9; from index 19 the loop hides indices 19
        // down to 10 while budget lasts. An empty list gives target -1, which already equals the
        // index.
        var targetIndex = Mathf.RoundToInt(Variables.Instance.ShelfFillingCoef * _shelfItems.Count) - 1;

        while (_remainingArticlesUpdatesForCurrentFrame > 0 && _propsListIndex != targetIndex)
        {

            if (_propsListIndex < targetIndex)  // Ajout d'éléments
            {
                _shelfItems[++_propsListIndex].SetActive(true);
            }
            else  // Suppression d'éléments
            {
                _shelfItems[_propsListIndex--].SetActive(false);
            }

            _remainingArticlesUpdatesForCurrentFrame--;
        }

        if (_propsListIndex == targetIndex)
        {
            _localShelfFillingCoef = Variables.Instance.ShelfFillingCoef;
        }
        else
        {
            // Records the fill actually reached, e.g. 16 of 20 items gives 0.8, which differs from
            // a requested 0.5, so UpdateChunk resumes on its next call.
            _localShelfFillingCoef = (float)(_propsListIndex + 1) / _shelfItems.Count;
        }
    }
}
