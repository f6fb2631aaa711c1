/*
 * Drives the example game through the stub engine, each case starting from a freshly booted scene
 * 0 with 0.02 s frames. Some cases feed command text to Program.Run and match its last status
 * line. The rest change objects directly, step Engine frame by frame and check positions, tags and
 * flags. Helpers reach the scene's prefabs through the components that hold them, so a field
 * changed on a prefab reaches only copies made afterwards.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;
using Xunit;

// The engine is static: xunit runs one class's tests one at a time.
public class GameTests
{
    static LevelsManager levels => Program.levelsManager;
    static EnemySpawner spawner => GameObject.Find("EnemySpawner").GetComponent<EnemySpawner>();
    static GameObject PlayerBullet => Player().GetComponent<PlayerShoot>().bulletPrefab;
    static GameObject EnemyBullet => spawner.enemyPrefab.GetComponent<EnemyMovement>().bulletPrefab;
    static GameObject Player() => GameObject.Find("Player");
    static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);
    static bool Gone(GameObject g) => !Engine.objects.Contains(g);
    static void Near(Vector3 expected, Vector3 actual) => Assert.InRange((expected - actual).magnitude, 0, 0.01f);
    static GameObject Make(GameObject prefab, Vector3 at) => MonoBehaviour.Instantiate(prefab, at, Quaternion.identity);
    static void StillEnemies() => spawner.enemyPrefab.GetComponent<NavMeshAgent>().speed = 0;
    /// <summary>
    /// Level n's points are the grandchildren of the spawner's child n − 1, flattened into world
    /// positions.
    /// </summary>
    static Vector3[] Points(int level) => spawner.transform.GetChild(level - 1).children.SelectMany(g => g.children).Select(p => p.position).ToArray();

    /// <summary>
    /// deltaTime is static and LeftClickWalks halves it, so it is reset before each boot.
    /// </summary>
    public GameTests() { Time.deltaTime = 0.02f; Program.Boot(); }

    // The example's last status line after these commands.
    static string Run(string commands) {
        var output = new StringWriter();
        Program.Run(new StringReader(commands), output);
        // The output ends with a line break, so the last split piece is empty and [^2] is the
        // final status line.
        return output.ToString().Split('\n')[^2];
    }

    static void Step(float seconds) {
        // Rounding keeps float error from adding or losing a frame: 1.6 s at 0.02 is 80 frames.
        for (var i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Engine.Step();
    }

    // Steps until done, putting every enemy off screen, so that it destroys itself.
    static void Until(Func<bool> done) {
        // Capped at 5000 frames, 100 s at 0.02, in case done never holds.
        for (var i = 0; i < 5000 && !done(); i++) {
            foreach (var e in Tagged("Enemy")) e.GetComponent<MeshRenderer>().isVisible = false;
            Engine.Step();
        }
    }

    [Fact]
    public void EscapeQuits() => Assert.StartsWith("t=0.04 ", Run("wait 0.02\nkey Escape\nwait 1\n"));

    [Fact]
    public void ReturnReloadsSceneZero() =>
        Assert.Matches(@"level=1 Player=\(-3.00, 0.00, -3.00\).* Enemy \|", Run("left 5 5\nwait 3\nkey Return\n"));

    [Fact]
    public void CursorAndCrosshairHotspots() {
        Engine.Step();
        Assert.Equal(new Vector2(0, 0), Cursor.hotspot);
        levels.player[1].GetComponent<PlayerMovement>().enabled = true;
        Engine.Step();
        Assert.Equal(new Vector2(380, 380), Cursor.hotspot);
    }

    [Fact]
    public void StackedPlayersStayOnTheirParent() {
        levels.player[1].transform.localPosition = new(2, 1, 2);
        Player().transform.position = new(4, 0, 4);
        Engine.Step();
        Near(new(4, 2, 4), levels.player[2].transform.position);
    }

    [Fact]
    public void LeftClickWalks() {
        Time.deltaTime = 0.01f; // the click's frame runs no fixed step
        Assert.Contains("Player=(5.00, 0.00, 5.00)", Run("left 5 5\nwait 4\n"));
    }

    [Fact]
    public void ClicksOverNothingOrThePlayerAreIgnored() =>
        Assert.Matches(@"Player=\(5.00, 0.00, 5.00\).* Bullet \|", Run("left 5 5\nleft 50 50\nright -3 -3\nwait 4\n"));

    [Fact]
    public void RightClickAimsAndShoots() {
        Run("right 5 5\n");
        Near(new(5, 0.5f, 5), Player().GetComponent<PlayerShoot>().target.position);
        Near(Player().transform.position, Tagged("Bullet").Single().transform.position);
    }

    [Fact]
    public void BulletsFlyToTheirTargetsAndExpire() {
        Player().GetComponent<PlayerShoot>().target.position = new(5, 0.5f, 5);
        var mine = Make(PlayerBullet, Player().transform.position);
        var theirs = Make(EnemyBullet, new(3, 0, -3));
        Engine.Step();
        Player().transform.position = new(-3, 0, 3);
        // 1.6 s covers both flights: the player bullet's ≈11.3 units from (-3, 0, -3) at speed 10,
        // and the enemy bullet's 6 units at speed 4, ending where the player stood before the
        // move.
        Step(1.6f);
        Near(new(5, 0.5f, 5), mine.transform.position);
        Near(new(-3, 0, -3), theirs.transform.position);
        Step(3.5f);
        Assert.True(Gone(mine) && Gone(theirs));
    }

    [Fact]
    public void OnlyAnEnemyBulletShowsTheDeathScreen() {
        var at = Player().transform.position;
        Make(spawner.enemyPrefab, at);
        Make(PlayerBullet, at);
        Step(0.5f);
        Assert.False(Program.deadCanvas.activeSelf);
        Make(EnemyBullet, at + new Vector3(3, 0, 0));
        // The enemy bullet starts 3 units away and at speed 4 needs at most 0.75 s to reach the
        // player.
        Step(1);
        Assert.True(Program.deadCanvas.activeSelf);
    }

    [Fact]
    public void WavesSpawnEveryOneAndAHalfSeconds() {
        StillEnemies();
        var counts = Enumerable.Range(0, 16).Select(_ => { Step(0.5f); return Tagged("Enemy").Length; });
        // Sampled every 0.5 s: the first enemy appears by 1.5 s and one more every 1.5 s, five by
        // 8 s.
        Assert.Equal(new[] { 0, 0, 1, 1, 1, 2, 2, 2, 3, 3, 3, 4, 4, 4, 5, 5 }, counts);
        Assert.All(Tagged("Enemy"), e => Assert.Contains(e.transform.position, Points(1)));
    }

    [Fact]
    public void SpawnPointsNearThePlayerAreRejected() {
        StillEnemies();
        Player().transform.position = new(8, 0, 0);
        // With the player at (8, 0, 0), the point (8, -8) is 8 units away while level one's other
        // points are at least 14 away, and no enemy may take it.
        Step(8);
        Assert.All(Tagged("Enemy"), e => Assert.NotEqual(8, e.transform.position.x));
    }

    [Fact]
    public void EnemiesChaseWhileVisible() {
        var enemy = Make(spawner.enemyPrefab, new(5, 0, -3));
        Step(1);
        // After 50 frames at speed 1 the enemy has moved 0.98 toward the player at (-3, 0, -3), so
        // it walked on 49 of them.
        Near(new(4.02f, 0, -3), enemy.transform.position);
        enemy.GetComponent<MeshRenderer>().isVisible = false;
        Engine.Step();
        Assert.True(Gone(enemy));
    }

    [Fact]
    public void EnemiesShootUntilDestroyed() {
        spawner.maxSpawned = 1;
        spawner.enemyPrefab.GetComponent<EnemyMovement>().timeWait = new(1, 1);
        Step(3.1f);
        Assert.Equal(2, Tagged("EnemyBullet").Length);
        Tagged("Enemy").Single().GetComponent<MeshRenderer>().isVisible = false;
        Step(2);
        Assert.Equal(2, Tagged("EnemyBullet").Length);
    }

    [Fact]
    public void OnlyAPlayerBulletKillsAnEnemy() {
        var enemy = Make(spawner.enemyPrefab, new(5, 0, 5));
        var theirs = Make(EnemyBullet, new(5, 0, 5));
        Engine.Step();
        Assert.False(Gone(enemy) || Gone(theirs));
        var mine = Make(PlayerBullet, enemy.transform.position);
        // The new player bullet starts inside the enemy's box, so this frame sees a new overlap
        // and the trigger removes both.
        Engine.Step();
        Assert.True(Gone(enemy) && Gone(mine));
    }

    [Fact]
    public void AClearedWaveLeadsToLevelTwo() {
        StillEnemies();
        var old = Player().GetComponent<PlayerMovement>();
        var next = levels.player[1];
        Until(() => !old.canMove);
        Assert.False(old.agent.enabled);
        // The old player ends 0.1 nearer the origin than its start at (-3, 0, -3), which is √18 ≈
        // 4.243 away.
        Assert.Equal(MathF.Sqrt(18) - 0.1f, old.transform.position.magnitude, 0.001f);
        Until(() => levels.level == 2);
        // After the switch the name Player finds the second stacked object, and the spawner's
        // player is that object too.
        Assert.Equal((next, next, 0f), (Player(), spawner.player, spawner.spawned));
        Assert.Equal((true, true, false, "ChangeLevel2", 0, ShadowCastingMode.Off), (next.GetComponent<PlayerShoot>().enabled, next.GetComponent<PlayerMovement>().dontMoveYet,
            next.GetComponent<StayAtMiddle>().enabled, levels.levels[0].GetComponent<Animator>().trigger, levels.floor.layer, next.transform.parent.GetComponent<MeshRenderer>().shadowCastingMode));
        Step(1.3f);
        Assert.Contains(Tagged("Enemy").Single().transform.position, Points(2));
        Assert.True(next.GetComponent<NavMeshAgent>().enabled && !next.GetComponent<PlayerMovement>().dontMoveYet);
    }

    [Fact]
    public void ClearingLevelTwoWins() {
        Until(() => levels.level == 3);
        Assert.True(levels.winCanvas.activeSelf);
        Step(3);
        Assert.Equal(1, GameObject.Find("NavMesh").GetComponent<NavMeshSurface>().builds);
        Assert.Empty(Tagged("Enemy"));
    }

    [Fact]
    public void NoWalkingBeforeTheRebuild() {
        Until(() => levels.level == 2);
        Engine.Step();
        Input.mousePosition = new(5, 5, 0);
        Input.down.Add(0);
        Step(2);
        Near(new(0, 1, 0), Player().transform.position);
    }
}
