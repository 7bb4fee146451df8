/*
 * Tests small helpers outside a full session: the greyed-out state of UIEnabler, timed scaling and
 * delayed callbacks in CoroutineManager driven by FrameLoop, PreciseStopwatch timing, and the
 * rounding and player-collision checks in ProjectUtils.
 */
using System.Collections;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolTests
{
    [Fact]
    public void UIEnablerGreysOutAndRestoresItsElements()
    {
        GameObject panel = new GameObject("Panel");
        UIEnabler enabler = panel.AddComponent<UIEnabler>();
        Slider slider = panel.AddComponent<Slider>();
        Image fill = panel.AddComponent<Image>();
        Text label = panel.AddComponent<Text>();
        enabler.selectables.Add(slider);
        // The null entry checks that toggling skips it without throwing.
        enabler.selectables.Add(null);
        enabler.fillImages.Add(fill);
        enabler.texts.Add(label);

        enabler.Interactable = false;
        Assert.False(slider.interactable);
        Assert.Equal(enabler.fillColorDisabled, fill.color);
        Assert.Equal(enabler.textColorDisabled, label.color);

        enabler.Interactable = true;
        Assert.True(slider.interactable);
        Assert.Equal(enabler.fillColor, fill.color);
        Assert.Equal(enabler.textColor, label.color);
    }

    [Fact]
    public void CoroutineManagerScalesOverTheDurationAndCallsBackAfterTheDelay()
    {
        FrameLoop.Reset();
        CoroutineManager manager = new GameObject("Coroutine Manager").AddComponent<CoroutineManager>();
        GameObject grown = new GameObject("Grown"), shrunk = new GameObject("Shrunk");
        bool calledBack = false;

        manager.ScaleObjectTo(grown, new Vector3(3f, 3f, 3f), 1f);
        manager.ScaleDownObject(shrunk, 1f);
        manager.StartCoroutine(manager.WaitFor(0.5f, () => calledBack = true));
        FrameLoop.Run(0.4f);
        // Scaling from 1 to 3 over 1 s gives about 1 + 2 × 0.4 = 1.8 after 0.4 s.
        Assert.InRange(grown.transform.localScale.x, 1.7f, 1.9f);
        Assert.False(calledBack);
        FrameLoop.Run(0.2f);
        // The 0.5 s callback has not fired at 0.4 s and has fired by 0.6 s.
        Assert.True(calledBack);
        FrameLoop.Run(0.5f);
        Assert.Equal(3f, grown.transform.localScale.y);
        Assert.Equal(0f, shrunk.transform.localScale.z);
    }

    [Fact]
    public void PreciseStopwatchMeasuresSecondsAndMilliseconds()
    {
        PreciseStopwatch stopwatch = new PreciseStopwatch();
        Thread.Sleep(30);
        double milliseconds = stopwatch.ElapsedMs();

        Assert.InRange(milliseconds, 30.0, 1000.0);
        Assert.InRange(stopwatch.ElapsedSeconds(), milliseconds / 1000.0, 1.0);
        // Start restarts the timing and returns the same stopwatch, so the chained read is near
        // zero and not the 30 ms already slept.
        Assert.InRange(stopwatch.Start().ElapsedMs(), 0.0, 29.0);
    }

    [Fact]
    public void RoundOffGoesToTheNearestIntervalWithHalvesUp()
    {
        Assert.Equal(10, ProjectUtils.RoundOff(12f, 5));
        Assert.Equal(15, ProjectUtils.RoundOff(13f, 5));
        // 15 lies halfway between 10 and 20 and rounds up; 39.49 is nearest to 40 with an interval
        // of 10.
        Assert.Equal(20, ProjectUtils.RoundOff(15f, 10));
        Assert.Equal(40, ProjectUtils.RoundOff(39.49f, 10));
        Assert.Equal(0, ProjectUtils.RoundOff(0.4f, 10));
    }

    [Fact]
    public void CollisionWithThePlayerChecksEachEdgeInXAndZ()
    {
        Game.Start();
        GameObject box = new GameObject("Box");
        // Without GameObjectAdditionalData the box never collides.
        Assert.False(ProjectUtils.DoCollideWithPlayerXZ(box));
        box.AddComponent<GameObjectAdditionalData>().InitializeWith(Vector3.one);
        float front = PlayerController.Instance.PlayerFrontZ;
        float side = PlayerController.Instance.PlayerHalfWidth + 0.5f;

        // After InitializeWith(Vector3.one) the box reaches 0.5 past each player edge, so each
        // pair sits 0.01 inside and 0.01 outside one edge: front at PlayerFrontZ + 0.5, back at
        // -0.5, sides at ±(PlayerHalfWidth + 0.5).
        foreach ((float x, float z, bool collides) in new[] { (0f, front + 0.49f, true), (0f, front + 0.51f, false), (0f, -0.49f, true), (0f, -0.51f, false),
            (side - 0.01f, 0f, true), (side + 0.01f, 0f, false), (0.01f - side, 0f, true), (-0.01f - side, 0f, false) })
        {
            box.transform.position = new Vector3(x, 0f, z);
            Assert.Equal(collides, ProjectUtils.DoCollideWithPlayerXZ(box));
        }
    }
}
