using System.Collections.Generic;
using System.Linq;
using LorreNix.Parameters;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ParameterTests
{
    private static (SliderBlockV2 block, Slider slider, Text text) NewSliderBlock(float min, float max, float step, float value, Parameter.Suffixe suffixe)
    {
        GameObject gameObject = new GameObject("Block");
        // Keeping the object inactive while components are added and fields set defers the
        // engine's Awake and OnEnable until SetActive(true), when the fields are already in place.
        gameObject.SetActive(false);
        Slider slider = gameObject.AddComponent<Slider>();
        Text text = gameObject.AddComponent<Text>();
        SliderBlockV2 block = gameObject.AddComponent<SliderBlockV2>();
        SessionScene.Set(block, "min", min, "max", max, "discreteStep", step, "value", value, "suffixe", suffixe, "format", "F1", "slider_AttachedSlider", slider, "text_AttachedText", text);
        gameObject.SetActive(true);
        return (block, slider, text);
    }

    [Fact]
    public void SliderBlockV2ClampsStepsShowsItsSuffixAndRaisesOncePerChange()
    {
        (SliderBlockV2 block, Slider slider, Text text) = NewSliderBlock(0.5f, 3f, 0.5f, 1f, Parameter.Suffixe.DISTANCE_M);
        List<float> raised = new List<float>();
        block.OnValueChanged.AddListener(raised.Add);

        // The slider counts steps from zero, not from min: value 1 over step 0.5 is 2, so min 0.5
        // does not shift it.
        Assert.Equal(2f, slider.value);
        Assert.Equal("1.0 m", text.text);

        // 10 is past max 3, so the value clamps to 3 and the slider to 3 / 0.5 = 6.
        block.RawValue = 10f;
        Assert.Equal(3f, block.Value);
        Assert.Equal(6f, slider.value);
        Assert.Equal("3.0 m", text.text);
        // This also clamps to 3, which is no change, so the single raised 3 stays the only entry.
        block.RawValue = 12f;
        Assert.Equal(new List<float> { 3f }, raised);

        // 1.3 is 2.6 steps, which the whole-number slider rounds to 3 steps.
        block.RawValue = 1.3f;
        Assert.Equal(1.5f, block.Value);

        // Moving the slider itself feeds back: 2 steps times 0.5 gives 1, and that change is
        // raised too.
        slider.value = 2f;
        Assert.Equal(1f, block.Value);
        Assert.Equal(1f, raised[^1]);
    }

    private static TranslatedTermList Terms(string english, string french)
    {
        return new TranslatedTermList { translatedTerms = { new TranslatedTerm { language = "English", translation = english }, new TranslatedTerm { language = "French", translation = french } } };
    }

    private static ParametersManager NewManager()
    {
        // The tests reach the manager only through static ParametersManager calls, so the reset
        // comes before a new manager is made.
        FrameLoop.Reset();
        ParametersManager manager = new GameObject("Parameters").AddComponent<ParametersManager>();
        // level starts at index 1, Hard. volume holds 4 with coefficient 0.5, which the managed
        // slider later shows as 8.
        manager.parameters.Add(new Parameter { parameterID = "level", parameterType = Parameter.ParameterType.DROPDOWN, valueDropdown = new DropdownParameter { value = 1, dropdownElements = { Terms("Easy", "Facile"), Terms("Hard", "Difficile") } } });
        manager.parameters.Add(new Parameter { parameterID = "volume", parameterType = Parameter.ParameterType.SLIDER, parameterSuffixe = Parameter.Suffixe.PERCENTAGE, valueSlider = new SliderParameter { MaxValue = 10, Value = 4, Coefficient = 0.5f, DiscreteSteps = true } });
        manager.parameters.Add(new Parameter { parameterID = "laps", valueInt = 3 });
        return manager;
    }

    [Fact]
    public void ParametersGoToAndFromJsonWithTheirSuffixesAndTranslations()
    {
        // Every slider field, including DiscreteSteps, must survive a trip through JSON and back.
        SliderParameter slider = SliderParameter.FromSerialiezedObject(new SliderParameter { MinValue = 1, MaxValue = 9, Value = 2.5f, Coefficient = 0.5f, DiscreteSteps = true }.ToSerialiezedObject());
        Assert.Equal((1f, 9f, 2.5f, 0.5f, true), (slider.MinValue, slider.MaxValue, slider.Value, slider.Coefficient, slider.DiscreteSteps));

        DropdownParameter dropdown = DropdownParameter.FromSerialiezedObject(DropdownParameter.ToSerialiezedObject(new DropdownParameter { value = 1, dropdownElements = { Terms("Easy", "Facile"), Terms("Hard", "Difficile") } }));
        Assert.Equal(1, dropdown.value);
        Assert.Equal(new[] { "Facile", "Difficile" }, dropdown.GetDropdownOptions("French"));
        // A language with no translation gives an empty string for each element, not the English
        // text.
        Assert.Equal(new[] { "", "" }, dropdown.GetDropdownOptions("German"));

        // The expected text uses the division-slash character between km and h, not an ordinary
        // '/'.
        Assert.Equal("km∕h", Parameter.GetSuffixe(Parameter.Suffixe.VITESSE_KM_H));
        // NONE gives a single space, while an undefined enum value such as 42 gives an empty
        // string.
        Assert.Equal(" ", new Parameter { parameterSuffixe = Parameter.Suffixe.NONE }.GetSuffixe());
        Assert.Equal("", Parameter.GetSuffixe((Parameter.Suffixe)42));
    }

    [Fact]
    public void MalformedJsonGivesNullAndAnUnknownIdGivesDefaults()
    {
        Assert.Null(SliderParameter.FromSerialiezedObject("{\"MinValue\": [}"));
        Assert.Null(DropdownParameter.FromSerialiezedObject("not json"));

        NewManager();
        ParametersManager.SetParameter("laps", 5);
        // Setting an unknown id neither throws nor creates the parameter, as the Exists check
        // below shows.
        ParametersManager.SetParameter("missing", 5);
        Assert.Equal(5, ParametersManager.GetParameter_Int("laps"));
        Assert.Equal(5, ParametersManager.GetParameter<int>("laps"));
        Assert.False(ParametersManager.Exists("missing"));
        // Each typed getter falls back to its type's default for an unknown id: 0, 0, false, or
        // null for the string, slider and dropdown.
        Assert.Equal((0, 0f, false, null, null, null), (ParametersManager.GetParameter_Int("missing"), ParametersManager.GetParameter_Float("missing"), ParametersManager.GetParameter_Bool("missing"),
            ParametersManager.GetParameter_String("missing"), ParametersManager.GetParameter_Slider("missing"), ParametersManager.GetParameter_Dropdown("missing")));
        Assert.Null(ParametersManager.GetParameter<Parameter>("missing"));
    }

    [Fact]
    public void ManagedBlocksKeepTheirControlAndParameterInStep()
    {
        NewManager();
        GameObject blocks = new GameObject("Blocks");
        blocks.SetActive(false);
        DropdownBlock dropdownBlock = blocks.AddComponent<DropdownBlock>();
        Dropdown dropdown = blocks.AddComponent<Dropdown>();
        (dropdownBlock.parameterName, dropdownBlock.controlledByParameterManager, dropdownBlock.Dropdown_AttachedDropdown) = ("level", true, dropdown);
        SliderBlock sliderBlock = blocks.AddComponent<SliderBlock>();
        (sliderBlock.parameterName, sliderBlock.controlledByParameterManager, sliderBlock.format) = ("volume", true, "F1");
        (sliderBlock.Slider_AttachedSlider, sliderBlock.Text_AttachedText) = (blocks.AddComponent<Slider>(), blocks.AddComponent<Text>());
        List<int> levels = new List<int>();
        dropdownBlock.OnValueChanged.AddListener(levels.Add);
        // Activating and then stepping once loads the dropdown from the manager, which raises 1
        // into levels.
        blocks.SetActive(true);
        FrameLoop.Step();

        Assert.Equal(new[] { "Easy", "Hard" }, dropdown.options.Select(option => option.text));
        Assert.Equal(1, ParametersManager.GetParameter_Dropdown("level").value);
        Assert.Equal(1, dropdown.value);
        // Changing the parameter object directly is picked up on the next Step, which moves the
        // dropdown to 0 and raises 0, so levels reads 1 then 0.
        ParametersManager.GetParameter_Dropdown("level").value = 0;
        FrameLoop.Step();
        Assert.Equal(0, dropdown.value);
        Assert.Equal(new List<int> { 1, 0 }, levels);

        // The text shows the parameter value 4 with F1 and the percent suffix, while the slider
        // shows 4 / 0.5 = 8.
        Assert.Equal("4.0 %", sliderBlock.Text_AttachedText.text);
        Assert.Equal(8f, sliderBlock.Slider_AttachedSlider.value);
        // SetSliderValue takes the slider's scale: 10 times 0.5 gives 5 in the parameter, checked
        // after a Step.
        sliderBlock.SetSliderValue(10f);
        FrameLoop.Step();
        Assert.Equal(5f, ParametersManager.GetParameter_Slider("volume").Value);
        Assert.Equal("5.0 %", sliderBlock.Text_AttachedText.text);
        // SetValue takes the parameter's scale and moves the slider without a Step: 3 / 0.5 = 6.
        sliderBlock.SetValue(3f);
        Assert.Equal(6f, sliderBlock.Slider_AttachedSlider.value);
    }
}
