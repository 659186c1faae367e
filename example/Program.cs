/*
 * Builds a small platform scene from the game's scripts, then reads standard input line by line,
 * where each line gives a frame count and the inputs held for those frames, runs the frames and
 * prints the player's state. Level.Build must run first: it resets everything through
 * Host.NewScene, places colliders, camera, manager objects and prefabs, and returns the player
 * that Describe reads after each line. ReadInput releases all held keys, buttons and sticks before
 * parsing, so inputs never carry from one line to the next, and a line it rejects runs no frames.
 * Run advances Host one frame at a time until the count is reached or the game quits, and Main
 * stops reading once a quit is printed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// What the scene would hold, built from the real scripts, and the frames run on typed input.
/// </summary>
public static class Level
{
    /// <summary>
    /// Names of the objects the player's actions make, in the order they are reported.
    /// </summary>
    static readonly string[] m_SpawnedNames = { "afterimage", "beam", "impact", "decal", "portal", "double jump effect", "teleport effect", "teleport exit effect" };

    /// <summary>
    /// The words doublejump, shooting and portals unlock those abilities; gamepad connects the pad.
    /// </summary>
    public static GameObject Build(params string[] options)
    {
        // Clears any earlier scene and input state, so a second Build starts from nothing rather
        // than adding to the old scene.
        Host.NewScene();

        // Floors: the upper one ends in a ledge at x = 5, the lower one lies 4 units below it, and
        // a wall stands on the upper floor at the left.
        CreateBox("floor", new Vector2(-2.5f, -0.5f), new Vector2(15.0f, 1.0f));
        // Spans x 5 to 25 with its top at y = -4, so it begins right where the upper floor (x -10
        // to 5, top at y = 0) ends.
        CreateBox("lower floor", new Vector2(15.0f, -4.5f), new Vector2(20.0f, 1.0f));
        // Spans x -7 to -6 and y 0 to 8, so its base sits on the upper floor's top.
        CreateBox("wall", new Vector2(-6.5f, 4.0f), new Vector2(1.0f, 8.0f));

        // 100 screen pixels a world unit, with pixel (800, 450) at the world origin.
        Camera camera = new GameObject("camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0.0f, 0.0f, -10.0f);
        // Half the view height in world units: 9 units over 900 pixels gives the 100 pixels a
        // unit.
        camera.orthographicSize = 4.5f;
        camera.pixelWidth = 1600;
        camera.pixelHeight = 900;

        GameObject decalPrefab = Host.CreatePrefab("decal");
        decalPrefab.AddComponent<SpriteRenderer>().sprite = new Sprite();
        // The decal prefab needs a SpriteRenderer because DecalManager fades each copy through it
        // and Describe reads its alpha.
        new GameObject("decal manager").AddComponent<DecalManager>().m_BurnDecalPrefab = decalPrefab;

        new GameObject("quit").AddComponent<QuitGame>();

        GameObject beamPrefab = Host.CreatePrefab("beam");
        beamPrefab.AddComponent<LineRenderer>();
        beamPrefab.AddComponent<BeamLogic>();

        GameObject phantomPrefab = Host.CreatePrefab("afterimage");
        phantomPrefab.AddComponent<SpriteRenderer>();
        phantomPrefab.AddComponent<PhantomPlayer>();

        GameObject player = new GameObject("player");
        // The player's Collider2D keeps its default 1 by 1 size, so at y = 0.5 its bottom rests
        // exactly on the floor's top at y = 0.
        player.transform.position = new Vector3(0.0f, 0.5f, 0.0f);
        SpriteRenderer spriteRenderer = player.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = new Sprite();
        spriteRenderer.color = new Color(0.2f, 0.6f, 1.0f);
        // Without a frozen rotation, Physics2D.Step would turn the player by its angular velocity.
        player.AddComponent<Rigidbody2D>().freezeRotation = true;
        player.AddComponent<Collider2D>();
        player.AddComponent<GamepadVibrator>();
        PlayerController controller = player.AddComponent<PlayerController>();
        // Options must match whole words exactly and by case, so DoubleJump unlocks nothing.
        controller.m_bHasUnlockedDoubleJump = options.Contains("doublejump");
        controller.m_bHasUnlockedShooting = options.Contains("shooting");
        controller.m_bHasUnlockedPortals = options.Contains("portals");
        controller.m_Beam = beamPrefab;
        controller.m_PhantomPrefab = phantomPrefab;
        // These effect prefabs are bare named objects; Describe counts their copies by these
        // names.
        controller.m_ShootImpactEffect = Host.CreatePrefab("impact");
        controller.m_DoubleJumpEffect = Host.CreatePrefab("double jump effect");
        controller.m_PortalPrefab = Host.CreatePrefab("portal");
        controller.m_TeleportEffectPrefab = Host.CreatePrefab("teleport effect");
        controller.m_TeleportExitEffectPrefab = Host.CreatePrefab("teleport exit effect");

        if (options.Contains("gamepad"))
        {
            // Without this, Gamepad.current stays null from NewScene, so every pad word fails to
            // parse and Describe prints motors=none.
            Gamepad.current = new Gamepad();
        }
        return player;
    }

    /// <summary>
    /// A box without a Rigidbody2D, which Physics2D.Step treats as static and stops bodies against.
    /// </summary>
    static void CreateBox(string strName, Vector2 vecCentre, Vector2 vecSize)
    {
        GameObject box = new GameObject(strName);
        box.transform.position = vecCentre;
        box.AddComponent<Collider2D>().size = vecSize;
    }

    /// <summary>
    /// Reads "FRAMES [INPUT ...]" into the held input; false, with nothing held, when it can't.
    /// </summary>
    public static bool ReadInput(string strLine, out int iFrames)
    {
        // Each line sets the whole input from scratch: anything not named on it is released.
        ReleaseAll();
        string[] words = strLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A count alone, such as 10, holds nothing and runs 10 idle frames; 0 is accepted and runs
        // none, while a negative count or any unknown word rejects the line.
        if ((words.Length == 0) || !int.TryParse(words[0], out iFrames) || (iFrames < 0) || !words.Skip(1).All(HoldInput))
        {
            // All stops at the first word that fails, but the words before it are already held;
            // releasing again keeps a rejected line from leaving part of its input behind.
            ReleaseAll();
            iFrames = 0;
            return false;
        }
        return true;
    }

    static void ReleaseAll()
    {
        // Only held state is released; Input.mousePosition keeps the coordinates of the last
        // Mouse1 word.
        Input.heldKeys.Clear();
        Input.heldMouseButtons.Clear();
        Gamepad gamepad = Gamepad.current;
        if (gamepad != null)
        {
            gamepad.aButton.isPressed = gamepad.xButton.isPressed = gamepad.yButton.isPressed = false;
            gamepad.leftStick.value = gamepad.rightStick.value = new Vector2();
        }
    }

    /// <summary>
    /// A key name, Mouse1=X,Y, or with a gamepad aButton, xButton, yButton, leftStick=X,Y and
    /// rightStick=X,Y.
    /// </summary>
    static bool HoldInput(string strWord)
    {
        Gamepad gamepad = Gamepad.current;
        string[] parts = strWord.Split('=');
        if (parts.Length == 1)
        {
            // Matches KeyCode names exactly and by case, such as Space or A; a number is not a
            // name, so 0 fails.
            if (Enum.IsDefined(typeof(KeyCode), strWord))
            {
                Input.heldKeys.Add(Enum.Parse<KeyCode>(strWord));
                return true;
            }
            // Pad button names only count while a gamepad is connected; otherwise the word is
            // rejected.
            ButtonControl button = gamepad == null ? null : strWord == "aButton" ? gamepad.aButton : strWord == "xButton" ? gamepad.xButton : strWord == "yButton" ? gamepad.yButton : null;
            if (button != null)
            {
                button.isPressed = true;
            }
            return button != null;
        }

        // Mouse1=800,450 splits into Mouse1 and 800,450, then into 800 and 450; a word with two
        // equals signs gives three parts and is rejected.
        string[] values = parts[1].Split(',');
        // The invariant culture makes a dot the decimal separator whatever the machine's locale.
        if ((parts.Length != 2) || (values.Length != 2) ||
            !float.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float flX) ||
            !float.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float flY))
        {
            return false;
        }
        if (parts[0] == "Mouse1")
        {
            // Holds mouse button 1 and moves the pointer; with the camera above, Mouse1=900,450
            // points one world unit right of the origin.
            Input.heldMouseButtons.Add(1);
            Input.mousePosition = new Vector3(flX, flY, 0.0f);
            return true;
        }
        StickControl stick = gamepad == null ? null : parts[0] == "leftStick" ? gamepad.leftStick : parts[0] == "rightStick" ? gamepad.rightStick : null;
        if (stick != null)
        {
            stick.value = new Vector2(flX, flY);
        }
        return stick != null;
    }

    /// <summary>
    /// Runs the frames at 60 a second, stopping early when the game quits.
    /// </summary>
    public static void Run(int iFrames)
    {
        // Host.hasQuit is checked before each frame, so a quit raised during a frame ends the loop
        // right after it.
        for (int iLoop = 0; (iLoop < iFrames) && !Host.hasQuit; iLoop++)
        {
            Host.RunFrame();
        }
    }

    public static string Describe(GameObject player)
    {
        Rigidbody2D body = player.GetComponent<Rigidbody2D>();
        SpriteRenderer spriteRenderer = player.GetComponent<SpriteRenderer>();
        Gamepad gamepad = Gamepad.current;
        List<string> spawned = new List<string>();
        foreach (string strName in m_SpawnedNames)
        {
            // Prefabs are kept out of Host.sceneObjects, so only copies made during play are
            // counted, found by the name Instantiate copies from the prefab.
            List<GameObject> found = Host.sceneObjects.Where(sceneObject => sceneObject.name == strName).ToList();
            if (found.Count == 0)
            {
                continue;
            }
            // Decals list the alpha of every copy, showing how far each has faded; portals show
            // only the first one's position.
            string strDetail = strName == "decal" ? $" (alpha {string.Join(",", found.Select(decal => Format(decal.GetComponent<SpriteRenderer>().color.a)))})"
                             : strName == "portal" ? $" (at {Format(found[0].transform.position.x)},{Format(found[0].transform.position.y)})" : "";
            spawned.Add($"{strName}={found.Count}{strDetail}");
        }
        // The invariant culture keeps the printed numbers the same on every locale.
        return string.Format(CultureInfo.InvariantCulture,
            "t={0:0.000} pos=({1:0.00},{2:0.00}) vel=({3:0.00},{4:0.00}) rot={5:0.0} color=({6:0.00},{7:0.00},{8:0.00},{9:0.00}) shown={10} gravity={11:0.00} cursor={12} visible={13} motors={14} | {15}",
            Time.time, player.transform.position.x, player.transform.position.y, body.velocity.x, body.velocity.y, player.transform.eulerAngles.z,
            spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, spriteRenderer.color.a, spriteRenderer.enabled, body.gravityScale,
            Cursor.lockState, Cursor.visible, gamepad == null ? "none" : $"({Format(gamepad.leftMotorSpeed)},{Format(gamepad.rightMotorSpeed)})",
            spawned.Count == 0 ? "nothing spawned" : string.Join(" ", spawned));
    }

    static string Format(float fl)
    {
        return fl.ToString("0.00", CultureInfo.InvariantCulture);
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        GameObject player = Level.Build(args);
        string strLine;
        while ((strLine = Console.ReadLine()) != null)
        {
            // A rejected line is reported to standard error and skipped: no frames run and no
            // state is printed.
            if (!Level.ReadInput(strLine, out int iFrames))
            {
                Console.Error.WriteLine($"cannot read: {strLine}");
                continue;
            }
            Level.Run(iFrames);
            Console.WriteLine(Level.Describe(player));
            if (Host.hasQuit)
            {
                Console.WriteLine("quit");
                break;
            }
        }
        return 0;
    }
}
