/*
 * Builds the game's one scene in code and drives it from typed commands. Load passes Build to
 * Engine.LoadScene. Build creates the handler objects, the camera, the digit models, an inactive
 * block prefab, the board with its LevelManager, and a canvas whose children are the layers.
 * Execute parses one command, hands it to Tap, Click, the Engine or Show, and then steps frames.
 * Tap and Show read LevelManager.instance, while Click walks the canvas layers in order to decide
 * whether a button is reachable.
 */
using System;
using System.Globalization;
using Trollpants.CloudOnce.QuickStart;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game's one scene, as the Unity scene holds it, with blank placeholder art; and the
/// player's commands on it.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Registers the scene as scene 0, which the exit button loads again, and loads it.
    /// </summary>
    public static void Load(LevelSize size, int shuffleMoves)
    {
        // The lambda captures size and shuffleMoves, so any later build through it uses the same
        // values.
        Engine.LoadScene(() => Build(size, shuffleMoves));
    }

    private static void Build(LevelSize size, int shuffleMoves)
    {
        // Kept across loads; their copies in a reloaded scene destroy themselves.
        new GameObject("GameMasterServer").AddComponent<GameMasterServer>();
        // LevelManager.Start and LoadLevel read AdHandler.instance and CloudOnceHandler.instance,
        // so these objects must exist before the board starts.
        new GameObject("AdHandler").AddComponent<AdHandler>();
        new GameObject("CloudOnceHandler").AddComponent<CloudOnceHandler>();
        new GameObject("StoreLogic").AddComponent<StoreLogic>();

        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        camera.AddComponent<CameraFilterPack_TV_WideScreenHorizontal>().Size = 1.5f;
        camera.AddComponent<FadeIn>();

        GameObject models = new GameObject("NumberModels");
        NumberModels numberModels = models.AddComponent<NumberModels>();
        // Slot i holds the model of digit i, and each slot gets a 4 by 6 placeholder box.
        numberModels.numbers = new MeshFilter[10];
        for (int i = 0; i < 10; i++)
        {
            numberModels.numbers[i] = Child(models, "digit" + i).AddComponent<MeshFilter>();
            numberModels.numbers[i].sharedMesh = Box(4, 6);
        }

        // The block prefab: a holder, and on its child the block with its mesh and sounds.
        GameObject prefab = new GameObject("Block");
        // The template stays inactive; LevelManager.Start instantiates it and activates each copy
        // with SetActive(true).
        prefab.SetActive(false);
        // LevelManager takes the first Block in the holder's children and moves
        // block.transform.parent, so Block must sit on a child of the holder, not on the holder.
        GameObject blockMesh = Child(prefab, "BlockMesh");
        blockMesh.AddComponent<MeshFilter>().sharedMesh = Box(10, 10);
        blockMesh.AddComponent<AudioSource>();
        // PlayWinSounds calls GetComponent<BlockSounds>() on the Block, so both components must be
        // on the same object.
        BlockSounds sounds = blockMesh.AddComponent<BlockSounds>();
        sounds.moveClip = Clip("move");
        sounds.winSound = Clip("win");
        blockMesh.AddComponent<Block>();

        GameObject board = new GameObject("Board");
        // GetGridPosition centres the cells on this position. On a Small board (3 columns, spacing
        // 1.1), cell 0 0 lands at (0.3 - 1.1, -0.2 + 1.1, 0) = (-0.8, 0.9, 0).
        board.transform.position = new Vector3(0.3f, -0.2f, 0);
        board.AddComponent<EditModeGridSnap>().snapValue = 0.5f;
        LevelManager level = board.AddComponent<LevelManager>();
        level.levelSize = size;
        level.shuffleMoves = shuffleMoves;
        level.blockPrefab = prefab;
        // Start picks rowColors[y % 3], so on a 5x5 board rows 3 and 4 reuse the first two
        // colours.
        level.rowColors = new[] { new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.8f, 0.4f), new Color(0.3f, 0.5f, 0.9f) };

        // The menus, drawn in the order of the canvas's children, the last on top.
        GameObject canvas = new GameObject("Canvas");
        MenuManager menus = canvas.AddComponent<MenuManager>();

        GameObject inGame = Menu(canvas, "InGame");
        // MenuManager.Start opens rootMenu as the first stack entry, so the inactive InGame screen
        // appears only then.
        menus.rootMenu = inGame;
        // ButtonOn adds ButtonSound before Button, so GetComponent finds it here. Only this button
        // gets a sound set.
        Button menuButton = ButtonOn(inGame, "menu");
        menuButton.GetComponent<ButtonSound>().setSound = true;
        menuButton.GetComponent<ButtonSound>().globalSound = Clip("click");
        Button follow = ButtonOn(inGame, "follow");
        FollowButton followButton = follow.gameObject.AddComponent<FollowButton>();
        followButton.iconFb = Child(follow.gameObject, "iconFb");
        followButton.iconTwitter = Child(follow.gameObject, "iconTwitter");
        followButton.iconShare = Child(follow.gameObject, "iconShare");
        followButton.shareImage = new Texture2D(512, 512);
        follow.onClick.AddListener(followButton.Clicked);
        Button googlePlay = ButtonOn(inGame, "googleplay");
        GameObject version = Child(inGame, "version");
        version.AddComponent<Text>();
        version.AddComponent<BundleVersion>();

        // As a canvas child placed after InGame and before the menus, the darkening draws over the
        // game screen but under every later layer. The same image goes to DarkeningManager and
        // FinishedMenu.
        DarkeningImage darkening = Child(canvas, "Darkening").AddComponent<DarkeningImage>();
        darkening.color = new Color(0, 0, 0, 0);
        darkening.gameObject.SetActive(false);
        canvas.AddComponent<DarkeningManager>().darkeningObject = darkening;

        GameObject pause = Menu(canvas, "PauseMenu");
        pause.AddComponent<AnimatorSpeed>().speed = 1.5f;
        ExitGameButton exitGame = pause.AddComponent<ExitGameButton>();
        BackButton backHolder = Child(pause, "BackButton").AddComponent<BackButton>();
        Button back = ButtonOn(backHolder.gameObject, "back");
        back.onClick.AddListener(backHolder.Clicked);
        Button exit = ButtonOn(pause, "exit");
        exit.onClick.AddListener(exitGame.Clicked);
        Button premium = ButtonOn(pause, "premium");
        premium.onClick.AddListener(premium.gameObject.AddComponent<BuyPremiumButton>().Clicked);
        foreach (Button animated in new[] { back, exit, premium })
        {
            animated.gameObject.AddComponent<Animator>();
        }
        GoogleSignInOut signInOut = Child(pause, "SignInOut").AddComponent<GoogleSignInOut>();
        signInOut.buttonSignIn = ButtonOn(signInOut.gameObject, "signin").gameObject;
        signInOut.buttonSignIn.AddComponent<GoogleSignInButton>();
        signInOut.buttonSignOut = ButtonOn(signInOut.gameObject, "signout").gameObject;
        signInOut.buttonSignOut.AddComponent<GoogleSignOutButton>();
        canvas.AddComponent<BackMenu>().press = back.gameObject;

        GameObject signInMenu = Menu(canvas, "SignInMenu");
        signInMenu.AddComponent<GooglePlaySignInMenu>();
        ButtonOn(signInMenu, "signin").gameObject.AddComponent<GoogleSignInButton>();

        // Each click pushes its menu onto MenuManager's stack above the current top.
        menuButton.onClick.AddListener(() => menus.OpenMenu(pause));
        googlePlay.onClick.AddListener(() => menus.OpenMenu(signInMenu));

        GameObject finished = Menu(canvas, "FinishedMenu");
        FinishedMenu finishedMenu = finished.AddComponent<FinishedMenu>();
        finishedMenu.darkeningObject = darkening;
        finishedMenu.scoreText = Child(finished, "score").AddComponent<Text>();
        finishedMenu.timeText = Child(finished, "time").AddComponent<Text>();
        ButtonOn(finished, "again").onClick.AddListener(finished.AddComponent<ExitGameButton>().Clicked);
        // CheckIfFinished writes moves and time into this menu and opens it; Show reads its text
        // fields back.
        level.finishedMenu = finishedMenu;

        // As the last canvas child, the preloader draws over every menu. Its overlay starts
        // hidden, and PreloadingManager.Show turns it on for a given time.
        GameObject preloader = Child(canvas, "Preloader");
        PreloadingManager preloading = preloader.AddComponent<PreloadingManager>();
        preloading.overlay = Child(preloader, "overlay");
        preloading.overlay.AddComponent<Image>();
        preloading.overlay.SetActive(false);
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>
    /// Menus start inactive, so Click skips them until MenuManager.OpenMenu activates one.
    /// </summary>
    private static GameObject Menu(GameObject canvas, string name)
    {
        GameObject menu = Child(canvas, name);
        menu.SetActive(false);
        return menu;
    }

    /// <summary>
    /// Every button made here carries both ButtonSound and Button, and FindButton recognises a
    /// button by its Button component.
    /// </summary>
    private static Button ButtonOn(GameObject parent, string name)
    {
        GameObject button = Child(parent, name);
        button.AddComponent<ButtonSound>();
        return button.AddComponent<Button>();
    }

    private static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    /// <summary>
    /// A blank box mesh of the given width and height.
    /// </summary>
    private static Mesh Box(float width, float height)
    {
        Vector3[] corners = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            corners[i] = new Vector3((i & 1) == 0 ? -width / 2 : width / 2, (i & 2) == 0 ? -height / 2 : height / 2, (i & 4) == 0 ? -0.5f : 0.5f);
        }
        return new Mesh { vertices = corners };
    }

    /// <summary>
    /// Carries out one command and runs half a second of frames after it; false on quit.
    /// </summary>
    public static bool Execute(string line)
    {
        // Empty entries are dropped, so "tap  1   2" still gives three words. A blank line gives
        // an empty command and ends at the unknown-command message.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0].ToLowerInvariant() : string.Empty;
        // This is the default run time. The wait branch overwrites it through TryParse. For "wait
        // abc", the parse fails, the line falls through to the unknown-command branch, and that
        // branch returns before any frame runs.
        float seconds = 0.5f;
        int x, y;

        // Both coordinates must parse as integers, so "tap 1" or "tap a b" counts as unknown.
        if (command == "tap" && words.Length == 3 && int.TryParse(words[1], out x) && int.TryParse(words[2], out y))
        {
            Tap(x, y);
        }
        else if (command == "click" && words.Length == 2)
        {
            Click(words[1]);
        }
        else if (command == "key" && words.Length == 2 && words[1].ToLowerInvariant() == "escape")
        {
            Engine.PressKey(KeyCode.Escape);
        }
        else if (command == "pause" || command == "resume")
        {
            Engine.Pause(command == "pause");
        }
        else if (command == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
        }
        else if (command == "show")
        {
            Show();
            // This returns before the frame loop, so printing never advances the game.
            return true;
        }
        else if (command == "quit")
        {
            Engine.Quit();
            // Returning false ends the read loop in Program.
            return false;
        }
        else
        {
            Console.WriteLine("Unknown command: " + line + " (tap X Y, click NAME, key escape, pause, resume, wait SECONDS, show, quit)");
            return true;
        }

        // This runs about seconds / FrameStep frames: at least one for any positive time, and none
        // for zero or a negative time.
        for (float elapsed = 0; elapsed < seconds; elapsed += Engine.FrameStep)
        {
            Engine.Frame();
        }
        return true;
    }

    /// <summary>
    /// x is the column and y the row, both counted from 0 at the top left, matching grid[column,
    /// row]. The tap calls OnMouseDown directly, so no menu layer can block it.
    /// </summary>
    private static void Tap(int x, int y)
    {
        LevelManager level = LevelManager.instance;
        if (x < 0 || x >= level.columns || y < 0 || y >= level.rows)
        {
            Console.WriteLine("No cell {0} {1} on a {2}x{3} board", x, y, level.columns, level.rows);
        }
        else if (level.grid[x, y] == null)
        {
            Console.WriteLine("Cell {0} {1} is the gap", x, y);
        }
        else
        {
            level.grid[x, y].OnMouseDown();
        }
    }

    /// <summary>
    /// Pointer down, then click, on the topmost button of that name, unless a layer drawn over
    /// it takes the click.
    /// </summary>
    private static void Click(string name)
    {
        // Layers are visited in drawing order. A later layer holding the button replaces the
        // target and clears cover. A later active layer without the button that still catches a
        // raycast becomes the cover. For example, "click back" while the preloader overlay is
        // shown reports that Preloader covers it.
        GameObject target = null;
        string cover = null;
        foreach (Transform layer in GameObject.Find("Canvas").transform)
        {
            if (!layer.gameObject.activeInHierarchy)
            {
                continue;
            }
            // This is a depth-first search of the layer's active subtree. Objects without a
            // Button, such as "score" or "version", never match.
            GameObject found = FindButton(layer, name);
            if (found != null)
            {
                target = found;
                cover = null;
            }
            else if (target != null && Covers(layer))
            {
                cover = layer.gameObject.name;
            }
        }

        if (target == null)
        {
            Console.WriteLine("No button " + name + " on screen");
        }
        else if (cover != null)
        {
            Console.WriteLine("The button " + name + " is covered by " + cover);
        }
        else
        {
            // ExecuteEvents.Execute runs the handlers on the target object only, not on its
            // parents. Both events share one fresh PointerEventData.
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerClickHandler);
        }
    }

    private static GameObject FindButton(Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            // Inactive branches are pruned here, so a hidden sign-in or sign-out button is never
            // found.
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            if (child.gameObject.name == name && child.GetComponent<Button>() != null)
            {
                return child.gameObject;
            }
            GameObject found = FindButton(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    private static bool Covers(Transform layer)
    {
        foreach (Image image in layer.GetComponentsInChildren<Image>())
        {
            // Only screen point (0, 0) is tested, so a layer covers when any active Image in it
            // accepts a raycast there.
            if (image.IsRaycastLocationValid(new Vector2(0, 0), Camera.main))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Prints what the screen shows.
    /// </summary>
    private static void Show()
    {
        LevelManager level = LevelManager.instance;
        Console.WriteLine("Board {0} {1}x{2}{3}, moves {4}, time {5} ({6:0.0}s):", level.levelSize, level.columns, level.rows,
            level.shuffled ? string.Empty : " (shuffling)", level.moves, FinishedMenu.GetTimeText(level.time), level.time);
        // Rows print from top to bottom, each cell three characters wide, with the gap shown as a
        // dot. A solved Small board prints "  1  2  3", "  4  5  6", "  7  8  .".
        for (int y = 0; y < level.rows; y++)
        {
            string row = string.Empty;
            for (int x = 0; x < level.columns; x++)
            {
                row += level.grid[x, y] == null ? "  ." : string.Format("{0,3}", level.grid[x, y].number);
            }
            Console.WriteLine(row);
        }

        // Stack.ToArray lists the top menu first, so the array is reversed to print the root
        // first, as in "InGame > PauseMenu".
        string[] open = Array.ConvertAll(MenuManager.instance.navigationHistory.ToArray(), menu => menu.name);
        Array.Reverse(open);
        Console.WriteLine("Menus: " + string.Join(" > ", open));
        if (level.finishedMenu.gameObject.activeInHierarchy)
        {
            Console.WriteLine("Finished menu: moves {0}, time {1}", level.finishedMenu.scoreText.text, level.finishedMenu.timeText.text);
        }
        Console.WriteLine("Version label: " + GameObject.Find("version").GetComponent<Text>().text);
        DarkeningImage darkening = GameObject.Find("Canvas").GetComponent<DarkeningManager>().darkeningObject;
        // An inactive darkening prints 0, whatever its colour holds.
        Console.WriteLine("Darkening alpha: {0:0.00}", darkening.gameObject.activeSelf ? darkening.color.a : 0f);
        Console.WriteLine("Filter size: {0:0.00}", Camera.main.GetComponent<CameraFilterPack_TV_WideScreenHorizontal>().Size);
        Console.WriteLine("Board holder at " + level.transform.position);
        Console.WriteLine("Banner: " + (GoogleMobileAds.Api.BannerView.Showing ? "up" : "hidden"));
        Console.WriteLine("Preloader: " + (PreloadingManager.instance.overlay.activeSelf ? "shown" : "hidden"));
    }
}
