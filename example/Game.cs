/*
 * Builds each scene's objects in code for the engine host and drives play from typed lines. Load
 * points Engine.loader at Build and starts a scene, and the engine calls Build again whenever a
 * scene load is queued during a frame. Level lays out the player, camera, ground, triggers, guide,
 * pause UI, two prefabs and two enemies. Play turns a line into held keys for some frames through
 * Run, or into a Click that calls a component's public method by reflection and then runs one
 * frame. Status prints the scene on one line and clears the sounds and impulses it reports, so
 * each call shows only what happened since the previous one.
 */
using System.Globalization;
using System.Reflection;
using Cinemachine;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Video;

/// <summary>
/// The host's part: builds each scene's objects from the project's components, with the values a
/// scene would set, and plays frames with the keys held.
/// </summary>
public static class Game
{
    /// <summary>
    /// Layer numbers; where a component needs a mask each becomes one bit with 1 &lt;&lt; layer,
    /// e.g. ground_layer 6 gives 64.
    /// </summary>
    const int player_layer = 3, ground_layer = 6, enemy_layer = 7;
    /// <summary>The options menu's mixer, an asset that outlives the scenes.</summary>
    public static readonly AudioMixer mixer = new("volume");
    /// <summary>
    /// The words a typed line may use as keys; any other word, a frame count included, is dropped
    /// when keys are gathered.
    /// </summary>
    static readonly Dictionary<string, KeyCode> keys = new()
    {
        ["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow, ["up"] = KeyCode.UpArrow,
        ["down"] = KeyCode.DownArrow, ["jump"] = KeyCode.Space, ["z"] = KeyCode.Z, ["esc"] = KeyCode.Escape,
    };

    /// <summary>Starts the game at the named scene.</summary>
    public static void Load(string scene)
    {
        // Time.timeScale is static, so a 0 left by pausing would otherwise carry into the new game
        // and keep FixedUpdate and physics from running.
        Time.timeScale = 1;
        // Must be set before Engine.Load, which calls loader at once and again for every later
        // scene change.
        Engine.loader = Build;
        Engine.Load(scene);
    }

    /// <summary>
    /// Searches the running scene, inactive objects included, and gives null when no object has the
    /// name; with duplicate names the first one built wins.
    /// </summary>
    public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name);

    public static void Run(int frames, params KeyCode[] held)
    {
        // Hold is called every frame with the same keys, so GetKeyDown fires only in the first of
        // these frames, and not even there if the previous frame already held the key; "jump 3"
        // gives one press and two held frames.
        for (int i = 0; i < frames; i++)
        {
            Input.Hold(held);
            Engine.Frame();
        }
    }

    /// <summary>Calls the public method of the scene's component that has it, as a UI button does.</summary>
    public static void Click(string method, string arg = null)
    {
        // ToList takes a snapshot, so a method that adds or destroys objects does not disturb the
        // loop; components are tried in scene order and only the first match is called.
        foreach (var c in Engine.objects.SelectMany(o => o.components).ToList())
        {
            // DeclaredOnly skips inherited members, so names such as GetComponent or
            // InvokeRepeating never match; a name that no component declares only runs the frame
            // below.
            var m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (m == null)
                continue;
            var p = m.GetParameters();
            // Only the first parameter is filled, converted with the invariant culture: "click M
            // 0.5" passes 0.5 to a float parameter whatever the machine's decimal separator.
            m.Invoke(c, p.Length == 0 ? null : new[] { Convert.ChangeType(arg, p[0].ParameterType, CultureInfo.InvariantCulture) });
            break;
        }
        // The frame lets the call take effect, e.g. a scene load it queues is built at that
        // frame's end, before the next Status.
        Run(1);
    }

    /// <summary>One line of input: held keys for one frame or for N frames, or `click Method [arg]`.</summary>
    public static void Play(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Otherwise a trailing number is the frame count: "right jump 10" holds right and space
        // for 10 frames, "z" holds Z for one, and an empty line runs one frame with nothing held.
        if (words.FirstOrDefault() == "click")
            Click(words[1], words.ElementAtOrDefault(2));
        else
            Run(words.Length > 0 && int.TryParse(words[^1], out int n) ? n : 1, words.Where(keys.ContainsKey).Select(w => keys[w]).ToArray());
    }

    /// <summary>What a player would see since the last call.</summary>
    public static string Status()
    {
        var s = new List<string> { Engine.scene };
        var player = GameObject.FindGameObjectWithTag("Player");
        // The player is found by tag among active objects; scenes without one, such as the menu,
        // leave this part out.
        if (player)
            s.Add($"player {(Vector2)player.transform.position} health {player.GetComponent<Vita>().health} hearts {Find("Hearts").GetComponent<Animator>().state?.name}");
        // The first TextMeshProUGUI in the scene is taken as the hint; Level builds only one, and
        // it is reported only while enabled.
        var hint = Engine.All<TextMeshProUGUI>().FirstOrDefault();
        if (hint && hint.enabled)
            s.Add($"hint \"{hint.text}\"");
        if (Find("Guide"))
            s.Add($"guide faces {(Find("Guide").GetComponent<SpriteRenderer>().flipX ? "left" : "right")}");
        // Only Level builds the MainCamera, and it builds Background with it, so the two are read
        // together.
        if (Camera.main)
            s.Add($"camera x {Camera.main.transform.position.x:0.0} background x {Find("Background").transform.position.x:0.0}");
        // The ?. and == true make a scene without PauseUI read as off rather than fail.
        s.Add($"time {Time.timeScale} pause {(Find("PauseUI")?.activeSelf == true ? "on" : "off")}");
        foreach (var e in Engine.All<EnemyTakeDamage>())
            s.Add($"{e.gameObject.name} health {e.health} {e.GetComponent<Animator>().state?.name} {(Vector2)e.transform.position}");
        s.Add($"bullets {Engine.All<Bullet>().Count()} potions {Engine.All<Pozione>().Count()}");
        // Both counts build up across frames until the clearing below, which is why Status must
        // run after every Play to keep them per step.
        s.Add($"sounds [{string.Join(" ", AudioSource.played)}] impulses {Engine.All<CinemachineImpulseSource>().Sum(i => i.impulses)}");
        // The "volume" key exists because mixer was created exposing that name.
        s.Add($"volume {mixer.exposed["volume"]} fullscreen {Screen.fullScreen}");
        AudioSource.played.Clear();
        foreach (var i in Engine.All<CinemachineImpulseSource>())
            i.impulses = 0;
        return string.Join(" | ", s);
    }

    static void Build(string scene)
    {
        // Called by Engine.Load after it empties the scene; each case only creates objects, which
        // GameObject's constructor adds to Engine.objects, and an unknown name leaves the scene
        // empty.
        switch (scene)
        {
            case "Intro":
                var intro = new GameObject("Intro");
                var video = intro.AddComponent<VideoPlayer>();
                // At 0.02 s per frame the 2-second video ends after about 100 frames.
                video.length = 2;
                var after = intro.AddComponent<LoadSceneAfterVideo>();
                (after.VideoPlayer, after.SceneName) = (video, "Menu");
                break;
            case "Menu":
                var menu = new GameObject("Menu");
                menu.AddComponent<LoadLevel>();
                menu.AddComponent<SetOptions>().audio_mixer = mixer;
                menu.AddComponent<LoadSceneOnTrigger>();
                break;
            case "SampleScene":
                Level();
                break;
            case "Scene_GameOver":
                new GameObject("GameOver").AddComponent<LoadScene>();
                break;
            default:
                Console.WriteLine($"no scene named {scene}: the scene is empty");
                break;
        }
    }

    /// <summary>
    /// Layer defaults to 0, a bit that none of the masks built from the layer constants includes.
    /// </summary>
    static GameObject Make(string name, float x, float y, string tag = "Untagged", int layer = 0)
    {
        var go = new GameObject(name) { tag = tag, layer = layer };
        go.transform.position = new Vector3(x, y);
        return go;
    }

    /// <summary>
    /// Returns the object rather than the collider, so calls can be chained as in Level.
    /// </summary>
    static GameObject Box(GameObject go, float w, float h, bool trigger)
    {
        var box = go.AddComponent<BoxCollider2D>();
        (box.size, box.isTrigger) = (new Vector2(w, h), trigger);
        return go;
    }

    /// <summary>
    /// The parent is set before localPosition because the parent setter keeps localPosition; e.g.
    /// GroundCheck at (0, -0.55) under the player at (0, 0.5) lies at (0, -0.05), just below the
    /// player's box bottom at y 0.
    /// </summary>
    static Transform Child(GameObject parent, string name, float x, float y)
    {
        var child = new GameObject(name).transform;
        child.parent = parent.transform;
        child.localPosition = new Vector3(x, y);
        return child;
    }

    /// <summary>An enemy's health, sound and animator, whose states end in Death on the trigger "death".</summary>
    static AnimatorController Enemy(GameObject go, int health, params AnimatorState[] states)
    {
        // The first state passed in is each enemy's default, and Death is added after them so it
        // never is.
        var damage = go.AddComponent<EnemyTakeDamage>();
        (damage.health, damage.audio_source, damage.death) = (health, go.AddComponent<AudioSource>(), new AudioClip("morte_nemico"));
        var c = go.AddComponent<Animator>().runtimeAnimatorController = new AnimatorController();
        c.states.AddRange(states);
        c.states.Add(new AnimatorState { name = "Death", length = 0.5f, behaviours = { new Death() } });
        // A null from lets Death be entered from any state, and with trigger set the "death"
        // parameter is cleared when taken.
        c.transitions.Add(new AnimatorTransition { to = "Death", param = "death", trigger = true });
        // With no param this waits for Death's 0.5 s clip, and a null to falls back to the first
        // state.
        c.transitions.Add(new AnimatorTransition { from = "Death" });
        return c;
    }

    static void Level()
    {
        // A 0.8 by 1 box centred at y 0.5, so its bottom rests on the ground's top at y 0.
        var player = Box(Make("Player", 0, 0.5f, "Player", player_layer), 0.8f, 1, false);
        player.AddComponent<Rigidbody2D>().gravityScale = 3;
        // Each state gets a trigger of its own name, taken from any state; vita_piena, added
        // first, is the default, and Status prints the current name.
        var hearts = new GameObject("Hearts").AddComponent<Animator>();
        hearts.runtimeAnimatorController = new AnimatorController();
        foreach (var t in new[] { "vita_piena", "vita_mezza", "vita_vuota" })
        {
            hearts.runtimeAnimatorController.states.Add(new AnimatorState { name = t });
            hearts.runtimeAnimatorController.transitions.Add(new AnimatorTransition { to = t, param = t, trigger = true });
        }
        var m = player.AddComponent<Movement>();
        (m.source, m.animator, m.audio_source) = (player.AddComponent<CinemachineImpulseSource>(), player.AddComponent<Animator>(), player.AddComponent<AudioSource>());
        (m.speed, m.jumpforce, m.check_ground_radius, m.offset, m.attack_radius, m.dmg, m.initial_atk_rate) = (5, 13, 0.2f, 0.3f, 0.6f, 1, 0.25f);
        // 1 << 6 = 64, the bit of Ground, Ledge and Wall.
        m.ground = 1 << ground_layer;
        m.ground_check = Child(player, "GroundCheck", 0, -0.55f);
        m.attack_position_hor = Child(player, "AttackHor", 1, 0);
        m.attack_position_up = Child(player, "AttackUp", 0, 1.2f);
        m.attack_position_down = Child(player, "AttackDown", 0, -1.2f);
        (m.attacco_spada, m.attacco_vuoto, m.morte) = (new AudioClip("attacco_spada"), new AudioClip("attacco_vuoto"), new AudioClip("morte"));
        var vita = player.AddComponent<Vita>();
        (vita.health, vita.damage_seconds, vita.animator, vita.colpo) = (2, 0.1f, hearts, new AudioClip("colpo"));

        // The MainCamera tag makes this Camera.main, which Status and the parallax read.
        var cam = Make("Main Camera", 0, 0.5f, "MainCamera");
        cam.AddComponent<Camera>();
        cam.AddComponent<Follow>().target = player.transform;
        var background = Make("Background", 0, 2);
        background.AddComponent<SpriteRenderer>().size = new Vector2(40, 12);
        var parallax = background.AddComponent<Parallax>();
        (parallax.cam, parallax.parallaxEffect) = (cam, 0.5f);

        // Ground spans x -7 to 60 with its top at y 0; Wall covers x -7 to -6 and y 0 to 4, and
        // Ledge x 18 to 26 with its top at y 2.
        Box(Make("Ground", 26.5f, -0.5f, "Ground", ground_layer), 67, 1, false);
        Box(Make("Ledge", 22, 1.5f, "Ground", ground_layer), 8, 1, false);
        Box(Make("Wall", -6.5f, 2, "Ground", ground_layer), 1, 4, false);
        Box(Make("Checkpoint", 2, 1, "Checkpoint"), 1, 2, true);
        Box(Make("Spikes", 8, 0.25f, "Spina"), 1, 0.5f, true);
        Box(Make("Exit", 50, 1), 1, 2, true).AddComponent<LoadSceneOnTrigger>().name_ = "Menu";

        var hint = new GameObject("Hint").AddComponent<TextMeshProUGUI>();
        // Starts disabled, so Status leaves the hint out until a component enables it.
        hint.enabled = false;
        var guide = Box(Make("Guide", 12, 1), 4, 2, true);
        guide.AddComponent<SpriteRenderer>();
        guide.AddComponent<FacePlayer>();
        var guida = guide.AddComponent<Guida>();
        (guida.consiglio, guida.testo) = ("Salta le spine con Spazio, attacca con Z", hint);

        var pause_ui = new GameObject("PauseUI");
        // Inactive from the start, so Status reports pause off.
        pause_ui.SetActive(false);
        new GameObject("Pause").AddComponent<Pause>().pauseUI = pause_ui;

        var bullet = Make("Bullet", 0, 0, "Bullet");
        bullet.AddComponent<Rigidbody2D>().gravityScale = 0;
        var bullet_collider = bullet.AddComponent<CircleCollider2D>();
        (bullet_collider.radius, bullet_collider.isTrigger) = (0.2f, true);
        bullet.AddComponent<SpriteRenderer>().size = new Vector2(0.4f, 0.4f);
        bullet.AddComponent<Bullet>();
        var potion = Box(Make("Pozione", 0, 0), 0.5f, 0.5f, true);
        potion.AddComponent<Pozione>();
        // Bullet and Pozione are prefabs: built like scene objects, then taken out of
        // Engine.objects so they get no messages and Status does not count them, and kept only
        // through the fields of EnemyShooting and DropPozione.
        Engine.objects.Remove(bullet);
        Engine.objects.Remove(potion);

        // Capsule 0.8 by 1 at y 2.5 puts its bottom on Ledge's top at y 2.
        var walker = Make("Walker", 22, 2.5f, "Enemy", enemy_layer);
        walker.AddComponent<Rigidbody2D>().friction = 0.4f;
        walker.AddComponent<CapsuleCollider2D>().size = new Vector2(0.8f, 1);
        walker.AddComponent<CircleCollider2D>().isTrigger = true;
        Child(walker, "LedgeProbe", -0.6f, -0.4f);
        var shooting = walker.AddComponent<EnemyShooting>();
        (shooting.shoot_pos, shooting.bullet) = (Child(walker, "ShootPos", -0.7f, 0.2f), bullet);
        walker.AddComponent<DropPozione>().pozione = potion;
        // Starts in Patrol with 4 health; Attacking sends Shoot to the walker 0.5 s into each
        // 1-second loop of its clip.
        var patrol = Enemy(walker, 4,
            new AnimatorState { name = "Patrol", behaviours = { new Patrol { ground = 1 << ground_layer } } },
            new AnimatorState { name = "Attacking", behaviours = { new Attacking() }, events = { (0.5f, "Shoot") } });
        // Added after Enemy's transitions, so the "death" trigger is checked before inside_range
        // in every state.
        patrol.transitions.Add(new AnimatorTransition { from = "Patrol", to = "Attacking", param = "inside_range" });
        patrol.transitions.Add(new AnimatorTransition { from = "Attacking", to = "Patrol", param = "inside_range", value = false });

        // Starts at x -17, beyond Wall at x -7 to -6.
        var flyer = Make("Flyer", -17, 5, "EnemyB", enemy_layer);
        var body = flyer.AddComponent<Rigidbody2D>();
        (body.gravityScale, body.drag) = (0, 1.5f);
        flyer.AddComponent<CircleCollider2D>().isTrigger = true;
        flyer.AddComponent<Seeker>();
        var moving = flyer.AddComponent<EnemyMoving>();
        (moving.target, moving.player, moving.speed) = (player.transform, 1 << player_layer, 400);
        Enemy(flyer, 2, new AnimatorState { name = "Fly" });
    }
}

/// <summary>Keeps the camera on its target, as the level's Cinemachine camera does.</summary>
public class Follow : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        // Only the target's x and y are followed; z stays at -10.
        transform.position = new Vector3(target.position.x, target.position.y, -10);
    }
}
