/*
 * Stretches a cart to Variables.Instance.CartHeight, read every frame: a height below the base
 * handle length shrinks this whole object along y, and a larger one stretches the scaler child
 * while shrinking the handle child by the inverse factor.
 */
using UnityEngine;

public class CartScaler : MonoBehaviour
{
    [SerializeField] private GameObject _scaler;
    [SerializeField] private GameObject _handle;

    private const int _motionBoardCurrentHeight = 12;
    private const float _baseHandleHeight = 104f;
    private const float _baseScalerSize = 0.1f;

    /// <summary>
    /// Starts at 0, so the first frame with any nonzero height applies a scale.
    /// </summary>
    private float _currentHandleHeight = 0;

    void Update()
    {
        AdaptHeightIfNeeded();
    }

    public void AdaptHeightIfNeeded()
    {

        var newHeight = Variables.Instance.CartHeight;

        if (newHeight == _currentHandleHeight)
        {
            return;
        }
        _currentHandleHeight = newHeight;

        float sizeFactor = _currentHandleHeight - _motionBoardCurrentHeight;
        if (sizeFactor < _baseHandleHeight)  // On repasse sur la poignée
        {
            // Example: height 90 gives sizeFactor 78 and a y scale of 78 / 104 = 0.75.
            var factor = sizeFactor / _baseHandleHeight;

            this.transform.localScale = new Vector3(1f, factor, 1f);
            _scaler.transform.localScale = Vector3.one;
            _handle.transform.localScale = Vector3.one;
        }
        else  // On agrandit le scaler et on compense en amoindrissant la poignée
        {
            // Example: height 117 gives (105 - 104) / 0.1 = 10 for the scaler and 0.1 for the
            // handle; height 116 gives 0, which Mathf.Max raises to 1.
            var factor = Mathf.Max(1, (sizeFactor - _baseHandleHeight) / _baseScalerSize);
            _scaler.transform.localScale = new Vector3(1f, factor, 1f);
            _handle.transform.localScale = new Vector3(1f, 1f / factor, 1f);

            this.transform.localScale = Vector3.one; // Et simultanément on supprime responsable de l'agrandissement sur la poignée
        }
    }
}
