/*
 * Builds a fixed test scene on the stub engine, drives it from text commands and prints one state
 * line after each command. The constructor resets the engine's static state and places the camera,
 * the tower with its shooter parts, the player's gun and the tutorial and pause UI. It then steps
 * one frame so that every script's Start has run. Run parses a command and turns it into touches,
 * button calls or frames of PlayerLoop.Step. It returns State, which reads time, ammo, pause,
 * tutorial screen, tower and zombies back out of the live objects, while Main feeds standard input
 * to Run line by line.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the host's part in Unity's place: lays the scene out in code, passes touches and button
/// presses on, runs frames and prints what the screen shows.
/// </summary>
public class Scene
{
    /// <summary>
    /// One frame lasts 1/60 s, and every command steps time in these units, so wait 1 runs 60
    /// frames and wait 0.2 runs 12.
    /// </summary>
    const float frame = 1 / 60f;
    /// <summary>
    /// Zombie heads and bodies go on this layer, and both weapons get the mask 1 &lt;&lt; 8 = 256,
    /// so their raycasts see only zombie colliders.
    /// </summary>
    const int zombieLayer = 8;
    readonly GameObject tower;
    readonly GameObject[] screens = new GameObject[5];
    readonly tutorial_script tutorial;
    readonly playPause_script pauseButton;
    readonly Text ammoText;

    public Scene(float fireRate)
    {
        // Engine state is static, so without this a second Scene in one process would inherit the
        // earlier scene's objects, coroutines, contacts and time.
        PlayerLoop.Reset();
        // pauze is static and Reset does not touch it, so a paused earlier scene would otherwise
        // leave the new one paused.
        playPause_script.pauze = false;
        // With a height of 400 pixels and orthographicSize 2, one pixel is 4 / 400 = 0.01 world
        // units, and the screen centre (400, 200) maps to the camera at the origin.
        Screen.width = 800;
        Screen.height = 400;
        Camera.main = new GameObject("camera").AddComponent<Camera>();
        Camera.main.orthographicSize = 2;
        // The template stays inactive, and State counts only the copies made from it, named
        // bulletTrail(Clone).
        GameObject trail = new GameObject("bulletTrail");
        trail.SetActive(false);

        tower = Place("tower", 1.5f, 0, null, "tower");
        tower.AddComponent<AudioSource>();
        // The tower gets a small solid circle and a trigger circle of radius 2, so a zombie body
        // of radius 0.3 is inside the trigger once its centre is within 2.3 of (1.5, 0).
        AddCollider(tower, 0.3f);
        AddCollider(tower, 2).isTrigger = true;
        tower_script shooter = tower.AddComponent<tower_script>();
        // persoon, arm and firePoint are chained under the tower, so moving the tower moves all
        // three.
        shooter.persoon = Place("persoon", 1.5f, 0.2f, tower);
        shooter.arm = Place("arm", 1.5f, 0.5f, shooter.persoon);
        shooter.firePoint = Place("firePoint", 1.5f, 0.8f, shooter.arm);
        shooter.bulletTrail = trail;
        shooter.watTeRaken = 1 << zombieLayer;
        shooter.damage = 4;

        GameObject gun = Place("gun", -3, 0, null);
        gun.AddComponent<AudioSource>();
        weapon_script weapon = gun.AddComponent<weapon_script>();
        weapon.firepoint = gun.transform;
        weapon.bulletTrail = trail;
        // The ammo label sits on the gun itself, and State prints its text as ammo=.
        weapon.bulletText = ammoText = gun.AddComponent<Text>();
        weapon.watTeRaken = 1 << zombieLayer;
        weapon.maxAmmo = 6;
        weapon.reloadTijd = 2;
        weapon.bulletSpawnRate = 10;
        weapon.fireRate = fireRate;

        for (int i = 0; i < screens.Length; i++)
        {
            screens[i] = new GameObject("tutorial " + i);
            screens[i].SetActive(false);
        }
        GameObject ui = new GameObject("ui");
        tutorial = ui.AddComponent<tutorial_script>();
        tutorial.tutorialLijst = screens;
        pauseButton = ui.AddComponent<playPause_script>();
        // This frame runs each script's Start before the first command and puts Time.time at 1/60.
        PlayerLoop.Step(frame);
    }

    /// <summary>
    /// The position is set before the parent, and the parent setter keeps world positions, so x and
    /// y are world coordinates even for a child.
    /// </summary>
    static GameObject Place(string name, float x, float y, GameObject parent, string tag = "Untagged", int layer = 0)
    {
        GameObject placed = new GameObject(name) { tag = tag, layer = layer };
        placed.transform.position = new Vector3(x, y);
        placed.transform.parent = parent?.transform;
        return placed;
    }

    static Collider2D AddCollider(GameObject to, float radius)
    {
        Collider2D collider = to.AddComponent<Collider2D>();
        collider.radius = radius;
        return collider;
    }

    // The head comes first, so the tower, aiming at the first zombie collider in range, aims at it.
    void AddZombie(float x, float y, int health)
    {
        GameObject head = Place("hoofd", x, y + 0.45f, null, "hoofd", zombieLayer);
        AddCollider(head, 0.2f);
        GameObject body = Place("zombie", x, y, null, "Zombie", zombieLayer);
        // Parenting after both objects are placed keeps the head 0.45 above the body's centre and
        // makes it follow the body as it walks; sharing a root also keeps head and body from ever
        // touching in physics.
        head.transform.parent = body.transform;
        AddCollider(body, 0.3f);
        body.AddComponent<Animator>();
        body.AddComponent<zombie_script>().health = health;
        body.AddComponent<moveZombie_script>();
        body.AddComponent<sloopToren_script>();
    }

    /// <summary>
    /// The touch exists for exactly one frame and is cleared afterwards, so later frames see no
    /// touch.
    /// </summary>
    void Touch(float x, float y, TouchPhase phase)
    {
        Input.touches = new[] { new Touch { position = new Vector2(x, y), phase = phase } };
        PlayerLoop.Step(frame);
        Input.touches = new Touch[0];
    }

    public string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Invariant culture makes 1.5 parse the same on any machine; a missing word throws
        // IndexOutOfRangeException and a non-number throws FormatException, and neither is caught
        // here.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words.FirstOrDefault())
        {
            case "zombie":
                // Health defaults to 100, and a fourth word is cut to whole points, so 250.9 gives
                // 250; adding a zombie runs no frame, so it first moves on the next command that
                // steps.
                AddZombie(Number(1), Number(2), words.Length > 3 ? (int)Number(3) : 100);
                break;
            case "tap":
                Touch(Number(1), Number(2), TouchPhase.Began);
                Touch(Number(1), Number(2), TouchPhase.Ended);
                break;
            case "hold":
                Touch(Number(1), Number(2), TouchPhase.Began);
                // hold 170 200 1 gives one Began frame, Math.Round(1 / (1/60)) = 60 Stationary
                // frames and one Ended frame, 62 frames in all.
                for (int i = 0; i < Math.Round(Number(3) / frame); i++)
                {
                    Touch(Number(1), Number(2), TouchPhase.Stationary);
                }
                Touch(Number(1), Number(2), TouchPhase.Ended);
                break;
            case "next":
                // The button sits on the tutorial screens.
                if (screens.Any(s => s.activeSelf))
                {
                    tutorial.nextButton();
                }
                // A frame runs even when no screen is shown, so next always moves time by one
                // frame.
                PlayerLoop.Step(frame);
                break;
            case "pause":
                // The toggle takes effect before the frame, so the frame that pauses has deltaTime
                // 0: time and physics stand still while Update still runs.
                pauseButton.pauzeButton();
                PlayerLoop.Step(frame);
                break;
            case "wait":
                // The count is rounded to whole frames, so wait 1.9 steps 114 frames.
                for (int i = 0; i < Math.Round(Number(1) / frame); i++)
                {
                    PlayerLoop.Step(frame);
                }
                break;
            default:
                // An empty line also lands here, because FirstOrDefault gives null; no frame runs
                // and no state is printed.
                return "unknown command: " + line;
        }
        return State();
    }

    public string State()
    {
        int screen = Array.FindIndex(screens, s => s.activeSelf);
        // Zombies are listed in scene order, each with its position to two decimals, its health,
        // whether its mover is enabled and the Animator's sloop flag, which reads false until set.
        string zombies = string.Concat(PlayerLoop.objects.Where(o => o.tag == "Zombie").Select(z => FormattableString.Invariant(
            $" ({z.transform.position.x:0.00}, {z.transform.position.y:0.00}) hp={z.GetComponent<zombie_script>().health} walks={z.GetComponent<moveZombie_script>().enabled} sloop={z.GetComponent<Animator>().GetBool("sloop")}")));
        // A screen index of -1 prints as -, and tower=False appears once the tower is destroyed
        // and removed at the end of a Step; invariant formatting keeps the line the same under any
        // culture.
        return FormattableString.Invariant(
            $"t={Time.time:0.00} ammo={ammoText.text} paused={playPause_script.pauze} tutorial={(screen < 0 ? "-" : screen.ToString())} tower={PlayerLoop.objects.Contains(tower)} trails={PlayerLoop.objects.Count(o => o.name == "bulletTrail(Clone)")} zombies:{zombies}");
    }

    public static void Main(string[] args)
    {
        Scene scene = new Scene(args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 0);
        Console.WriteLine(scene.State());
        // Reads commands until standard input ends, printing one state line per command after the
        // starting state.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine(scene.Run(line));
        }
    }
}
