// The host: builds scene 0 and steps frames on commands from standard input (see README).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public static class Program
{
    public static LevelsManager levelsManager;
    public static GameObject deadCanvas;

    public static void Main() => Run(Console.In, Console.Out);

    /// <summary>
    /// Resets the quit flag and both clocks, registers Build as the only scene, index 0, and loads
    /// it, which first clears every object.
    /// </summary>
    public static void Boot() {
        Application.quit = false;
        Time.time = Time.fixedTime = 0;
        SceneManager.scenes = new() { Build };
        Engine.Load(0);
    }

    /// <summary>
    /// Each input line is one command; after its frames run, one status line is written, until
    /// input ends or the game quits.
    /// </summary>
    public static void Run(TextReader input, TextWriter output) {
        Boot();
        for (string line; !Application.quit && (line = input.ReadLine()) != null;) {
            var word = line.Split(' ');
            // Only three-word commands such as "left 5 5" move the mouse, here to screen (5, 5).
            if (word.Length == 3) Input.mousePosition = new(float.Parse(word[1]), float.Parse(word[2]), 0);
            // Buttons are keyed by 0 and 1 and keys by KeyCode; other commands add null.
            // Engine.Step clears the set at its end, so a press lasts one frame.
            Input.down.Add(word[0] switch { "left" => 0, "right" => 1, "key" => Enum.Parse<KeyCode>(word[1]), _ => null });
            // "wait s" runs s / deltaTime frames and stops once the count is under 0.5, so "wait
            // 1" at 0.02 gives 50 even if the division lands just below 50; every other command
            // runs one frame.
            for (var i = word[0] == "wait" ? float.Parse(word[1]) / Time.deltaTime : 1; i > 0.5 && !Application.quit; i--) Engine.Step();
            string All(string tag) => string.Concat(GameObject.FindGameObjectsWithTag(tag).Select(g => " " + g.transform.position));
            output.WriteLine($"t={Time.time:F2} level={levelsManager.level} Player={GameObject.Find("Player")?.transform.position} dead={deadCanvas.activeSelf}" +
                $" win={levelsManager.winCanvas.activeSelf} | Enemy{All("Enemy")} | Bullet{All("Bullet")} | EnemyBullet{All("EnemyBullet")}");
        }
    }

    /// <summary>
    /// Engine.Add sends Awake at once, before any object made later in Build exists.
    /// </summary>
    static GameObject Make(string name, params Component[] components) {
        var g = new GameObject(name, components);
        Engine.Add(g);
        return g;
    }

    /// <summary>
    /// The parent is set first because the stub's parent setter keeps the world position; setting
    /// localPosition afterwards makes the offset relative to the new parent.
    /// </summary>
    static Transform Put(GameObject g, Transform parent, Vector3 at) {
        g.transform.parent = parent;
        g.transform.localPosition = at;
        return g.transform;
    }

    /// <summary>
    /// The bullets and the enemy built with new GameObject rather than Make stay out of the scene
    /// and get no messages; they are handed over as prefabs to copy.
    /// </summary>
    public static void Build() {
        var ground = Make("Ground", new Collider { size = new(20, 0, 20) }, new MeshRenderer());
        var cam = new Camera();
        Make("Camera", cam).tag = "MainCamera";
        ground.tag = "Ground";
        GameObject winCanvas = Make("WinCanvas");
        (deadCanvas = Make("DeadCanvas")).activeSelf = winCanvas.activeSelf = false;
        var small = new Vector3(0.2f, 0, 0.2f);
        var enemyBullet = new GameObject("EnemyBullet", new BulletMovement { type = 2, speed = 4, infTarget = Make("EnemyBulletTarget").transform }, new Collider { size = small }) { tag = "EnemyBullet" };
        var bullet = new GameObject("Bullet", new BulletMovement { type = 1, speed = 10, infTarget = Make("BulletTarget").transform }, new Collider { size = small }) { tag = "Bullet" };
        var enemy = new GameObject("Enemy", new EnemyMovement { timeWait = new(1, 2), bulletPrefab = enemyBullet }, new NavMeshAgent { speed = 1 }, new Collider(), new MeshRenderer()) { tag = "Enemy" };
        GameObject center = Make("Center"), playerMesh = new("PlayerMesh", new MeshRenderer());
        var players = new GameObject[3];
        Transform aimer = Make("Aimer").transform, target = Make("Target").transform;
        // Three stacked players: Player at (-3, 0, -3) has no parent, as ElementAtOrDefault(-1)
        // gives null, Player2 sits one unit above it and Player3 one above that, at world (-3, 2,
        // -3); only Player starts with agent and scripts on, the others with StayAtMiddle on.
        for (var i = 0; i < 3; i++) {
            var agent = new NavMeshAgent { speed = 4, enabled = i == 0 };
            Put(players[i] = Make(i == 0 ? "Player" : "Player" + (i + 1), new Rigidbody(), new Collider(), agent, new StayAtMiddle { enabled = i > 0 },
                new PlayerMovement { agent = agent, cam = cam, center = center, centerSpeed = 5, playerMesh = playerMesh, deadCanvas = deadCanvas, crossHair = new(), enabled = i == 0 },
                new PlayerShoot { aimer = aimer, target = target, bulletPrefab = bullet, height = 0.5f, enabled = i == 0 }), players.ElementAtOrDefault(i - 1)?.transform, i == 0 ? new(-3, 0, -3) : new(0, 1, 0));
        }
        levelsManager = new LevelsManager { levels = new[] { Make("Levels", new Animator()) }, player = players, floor = ground, winCanvas = winCanvas };
        Make("LevelsManager", levelsManager);
        Make("NavMesh", new NavMeshSurface());
        var spawner = Make("EnemySpawner", new EnemySpawner { enemyPrefab = enemy }).transform;
        // x, z of spawn points, two groups a level; -3.5 is by the Player's start, 0.5 by the center.
        float[][][] points = { new[] { new[] { -8f, 8, -3.5f, 8 }, new[] { 8f, -8 } }, new[] { new[] { -8f, -8 }, new[] { 0.5f, 8, 8, 0 } } };
        foreach (var level in points) {
            // Level, Group and SpawnPoint nest under the spawner at local zero, so level n is the
            // spawner's child n − 1.
            var groups = Put(Make("Level"), spawner, default);
            foreach (var group in level) {
                var parent = Put(Make("Group"), groups, default);
                for (var i = 0; i < group.Length; i += 2) Put(Make("SpawnPoint"), parent, new(group[i], 0, group[i + 1]));
            }
        }
        Make("AppManager", new AppManager());
        Make("CursorChanger", new CursorChanger { cursor = new() });
    }
}
