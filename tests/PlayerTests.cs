/*
 * Drives a running session through Game's text commands and frame waits, then reads the
 * PlayerController, GameManager and Variables singletons to check steering, camera placement, held
 * shortcut keys, the urgency stop and speed easing. Time only moves through Game.Run waits or
 * Frames, so every assertion sees the state after whole frames.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// Turns a frame count into seconds at 60 per second, so Frames(1) waits 1/60 s and Frames(30)
    /// waits 0.5 s.
    /// </summary>
    private static void Frames(int count) => Game.Run($"wait {count / 60f}");

    /// <summary>
    /// Runs frames until the speed changes, which it does at most every 0.1 s.
    /// </summary>
    private static float NextSpeed()
    {
        float speed = PlayerController.Instance.RealSpeed;
        // Gives up after 10 frames, about 0.17 s; if the speed never changed, the returned value
        // equals the starting one.
        for (int frame = 0; frame < 10 && PlayerController.Instance.RealSpeed == speed; frame++)
        {
            Frames(1);
        }
        return PlayerController.Instance.RealSpeed;
    }

    [Fact]
    public void TheBoardSteersWithinTheLateralRangeAndShiftKeysOverrideIt()
    {
        Game.Play();
        Game.Run("wait 4", "cop 1", "wait 0.5");
        Assert.InRange(PlayerController.Instance.PlayerPos.x, 0.3f, 1f);
        Game.Run("wait 3");
        // Three more seconds bring the position exactly to LateralRange, so the lateral position
        // stops at the edge instead of overshooting.
        Assert.Equal(GameManager.Instance.LateralRange, PlayerController.Instance.PlayerPos.x);

        // Shift with Q pulls the board back inside the range while cop 1 still holds, and Shift
        // with D then carries it to the edge against cop -1.
        Game.Run("keys LeftShift Q", "wait 0.5");
        Assert.InRange(PlayerController.Instance.PlayerPos.x, 0.2f, 0.9f);
        Game.Run("cop -1", "keys LeftShift D", "wait 3");
        Assert.Equal(GameManager.Instance.LateralRange, PlayerController.Instance.PlayerPos.x);

        Game.Run("keys", "pause", "wait 1");
        Assert.Equal(GameManager.Instance.LateralRange, PlayerController.Instance.PlayerPos.x);
    }

    [Fact]
    public void ScreenModePutsTheCameraAboveThePlayerWithTheCartRotation()
    {
        Game.Play("set SCREEN_MODE true");
        Transform camera = Camera.main.transform;

        Assert.Equal(1.25f, camera.localPosition.y);
        Assert.Equal(0f, camera.localPosition.z);
        Assert.Equal(PlayerController.Instance.PlayerCart.transform.rotation.w, camera.rotation.w);
    }

    [Fact]
    public void HeldShortcutKeysFireOnPressAfterHalfASecondThenEveryFiftiethOfASecond()
    {
        Game.Play("set speed 2");
        Game.Run("keys UpArrow");
        Frames(1);
        Assert.Equal(3f, Variables.Instance.TargetSpeedKmph);
        Frames(27);
        // Frame 28, about 0.47 s, is still inside the half-second hold, so only the press itself
        // has fired.
        Assert.Equal(3f, Variables.Instance.TargetSpeedKmph);
        Frames(5);
        Assert.Equal(4f, Variables.Instance.TargetSpeedKmph);
        Frames(5);
        Assert.Equal(6f, Variables.Instance.TargetSpeedKmph);

        Game.Run("keys DownArrow");
        Frames(1);
        Assert.Equal(5f, Variables.Instance.TargetSpeedKmph);
        Game.Run("keys Space");
        Frames(1);
        Assert.True(GameManager.Instance.Paused);
        // Space is released for one frame so that the second Space counts as a new press and turns
        // pause off.
        Game.Run("keys");
        Frames(1);
        Game.Run("keys Space");
        Frames(1);
        Assert.False(GameManager.Instance.Paused);
    }

    [Fact]
    public void UrgencyStopBrakesHardAndResumeUndoesIt()
    {
        Game.Play();
        Game.Run("wait 6", "keys Escape");
        float speed = PlayerController.Instance.RealSpeed;
        Frames(1);

        Assert.True(GameManager.Instance.Paused);
        Assert.False(Game.Find("Pause Button").activeSelf);
        // The first step after Escape halves the speed, and the pause button stays hidden during
        // this stop.
        Assert.Equal(speed * 0.5f, NextSpeed(), 4);
        Game.Run("keys", "play");
        Assert.False(GameManager.Instance.Paused);
        speed = PlayerController.Instance.RealSpeed;
        // Resuming adds 5% per step with a floor of 0.05: from 0.8 the next value is 0.85, and
        // from 2 it would be 2.1.
        Assert.Equal(speed + Mathf.Max(0.05f, speed * 0.05f), NextSpeed(), 4);
    }

    [Fact]
    public void SpeedEasesInStepsOfItsRateAndClampsAtTheTargetAndZero()
    {
        Game.Play();
        Assert.Equal(0.05f, NextSpeed(), 4);
        Game.Run("wait 6");
        // Easing stops exactly at the target of 6 km/h, which is 6/3.6 ≈ 1.667 m/s.
        Assert.Equal(6f / 3.6f, PlayerController.Instance.RealSpeed);

        Game.Run("pause");
        float speed = PlayerController.Instance.RealSpeed;
        // Pausing multiplies the speed by 0.8 per step, so 1.667 becomes about 1.333.
        Assert.Equal(speed * 0.8f, NextSpeed(), 4);
        Game.Run("wait 1.1");
        speed = PlayerController.Instance.RealSpeed;
        Assert.InRange(speed, 0.01f, 0.2f);
        // Near zero the step is a fixed 0.05 clamped at zero, so 0.03 goes to 0 and not to -0.02.
        Assert.Equal(Mathf.Max(0f, speed - 0.05f), NextSpeed(), 4);
        Game.Run("wait 1");
        Assert.Equal(0f, PlayerController.Instance.RealSpeed);
    }
}
