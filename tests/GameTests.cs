// What the game does, each part played through the scripts as the example joins them: boot scene 0, let levelScript build the level, drive frames with keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// the engine's state is static
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance for each test, so this constructor runs before every test, and with
/// the engine's state static and parallel runs turned off, each test starts from what Game.Boot
/// leaves plus two frames.
/// </summary>
public class GameTests
{
    public GameTests()
    {
        Game.Boot();
        // Application.Frame lists the scripts once, at the top of the frame, so scripts built
        // during the first frame get Start and their first Update only in the second; two frames
        // let the whole scene run once.
        Run(2);
    }

    /// <summary>
    /// The same keys are held in every frame, so GetKeyDown is true only in the first of them,
    /// because each frame compares against the keys of the frame before.
    /// </summary>
    static void Run(int frames, params KeyCode[] keys)
    {
        for (int i = 0; i < frames; i++)
        {
            Application.Frame(keys);
        }
    }

    /// <summary>
    /// A held frame and then an empty one, so GetKeyDown fires exactly once; without the empty
    /// frame, two Presses in a row would be one long hold and the second would give no key-down.
    /// </summary>
    static void Press(KeyCode key)
    {
        Run(1, key);
        Run(1);
    }

    // runs frames until done, and says how many it took
    static int RunUntil(Func<bool> done)
    {
        // Stays 0 when done is already true on entry.
        int frames = 0;
        while (!done())
        {
            Run(1);
            // A cap of 10000 frames fails the test instead of looping forever when the condition
            // never comes.
            Assert.True(++frames < 10000);
        }
        return frames;
    }

    static Transform Find(string name)
    {
        return GameObject.Find(name).transform;
    }

    static (float, float) At(Component c)
    {
        // Rounding to two places lets tuples be compared exactly despite float drift, e.g.
        // 11.999998 becomes 12.
        return ((float)Math.Round(c.transform.position.x, 2), (float)Math.Round(c.transform.position.y, 2));
    }

    static string Hud(string name)
    {
        return Find("Canvas").Find(name).GetComponent<Text>().text;
    }

    static float HudTime()
    {
        // InvariantCulture keeps "." as the decimal point whatever the machine's culture, so
        // "59.98" parses the same everywhere.
        return float.Parse(Hud("timeLeft"), CultureInfo.InvariantCulture);
    }

    static float Health(Component c)
    {
        // A unit's health is read as the x scale of its child named "health", so a full bar is 1.
        return c.transform.Find("health").localScale.x;
    }

    static bool TargetShown()
    {
        return Find("target").Find("target").GetComponent<SpriteRenderer>().enabled;
    }

    static levelScript Level()
    {
        return GameObject.Find("Level").GetComponent<levelScript>();
    }

    static void LoadLevel1()
    {
        // Two frames, as in the constructor, so scripts built by the load have had Start and one
        // Update.
        Level().LevelLoad(1);
        Run(2);
    }

    [Fact]
    public void BootBuildsLevelZeroFromItsFile()
    {
        Assert.Equal("Level", Application.loadedLevelName);
        Assert.Equal(24, Find("walls").childCount);
        Assert.Equal(25, Find("floors").childCount);
        // Assert.Single also fails unless there is exactly one house, and hands that house to At.
        Assert.Equal((12f, 16f), At(Assert.Single(Object.FindObjectsOfType<houseScript>())));
        Assert.Equal((12f, 8f), At(Find("player")));
        Assert.True(Find("Canvas").Find("TutorialText").GetComponent<Text>().enabled);
        Assert.Equal("1", Hud("housesLeft"));
        Assert.Equal("0.00", Hud("timeLeft"));
    }

    [Fact]
    public void KeysMoveThePlayerUpToTopSpeedAndTheCameraFollows()
    {
        Transform player = Find("player");
        for (int i = 0; i < 90; i++)
        {
            float x = player.position.x;
            Run(1, KeyCode.D);
            // the script checks the speed before it adds a frame's acceleration, so it may pass it by that less drag
            Assert.InRange((player.position.x - x) / Time.deltaTime, 0.1f, 10f + (60f - 40f) * Time.deltaTime + 0.001f);
        }
        Assert.Equal("playerRightAnim", player.GetComponent<Animator>().state);
        // With no key held, drag brings the player to rest within 60 frames; the next 10 frames
        // must then move neither the player nor the camera.
        Run(60);
        (float, float) rest = At(player);
        Run(10);
        Assert.Equal(rest, At(player));
        Assert.Equal(rest, At(Camera.main));
        Run(20, KeyCode.UpArrow);
        Assert.Equal("playerUpAnim", player.GetComponent<Animator>().state);
        Assert.True(player.position.y > 9);
    }

    [Fact]
    public void EAndQCycleThroughTargetsWithinTenUnitsByDistance()
    {
        LoadLevel1();
        // Nothing is within range of the start position yet, so E shows no target.
        Press(KeyCode.E);
        Assert.False(TargetShown());
        // both houses come into range together, the left one first in the list, then the right one is nearer
        Run(40, KeyCode.W);
        Run(6, KeyCode.D);
        Run(30);
        (float, float) left = (8f, 16f);
        (float, float) right = (24f, 16f);
        // The first E picks the nearer house; with two candidates E and Q both just alternate
        // between them.
        Press(KeyCode.E);
        Assert.True(TargetShown());
        Assert.Equal(right, At(Find("target")));
        Press(KeyCode.E);
        Assert.Equal(left, At(Find("target")));
        Press(KeyCode.E);
        Assert.Equal(right, At(Find("target")));
        Press(KeyCode.Q);
        Assert.Equal(left, At(Find("target")));
        Press(KeyCode.Q);
        Assert.Equal(right, At(Find("target")));
        // Walking down takes both houses out of range and the target is hidden again.
        Run(60, KeyCode.S);
        Run(30);
        Assert.False(TargetShown());
    }

    [Fact]
    public void SpaceThrowsOneBoulderThatHurtsTheTargetedHouse()
    {
        houseScript house = Object.FindObjectsOfType<houseScript>()[0];
        Press(KeyCode.E);
        Run(1, KeyCode.Space);
        Run(20);
        // The second Space comes while the first boulder still exists, and Assert.Single shows it
        // threw nothing.
        Run(1, KeyCode.Space);
        boulderScript boulder = Assert.Single(Object.FindObjectsOfType<boulderScript>());
        RunUntil(() => boulder.GetComponent<Animator>().state == "boulderExplodeAnim");
        // With a target, the boulder explodes on the house at (12, 16).
        Assert.Equal((12f, 16f), At(boulder));
        Run(1);
        // One hit takes the bar from 1 to 0.9.
        Assert.Equal(0.9f, Health(house), 3);
        // A destroyed object tests false, so this counts the frames, about half a second, from the
        // explosion to the boulder's removal.
        Assert.InRange(RunUntil(() => !boulder), 29, 31);
        Press(KeyCode.Space);
        // Once the old boulder is gone, Space throws a new one.
        Assert.Single(Object.FindObjectsOfType<boulderScript>());

        // the tenth hit of 10 brings the house to zero, and it dies
        for (int i = 2; i < 10; i++)
        {
            // 100 frames let each boulder land and be removed before the next throw.
            Run(100);
            Press(KeyCode.Space);
        }
        Run(100);
        Assert.False(house);
    }

    [Fact]
    public void BouldersLandSixUnitsAheadWithoutATargetAndHurtEnemies()
    {
        Run(20, KeyCode.D);
        float x = Find("player").position.x;
        Run(1, KeyCode.Space);
        boulderScript boulder = Assert.Single(Object.FindObjectsOfType<boulderScript>());
        RunUntil(() => boulder.GetComponent<Animator>().state == "boulderExplodeAnim");
        Assert.Equal(x + 6, boulder.transform.position.x, 2);
        // stopped by drag, the player still faces the way it walked
        Run(20, KeyCode.D);
        Run(60);
        x = Find("player").position.x;
        Run(1, KeyCode.Space);
        boulder = Assert.Single(Object.FindObjectsOfType<boulderScript>());
        RunUntil(() => boulder.GetComponent<Animator>().state == "boulderExplodeAnim");
        Assert.Equal(x + 6, boulder.transform.position.x, 2);
        // Enemies come from the house after some seconds; waiting keeps the next throw from being
        // made too early.
        RunUntil(() => Object.FindObjectsOfType<enemyScript>().Length > 0);
        enemyScript enemy = Object.FindObjectsOfType<enemyScript>()[0];
        Press(KeyCode.E);
        Press(KeyCode.Space);
        Run(100);
        // From full, one boulder leaves an enemy's bar at 0.6, against 0.9 for the house.
        Assert.Equal(0.6f, Health(enemy), 3);
    }

    [Fact]
    public void HousesSpawnEnemiesThatWanderAndDie()
    {
        houseScript house = Object.FindObjectsOfType<houseScript>()[0];
        // 300 frames are 5 s at 60 frames a second, enough for exactly one enemy.
        Run(300);
        enemyScript enemy = Assert.Single(Object.FindObjectsOfType<enemyScript>());
        Assert.Equal(Find("enemies"), enemy.transform.parent);
        Assert.Equal("enemy", enemy.gameObject.name);
        // The enemy appears two units below the house at (12, 16).
        Assert.Equal((12f, 14f), At(enemy));
        // the enemy is nearer than the house
        Press(KeyCode.E);
        Assert.Equal(At(enemy), At(Find("target")));
        enemy.ChangeHealth(-40);
        enemy.ChangeHealth(-40);
        // From full, two changes of 40 leave 0.2, so the bar reads health out of 100.
        Assert.Equal(0.2f, Health(enemy), 3);
        enemy.ChangeHealth(-40);
        Run(1);
        // One frame after the third hit the target is gone and the enemy is shrinking, but it
        // still exists.
        Assert.False(TargetShown());
        Assert.InRange(enemy.transform.localScale.x, 0f, 0.99f);
        Run(2);
        Assert.False(enemy);
        Assert.Equal(0, Find("enemies").childCount);
        house.ChangeHealth(50);
        // Healing a house at full leaves the bar at 1, so health is capped.
        Assert.Equal(1f, Health(house));

        // at rest after its first move, an enemy stands within 0.8 of a square that is no wall or house
        Dictionary<enemyScript, (float, float)> last = new Dictionary<enemyScript, (float, float)>();
        for (int i = 0; i < 3600; i++)
        {
            Run(1);
            foreach (enemyScript e in Object.FindObjectsOfType<enemyScript>())
            {
                (float x, float y) now = At(e);
                // Unchanged between two frames and away from the spawn point (12, 14) means it is
                // at rest after a move.
                if (last.TryGetValue(e, out (float, float) before) && before == now && now != (12f, 14f))
                {
                    // Squares are 4 units apart, so dividing by 4 and rounding gives the grid
                    // square; the house at (12, 16) becomes (3, 4), which GetWall reports as a
                    // wall.
                    Assert.False(Level().GetWall((int)Math.Round(now.x / 4), (int)Math.Round(now.y / 4)));
                }
                last[e] = now;
            }
        }
        Assert.True(Object.FindObjectsOfType<enemyScript>().Length > 10);
    }

    [Fact]
    public void TheHudEndsLevelsAndLoadsTheNext()
    {
        Transform player = Find("player");
        // More than a full bar kills the only house at once, which ends level 0.
        Object.FindObjectsOfType<houseScript>()[0].ChangeHealth(-101);
        RunUntil(() => Hud("levelEndText") == "Level Complete!");
        // The player goes about 300 frames (5 s) after the message, when the next level loads.
        Assert.InRange(RunUntil(() => !player), 299, 301);
        Run(1);
        Assert.Equal(2, Object.FindObjectsOfType<houseScript>().Length);
        Assert.False(Find("Canvas").Find("TutorialText").GetComponent<Text>().enabled);
        // The next level has two houses, no tutorial text and a 60 s clock.
        Assert.InRange(HudTime(), 59.9f, 60f);

        // time out: the same level again
        player = Find("player");
        // The clock runs down from 60 s, one frame at a time, in about 3600 frames.
        Assert.InRange(RunUntil(() => HudTime() <= 0), 3590, 3600);
        Run(1);
        Assert.Equal("Game Over!\nYou ran out of time.", Hud("levelEndText"));
        Assert.InRange(RunUntil(() => !player), 299, 301);
        Run(1);
        // The same level is built again: two houses and no enemies.
        Assert.Equal(2, Find("houses").childCount);
        Assert.Equal(0, Find("enemies").childCount);

        // a house gives 15 s and an enemy 5 s; the last level cleared loads GameOver
        Run(301);
        enemyScript[] enemies = Object.FindObjectsOfType<enemyScript>();
        Assert.Equal(2, enemies.Length);
        float time = HudTime();
        foreach (houseScript h in Object.FindObjectsOfType<houseScript>())
        {
            h.ChangeHealth(-101);
        }
        Run(3);
        // Two houses at 15 s add 30, less the 3 frames that passed.
        Assert.Equal(time + 30 - 3 * Time.deltaTime, HudTime(), 1);
        foreach (enemyScript e in enemies)
        {
            e.ChangeHealth(-101);
        }
        Run(3);
        // Two enemies at 5 s add 10 more, less 3 more frames.
        Assert.Equal(time + 40 - 6 * Time.deltaTime, HudTime(), 1);
        RunUntil(() => Hud("levelEndText") == "Level Complete!");
        RunUntil(() => Application.loadedLevelName == "GameOver");
        Assert.Null(GameObject.Find("player"));
    }

    [Fact]
    public void GridQueriesReadTheLevelFile()
    {
        levelScript level = Level();
        Assert.True(level.GetWall(0, 0));
        Assert.True(level.GetWall(3, 4));
        Assert.False(level.GetWall(3, 2));
        Assert.False(level.GetWall(1, 5));
        // The float overload takes world units, e.g. (13, 9) falls in square (3, 2), which the int
        // overload also reports as open.
        Assert.True(level.GetWall(12f, 17f));
        Assert.False(level.GetWall(13f, 9f));
        Assert.True(level.GetWall(25f, 9f));
        Assert.Equal(2, level.GetLevelPosition(17f));
        Assert.Equal(6, level.GetLevelPosition(1f));
    }
}
