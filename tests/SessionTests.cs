/*
 * Checks the session as the link sees it: the state at start-up, GPv3 values read into Variables
 * at init and update, the play, pause, stop and quit commands, region streaming with its world
 * shift, and results written to the panel and to GPv3.Results. Each test starts from Game.Start or
 * Game.Play, then checks the singletons and the log text that Game.Run returns.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Virtualis.PatientManager;
using Xunit;

public class SessionTests
{
    /// <summary>
    /// Reads the Text of the named object found under the Panel object.
    /// </summary>
    private static string TextOf(string name) => Game.Find(name, Game.Find("Panel")).GetComponent<Text>().text;

    [Fact]
    public void SessionStartsPausedWithFogPlanesAndTheFirstRegion()
    {
        Assert.Contains("Hello there", Game.Start());

        Assert.True(GameManager.Instance.Paused);
        Assert.Equal(80f, RenderSettings.fogStartDistance);
        // The front plane at 101 sits just past the fog end of 100.
        Assert.Equal(100f, RenderSettings.fogEndDistance);
        Assert.Equal(101f, Game.Find("Front Plane").transform.position.z);
        Assert.Equal(4, Game.Find("Chunks", Game.Find("Region 1")).transform.childCount);
        Assert.True(Game.Find("Start Button").activeSelf);
        Assert.False(Game.Find("Pause Button").activeSelf);
    }

    [Fact]
    public void InitAndUpdateReadTheLinkParametersIntoVariablesAndThePanel()
    {
        Game.Start();
        // Game.Parameters runs first, and the set commands that follow override single values
        // before init reads them.
        Game.Run(Game.Parameters);
        string output = Game.Run("set speed 5", "set shelf_filling 40", "set tiles_scale 2.5", "set SESSION_DURATION 60", "init", "wait 0.1");

        Assert.Equal(5f, Variables.Instance.TargetSpeedKmph);
        // shelf_filling is a percentage, so 40 becomes the coefficient 0.4.
        Assert.Equal(0.4f, Variables.Instance.ShelfFillingCoef, 3);
        Assert.Equal(2.5f, Variables.Instance.TilesScaleCoef);
        Assert.Equal(60, Variables.Instance.SessionDuration);
        Assert.Equal("5 km/h", Game.Find("Value", Game.Find("Speed")).GetComponent<Text>().text);
        Assert.Contains("parameters: speed=5 cart=True cart_height=100 obstacles=True obstacle_spacing=10 shelf_filling=40 tiles_scale=2.5 simplified_environment=False", output);

        Game.Run("set speed 8", "set SESSION_DURATION 10", "update");
        Assert.Equal(8f, Variables.Instance.TargetSpeedKmph);
        // update takes the new speed but keeps the session duration of 60 that init read.
        Assert.Equal(60, Variables.Instance.SessionDuration);

        Variables.Instance.TargetSpeedMps = 2.5f;
        Variables.Instance.ShelfFillingCoef = 0.5f;
        // Setting the target in m/s also changes the km/h value: 2.5 × 3.6 = 9.
        Assert.Equal(9f, Variables.Instance.TargetSpeedKmph);
        Assert.Equal(0.5f, Variables.Instance.ShelfFillingCoef);
    }

    [Fact]
    public void AMissingOrUnreadableParameterIsLoggedAndSkipsTheReadsAfterIt()
    {
        Game.Start();
        Game.Run(Game.Parameters);
        GPv3.ManagerValues.Remove("cart_height");
        string output = Game.Run("set speed 5", "set cart false", "set obstacles false", "set SCREEN_MODE maybe", "set SESSION_DURATION 20", "init");

        // Two exceptions are logged, one for the removed cart_height and one for maybe. Speed and
        // cart, read before the first failure, are applied; obstacles and the session duration
        // keep their earlier state.
        Assert.Equal(2, Regex.Matches(output, "UnityException").Count);
        Assert.False(Variables.Instance.HasSessionDuration);
        Assert.Equal(5f, Variables.Instance.TargetSpeedKmph);
        Assert.False(Variables.Instance.ShowCart);
        Assert.True(Variables.Instance.ObstaclesAreActivated);

        // On update the unreadable value fast fails the same way, and obstacles false after it is
        // not applied.
        Assert.Contains("UnityException", Game.Run("set cart_height 110", "set speed fast", "set obstacles false", "update"));
        Assert.True(Variables.Instance.ObstaclesAreActivated);
    }

    [Fact]
    public void PlayPauseStopAndQuitFromTheLink()
    {
        Game.Play();
        Game.Run("wait 6");
        Assert.Equal(6f / 3.6f, PlayerController.Instance.RealSpeed, 3);
        Assert.True(Game.Find("Pause Button").activeSelf);

        Game.Run("pause", "wait 0.5");
        Assert.True(GameManager.Instance.Paused);
        Assert.InRange(PlayerController.Instance.RealSpeed, 0.1f, 1.5f);
        Game.Run("wait 2");
        Assert.Equal(0f, PlayerController.Instance.RealSpeed);

        string output = Game.Run("stop", "quit");
        // stop and quit each log an application quit, and the results line carries the traveled
        // distance truncated to an int.
        Assert.Equal(2, Regex.Matches(output, "Application quit").Count);
        Assert.Contains($"results: traveled_distance={(int)Results.Instance.TraveledDistance} ", output);
        Assert.True(FrameLoop.HasQuit);
    }

    [Fact]
    public void ThePlayerWalksWhileRegionsStreamAheadAndRecycleBehind()
    {
        Game.Play("set speed 10");
        // 70 s at 10 km/h covers at most about 194 m, enough for Entry and Region 1 to be
        // recycled.
        Game.Run("wait 70");

        float playerZ = PlayerController.Instance.PlayerPos.z;
        Assert.Equal(Results.Instance.TraveledDistance, playerZ, 1);
        Assert.Null(Game.Find("Entry"));
        Transform[] chunks = Game.Find("World Manager").GetComponentsInChildren<Chunk>().Select(chunk => chunk.transform).ToArray();
        Assert.True(chunks.Max(chunk => chunk.position.z) + 10f >= WorldManager.Instance.ZFarFront);
        // Only chunks still parented under a Chunks object are checked against the back edge, with
        // 10 m of slack.
        Assert.All(chunks.Where(chunk => chunk.parent.name == "Chunks"), chunk => Assert.True(chunk.position.z + 10f >= WorldManager.Instance.ZFarBack));
        Assert.Null(Game.Find("Region 1"));

        Transform region = Game.Find("World Manager").GetComponentsInChildren<Region>().Last().transform;
        float regionZ = region.position.z;
        // Placing the player at z 500 shifts the whole world back by 1000 on the next frame: the
        // region moves 1000 back and the player lands just ahead of -500 after one frame of
        // walking.
        PlayerController.Instance.transform.position = new Vector3(0f, 0f, 500f);
        Game.Run("wait 0.02");
        Assert.Equal(regionZ - 1000f, region.position.z);
        Assert.InRange(PlayerController.Instance.PlayerPos.z, -500f, -499f);
    }

    [Fact]
    public void ResultsAreShownOnThePanelAndSentOverTheLink()
    {
        Game.Play("set SESSION_DURATION 60");
        Game.Run("wait 20.5");

        // With 60 s set, at 20.5 s the panel shows 00:40 remaining, and the remaining-time label
        // replaces the elapsed-time one.
        Assert.Equal("00:40", TextOf("Session Time"));
        Assert.True(Game.Find("Remaining Time Label").activeSelf);
        Assert.False(Game.Find("Session Time Label").activeSelf);
        int distance = (int)Results.Instance.TraveledDistance;
        Assert.Equal(distance.ToString(), TextOf("Traveled Distance"));
        Assert.Equal(Results.Instance.AverageSpeed.ToString("N1"), TextOf("Average Speed"));
        Assert.Equal($"{Results.Instance.AvoidedObstacles}/{Results.Instance.TotalObstacles}", TextOf("Avoided Obstacles"));
        Assert.Equal(distance, GPv3.Results["traveled_distance"]);
        Assert.Equal(Results.Instance.AverageSpeed, GPv3.Results["average_speed"]);
        Assert.Equal(Results.Instance.TotalObstacles, GPv3.Results["total_obstacles"]);
    }

    [Fact]
    public void ResultsKeepTheTotalAndSendOnlyOnWholeSeconds()
    {
        Game.Start();
        Results.Instance.AvoidedObstacles = 2;
        Results.Instance.HitObstacles = 1;
        // Setting AvoidedObstacles to 2 a second time keeps the total at 3, so the total follows
        // the current avoided and hit values and does not count assignments.
        Results.Instance.AvoidedObstacles = 2;
        Assert.Equal(3, Results.Instance.TotalObstacles);

        Assert.Contains("results:", Game.Run("wait 0.1"));
        // While paused after Start, two seconds pass with no results or parameters line; both
        // would contain s:.
        Assert.DoesNotContain("s:", Game.Run("wait 2"));
        string output = Game.Run("play", "wait 1.1");
        Assert.Single(Regex.Matches(output, "parameters:"));
    }

    [Fact]
    public void TheGameQuitsWhenTheSessionDurationIsReached()
    {
        Game.Play("set SESSION_DURATION 3");
        string output = Game.Run("wait 10");

        Assert.True(FrameLoop.HasQuit);
        Assert.Contains("Application quit", output);
        // The session ends between 3 and 3.05 s, within a few frames of its 3 s duration.
        Assert.InRange(Results.Instance.SessionTime, 3f, 3.05f);
    }

    [Fact]
    public void TheHeadsetIsRecentredTwiceAtStart()
    {
        string output = Game.Start() + Game.Run("wait 1.5");

        // Start plus 1.5 s logs exactly two recentres, and the second one has its own message.
        Assert.Equal(2, Regex.Matches(output, "View recentred").Count);
        Assert.Contains("Second recenter called", output);
    }
}
