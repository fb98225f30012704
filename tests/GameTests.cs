/*
 * Plays the sample level and its menus through scripted key presses and runs of Game.Run, then
 * checks positions, velocities, health, animator states, played sound names and the loaded scene.
 * Each test starts with Game.Load, mostly through Level, which reloads SampleScene, empties
 * AudioSource.played and places the player. The static properties look their objects up again on
 * every read, so they always point into the scene loaded last. KillWalker and Shoot are shared
 * setups, and other tests depend on their timing.
 */
using UnityEngine;
using Xunit;

/// <summary>Each part of the game, played through the example's scenes.</summary>
public class GameTests
{
    /// <summary>
    /// Found by tag on every access, so a reload never leaves a reference into the old scene.
    /// </summary>
    static GameObject player => GameObject.FindGameObjectWithTag("Player");
    static Rigidbody2D body => player.GetComponent<Rigidbody2D>();
    static int health => player.GetComponent<Vita>().health;
    static GameObject walker => Game.Find("Walker");
    static GameObject flyer => Game.Find("Flyer");
    static int Potions => Engine.All<Pozione>().Count();
    static int Hp(GameObject enemy) => enemy.GetComponent<EnemyTakeDamage>().health;
    static string State(GameObject go) => go.GetComponent<Animator>().state.name;
    static void Put(GameObject go, float x, float y = 0.5f) => go.transform.position = new Vector3(x, y);

    static void Level(float x = 0, float y = 0.5f)
    {
        Game.Load("SampleScene");
        // Emptied after loading so that sound assertions only see sounds played during this test.
        AudioSource.played.Clear();
        Put(player, x, y);
        Game.Run(2);
    }

    /// <summary>Two swings, a cooldown apart, at the walker on its ledge.</summary>
    static GameObject KillWalker()
    {
        // Puts the player on the walker's ledge; one swing takes the walker from 4 to 2 health.
        Level(20, 2.5f);
        Game.Run(1, KeyCode.Z);
        Assert.Equal((2, "Attacking"), (Hp(walker), State(walker)));
        // Waits out the sword cooldown: SwordHitsKnocksBackAndWaitsForItsCooldown finds no swing
        // within 21 runs but one within 27, and here the second swing comes on the 27th.
        Game.Run(25);
        Game.Run(1, KeyCode.Z);
        Game.Run(1);
        return walker;
    }

    static GameObject Shoot(float x, float y)
    {
        // Spawns a copy of the walker's bullet prefab at (x, y) and runs one step, without the
        // walker firing it.
        var bullet = UnityEngine.Object.Instantiate(walker.GetComponent<EnemyShooting>().bullet, new Vector3(x, y), Quaternion.identity);
        Game.Run(1);
        return bullet;
    }

    [Fact]
    public void WalkSetsSpeedFlipsAndKeepsItsVelocityByAWall()
    {
        Level();
        Game.Run(20, KeyCode.RightArrow);
        Assert.Equal(5, body.velocity.x);
        Game.Run(2, KeyCode.LeftArrow);
        // Two steps holding left reverse the speed to -5 and flip the sprite to scale -1.
        Assert.Equal((-5, -1f), (body.velocity.x, player.transform.localScale.x));
        // Starts the player by the wall, so that holding left pushes it against the wall.
        Level(-4.8f);
        Game.Run(4, KeyCode.LeftArrow);
        Game.Run(1);
        Assert.Equal(-5, body.velocity.x);
        Game.Run(20);
        // The precision argument 1 compares to one decimal, so any x that rounds to -5.6 passes.
        Assert.Equal(-5.6f, player.transform.position.x, 1);
    }

    [Fact]
    public void FlyerWaitsThenChasesOverTheWall()
    {
        Level();
        Game.Run(100);
        // After 100 steps with the player out of reach, the flyer is still at its start, x -17.
        Assert.Equal(-17, flyer.transform.position.x);
        Game.Run(30, KeyCode.LeftArrow);
        // Starts above any height the flyer can reach, so Min keeps the lowest y the flyer has
        // while it is over the wall, between x -7 and -6.
        float over_wall = 9;
        for (int i = 0; i < 200 && Vector2.Distance(flyer.transform.position, player.transform.position) > 1.5f; i++)
        {
            Game.Run(1);
            if (flyer.transform.position.x > -7 && flyer.transform.position.x < -6)
                over_wall = System.Math.Min(over_wall, flyer.transform.position.y);
        }
        Assert.True(Vector2.Distance(flyer.transform.position, player.transform.position) <= 1.5f);
        Assert.True(over_wall > 3.5f, "a straight line would cross the wall at y 1.6");
    }

    [Fact]
    public void SeekerFailsToATargetClosedInByWalls()
    {
        Level();
        var seeker = Game.Find("Flyer").GetComponent<Pathfinding.Seeker>();
        Pathfinding.Path path = null;
        // The eight cells around cell (30, 10): four sides and four corners; boxes sit at cell
        // centres, hence + 0.5.
        foreach (var (x, y) in new[] { (29, 10), (31, 10), (30, 9), (30, 11), (29, 9), (29, 11), (31, 9), (31, 11) })
            new GameObject("Cage").AddComponent<BoxCollider2D>().transform.position = new Vector3(x + 0.5f, y + 0.5f);
        seeker.StartPath(new Vector3(-20, 5), new Vector3(30.5f, 10.5f), p => path = p);
        // The assertion reads path right after StartPath, so the callback must run within that
        // call; otherwise path is still null.
        Assert.True(path.error);
    }

    [Fact]
    public void JumpSetsTheUpwardSpeedAndTheAnimator()
    {
        Level();
        var animator = player.GetComponent<Animator>();
        Game.Run(1, KeyCode.Space);
        // Jump speed above 12 on the first step; after 10 more the player is falling at y above 2,
        // and by 60 more it has landed with both flags off.
        Assert.True(body.velocity.y > 12 && animator.GetBool("is_jumping"));
        Game.Run(10);
        Assert.True(animator.GetBool("is_falling") && player.transform.position.y > 2);
        Game.Run(60);
        Assert.False(animator.GetBool("is_jumping") || animator.GetBool("is_falling"));
    }

    [Fact]
    public void SwordHitsKnocksBackAndWaitsForItsCooldown()
    {
        Level();
        Put(flyer, 1);
        Game.Run(1, KeyCode.Z);
        // The flyer starts with 2 health, as two TakeDamage(1) calls kill it in
        // FlyerDiesFallingAndDropsNoPotion; one hit leaves 1, with one impulse and a push to the
        // right faster than 5.
        Assert.Equal((1, 1, true), (Hp(flyer), player.GetComponent<Cinemachine.CinemachineImpulseSource>().impulses, flyer.GetComponent<Rigidbody2D>().velocity.x > 5));
        Assert.Contains("attacco_spada", AudioSource.played);
        AudioSource.played.Clear();
        // Z stays held for 20 steps, still within the cooldown, so no swing sound plays.
        Game.Run(20, KeyCode.Z);
        Assert.Empty(AudioSource.played);
        Game.Run(6, KeyCode.Z);
        Assert.NotEmpty(AudioSource.played);
    }

    [Fact]
    public void SwordAimsByTheArrowsHeld()
    {
        foreach (var (keys, trigger) in new[] { (new[] { KeyCode.UpArrow }, "is_attacking_up"), (new[] { KeyCode.DownArrow }, "is_attacking_down"), (new[] { KeyCode.RightArrow, KeyCode.UpArrow }, "is_attacking_hor") })
        {
            Level();
            // The flyer hovers above the player at y 1.7, so only the upward swing reaches it: up
            // leaves it at 1 health, down and horizontal leave it at 2.
            Put(flyer, 0, 1.7f);
            Game.Run(1, keys.Append(KeyCode.Z).ToArray());
            var animator = player.GetComponent<Animator>();
            // Exactly one of the three attack flags is set, and it must be the one expected for
            // the keys.
            Assert.Equal(new[] { trigger }, new[] { "is_attacking_up", "is_attacking_down", "is_attacking_hor" }.Where(animator.GetBool));
            Assert.Equal(trigger == "is_attacking_up" ? 1 : 2, Hp(flyer));
        }
    }

    [Fact]
    public void SpikesSendBackToTheCheckpointUntilHealthRunsOut()
    {
        Level();
        // Walking right for 20 steps passes the checkpoint at x 2 before the spikes at x 8 are
        // touched.
        Game.Run(20, KeyCode.RightArrow);
        for (int lives = 1; lives >= 0; lives--)
        {
            Put(player, 8);
            Game.Run(2);
            // Remove returns true only if "morte" was played, and it also clears the entry, so the
            // next pass checks for a new sound; health goes 2, 1, 0 while the player returns to x
            // 2.
            Assert.Equal((lives, 2f, true), (health, player.transform.position.x, AudioSource.played.Remove("morte")));
        }
        Put(player, 8);
        Game.Run(1);
        // A touch with 0 health loads the game over scene and plays no "morte".
        Assert.Equal(("Scene_GameOver", false), (Engine.scene, AudioSource.played.Contains("morte")));
    }

    [Fact]
    public void EnemyContactCostsHealthOncePerCooldown()
    {
        Level();
        var hearts = Game.Find("Hearts").GetComponent<Animator>();
        walker.transform.position = player.transform.position;
        Game.Run(1);
        // Contact costs one of the 2 health and plays only "colpo".
        Assert.Equal((1, "colpo"), (health, AudioSource.played.Single()));
        Game.Run(45);
        // 45 more steps of contact cost nothing, as the cooldown is still running; within 10 more,
        // the second hit takes health to 0.
        Assert.Equal((1, "vita_mezza"), (health, hearts.state.name));
        Game.Run(10);
        Assert.Equal((0, "vita_vuota"), (health, hearts.state.name));
    }

    [Fact]
    public void PotionHealsOnlyBelowMaxHealth()
    {
        KillWalker();
        Game.Run(30);
        var potion = Engine.All<Pozione>().First().gameObject;
        Assert.Equal(2, health);
        player.transform.position = potion.transform.position;
        Game.Run(2);
        // At full health, 2, touching the potion leaves it in place; a destroyed object converts
        // to false.
        Assert.True(potion);
        player.GetComponent<Vita>().health = 1;
        // Leaving and touching again gives a new contact now that health is 1.
        Put(player, 16);
        Game.Run(2);
        player.transform.position = potion.transform.position;
        Game.Run(2);
        Assert.Equal((false, 2), ((bool)potion, health));
    }

    [Fact]
    public void DeathFloatsTheWalkerWithoutItsCapsuleThenRemovesIt()
    {
        var dead = KillWalker();
        // A dead walker plays Death with gravity 0, keeps only its circle collider, and is gone 25
        // steps later.
        Assert.Equal(("Death", 0f), (State(dead), dead.GetComponent<Rigidbody2D>().gravityScale));
        Assert.Equal((false, true), (dead.GetComponent<CapsuleCollider2D>().enabled, dead.GetComponent<CircleCollider2D>().enabled));
        Assert.Contains("morte_nemico", AudioSource.played);
        Game.Run(25);
        Assert.False(dead);
    }

    [Fact]
    public void FlyerDiesFallingAndDropsNoPotion()
    {
        Level();
        flyer.GetComponent<EnemyTakeDamage>().TakeDamage(1);
        flyer.GetComponent<EnemyTakeDamage>().TakeDamage(1);
        Game.Run(1);
        // A dead flyer falls with gravity 2, stops moving, and leaves no potion behind.
        Assert.Equal((2f, 0f, 0), (flyer.GetComponent<Rigidbody2D>().gravityScale, flyer.GetComponent<EnemyMoving>().speed, Potions));
    }

    [Fact]
    public void WalkerPatrolsTurnsAtTheLedgeAndShootsInRange()
    {
        Level();
        // The patrol starts left at speed 2; within 100 steps it has turned at the ledge and faces
        // the other way.
        Assert.Equal(-2, walker.GetComponent<Rigidbody2D>().velocity.x);
        Game.Run(100);
        Assert.Equal((2f, -1f), (walker.GetComponent<Rigidbody2D>().velocity.x, walker.transform.localScale.x));
        Put(player, 16);
        Game.Run(30);
        Assert.Equal(("Attacking", 1), (State(walker), Engine.All<Bullet>().Count()));
        // Set by hand so the test can see that leaving range stops the walker's audio.
        walker.GetComponent<AudioSource>().isPlaying = true;
        Put(player, 0);
        Game.Run(2);
        Assert.Equal(("Patrol", false), (State(walker), walker.GetComponent<AudioSource>().isPlaying));
    }

    [Fact]
    public void BulletsPassEnemiesToHitThePlayerAndOnceDeflectedHitEnemies()
    {
        Level();
        Put(walker, 5);
        // A bullet spawned inside the walker passes through it (health stays 4) and costs the
        // player 1 health.
        var bullet = Shoot(5, 0.5f);
        Game.Run(30);
        Assert.Equal((false, 1, 4), ((bool)bullet, health, Hp(walker)));
        bullet = Shoot(1.5f, 0.5f);
        // A swing with no enemy in reach plays "attacco_vuoto" and sends the bullet back, taking
        // the walker from 4 to 2.
        Game.Run(1, KeyCode.Z);
        Assert.Contains("attacco_vuoto", AudioSource.played);
        Game.Run(30);
        Assert.Equal((false, 2), ((bool)bullet, Hp(walker)));
    }

    [Fact]
    public void BulletsDieOnTheGroundAndOutOfView()
    {
        Level();
        var bullet = Shoot(5, 3);
        Put(player, -3);
        Game.Run(40);
        // A bullet spawned above ground, away from the player, is gone within 40 steps, and health
        // stays 2.
        Assert.Equal((false, 2), ((bool)bullet, health));
        bullet = Shoot(3, 0.5f);
        // With the player moved far off, the bullet at x 3 is gone after a single step.
        Put(player, 40);
        Game.Run(1);
        Assert.False(bullet);
    }

    [Fact]
    public void GuideFacesThePlayerAndShowsItsHintInside()
    {
        Level();
        var hint = Engine.All<TMPro.TextMeshProUGUI>().Single();
        Assert.True(Game.Find("Guide").GetComponent<SpriteRenderer>().flipX);
        Put(player, 13);
        Game.Run(1);
        Assert.Equal((false, true), (Game.Find("Guide").GetComponent<SpriteRenderer>().flipX, hint.enabled));
        // Inside the guide's range the guide turns to face the player and shows a hint beginning
        // "Salta"; leaving hides the hint and clears its text.
        Assert.StartsWith("Salta", hint.text);
        Put(player, 0);
        Game.Run(1);
        Assert.Equal((false, ""), (hint.enabled, hint.text));
    }

    [Fact]
    public void BackgroundFollowsTheCameraByItsEffect()
    {
        Level();
        Game.Run(40, KeyCode.RightArrow);
        // The background moves half as far as the camera, give or take 0.2.
        Assert.Equal(Camera.main.transform.position.x / 2, Game.Find("Background").transform.position.x, 0.2);
    }

    [Fact]
    public void EscapeOrTheResumeButtonEndsThePause()
    {
        Level();
        Game.Run(1, KeyCode.Escape);
        Game.Run(5, KeyCode.RightArrow);
        // With timeScale at 0, five steps holding right leave the player at x 0.
        Assert.Equal((0f, true, 0f), (Time.timeScale, Game.Find("PauseUI").activeSelf, player.transform.position.x));
        Game.Run(1, KeyCode.Escape);
        Assert.Equal((1f, false), (Time.timeScale, Game.Find("PauseUI").activeSelf));
        // One step with no keys between the presses, so the next Escape counts as a new press and
        // not as a key still held.
        Game.Run(1);
        Game.Run(1, KeyCode.Escape);
        Assert.True(Game.Find("PauseUI").activeSelf);
        Game.Click("SetGameResume");
        Assert.Equal((1f, false), (Time.timeScale, Game.Find("PauseUI").activeSelf));
    }

    [Fact]
    public void MenuButtonsSetOptionsLoadScenesAndQuit()
    {
        Game.Load("Menu");
        // Arguments reach the handlers as strings, so "-20" becomes the exposed volume -20 on the
        // mixer.
        Game.Click("SetVolume", "-20");
        Game.Click("SetFullscreen", "true");
        Assert.Equal((-20f, true), (Game.mixer.exposed["volume"], Screen.fullScreen));
        Game.Click("ExitGame");
        Assert.True(Application.quit);
        Game.Click("ChangeLevel", "Scene_GameOver");
        Game.Click("LoadLevelOnGameOver");
        Assert.Equal("SampleScene", Engine.scene);
        Game.Load("Menu");
        Game.Click("LoadSceneMenu", "Intro");
        Assert.Equal("Intro", Engine.scene);
    }

    [Fact]
    public void LevelExitLoadsItsScene()
    {
        // Placing the player at the level exit (x 50, y 1) loads Menu within the two steps that
        // Level runs.
        Level(50, 1);
        Assert.Equal("Menu", Engine.scene);
    }

    [Fact]
    public void IntroLoadsTheMenuWhenTheVideoEnds()
    {
        Game.Load("Intro");
        // The scene changes to Menu between 95 and 105 steps, when the video ends.
        Game.Run(95);
        Assert.Equal("Intro", Engine.scene);
        Game.Run(10);
        Assert.Equal("Menu", Engine.scene);
    }
}
