using System.Collections.Generic;
using LorreNix.Parameters;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ParameterTests
{
    private static (SliderBlockV2 block, Slider slider, Text text) NewSliderBlock(float min, float max, float step, float value, Parameter.Suffixe suffixe)
    {
        GameObject gameObject = new GameObject("Block");
        gameObject.SetActive(false);
        Slider slider = gameObject.AddComponent<Slider>();
        Text text = gameObject.AddComponent<Text>();
        SliderBlockV2 block = gameObject.AddComponent<SliderBlockV2>();
        foreach ((string field, object fieldValue) in new (string, object)[] { ("min", min), ("max", max), ("discreteStep", step), ("value", value), ("suffixe", suffixe), ("format", "F1"), ("slider_AttachedSlider", slider), ("text_AttachedText", text) })
        {
            Game.Set(block, field, fieldValue);
        }
        gameObject.SetActive(true);
        return (block, slider, text);
    }

    [Fact]
    public void SliderBlockV2ClampsStepsShowsItsSuffixAndRaisesOncePerChange()
    {
        (SliderBlockV2 block, Slider slider, Text text) = NewSliderBlock(0.5f, 3f, 0.5f, 1f, Parameter.Suffixe.DISTANCE_M);
        List<float> raised = new List<float>();
        block.OnValueChanged.AddListener(raised.Add);

        Assert.Equal(2f, slider.value);
        Assert.Equal("1.0 m", text.text);

        block.RawValue = 10f;
        Assert.Equal(3f, block.Value);
        Assert.Equal(6f, slider.value);
        Assert.Equal("3.0 m", text.text);
        block.RawValue = 12f;
        Assert.Equal(new List<float> { 3f }, raised);

        // 1.3 is 2.6 steps, which the whole-number slider rounds to 3 steps.
        block.RawValue = 1.3f;
        Assert.Equal(1.5f, block.Value);

        slider.value = 2f;
        Assert.Equal(1f, block.Value);
        Assert.Equal(1f, raised[^1]);
    }
}
