/*
 * Switches a set of UI elements between usable and greyed-out states. Changing Interactable sets
 * each listed Selectable's interactable flag and recolors the listed fill Images and Texts with
 * the normal or the disabled color. OnValidate reapplies the same state whenever the component is
 * edited in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEnabler : MonoBehaviour
{
    [Tooltip("Should the elements be interactable?")]
    [SerializeField] private bool _interactable = true;
    public bool Interactable
    {
        get { return _interactable; }
        set
        {
            // Assigning the current value does nothing, so repeated assignments cause no
            // recoloring.
            if (_interactable == value)
                return;

            _interactable = value;
            InteractableChanged();
        }
    }

    [Tooltip("The Selectables to enable/disable")]
    [SerializeField] public List<Selectable> selectables = new List<Selectable>();
    [Tooltip("Image used to do the fill")]
    [SerializeField] public List<Image> fillImages = new List<Image>();
    [Tooltip("The normal fill color")]
    [SerializeField] public Color fillColor = new Color32(0, 232, 232, 255);
    [Tooltip("The non-interactable fill color")]
    [SerializeField] public Color fillColorDisabled = new Color32(156, 156, 156, 255);
    [Tooltip("Texts elements to disable")]
    [SerializeField] public List<Text> texts = new List<Text>();
    [Tooltip("The normal text color")]
    [SerializeField] public Color textColor = Color.white;
    [Tooltip("The non-interactable text color")]
    [SerializeField] public Color textColorDisabled = new Color32(225, 225, 225, 255);

    private void InteractableChanged()
    {
        if (Interactable)
        {
            // Enable selectables
            foreach (Selectable s in selectables)
            {
                // Empty or destroyed list entries are skipped instead of throwing.
                if (s == null) continue;

                s.interactable = true;
            }

            // Change color back
            foreach (Image i in fillImages)
            {
                if (i == null) continue;

                i.color = fillColor;
            }

            // Enabled text elements
            foreach (Text t in texts)
            {
                if (t == null) continue;

                t.color = textColor;
            }
        }
        else
        {
            // Disable selectables
            foreach (Selectable s in selectables)
            {
                if (s == null) continue;

                s.interactable = false;
            }
            // Change color to disabled
            foreach (Image i in fillImages)
            {
                if (i == null) continue;

                i.color = fillColorDisabled;
            }

            // Disable text elements
            foreach (Text t in texts)
            {
                if (t == null) continue;

                t.color = textColorDisabled;
            }
        }
    }

    private void OnValidate()
    {
        // Runs whenever an inspector field changes and bypasses the setter's early return, so
        // color edits show up even when _interactable itself did not change.
        InteractableChanged();
    }
}
