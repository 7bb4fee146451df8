/*
 * Checks the streamed world: obstacle spacing, warnings and scoring, checkpoint banners, per-chunk
 * environment settings, shelf filling spread over frames, the cart, level of detail by distance,
 * fog planes, random signs, the triangle-budget object filter and the obstacle pool. Private
 * fields are set with SessionScene.Set and applied by calling OnValidate through Game.Call. Time
 * moves through Game.Run waits, where 0.02 s is about one frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Virtualis.PatientManager;
using Xunit;

public class WorldTests
{
    private static GameObject[] Chunks() => Game.Find("World Manager").GetComponentsInChildren<Chunk>().Select(chunk => chunk.gameObject).ToArray();

    /// <summary>
    /// Compares z exactly, and First throws when no chunk sits at that z.
    /// </summary>
    private static GameObject ChunkAt(float z) => Chunks().First(chunk => chunk.transform.position.z == z);

    /// <summary>
    /// Lists the z of every Obstacle under the region's Obstacles child in hierarchy order, which
    /// the spacing checks rely on.
    /// </summary>
    private static float[] ObstacleZs(string region) => Game.Find("Obstacles", Game.Find(region)).GetComponentsInChildren<Obstacle>().Select(obstacle => obstacle.transform.position.z).ToArray();

    /// <summary>
    /// True when the renderer of the LOD child for that level is enabled.
    /// </summary>
    private static bool Shown(GameObject lod, int level) => Game.Find($"Shelves LOD{level}", lod).GetComponent<MeshRenderer>().enabled;

    [Fact]
    public void ObstaclesAreSpacedCountedRebuiltAfterTheDelayAndCleared()
    {
        Game.Play("set obstacle_spacing 10");
        Game.Run("wait 20");
        Assert.True(Results.Instance.TotalObstacles > 0);
        Assert.Equal(Results.Instance.TotalObstacles, Results.Instance.AvoidedObstacles + Results.Instance.HitObstacles);
        float[] zs = ObstacleZs("Region 3");
        // Neighbouring obstacles in Region 3 sit one spacing apart: 10 m here, 20 m after the
        // change.
        Assert.Equal(10f, zs[1] - zs[0], 3);

        Game.Run("set obstacle_spacing 20", "update", "wait 0.3");
        // A spacing change is not applied at once: 0.3 s after update the old 10 still holds, and
        // by 0.6 s the new 20 does.
        Assert.Equal(10f, Variables.Instance.ObstacleSpacing);
        Game.Run("wait 0.3");
        Assert.Equal(20f, Variables.Instance.ObstacleSpacing);
        zs = ObstacleZs("Region 3");
        Assert.Equal(20f, zs[1] - zs[0], 3);

        Game.Run("set obstacles false", "update", "wait 0.1");
        // Turning obstacles off removes every placed obstacle and hides the spacing control on the
        // panel.
        Assert.DoesNotContain(Game.Find("World Manager").GetComponentsInChildren<Obstacle>(), obstacle => obstacle.transform.parent.name == "Obstacles");
        Assert.False(Game.Find("Obstacle Spacing").activeSelf);
    }

    [Fact]
    public void AnObstacleIsLeftTooFarWarnedAboutHitOrAvoided()
    {
        Game.Start();
        Transform obstacles = Game.Find("Obstacles", Game.Find("Region 1")).transform;
        Transform first = obstacles.GetChild(0);
        Transform second = obstacles.GetChild(1);
        first.position = new Vector3(0f, 0f, 7f);
        Game.Run("wait 0.1");
        // At 7 m ahead there is no warning and at 4 m there is one, but nothing is counted until
        // the obstacle is reached or passed.
        Assert.False(Game.Find("Warning Sign", first.gameObject).activeSelf);

        first.position = new Vector3(0f, 0f, 4f);
        Game.Run("wait 0.1");
        Assert.True(Game.Find("Warning Sign", first.gameObject).activeSelf);
        Assert.Equal(0, Results.Instance.TotalObstacles);

        first.position = new Vector3(0f, 0f, 0.5f);
        Game.Run("wait 0.1");
        Assert.Equal(1, Results.Instance.HitObstacles);
        // A hit obstacle shrinks at once, is counted only once, and after 0.5 s is back in the
        // pool at its full scale of 1.
        Assert.True(first.localScale.x < 1f);
        Game.Run("wait 0.5");
        Assert.Equal(1, Results.Instance.HitObstacles);
        Assert.Equal("Obstacles Pool", first.parent.name);
        Assert.Equal(1f, first.localScale.x);

        second.position = new Vector3(1f, 0f, -2f);
        Game.Run("wait 0.1");
        // Moved behind the player at x 1, the second obstacle counts as avoided, which brings the
        // total to 2.
        Assert.Equal(1, Results.Instance.AvoidedObstacles);
        Assert.Equal(2, Results.Instance.TotalObstacles);

        // One in range in another lane does not hide the next one, in the player's lane.
        Transform third = obstacles.GetChild(1), fourth = Game.Find("Obstacles", Game.Find("Region 2")).transform.GetChild(0);
        // At x 4 the third is 3 m ahead outside the player's lane, while the fourth 4 m straight
        // ahead still gets its sign.
        third.position = new Vector3(4f, 0f, 3f);
        fourth.position = new Vector3(0f, 0f, 4f);
        Game.Run("wait 0.1");
        Assert.True(Game.Find("Warning Sign", fourth.gameObject).activeSelf);

        // One left behind the back edge goes back to the pool uncounted.
        second.position = third.position = new Vector3(0f, 0f, -200f);
        Game.Run("wait 0.1");
        Assert.Equal("Obstacles Pool", third.parent.name);
        Assert.Equal(2, Results.Instance.TotalObstacles);
    }

    [Fact]
    public void CheckpointsAreBannedWithTheirDistanceAndCountedWhenPassed()
    {
        Game.Play();
        Game.Run("wait 0.1");
        // Banners are named by their distance: 40m in Region 1 and 80m in Region 2.
        Assert.NotNull(Game.Find("40m", Game.Find("Region 1")));
        Assert.NotNull(Game.Find("80m", Game.Find("Region 2")));
        Assert.IsType<RenderTexture>(Game.Find("Banner", Game.Find("Region 1")).GetComponent<SkinnedMeshRenderer>().material.mainTexture);

        string output = Game.Run("wait 30");
        // Thirty seconds from rest at the default speed passes only the first checkpoint. That
        // brings the confetti sounds, the banner animation, cloth on the banner and a count of 1
        // in GPv3.Results.
        Assert.Equal(1, Results.Instance.PassedCheckpoints);
        Assert.Contains("Sound 'Confettis Launch 1'", output);
        Assert.Contains("Sound 'Confettis Explosion", output);
        Assert.Contains("plays 'Passed Checkpoint Animation'", output);
        Assert.True(Game.Find("Banner", Game.Find("Region 1")).GetComponent<Cloth>().enabled);
        Assert.Equal(1, GPv3.Results["checkpoints"]);

        RenderTexture texture = (RenderTexture)Game.Find("Banner", Game.Find("Region 1")).GetComponent<SkinnedMeshRenderer>().material.mainTexture;
        PlayerController.Instance.transform.position = new Vector3(0f, 0f, 160f);
        Game.Run("wait 0.1");
        Assert.Null(Game.Find("Region 1"));
        // Moving to z 160 recycles Region 1 and releases its banner texture, which then reports
        // that it is not created.
        Assert.False(texture.IsCreated());
    }

    [Fact]
    public void EachChunkAppliesTheSimplifiedEnvironmentTileScaleAndShelfFilling()
    {
        Game.Play("set shelf_filling 50", "set tiles_scale 2", "set simplified_environment true");
        Game.Run("wait 0.1");
        GameObject chunk = ChunkAt(0f);

        foreach (string part in new[] { "Lights", "Vents", "Section Signs", "Discount Signs", "Details" })
        {
            // The simplified environment hides each of these decorative groups in the chunk.
            Assert.False(Game.Find(part, chunk).activeSelf);
        }
        // tiles_scale 2 becomes a texture scale of 0.5 on the floor tile, the inverse of the
        // setting.
        Assert.Equal(0.5f, Game.Find("Floor Tile", chunk).GetComponent<MeshRenderer>().material.mainTextureScale.x);
        // shelf_filling 50 leaves 5 items shown among the chunk's articles and discount signs
        // taken together.
        Assert.Equal(5, Game.Find("Articles", chunk).transform.Cast<Transform>().Concat(Game.Find("Discount Signs", chunk).transform.Cast<Transform>()).Count(item => item.gameObject.activeSelf));

        Game.Run("set simplified_environment false", "set tiles_scale 1", "update", "wait 0.1");
        Assert.True(Game.Find("Lights", chunk).activeSelf);
        Assert.Equal(1f, Game.Find("Ceiling Tile", chunk).GetComponent<MeshRenderer>().material.mainTextureScale.y);
    }

    [Fact]
    public void ShelfFillingChangesAreSpreadOverFramesByTheArticleBudget()
    {
        Game.Play();
        // A budget of 3 items per frame makes the spreading visible over a few frames.
        SessionScene.Set(GameManager.Instance, "_articlesToUpdatePerFrame", 3);
        GameObject[] chunks = Chunks().Where(chunk => chunk.activeInHierarchy).ToArray();
        // GetComponentsInChildren skips inactive objects by default, so this counts only the items
        // still shown.
        int Active(GameObject chunk) => chunk.GetComponentsInChildren<Transform>().Count(item => item.parent.name == "Articles" || item.parent.name == "Discount Signs");

        Game.Run("set shelf_filling 0", "update", "wait 0.02");
        Assert.Equal(7, Active(chunks[0]));
        Assert.Equal(10, Active(chunks[1]));
        Game.Run("wait 0.05");
        Assert.Equal(0, Active(chunks[0]));
        // Emptying removes three items per frame in chunk order: 10 becomes 7 after the first
        // frame, and after four frames 12 are gone, all 10 of the first chunk and 2 of the second,
        // which leaves 8.
        Assert.Equal(8, Active(chunks[1]));
    }

    [Fact]
    public void TheCartFollowsThePanelToggleAndItsHeight()
    {
        Game.Play("set cart_height 120");
        Game.Run("wait 0.1");
        GameObject cart = Game.Find("Cart");
        Assert.Equal(40f, Game.Find("Scaler", cart).transform.localScale.y, 3);
        // The handle is counter-scaled, so its local height of 1/40 cancels the scaler's 40.
        Assert.Equal(1f / 40f, Game.Find("Handle", cart).transform.localScale.y, 3);

        Game.Find("Cart", Game.Find("Panel")).GetComponent<Toggle>().isOn = false;
        string output = Game.Run("wait 0.1");
        Assert.False(cart.activeSelf);
        Assert.False(Game.Find("Cart Height").activeSelf);
        // Switching the panel toggle off hides the cart and its height control, and the link
        // reports cart=False.
        Assert.Contains("cart=False", output);

        Game.Run("set cart true", "set cart_height 100", "update", "wait 0.1");
        Assert.True(cart.activeSelf);
        Assert.Equal(88f / 104f, cart.transform.localScale.y, 3);
    }

    [Fact]
    public void EachChunkPicksItsLevelOfDetailFromItsDistance()
    {
        Game.Start();
        Game.Run("wait 0.05");
        // The chunks at 0, 30, 50 and 80 show LOD0, LOD1, LOD2 and nothing at all.
        GameObject near = ChunkAt(0f), middle = ChunkAt(30f), far = ChunkAt(50f), culled = ChunkAt(80f);
        Assert.True(Shown(near, 0) && !Shown(near, 1));
        Assert.True(Shown(middle, 1) && !Shown(middle, 0) && !Shown(middle, 2));
        Assert.True(Shown(far, 2));
        Assert.False(Shown(culled, 0) || Shown(culled, 1) || Shown(culled, 2));

        PlayerController.Instance.transform.position = new Vector3(0f, 0f, 12f);
        Game.Run("wait 0.02");
        // From z 12 the middle chunk is 18 away and shows LOD0, and the chunk at 80 is 68 away and
        // shows LOD2.
        Assert.True(Shown(middle, 0) && !Shown(middle, 1));
        Assert.True(Shown(culled, 2));
    }

    [Fact]
    public void ALODComponentCapsLevelsToItsRenderersAndCullsToAndFrom()
    {
        FrameLoop.Reset();
        GameObject lod = new GameObject("Shelves");
        MeshRenderer[] renderers = { new GameObject("Shelves LOD0").AddComponent<MeshRenderer>(), new GameObject("Shelves LOD1").AddComponent<MeshRenderer>() };
        renderers[0].transform.parent = lod.transform;
        renderers[1].transform.parent = lod.transform;
        LODComponent component = lod.AddComponent<LODComponent>().Init(LOD.Lod2);
        // With only two renderers, asking for Lod2 shows the last one, LOD1.
        Assert.True(Shown(lod, 1) && !Shown(lod, 0));

        component.SwitchLod(LOD.Lod2, LOD.Culled);
        Assert.False(Shown(lod, 0) || Shown(lod, 1));
        // Going to Culled hides every level, and leaving Culled shows the level asked for.
        component.SwitchLod(LOD.Culled, LOD.Lod0);
        Assert.True(Shown(lod, 0) && !Shown(lod, 1));

        renderers[0].enabled = true;
        LODComponent uncullable = lod.AddComponent<LODComponent>();
        SessionScene.Set(uncullable, "_cullable", false);
        uncullable.Init(LOD.Culled);
        // A component that cannot cull treats Culled as its lowest available level: it shows LOD1
        // and turns off the LOD0 renderer enabled just before.
        Assert.True(Shown(lod, 1) && !Shown(lod, 0));
    }

    [Fact]
    public void FogAndFarPlanesFollowTheRenderEdgesAndTheirSwitch()
    {
        Game.Play();
        Game.Run("wait 5");
        GameObject front = Game.Find("Front Plane"), back = Game.Find("Back Plane");
        Assert.Equal(PlayerController.Instance.PlayerPos.z + 101f, front.transform.position.z, 3);
        Assert.Equal(PlayerController.Instance.PlayerPos.z - 101f, back.transform.position.z, 3);
        // Both planes stay 101 m ahead of and behind the player and take the fog colour.
        Assert.Equal(RenderSettings.fogColor, front.GetComponent<MeshRenderer>().material.color);

        SessionScene.Set(GameManager.Instance, "_activateFarPlanes", false);
        // The switch is read in OnValidate and takes effect on the next frame.
        Game.Call(GameManager.Instance, "OnValidate");
        Game.Run("wait 0.02");
        Assert.False(front.activeSelf || back.activeSelf);
        SessionScene.Set(GameManager.Instance, "_activateFarPlanes", true);
        Game.Call(GameManager.Instance, "OnValidate");
        Game.Run("wait 0.02");
        Assert.True(front.activeSelf && back.activeSelf);
    }

    [Fact]
    public void EachSignTakesARandomSignMaterialAndItsName()
    {
        Game.Start();
        string[] names = { "Dairy", "Bakery", "Drinks" };
        GameObject chunk = ChunkAt(0f);

        GameObject sign = chunk.transform.Cast<Transform>().Single(child => names.Contains(child.name)).gameObject;
        // Exactly one child has one of the sign names; its material has the same name, and the
        // initializer component has removed itself.
        Assert.Equal(sign.name, sign.GetComponent<MeshRenderer>().material.name);
        Assert.Null(sign.GetComponent<RandomSignInitializer>());
    }

    [Fact]
    public void TheObjectFilterHidesObjectsAboveTheTriangleBudgetAndShowsThemBack()
    {
        Game.Start();
        ObjectFilter filter = Game.Find("Object Filter").GetComponent<ObjectFilter>();
        GameObject doors = Game.Find("Doors"), desks = Game.Find("Cash Desks"), trolleys = Game.Find("Trolleys");

        SessionScene.Set(filter, "_maxTriangles", 30);
        Game.Call(filter, "OnValidate");
        Assert.True(doors.activeSelf && trolleys.activeSelf);
        // Lowering the cap hides desks first, then trolleys, then doors, and raising it to 100
        // shows all three again.
        Assert.False(desks.activeSelf);
        SessionScene.Set(filter, "_maxTriangles", 12);
        Game.Call(filter, "OnValidate");
        Assert.False(trolleys.activeSelf);
        Assert.True(doors.activeSelf);

        SessionScene.Set(filter, "_maxTriangles", 5);
        Game.Call(filter, "OnValidate");
        SessionScene.Set(filter, "_maxTriangles", 3);
        Game.Call(filter, "OnValidate");
        Assert.False(doors.activeSelf);

        SessionScene.Set(filter, "_maxTriangles", 100);
        Game.Call(filter, "OnValidate");
        Assert.True(doors.activeSelf && trolleys.activeSelf && desks.activeSelf);

        // A cap set before Start applies at once.
        ObjectFilter capped = new GameObject("Capped Filter").AddComponent<ObjectFilter>();
        // Set takes pairs of name and value; this filter scans only Entry with a cap of 20, and
        // the cap applies on its first frame.
        SessionScene.Set(capped, "_maxTriangles", 20, "_parentsToScan", new List<GameObject> { Game.Find("Entry") });
        Game.Run("wait 0.02");
        Assert.True(doors.activeSelf);
        Assert.False(trolleys.activeSelf || desks.activeSelf);
    }

    [Fact]
    public void APoolRefillsToItsMinimumAndTakesBackWhatIsPushed()
    {
        Game.Start();
        PoolManager pool = WorldManager.Instance.ObstaclesPoolManager;
        Transform parent = new GameObject("Elsewhere").transform;
        while (pool.transform.childCount > 3)
        {
            pool.PullRandom(parent, Vector3.zero);
        }

        GameObject pulled = pool.PullRandom(parent, new Vector3(1f, 0f, 2f));
        // Pulling from a pool that holds 3 leaves 3, so the pool refills to keep its minimum.
        Assert.Equal(3, pool.transform.childCount);
        Assert.True(pulled.activeSelf);
        Assert.Equal(2f, pulled.transform.position.z);

        pool.PushBack(pulled);
        Assert.Equal(4, pool.transform.childCount);
        Assert.False(pulled.activeSelf);
        // PushBack puts the object back under the pool, disables it and parks it at z -1000.
        Assert.Equal(-1000f, pulled.transform.position.z);
    }
}
