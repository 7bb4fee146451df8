/*
 * Defines serializable parameter data and the Unity components that bind it to UI widgets. A
 * Parameter carries an id, a translated name and one slot for each kind of value, with dropdown
 * and slider values held as separate reference objects. ParametersManager keeps one scene-wide
 * list of Parameters and serves static getters and setters by id. When DropdownBlock and
 * SliderBlock are flagged as manager-controlled, they fetch their value object from the manager in
 * Start, keep it and the attached widget in sync on every Update, and store the object back in the
 * manager. Names resolve per language through TranslatedTermList, and slider labels take a unit
 * suffix from Parameter's table.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;

namespace LorreNix.Parameters
{
    /// <summary>
    /// Serializable lets Unity save Parameters inside inspector lists such as
    /// ParametersManager.parameters.
    /// </summary>
    [Serializable]
    public class Parameter
    {
        // The value types a Parameter can have
        public enum ParameterType
        {
            INT,
            FLOAT,
            BOOL,
            STRING,
            DROPDOWN,
            SLIDER
        }

        /// <summary>
        /// Each member's integer value indexes the GetSuffixes table, so members and table entries
        /// must stay in the same order. For example, ANGLE_DEG is 3 and maps to the degree sign.
        /// </summary>
        public enum Suffixe
        {
            NONE,
            DISTANCE_M,
            DISTANCE_CM,
            ANGLE_DEG,
            TEMPS_S,
            PERCENTAGE,
            VITESSE_KM_H,
            VITESSE_M_S,
            POIDS_KG,
            UNITE_ARBITRAIRE
        }

        /// <summary>
        /// Lookup key for ParametersManager. It is compared with ==, so matching is exact and
        /// case-sensitive, and the first of any duplicates wins.
        /// </summary>
        public string parameterID;
        public TranslatedTermList parameterName;
        public ParameterType parameterType;
        /// <summary>
        /// Every value field exists on every Parameter. The getters and the manager read whichever
        /// field is asked for without consulting parameterType, so callers must pick the field that
        /// matches the type.
        /// </summary>
        public int valueInt;
        public float valueFloat;
        public bool valueBool;
        public string valueString;
        /// <summary>
        /// Dropdown and slider values are reference objects. GetDropdown and GetSlider return this
        /// same instance, so a block that edits it changes the stored Parameter directly.
        /// </summary>
        public DropdownParameter valueDropdown;
        public SliderParameter valueSlider;
        public Suffixe parameterSuffixe;

        // Getters and setters
        public int GetInt() => valueInt;
        public void SetInt(int value) => this.valueInt = value;
        public float GetFloat() => valueFloat;
        public void SetFloat(float value) => this.valueFloat = value;
        public bool GetBool() => valueBool;
        public void SetBool(bool value) => this.valueBool = value;
        public string GetString() => valueString;
        public void SetString(string value) => this.valueString = value;
        public DropdownParameter GetDropdown() => valueDropdown;
        public void SetDropdown(DropdownParameter value) => this.valueDropdown = value;
        public SliderParameter GetSlider() => valueSlider;
        public void SetSlider(SliderParameter value) => this.valueSlider = value;

        /// <summary>
        /// Returns a new array on every call, ordered like the Suffixe enum. Entry 0 is a single
        /// space, not an empty string.
        /// </summary>
        public static string[] GetSuffixes()
        {
            return new string[] {
                " ",
                "m",
                "cm",
                "°",
                "s",
                "%",
                "km∕h",
                "m∕s",
                "kg",
                "UA"
            };
        }
        
        public static string GetSuffixe(Suffixe suffixe)
        {
            // A value cast from an integer of 10 or more falls outside the table and yields an
            // empty string instead of an index error.
            if ((int)suffixe < GetSuffixes().Length)
                return GetSuffixes()[(int)suffixe];
            else
                return "";
        }

        /// <summary>
        /// Same lookup as the static overload, applied to this parameter's own parameterSuffixe.
        /// </summary>
        public string GetSuffixe()
        {
            if ((int)parameterSuffixe < GetSuffixes().Length)
                return GetSuffixes()[(int)parameterSuffixe];
            else
                return "";
        }
    }

    [Serializable]
    public class DropdownParameter
    {
        /// <summary>
        /// Selected index into dropdownElements. DropdownBlock copies it to and from the UI
        /// dropdown's value.
        /// </summary>
        public int value;
        public List<TranslatedTermList> dropdownElements = new List<TranslatedTermList>();

        // Functions
        public string[] GetDropdownOptions(string language)
        {
            // Get only transation for the given language
            string[] options = new string[dropdownElements.Count];
            for (int i = 0; i < options.Length; i++)
            {
                // A missing translation comes back as an empty string, so the array has one entry
                // per element and its indices still match value.
                options[i] = dropdownElements[i].GetTranslation(language);
            }
            return options;
        }

        // Serialize to json
        public string ToSerialiezedObject()
        {
            // Uses Newtonsoft.Json default settings, so the public fields value and
            // dropdownElements are written together with their nested terms.
            return JsonConvert.SerializeObject(this);
        }

        public static string ToSerialiezedObject(DropdownParameter dropdownParameter)
        {
            return JsonConvert.SerializeObject(dropdownParameter);
        }

        public static DropdownParameter FromSerialiezedObject(string str)
        {
            // Any parse failure is caught and returned as null, so callers must test for null
            // rather than catch exceptions.
            try
            {
                return JsonConvert.DeserializeObject<DropdownParameter>(str);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    [Serializable]
    public class SliderParameter
    {
        public float MinValue;
        /// <summary>
        /// MaxValue and Coefficient default to 1. A fresh slider therefore spans 0 to 1, and its
        /// scale factor leaves values unchanged.
        /// </summary>
        public float MaxValue = 1;
        public float Value;
        /// <summary>
        /// Read only when DiscreteSteps is set. SliderBlock then shows Value / Coefficient on a
        /// whole-number slider and multiplies the slider position back. With MinValue 0, MaxValue 5
        /// and Coefficient 0.5, the slider spans 0 to 10, and position 3 means Value 1.5.
        /// </summary>
        public float Coefficient = 1;
        public bool DiscreteSteps;

        // Serialize to json
        public string ToSerialiezedObject()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static string ToSerialiezedObject(SliderParameter sliderParameter)
        {
            return JsonConvert.SerializeObject(sliderParameter);
        }

        public static SliderParameter FromSerialiezedObject(string str)
        {
            // Like the dropdown version, this returns null for malformed input instead of
            // throwing.
            try
            {
                return JsonConvert.DeserializeObject<SliderParameter>(str);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    [Serializable]
    public class TranslatedTermList
    {
        public List<TranslatedTerm> translatedTerms = new List<TranslatedTerm>();

        /// <summary>
        /// List.Find returns the first term whose language equals the argument exactly. Duplicate
        /// languages therefore resolve to the earliest entry, and no match gives an empty string.
        /// </summary>
        public string GetTranslation(string language)
        {
            TranslatedTerm element = translatedTerms.Find(x => x.language == language);
            if (element != null)
            {
                return element.translation;
            }

            return "";
        }
    }

    [Serializable]
    public class TranslatedTerm
    {
        public string language;
        public string translation;
    }
}

/// <summary>
/// This classe is used to create ParameterBLocks as SliderBlock, DropdownBlock for example.
/// </summary>
namespace LorreNix.Parameters
{
    /// <summary>
    /// ExecuteInEditMode makes Start and Update run in the editor too, so the sync below keeps the
    /// widget and the parameter aligned while a scene is being edited.
    /// </summary>
    [UnityEngine.ExecuteInEditMode]
    public class DropdownBlock : UnityEngine.MonoBehaviour
    {
        // Script configuration

        [UnityEngine.HideInInspector] public string parameterName = ""; // Based on (object is a string)
        /// <summary>
        /// When this is true and the manager knows parameterName, Start swaps in the manager's
        /// DropdownParameter and Update stores it back on every frame.
        /// </summary>
        [UnityEngine.HideInInspector] public bool controlledByParameterManager;
        public DropdownParameter dropdownParameter; // The attached DropdownParameter
        public Dropdown Dropdown_AttachedDropdown; // AttachedDropdown, Start() -> Fill with DropdownParameter.dropdownElements

        // Values

        private int last_dropdownValue = -1;
        /// <summary>
        /// These fields and last_dropdownValue above hold the last value seen on each side. -1
        /// means nothing has been seen yet, because valid dropdown indices start at 0.
        /// </summary>
        private int last_paramValue = -1;

        [UnityEngine.Serializable] public class UnityEventInt : UnityEngine.Events.UnityEvent<int> { }
        /// <summary>
        /// Fires with the new index whenever either side changes, including the initial sync.
        /// </summary>
        public UnityEventInt OnValueChanged;

        private void Start()
        {
            // Without manager control, the serialized dropdownParameter and the options already on
            // the widget are used as they are.
            if (controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                dropdownParameter = ParametersManager.GetParameter(parameterName).GetDropdown();
                Dropdown_AttachedDropdown.ClearOptions();
                // Options are built once, in the language that is current when Start runs, and the
                // widget's previous options are discarded.
                Dropdown_AttachedDropdown.AddOptions(dropdownParameter.GetDropdownOptions(I2.Loc.LocalizationManager.CurrentLanguage).ToList());
                // The UI counts as seen, so the first Update shows the stored value.
                last_dropdownValue = Dropdown_AttachedDropdown.value;
            }
        }

        void Update()
        {
            // The -1 sentinel forces a sync on the first Update. The dropdown side is checked
            // first, so on that first frame the UI value wins, unless the manager holds the value.
            if (last_dropdownValue == -1 || last_dropdownValue != Dropdown_AttachedDropdown.value)
            {
                // Change the parameter value to the new value of dropdown
                last_dropdownValue = Dropdown_AttachedDropdown.value;
                last_paramValue = Dropdown_AttachedDropdown.value;
                dropdownParameter.value = Dropdown_AttachedDropdown.value;
                OnValueChanged.Invoke(Dropdown_AttachedDropdown.value);
            }
            // Catches changes to dropdownParameter.value made from outside, for example by another
            // holder of the manager's shared object. If the first branch ran this frame,
            // last_paramValue already matches, so the UI change is not pushed back a second time.
            if (last_paramValue == -1 || last_paramValue != dropdownParameter.value)
            {
                // Change the dropdown value to the new value of parameter
                last_dropdownValue = dropdownParameter.value;
                last_paramValue = dropdownParameter.value;
                Dropdown_AttachedDropdown.value = dropdownParameter.value;
                OnValueChanged.Invoke(dropdownParameter.value);
            }

            // If dispayed in other language send the parameter with new display
            if (controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                // Start fetched this same instance from the manager, so the assignment puts back
                // the object the slot already holds unless something else replaced it in between.
                ParametersManager.SetParameter(parameterName, dropdownParameter);
            }
        }

        public int GetSelectedIndex()
        {
            return Dropdown_AttachedDropdown.value;
        }

        /// <summary>
        /// Moves only the widget. The next Update sees the new index, copies it into
        /// dropdownParameter and fires OnValueChanged.
        /// </summary>
        public void SetSelectedIndex(int index)
        {
            Dropdown_AttachedDropdown.value = index;
        }

        internal int GetValue()
        {
            // value => index
            return Dropdown_AttachedDropdown.value;
        }

        /// <summary>
        /// Returns the label of the selected option, as built from translations in Start or set in
        /// the inspector.
        /// </summary>
        internal string GetTextValue()
        {
            // value => text in dropdown
            return Dropdown_AttachedDropdown.options[Dropdown_AttachedDropdown.value].text;
        }

        /// <summary>
        /// Same effect as SetSelectedIndex: the parameter follows on the next Update.
        /// </summary>
        internal void SetValue(int v)
        {
            // value => index
            Dropdown_AttachedDropdown.value = v;
        }
    }
}

/// <summary>
/// This class is used to store the Parameters objects in the game.
/// </summary>
namespace LorreNix.Parameters
{
    /// <summary>
    /// Static accessors find the instance lazily with FindObjectOfType when it is not set yet, so a
    /// ParametersManager must exist in a loaded scene before the first lookup.
    /// </summary>
    [UnityEngine.ExecuteInEditMode]
    public class ParametersManager : UnityEngine.MonoBehaviour
    {
        //Scrip Configuration
        public static ParametersManager instance;
        /// <summary>
        /// Searched linearly by parameterID on every Exists, get and set call.
        /// </summary>
        public List<Parameter> parameters = new List<Parameter>();

        void Awake()
        {
            // The first manager to wake becomes the instance. Any later one destroys its whole
            // GameObject.
            if (instance == this || instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
            DontDestroyOnLoad(gameObject);
        }

        // Existence

        public static bool Exists(string parameterID)
        {
            // Check instance
            if (instance == null) instance = FindObjectOfType<ParametersManager>();

            return instance.parameters.Find(x => x.parameterID == parameterID) != null;
        }

        // Setter

        public static void SetParameter(string parameterID, int intParameter)
        {
            // Each setter overwrites only the field for its overload's type and does nothing,
            // without error, when the id is unknown.
            Parameter parameter = GetParameter(parameterID);
            if (parameter != null) parameter.valueInt = intParameter;
        }

        public static void SetParameter(string parameterID, float floatParameter)
        {
            Parameter parameter = GetParameter(parameterID);
            if (parameter != null) parameter.valueFloat = floatParameter;
        }

        public static void SetParameter(string parameterID, bool boolParameter)
        {
            Parameter parameter = GetParameter(parameterID);
            if (parameter != null) parameter.valueBool = boolParameter;
        }

        public static void SetParameter(string parameterID, string stringParameter)
        {
            Parameter parameter = GetParameter(parameterID);
            if (parameter != null) parameter.valueString = stringParameter;
        }

        public static void SetParameter(string parameterID, SliderParameter sliderParameter)
        {
            Parameter parameter = GetParameter(parameterID);
            if (parameter != null) parameter.valueSlider = sliderParameter;
        }

        public static void SetParameter(string parameterID, DropdownParameter dropdownParameter)
        {
            Parameter parameter = GetParameter(parameterID);
            if (parameter != null) parameter.valueDropdown = dropdownParameter;
        }

        public static List<Parameter> GetParameters()
        {
            // Unlike the other accessors, this does not search for the instance, so it depends on
            // Awake or an earlier lookup having set it. It returns the live list, not a copy.
            return instance.parameters;
        }

        // Getter of Parameter object

        public static Parameter GetParameter(string parameterID)
        {
            // Check instance
            if (instance == null) instance = FindObjectOfType<ParametersManager>();
            // Returns null for an unknown id.
            return instance.parameters.Find(x => x.parameterID == parameterID);
        }

        // Generic GetParameter function

        public static object GetParameter<T>(string parameterID)
        {
            // Check instance
            if (instance == null) instance = FindObjectOfType<ParametersManager>();
            // The result is boxed as object and must be cast by the caller, for example
            // (float)GetParameter<float>("speed"). T only chooses which field is read, and a type
            // not listed below returns null.
            Parameter parameter = instance.parameters.Find(x => x.parameterID == parameterID);

            if (typeof(T) == typeof(Parameter))
            {
                return parameter;
            }
            else if (typeof(T) == typeof(int))
            {
                return parameter.GetInt();
            }
            else if (typeof(T) == typeof(float))
            {
                return parameter.GetFloat();
            }
            else if (typeof(T) == typeof(bool))
            {
                return parameter.GetBool();
            }
            else if (typeof(T) == typeof(string))
            {
                return parameter.GetString();
            }
            else if (typeof(T) == typeof(int))
            {
                return parameter.GetInt();
            }
            else if (typeof(T) == typeof(DropdownParameter))
            {
                return parameter.GetDropdown();
            }
            else if (typeof(T) == typeof(SliderParameter))
            {
                return parameter.GetSlider();
            }
            else
            {
                return null;
            }
        }

        // Getters based on value

        public static int GetParameter_Int(string parameterID)
        {
            // The typed getters return a default for an unknown id: 0 for int and float, false for
            // bool, and null for string, slider and dropdown.
            Parameter parameter = GetParameter(parameterID);
            if (parameter != null)
                return parameter.valueInt;
            else
                return 0;
        }

        public static float GetParameter_Float(string parameterID)
        {
            Parameter parameter = GetParameter(parameterID);
            if (parameter != null)
                return parameter.valueFloat;
            else
                return 0;
        }

        public static bool GetParameter_Bool(string parameterID)
        {
            Parameter parameter = GetParameter(parameterID);
            if (parameter != null)
                return parameter.valueBool;
            else
                return false;
        }

        public static string GetParameter_String(string parameterID)
        {
            Parameter parameter = GetParameter(parameterID);
            if (parameter != null)
                return parameter.valueString;
            else
                return null;
        }

        public static SliderParameter GetParameter_Slider(string parameterID)
        {
            Parameter parameter = GetParameter(parameterID);
            if (parameter != null)
                return parameter.valueSlider;
            else
                return null;
        }

        public static DropdownParameter GetParameter_Dropdown(string parameterID)
        {
            Parameter parameter = GetParameter(parameterID);
            if (parameter != null)
                return parameter.valueDropdown;
            else
                return null;
        }
    }
}

/// <summary>
/// This class is used to add a SliderParameter object inspector.
/// </summary>
namespace LorreNix.Parameters
{
    /// <summary>
    /// Runs in edit mode as well, so the inspector-set sliderParameter drives the Slider and its
    /// label while a scene is being edited.
    /// </summary>
    [UnityEngine.ExecuteInEditMode]
    public class SliderBlock : UnityEngine.MonoBehaviour
    {

        // Script configuration

        [UnityEngine.HideInInspector] public string parameterName = ""; // Based on (object is a string)
        [UnityEngine.HideInInspector] public bool controlledByParameterManager;
        public SliderParameter sliderParameter; // The attached SliderParameter
        public Slider Slider_AttachedSlider; // The attached Slider
        public Text Text_AttachedText;
        /// <summary>
        /// Numeric format string passed to float.ToString in GetText, such as "0.0".
        /// </summary>
        public string format;
        public Parameter.Suffixe suffixe;
        /// <summary>
        /// Appended directly after the enum suffix in the label, with no separator.
        /// </summary>
        public string CustomSuffixe;

        // Utility

        private float last_sliderValue = -1000;
        private float last_paramValue = -1000;

        [UnityEngine.Serializable] public class UnityEventFloat : UnityEngine.Events.UnityEvent<float> { }
        public UnityEventFloat OnValueChanged;

        /// <summary>
        /// True only while SetValue runs, where it stops SetSliderValue from raising
        /// OnValueChanged. SetValue raises the event once itself afterwards.
        /// </summary>
        private bool blockEventEmission;

        void Start()
        {
            if (controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                sliderParameter = ParametersManager.GetParameter(parameterName).GetSlider();
                suffixe = ParametersManager.GetParameter(parameterName).parameterSuffixe;
            }

            // A value one below MinValue counts as never seen. The Update call below therefore
            // fires OnValueChanged and refreshes the label for the current Value. With MinValue 0,
            // the marker is -1.
            last_sliderValue = sliderParameter.MinValue - 1;
            last_paramValue = sliderParameter.MinValue - 1;
            // Called directly so the Slider's range and position are set during Start instead of
            // one frame later.
            Update();

            Text_AttachedText.text = GetText();
        }

        /// <summary>
        /// Sets a value without raising OnValueChanged. Both last values are set to it, so the next
        /// Update sees no change. In discrete mode the slider position is value / Coefficient.
        /// </summary>
        public void SendStartValue(float value)
        {
            sliderParameter.Value = value;

            Slider_AttachedSlider.value = sliderParameter.DiscreteSteps ? (value / sliderParameter.Coefficient) : value;

            last_paramValue = sliderParameter.Value;
            last_sliderValue = sliderParameter.Value;

            Text_AttachedText.text = GetText();
        }

        /// <summary>
        /// sliderParameter is the source of truth. A change to Value from any caller raises
        /// OnValueChanged and refreshes the label, and the Slider's step mode, range and position
        /// are rewritten from the parameter on every frame.
        /// </summary>
        void Update()
        {
            // If value change in slider
            if (last_sliderValue != sliderParameter.Value)
            {
                last_sliderValue = sliderParameter.Value;
                OnValueChanged.Invoke(sliderParameter.Value);
                Text_AttachedText.text = GetText();
            }

            Slider_AttachedSlider.wholeNumbers = sliderParameter.DiscreteSteps;
            // In discrete mode the range is divided by Coefficient, so each whole slider step is
            // one multiple of it. For example, MaxValue 5 with Coefficient 0.5 gives maxValue 10.
            Slider_AttachedSlider.minValue = sliderParameter.DiscreteSteps ? (sliderParameter.MinValue / sliderParameter.Coefficient) : sliderParameter.MinValue;
            Slider_AttachedSlider.maxValue = sliderParameter.DiscreteSteps ? (sliderParameter.MaxValue / sliderParameter.Coefficient) : sliderParameter.MaxValue;
            Slider_AttachedSlider.value = sliderParameter.DiscreteSteps ? (sliderParameter.Value / sliderParameter.Coefficient) : sliderParameter.Value;

            // If dispayed in other language send the parameter with new display
            if (controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                // Stores the manager's own instance back into its slot, as DropdownBlock does.
                ParametersManager.SetParameter(parameterName, sliderParameter);
            }
        }

        // Functions

        public void SetSliderValue(float value)
        {
            // Converts a slider position back to parameter units, the inverse of Update. Position
            // 3 with Coefficient 0.5 in discrete mode gives 1.5. Otherwise the value is used
            // unchanged.
            float newValue = value * (sliderParameter.DiscreteSteps ? sliderParameter.Coefficient : 1);

            // If new slider value != param value and slider event activated
            if (sliderParameter.Value != newValue)
            {
                // A position that maps to the current Value skips this block, so it raises
                // nothing.
                last_sliderValue = sliderParameter.Value;
                sliderParameter.Value = newValue;

                if(!blockEventEmission)
                    OnValueChanged.Invoke(sliderParameter.Value);

                Text_AttachedText.text = GetText();
            }
        }

        public string GetText()
        {
            // With format "0.0", Value 2.5, suffixe DISTANCE_M and an empty CustomSuffixe, the
            // label is "2.5 m". With NONE, the table's space follows the separator space.
            return GetValue().ToString(format) + " " + Parameter.GetSuffixe(suffixe) + CustomSuffixe;
        }

        public float GetValue()
        {
            // value => index
            return sliderParameter.Value;
        }

        public float GetMinValue()
        {
            return sliderParameter.MinValue;
        }

        public float GetMaxValue()
        {
            return sliderParameter.MaxValue;
        }

        public float GetMinPercentageValue()
        {
            // The percentage helpers treat MinValue, MaxValue and Value as 0 to 100 and expose
            // them as fractions. Value 50 reads as 0.5, and SetPercentage(0.5) stores 50.
            return sliderParameter.MinValue / 100;
        }

        public float GetMaxPercentageValue()
        {
            return sliderParameter.MaxValue / 100;
        }

        public float GetPercentage()
        {
            return sliderParameter.Value / 100;
        }

        public void SetValue(float value)
        {
            // The range is applied before the position because a Slider clamps its value to its
            // current min and max. Setting the position first could clip it to an outdated range.
            Slider_AttachedSlider.minValue = sliderParameter.DiscreteSteps ? (sliderParameter.MinValue / sliderParameter.Coefficient) : sliderParameter.MinValue;
            Slider_AttachedSlider.maxValue = sliderParameter.DiscreteSteps ? (sliderParameter.MaxValue / sliderParameter.Coefficient) : sliderParameter.MaxValue;

            // value => index
            blockEventEmission = true;
            sliderParameter.Value = value;
            Slider_AttachedSlider.value = sliderParameter.DiscreteSteps ? (value / sliderParameter.Coefficient) : value;

            // Marking both last values as seen keeps the next Update from raising the event a
            // second time.
            last_paramValue = sliderParameter.Value;
            last_sliderValue = sliderParameter.Value;

            blockEventEmission = false;
            OnValueChanged.Invoke(sliderParameter.Value);

            Text_AttachedText.text = GetText();
        }

        public void SetMinValue(float value)
        {
            // The Min and Max setters change only the parameter. The Slider takes the new range on
            // its next Update, and no event fires and no label is refreshed here.
            sliderParameter.MinValue = value;
        }

        public void SetMaxValue(float value)
        {
            sliderParameter.MaxValue = value;
        }

        public void SetMinPercentageValue(float value)
        {
            sliderParameter.MinValue = 100 * value;
        }

        public void SetMaxPercentageValue(float value)
        {
            sliderParameter.MaxValue = 100 * value;
        }

        public void SetPercentage(float value)
        {
            sliderParameter.Value = 100 * value;
        }
    }
}
