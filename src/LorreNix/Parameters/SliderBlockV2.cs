/*
 * Wraps a Unity UI Slider and Text so a float can be edited between Min and Max, optionally in
 * discrete steps, and shown with a formatted suffix. The stored value is kept in real units; in
 * discrete mode the UI slider holds value divided by the step as whole numbers, and its readings
 * are multiplied back. Property setters push changes out through ApplySliderParameters, which
 * writes the slider and refreshes the text. Slider movements come back through
 * OnAttachedSliderValueChanged, which updates the stored value and the text and raises
 * OnValueChanged. Awake must run first to validate references and hook the listener, and
 * slider-driven events stay off until it finishes.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace LorreNix.Parameters
{
    public class SliderBlockV2 : MonoBehaviour
    {
        /// <summary>
        /// A concrete serializable subclass lets the inspector store listeners that take the float
        /// value.
        /// </summary>
        [System.Serializable]
        public class UnityEventFloat : UnityEvent<float>
        {
        }

        /// <summary>
        /// The slider value, clamped between Min and Max.
        /// Setting it updates the UI slider and raises OnValueChanged.
        /// </summary>
        public float RawValue
        {
            get {
                return value;
            }
            set {
                // Clamping happens first, so 150 with Max 100 stores 100; if that equals the
                // current value nothing is applied and no event fires.
                float setValue = Mathf.Clamp(value, this.Min, this.Max);
                if(this.value == setValue)
                    return;
                this.value = setValue;
                // Writing the UI slider may call OnAttachedSliderValueChanged, which can replace
                // value with the slider's mapped reading, so the event below reports what the
                // slider ended up holding.
                this.ApplySliderParameters();
                this.OnValueChanged.Invoke(this.value);
            }
        }

        /// <summary>
        /// The value of the UI slider, mapped back through the discrete step.
        /// </summary>
        public float Value
        {
            get
            {
                // Reads the live UI slider rather than the stored field, so with discrete steps a
                // slider position of 7 and step 0.5 returns 3.5.
                return MapAttachedSliderValueToValue(this.slider_AttachedSlider.value);
            }
        }

        /// <summary>
        /// The minimum value of the slider.
        /// </summary>
        public float Min
        {
            get
            {
                return min;
            }
            set
            {
                // The stored value is not clamped here; ApplySliderParameters hands it to the UI
                // slider, which keeps its own value inside the new range.
                min = value;
                ApplySliderParameters();
            }
        }

        /// <summary>
        /// The maximum value of the slider.
        /// </summary>
        public float Max
        {
            get
            {
                return max;
            }
            set
            {
                max = value;
                ApplySliderParameters();
            }
        }

        /// <summary>
        /// The suffix to be displayed after the value.
        /// </summary>
        public Parameter.Suffixe Suffixe
        {
            get
            {
                return this.suffixe;
            }
            set
            {
                // Only the text changes; bounds and position are untouched, though re-rendering
                // goes through the slider callback.
                this.suffixe = value;
                RefreshValueDisplay();
            }
        }

        /// <summary>
        /// Any non-empty string here takes precedence over Suffixe in GetFinalSuffixe.
        /// </summary>
        public string CustomSuffixe
        {
            get
            {
                return this.customSuffixe;
            }
            set
            {
                this.customSuffixe = value;
                RefreshValueDisplay();
            }
        }

        /// <summary>
        /// Standard numeric format string spliced into a composite format item; "F0" renders 42.7
        /// as "43".
        /// </summary>
        public string Format
        {
            get
            {
                return this.format;
            }
            set
            {
                this.format = value;
                RefreshValueDisplay();
            }
        }

        /// <summary>
        /// Should the slider use discrete steps?
        /// </summary>
        public bool UseDiscreteSteps
        {
            get
            {
                return this.useDiscreteSteps;
            }
            set
            {
                // Switching mode changes how every bound is mapped, so bounds, position and
                // whole-number snapping are all reapplied.
                this.useDiscreteSteps = value;
                ApplySliderParameters();
            }
        }

        /// <summary>
        /// The discrete step by which the slider value should increase/decrease.
        /// </summary>
        public float DiscreteStep
        {
            get
            {
                return discreteStep;
            }
            set {
                // With discrete steps on, every bound is divided by this value; Max 100 and step 5
                // give a UI slider maximum of 20.
                discreteStep = value;
                ApplySliderParameters();
            }
        }

        [Header("Slider settings")]
        [SerializeField, Tooltip("The slider minimum value.")]
        protected float min = 0;
        [SerializeField, Tooltip("The slider maximum value.")]
        protected float max = 100;
        [SerializeField, Tooltip("The default value of the slider.")]
        protected float value = 50;
        [SerializeField, Tooltip("Should the slider use discrete steps?")]
        protected bool useDiscreteSteps = true;
        [SerializeField, Tooltip("Increase/Decrease the slider by discreteStep step.")]
        protected float discreteStep = 1;
        [SerializeField, Tooltip("The suffix preset to display after the value")]
        protected Parameter.Suffixe suffixe = Parameter.Suffixe.PERCENTAGE;
        [SerializeField, Tooltip("The suffix to display after the value. If given, this will override suffixe value.")]
        protected string customSuffixe = "";
        [SerializeField, Tooltip("The format of the slider value.")]
        protected string format = "F0";

        [SerializeField, Tooltip("(MANDATORY) The Unity slider this script depends on.")]
        protected Slider slider_AttachedSlider;
        [SerializeField, Tooltip("(MANDATORY) The text used to display the value of the slider and its suffixe.")]
        protected Text text_AttachedText;

        /// <summary>
        /// Receives the value in real units, never the raw UI slider position.
        /// </summary>
        public UnityEventFloat OnValueChanged;

        /// <summary>
        /// Stays false until Awake completes, so slider callbacks fired while Awake configures the
        /// slider, or during OnValidate in the editor, do not emit OnValueChanged.
        /// </summary>
        private bool allowEventEmission;

        public void Awake()
        {
            // Validation comes first because the following lines dereference both references.
            CheckIsFilledCorrectly();
            // Hooked before ApplySliderParameters so the slider's own change notification keeps
            // value and text in step from the start.
            this.slider_AttachedSlider.onValueChanged.AddListener(OnAttachedSliderValueChanged);
            ApplySliderParameters();
            this.allowEventEmission = true;
        }

        public virtual void CheckIsFilledCorrectly()
        {
            // Throws rather than logs; OnValidate catches this and turns it into an editor
            // warning.
            if(this.slider_AttachedSlider == null)
                throw new ArgumentNullException();
            if(this.text_AttachedText == null)
                throw new ArgumentNullException();
        }


        /// <summary>
        /// This function will be called on AttachedSlider UI change.
        /// </summary>
        /// <param name="attachedSliderValue">The value of the slider.</param>
        protected virtual void OnAttachedSliderValueChanged(float attachedSliderValue)
        {
            // The previous value is kept so the event fires only on an actual change.
            float oldValue = this.value;
            // The slider reading overwrites the stored value: with step 2, slider position 7 gives
            // 14.
            this.value = MapAttachedSliderValueToValue(attachedSliderValue);
            if(this.text_AttachedText != null)
                this.text_AttachedText.text = string.Format("{0:" + this.Format + "}", this.value) + GetFinalSuffixe();
            if(oldValue != this.value && this.allowEventEmission)
                this.OnValueChanged.Invoke(this.value); // Triggers UnityEvents assigned in the inspector.
        }
        
        protected virtual void RefreshValueDisplay()
        {
            // Rendering goes through the slider callback, so refreshing the text also resyncs
            // value from the slider and can raise OnValueChanged.
            OnAttachedSliderValueChanged(this.slider_AttachedSlider.value);
        }


        protected virtual string GetFinalSuffixe()
        {
            string finalSuffixe;
            // An empty customSuffixe falls back to the preset; any non-empty text, even a single
            // space, wins.
            if(this.customSuffixe.Length > 0)
            {
                finalSuffixe = this.customSuffixe;
            }
            else
            {
                switch(this.suffixe)
                {
                    case Parameter.Suffixe.NONE:
                        finalSuffixe = "";
                        break;
                    case Parameter.Suffixe.DISTANCE_M:
                        finalSuffixe = " m";
                        break;
                    case Parameter.Suffixe.DISTANCE_CM:
                        finalSuffixe = " cm";
                        break;
                    case Parameter.Suffixe.ANGLE_DEG:
                        finalSuffixe = " °";
                        break;
                    case Parameter.Suffixe.TEMPS_S:
                        finalSuffixe = " s";
                        break;
                    case Parameter.Suffixe.PERCENTAGE:
                        finalSuffixe = " %";
                        break;
                    case Parameter.Suffixe.VITESSE_KM_H:
                        finalSuffixe = " km/h";
                        break;
                    case Parameter.Suffixe.VITESSE_M_S:
                        finalSuffixe = " m/s";
                        break;
                    case Parameter.Suffixe.POIDS_KG:
                        finalSuffixe = " kg";
                        break;
                    case Parameter.Suffixe.UNITE_ARBITRAIRE:
                        // Picks between two abbreviations by the current I2 Localization language
                        // code; any code other than "fr" gets " AU".
                        finalSuffixe = (I2.Loc.LocalizationManager.CurrentLanguageCode == "fr" ? " UA" : " AU");
                        break;
                    // Enum values not listed above show no suffix.
                    default:
                        finalSuffixe = "";
                    break;
                }
            }
            return finalSuffixe;
        }

        /// <summary>
        /// Map the UI slider value to another value used by other scripts.
        /// </summary>
        /// <param name="attachedSliderValue">The UI slider value.</param>
        /// <returns>The equivalent value.</returns>
        protected virtual float MapAttachedSliderValueToValue(float attachedSliderValue)
        {
            // In discrete mode slider positions are step counts: position 12 with step 0.25 maps
            // to 3.
            if(this.UseDiscreteSteps)return attachedSliderValue * this.DiscreteStep;
            else return attachedSliderValue;
        }

        /// <summary>
        /// Map the slider value to the UI slider value.
        /// </summary>
        /// <param name="sliderValue">The value.</param>
        /// <returns>The equivalent UI slider value.</returns>
        protected virtual float MapValueToAttachedSliderValue(float sliderValue)
        {
            // Inverse of the map above; a value that isn't a multiple of the step gives a
            // fractional position, which whole-number mode on the UI slider snaps to an integer.
            if(this.UseDiscreteSteps)return sliderValue / this.DiscreteStep;
            else return sliderValue;
        }

        protected virtual void ApplySliderParameters()
        {
            float attachedSliderMinValue = MapValueToAttachedSliderValue(this.min);
            float attachedSliderMaxValue = MapValueToAttachedSliderValue(this.max);
            float attachedSliderValue = MapValueToAttachedSliderValue(this.value);
            // Discrete mode uses whole-number slider positions, so the slider can only stop on
            // multiples of the step.
            bool attachedSliderWholeNumbers = this.useDiscreteSteps;

            // Bounds are written before value so the UI slider clamps the new value against the
            // new range rather than the old one.
            this.slider_AttachedSlider.minValue = attachedSliderMinValue;
            this.slider_AttachedSlider.maxValue = attachedSliderMaxValue;
            this.slider_AttachedSlider.value = attachedSliderValue;
            this.slider_AttachedSlider.wholeNumbers = attachedSliderWholeNumbers;

            // Re-reading the slider picks up any clamping or rounding it applied to the value just
            // written.
            RefreshValueDisplay();
        }

        /// <summary>
        /// Runs in the editor when inspector fields change, previewing edits on the slider; missing
        /// references produce a warning instead of an exception.
        /// </summary>
        private void OnValidate()
        {
            try
            {
                CheckIsFilledCorrectly();
                ApplySliderParameters();
            }
            catch(Exception)
            {
                Debug.LogWarning(this.gameObject.name + " is not correctly filled.", this.gameObject);
            }
        }
    }
}
