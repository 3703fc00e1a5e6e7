using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the game's three scenes in code, as its Unity scene files would hold them: build order
/// 0 Logo, 1 MainMenu, 2 GameScene. Art is named blank placeholders.
/// </summary>
public static class Scenes
{
    public static readonly string[] Names = { "Logo", "MainMenu", "GameScene" };

    private static GUISkin _skin;

    public static void Build(int index)
    {
        _skin = Skin();
        Camera();
        var dictionaries = Make("LangDictionaries").AddComponent<LangDictionaries>();
        dictionaries.langCode = Lang.LanguageCode.EN;
        dictionaries.dictionaries.Add(new LangDictionaries.LangDictionary { aliasName = "Strings", assetPath = "Strings" });
        switch (index)
        {
            case 0:
                var logo = Make("Logo").AddComponent<Logo>();
                logo.duration = 3;
                logo.nextSceneName = "MainMenu";
                break;
            case 1:
                MainMenuScene();
                break;
            case 2:
                GameScene();
                break;
        }
    }

    private static Texture2D Tex(string name)
    {
        return new Texture2D(1, 1) { name = name };
    }

    private static GameObject Make(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        return go;
    }

    private static T Menu<T>(string name, GameObject parent, GameObject back) where T : MenuBase
    {
        var menu = Make(name, parent).AddComponent<T>();
        menu.skin = _skin;
        menu.backMenuObject = back;
        return menu;
    }

    private static GUISkin Skin()
    {
        var skin = new GUISkin { name = "GameSkin" };
        var styles = new List<GUIStyle>();
        foreach (var name in new[] { "H1", "H2", "H3", "H4", "ButtonThin", "Flag", "Ready", "Locked", "Active", "NeedEnergy", "DialogLabel", "LeftLabel" })
        {
            styles.Add(new GUIStyle { name = name });
        }
        skin.customStyles = styles.ToArray();
        return skin;
    }

    /// <summary>The main camera, with the music and then the menu transition sound.</summary>
    private static void Camera()
    {
        var camera = Make("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>().clip = new AudioClip { name = "Music" };
        camera.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("MenuTransition");
    }

    private static AudioHandler Audio(GameObject go)
    {
        var audio = go.AddComponent<AudioHandler>();
        audio.skin = _skin;
        audio.icons = new[] { Tex("SoundOn"), Tex("MusicMuted"), Tex("AllMuted") };
        return audio;
    }

    private static void MainMenuScene()
    {
        GameObject.Find("Main Camera").AddComponent<CameraSpinner>();
        var menus = Make("Menus");
        var main = Menu<MainMenu>("MainMenu", menus, null);
        Audio(main.gameObject);
        main.Logo = Tex("Logo");
        main.DemoImage = Tex("Demo");
        main.BetaImage = Tex("Beta");
        main.checkIcon = Tex("Check");
        main.levelSelectGO = LevelSelect(menus, main.gameObject);
        main.upgradesGO = Upgrades(menus, main.gameObject);
        main.creditsGO = Menu<CreditsMenu>("Credits", menus, main.gameObject).gameObject;
        var host = Menu<HowToPlayMenuHost>("HowToPlay", menus, main.gameObject);
        main.howToPlayGO = host.gameObject;
        var controls = Menu<HowToPlayMenuControls>("Controls", host.gameObject, null);
        controls.mouseLockedIcon = Tex("MouseLocked");
        controls.mouseUnlockedIcon = Tex("MouseFree");
        controls.pullBubblesIcon = Tex("PullBubbles");
        var energy = Menu<HowToPlayMenuEnergy>("Energy", host.gameObject, null);
        energy.powers1 = Tex("PowerButtons1");
        energy.powers2 = Tex("PowerButtons2");
        var upgrades = Menu<HowToPlayMenuUpgrades>("Upgrades", host.gameObject, null);
        upgrades.starIcon = Tex("Star");
        upgrades.mousePlusMinusIcon = Tex("MousePlusMinus");
        upgrades.powerIcon = Tex("PowerIcon");
        upgrades.energyIcon = Tex("EnergyIcon");
        upgrades.shieldIcon = Tex("ShieldIcon");
        controls.nextPageGO = energy.gameObject;
        energy.prevPageGO = controls.gameObject;
        energy.nextPageGO = upgrades.gameObject;
        upgrades.prevPageGO = energy.gameObject;

        var link = Make("WebsiteButton").AddComponent<GUIButton>();
        link.position = new Rect(10, 50, 160, 40);
        link.text = "More Games";
        link.address = "games.example.com";
        link.anchor = TextAnchor.LowerRight;
        link.skin = _skin;
        link.styleName = "ButtonThin";
    }

    private static void GameScene()
    {
        var camera = GameObject.Find("Main Camera");
        camera.transform.position = new Vector3(0, 9, -6);
        camera.transform.rotation = Quaternion.Euler(40, 0, 0);
        camera.AddComponent<CameraSwooper>();

        var skyboxes = Make("SkyboxManager").AddComponent<SkyboxManager>();
        skyboxes.skyboxMaterials = new Material[5];
        for (int i = 0; i < 5; i++)
        {
            skyboxes.skyboxMaterials[i] = new Material { name = "Skybox" + (i + 1) };
        }

        var energyBar = Make("EnergyBar").AddComponent<EnergyBar>();
        energyBar.EnergyTexture = Tex("Energy");
        energyBar.EnergyLowTexture = Tex("EnergyLow");
        energyBar.EnergyUsedTexture = Tex("EnergyUsed");
        energyBar.EnergyFrameTexture = Tex("EnergyFrame");

        // Made before the board, so that its Start runs first and the board can still swap the HUD
        // for the trial end screen.
        var launcher = Make("Launcher");
        var launcherScript = launcher.AddComponent<Launcher>();
        launcherScript.basicArrowTex = Tex("Arrow");
        launcherScript.wildArrowTex = Tex("WildArrow");
        launcherScript.bombArrowTex = Tex("BombArrow");
        launcherScript.wildBombArrowTex = Tex("WildBombArrow");
        launcherScript.rocketLaunchSound = new AudioClip { name = "RocketLaunch" };
        launcher.AddComponent<AudioSource>();
        Make("Arrow", launcher).AddComponent<Renderer>();
        Make("TiltHinge", launcher);

        var board = Make("GameBoard");
        var floor = Make("Floor", board);
        floor.AddComponent<BoxCollider>();
        var walls = Make("Walls", board);
        walls.AddComponent<Walls>();
        walls.AddComponent<AudioSource>();
        foreach (var side in new[] { "Left", "Right" })
        {
            var wall = Make(side, walls);
            wall.AddComponent<Rigidbody>().isKinematic = true;
            wall.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
            wall.transform.localRotation = Quaternion.Euler(90, 0, 0);
        }
        Make("LeftCorner", walls);
        Make("RightCorner", walls);
        var topWall = Make("TopWall", walls);
        topWall.AddComponent<TopWall>();
        topWall.AddComponent<Rigidbody>().isKinematic = true;
        topWall.AddComponent<BoxCollider>().size = new Vector3(10.5f, 1, 0.5f);

        launcher.transform.parent = board.transform;
        launcher.transform.localPosition = new Vector3(0, 0, 0.5f);

        var shield = Make("Shield", board);
        shield.transform.localPosition = new Vector3(0, 0, 1.5f);
        shield.AddComponent<Shield>().gameBoardGO = board;
        shield.AddComponent<AudioSource>();
        shield.AddComponent<Renderer>();
        var shieldBox = shield.AddComponent<BoxCollider>();
        shieldBox.size = new Vector3(10.5f, 2, 0.2f);
        shieldBox.isTrigger = true;

        var gameBoard = board.AddComponent<GameBoard>();
        gameBoard.bubblesParent = Make("Bubbles", board);
        gameBoard.bubbleTextures = new Texture2D[7];
        // In the order of the level end's colour icons, so its new-sector panel names the colours played.
        string[] colours = { "Red", "Green", "Blue", "Yellow", "Cyan", "Magenta", "Orange" };
        gameBoard.bubbleColors = new[] { Color.red, Color.green, Color.blue, Color.yellow, Color.cyan, Color.magenta, new Color(1, 0.5f, 0) };
        for (int i = 0; i < 7; i++)
        {
            gameBoard.bubbleTextures[i] = Tex("Bubble" + colours[i]);
        }
        gameBoard.bubblePrefab = BubblePrefab();

        var menus = Make("Menus");
        var hud = Menu<HudMenu>("HudMenu", menus, null);
        hud.mouseLockedTexture = Tex("MouseLocked");
        hud.mouseUnlockedTexture = Tex("MouseFree");
        hud.pauseIcon = Tex("PauseIcon");
        hud.pullBubblesIcon = Tex("PullBubbles");
        var powers = new[] { PowerFlags.Rocket, PowerFlags.Wild, PowerFlags.Bomb };
        for (int i = 0; i < 3; i++)
        {
            var button = Make(powers[i].ToString(), hud.gameObject).AddComponent<PowerButton>();
            button.powerFlag = powers[i];
            button.keyCode = KeyCode.Alpha1 + i;
            button.Index = i + 1;
            button.icon = Tex(powers[i] + "Icon");
            button.position = new Rect(i * 60, 0, 56, 56);
            button.skin = _skin;
        }

        var pause = Menu<PauseMenu>("PauseMenu", menus, null);
        Audio(pause.gameObject);

        var levelEnd = Menu<LevelEndMenu>("LevelEndMenu", menus, null);
        levelEnd.starTexture = Tex("Star");
        levelEnd.starGrayTexture = Tex("StarGray");
        levelEnd.lockTexture = Tex("Lock");
        levelEnd.fireballSound = new AudioClip { name = "Fireball" };
        levelEnd.gameObject.AddComponent<AudioSource>();

        var demoEnd = Menu<DemoEndMenu>("DemoEndMenu", menus, null);
        demoEnd.checkMarkIcon = Tex("Check");
        demoEnd.starIcon = Tex("Star");
        demoEnd.upgradeIcon1 = Tex("UpgradeIcon1");
        demoEnd.upgradeIcon2 = Tex("UpgradeIcon2");
        demoEnd.wildIcon1 = Tex("WildIcon1");
        demoEnd.wildIcon2 = Tex("WildIcon2");

        Upgrades(menus, levelEnd.gameObject);
        LevelSelect(menus, levelEnd.gameObject);
    }

    /// <summary>The prefab that GameBoard copies for every bubble; it stays out of the scene.</summary>
    private static Rigidbody BubblePrefab()
    {
        var go = new GameObject("Bubble");
        go.tag = "Bubble";
        var body = go.AddComponent<Rigidbody>();
        go.AddComponent<SphereCollider>().radius = 0.5f;
        go.AddComponent<Renderer>().material = new Material { name = "Bubble" };
        go.AddComponent<Light>().enabled = false;
        go.AddComponent<ParticleSystem>();
        go.AddComponent<AudioSource>();
        go.AddComponent<AudioSource>();
        var bubble = go.AddComponent<Bubble>();
        bubble.wildMaterial = new Material { name = "Wild" };
        bubble.bombMaterial = new Material { name = "Bomb" };
        bubble.wildBombMaterial = new Material { name = "WildBomb" };
        bubble.stablePhysicMaterial = new PhysicMaterial { name = "Stable" };
        // A launched bubble leaves a wall at the speed it came in; it joins the board on its first touch.
        bubble.launchingPhysicMaterial = new PhysicMaterial { name = "Launching", bounciness = 1, bounceCombine = PhysicMaterialCombine.Maximum };
        bubble.hitSound = new AudioClip { name = "Hit" };
        bubble.explodeSound = new AudioClip { name = "Explode" };
        bubble.bombExplodeSound = new AudioClip { name = "BombExplode" };
        bubble.wildExplodeSound = new AudioClip { name = "WildExplode" };
        Engine.MakePrefab(go);
        return body;
    }

    /// <summary>The sector overview and its five sibling sector pages, shared by both menu scenes.</summary>
    private static GameObject LevelSelect(GameObject menus, GameObject back)
    {
        var sectors = Menu<SectorSelect>("SectorSelect", menus, back);
        sectors.completeIcon = Tex("Complete");
        sectors.starIcon = Tex("Star");
        sectors.lockIcon = Tex("Lock");
        var positions = new[] { new Rect(0, 50, 200, 200), new Rect(300, 50, 200, 200), new Rect(600, 50, 200, 200), new Rect(150, 350, 200, 200), new Rect(450, 350, 200, 200) };
        for (int i = 0; i < 5; i++)
        {
            int first = i * Level.LEVELS_PER_SECTOR + 1;
            var stage = Menu<StageSelect>("Sector" + (i + 1), menus, sectors.gameObject);
            stage.title = Sector.SectorName(first);
            stage.startingIndex = first;
            stage.image = Sector.SectorImage(first);
            stage.buttonPosition = positions[i];
            stage.starIcon = Tex("Star");
            stage.starGray = Tex("StarGray");
            stage.lockIcon = Tex("Lock");
            stage.completeIcon = Tex("Complete");
        }
        return sectors.gameObject;
    }

    /// <summary>The upgrade tree, shared by both menu scenes: key, rank costs, parents, position.</summary>
    private static GameObject Upgrades(GameObject menus, GameObject back)
    {
        var menu = Menu<UpgradesMenu>("UpgradesMenu", menus, back);
        menu.starTexture = Tex("Star");
        menu.linesTexture = Tex("UpgradeLines");
        menu.mousePlusMinus = Tex("MousePlusMinus");
        var table = new[]
        {
            new object[] { "EnergyBar", new[] { 1 }, new string[0], 265, 10 },
            new object[] { "MaxEnergy", new[] { 1, 2, 3 }, new[] { "EnergyBar" }, 95, 100 },
            new object[] { "StartingEnergy", new[] { 1, 2, 3 }, new[] { "EnergyBar" }, 180, 100 },
            new object[] { "EnergyPerBubble", new[] { 1, 2, 3 }, new[] { "EnergyBar" }, 350, 100 },
            new object[] { "EnergyRegen", new[] { 2, 3, 4 }, new[] { "EnergyBar" }, 435, 100 },
            new object[] { "Rocket", new[] { 2 }, new[] { "EnergyBar" }, 150, 190 },
            new object[] { "Wild", new[] { 2 }, new[] { "EnergyBar" }, 265, 190 },
            new object[] { "Bomb", new[] { 2 }, new[] { "EnergyBar" }, 380, 190 },
            new object[] { "RocketPower", new[] { 1, 2, 3 }, new[] { "Rocket" }, 150, 280 },
            new object[] { "WildCost", new[] { 1, 2, 3 }, new[] { "Wild" }, 265, 280 },
            new object[] { "BombRadius", new[] { 1, 2, 3 }, new[] { "Bomb" }, 380, 280 },
            new object[] { "WildRocket", new[] { 3 }, new[] { "Wild", "Rocket" }, 185, 360 },
            new object[] { "RocketBomb", new[] { 3 }, new[] { "Rocket", "Bomb" }, 265, 360 },
            new object[] { "WildBomb", new[] { 3 }, new[] { "Wild", "Bomb" }, 345, 360 },
            new object[] { "WildRocketBomb", new[] { 5 }, new[] { "WildRocket", "RocketBomb", "WildBomb" }, 225, 430 },
            new object[] { "ComboMaster", new[] { 2, 3, 4 }, new[] { "WildRocket", "RocketBomb", "WildBomb" }, 305, 430 },
            new object[] { "MaxShield", new[] { 1, 2, 3 }, new string[0], 10, 10 },
            new object[] { "ShieldRegen", new[] { 1, 2, 3 }, new[] { "MaxShield" }, 10, 100 },
        };
        var made = new Dictionary<string, Upgrade>();
        foreach (var row in table)
        {
            string key = (string)row[0];
            // Named apart from the scene's "EnergyBar", which the scripts find by name.
            var upgrade = Make(key + " Upgrade", menu.gameObject).AddComponent<Upgrade>();
            upgrade.title = key;
            upgrade.key = key;
            upgrade.descrition = key + "_Description";
            upgrade.icon = Tex(key);
            upgrade.rankCosts = (int[])row[1];
            upgrade.onlyRequireOneParent = key == "ComboMaster";
            upgrade.position = new Rect((int)row[3], (int)row[4], 60, 60);
            foreach (var parent in (string[])row[2])
            {
                upgrade.parentGameObjects.Add(made[parent].gameObject);
                made[parent].childGameObjects.Add(upgrade.gameObject);
            }
            made[key] = upgrade;
        }
        return menu.gameObject;
    }
}
