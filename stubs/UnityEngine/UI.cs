// Plain stand-ins for the Unity engine's UI controls (UnityEngine.UI), events
// (UnityEngine.Events) and the TextMeshPro text (TMPro): values and events, nothing drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in _listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        [SerializeField] private bool _interactable = true;

        public bool interactable { get => _interactable; set => _interactable = value; }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private bool _wholeNumbers;
        [SerializeField] private float _value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        /// <summary>
        /// Clamped to the range and rounded when wholeNumbers; a change raises onValueChanged.
        /// </summary>
        public float value { get => _value; set => Set(value); }
        public float minValue { get => _minValue; set { _minValue = value; Set(_value); } }
        public float maxValue { get => _maxValue; set { _maxValue = value; Set(_value); } }
        public bool wholeNumbers { get => _wholeNumbers; set { _wholeNumbers = value; Set(_value); } }

        private void Set(float input)
        {
            float newValue = Mathf.Clamp(input, _minValue, _maxValue);
            if (_wholeNumbers)
            {
                newValue = Mathf.Round(newValue);
            }
            if (newValue == _value)
            {
                return;
            }
            _value = newValue;
            onValueChanged.Invoke(newValue);
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool _isOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Graphic : Behaviour
    {
        [SerializeField] private Color _color = Color.white;

        public Color color { get => _color; set => _color = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] private string _text;

        /// <summary>
        /// Keeps null as given, whereas Unity's Text turns a null or empty text into an empty
        /// string.
        /// </summary>
        public string text { get => _text; set => _text = value; }
    }

    public class Image : Graphic
    {
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        [SerializeField] private int _value;

        /// <summary>
        /// Stores any number, with no clamp to the options and no event, whereas Unity clamps to
        /// the option range and raises onValueChanged when the value changes.
        /// </summary>
        public int value { get => _value; set => _value = value; }
        public List<OptionData> options { get; set; } = new List<OptionData>();

        public void ClearOptions() => options.Clear();

        public void AddOptions(List<string> optionTexts)
        {
            foreach (string text in optionTexts)
            {
                options.Add(new OptionData(text));
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Behaviour
    {
        [UnityEngine.SerializeField] private string _text;

        public string text { get => _text; set => _text = value; }
    }
}
