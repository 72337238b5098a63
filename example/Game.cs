// Stand-in for Unity's part: the scenes and prefabs that the editor would hold, built in code, and the player loop.
// Reads lines "FRAMES KEY..." from standard input, holds those keys for that many frames, then prints the state.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Game
{
    static void Main()
    {
        // Boot resets objects, clock, held keys and random seed and registers the prefabs, so it
        // must come before any frame.
        Boot();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries lets runs of spaces through; a blank line gives no words and is
            // skipped.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // Key names must match KeyCode members exactly, as in "30 D Space"; Enum.Parse throws
            // on any other word.
            KeyCode[] keys = words.Skip(1).Select(Enum.Parse<KeyCode>).ToArray();
            // A count of zero or less runs no frame but still prints the state; each frame adds
            // 1/60 s, so 60 frames add 1.00.
            for (int i = int.Parse(words[0]); i > 0; i--)
            {
                // The keys stay held for every frame of the line, so GetKeyDown fires only in its
                // first frame, and not for a key held at the end of the line before.
                Application.Frame(keys);
            }
            Console.WriteLine(Status());
        }
    }

    // loads scene 0, whose levelScript then loads the scene "Level"
    public static void Boot()
    {
        // F2 formatting and int.Parse follow the current culture, so invariant keeps the decimal
        // point a dot.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Reset builds the Boot scene at once, so any Awake of levelScript runs before the prefabs
        // below are registered; Start waits for the first Frame. GameOver builds nothing.
        Application.Reset(("Boot", BootScene), ("Level", LevelScene), ("GameOver", () => { }));
        // Prefabs are built outside the scene: Find and FindObjectsOfType never see them, and
        // their scripts get Awake only in Instantiate's copies.
        Resources.AddPrefab("Prefabs/wall", () => new GameObject("wall"));
        Resources.AddPrefab("Prefabs/floor", () => new GameObject("floor"));
        Resources.AddPrefab("Prefabs/player", () =>
        {
            GameObject player = new GameObject("player");
            player.AddComponent<playerScript>();
            player.AddComponent<Animator>();
            return player;
        });
        Resources.AddPrefab("Prefabs/house", () =>
        {
            GameObject house = new GameObject("house");
            house.AddComponent<houseScript>();
            // Contact needs centres closer than the sum of radii: house and enemy under 3.5 units,
            // two enemies under 3.
            house.AddComponent<CircleCollider2D>().radius = 2f;
            Child(house, "health");
            // 2 units below the centre, so that enemyScript's + 1 puts a new enemy on its house's square
            Child(house, "spawner").transform.position = new Vector3(0, -2);
            return house;
        });
        Resources.AddPrefab("Prefabs/enemy", () =>
        {
            GameObject enemy = new GameObject("enemy");
            enemy.AddComponent<enemyScript>();
            enemy.AddComponent<Animator>();
            enemy.AddComponent<CircleCollider2D>().radius = 1.5f;
            Child(enemy, "health");
            return enemy;
        });
        Resources.AddPrefab("Prefabs/Boulder", () =>
        {
            GameObject boulder = new GameObject("Boulder");
            boulder.AddComponent<boulderScript>();
            boulder.AddComponent<Animator>();
            boulder.AddComponent<CircleCollider2D>().enabled = false;
            boulder.AddComponent<Rigidbody2D>();
            return boulder;
        });
        Resources.AddPrefab("Prefabs/hud", () =>
        {
            GameObject hud = new GameObject("hud");
            hud.AddComponent<hudScript>();
            GameObject canvas = Child(hud, "Canvas");
            // Status finds these children by name, so a renamed one makes its Find return null
            // there.
            foreach (string name in new[] { "housesLeft", "enemiesLeft", "timeLeft", "levelEndText", "TutorialText" })
            {
                Child(canvas, name).AddComponent<Text>();
            }
            return hud;
        });
    }

    static void BootScene()
    {
        new GameObject("Level").AddComponent<levelScript>();
    }

    static void LevelScene()
    {
        foreach (string name in new[] { "walls", "floors", "houses", "enemies" })
        {
            new GameObject(name);
        }
        // Root and child are both named target; GameObject.Find meets the root first, parents
        // coming before children, and Status reads the child's renderer, which starts off.
        Child(new GameObject("target"), "target").AddComponent<SpriteRenderer>().enabled = false;
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
    }

    /// <summary>
    /// The child starts as a root at the origin and parenting keeps that world position, so under a
    /// parent at (3, 4) its local position is (-3, -4).
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    // positions to two decimals, one line for each house, enemy and boulder
    public static string Status()
    {
        StringBuilder s = new StringBuilder();
        s.AppendLine("time " + Time.time.ToString("F2") + " scene " + Application.loadedLevelName);
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas)
        {
            // Newlines in the end text are written as backslash n to keep the hud on one line.
            s.AppendLine("hud houses " + Say(canvas, "housesLeft") + " enemies " + Say(canvas, "enemiesLeft") + " time " + Say(canvas, "timeLeft")
                + " end \"" + Say(canvas, "levelEndText").Replace("\n", "\\n") + "\" tutorial " + OnOff(canvas.transform.Find("TutorialText").GetComponent<Text>()));
        }
        GameObject player = GameObject.Find("player");
        if (player) s.AppendLine("player " + At(player) + " " + player.GetComponent<Animator>().state);
        GameObject target = GameObject.Find("target");
        if (target) s.AppendLine("target " + OnOff(target.transform.Find("target").GetComponent<SpriteRenderer>()) + " " + At(target));
        foreach (houseScript house in Object.FindObjectsOfType<houseScript>())
        {
            s.AppendLine("house " + At(house.gameObject) + " health " + Health(house));
        }
        foreach (enemyScript enemy in Object.FindObjectsOfType<enemyScript>())
        {
            s.AppendLine("enemy " + At(enemy.gameObject) + " health " + Health(enemy) + " " + enemy.GetComponent<Animator>().state);
        }
        foreach (boulderScript boulder in Object.FindObjectsOfType<boulderScript>())
        {
            s.AppendLine("boulder " + At(boulder.gameObject) + " " + boulder.GetComponent<Animator>().state);
        }
        // TrimEnd drops the last line break, which WriteLine adds back.
        return s.ToString().TrimEnd();
    }

    static string Say(GameObject canvas, string name)
    {
        return canvas.transform.Find(name).GetComponent<Text>().text;
    }

    static string OnOff(Behaviour behaviour)
    {
        return behaviour.enabled ? "on" : "off";
    }

    static string At(GameObject go)
    {
        return go.transform.position.x.ToString("F2") + " " + go.transform.position.y.ToString("F2");
    }

    static string Health(Component c)
    {
        return c.transform.Find("health").localScale.x.ToString("F2");
    }
}
