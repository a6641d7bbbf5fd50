// The engine's part of a scene load: builds what the game's scene holds (blank art), its prefabs,
// and a few wall bricks that stand for the walls a player draws. The tests build it too.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using EnergyBarToolkit;
using BehaviorDesigner.Runtime.Tactical;

public class GameScene
{
    public idleHeroGameManager manager;
    public UIController ui;
    public List<GameObject> bricks = new List<GameObject>();

    // the object at path below root, made with its parents when missing
    static GameObject node(GameObject root, string path)
    {
        // Walks the path one '/'-separated segment at a time. It reuses a child that already
        // exists and creates any missing one. For example, "coinTxtGrp/moneyNum" under the canvas
        // makes coinTxtGrp and then moneyNum inside it. A second call with the same path returns
        // the same object, so helpers that call it twice stack their components on one object.
        Transform t = root.transform;
        foreach (string part in path.Split('/'))
        {
            Transform next = t.Find(part);
            if (next == null)
            {
                next = new GameObject(part).transform;
                // The new object is parented first and then zeroed, so the zero position is
                // relative to its parent and not to the world.
                next.SetParent(t);
                next.localPosition = Vector3.zero;
            }
            t = next;
        }
        return t.gameObject;
    }

    /// <summary>
    /// Adds a fresh T to the object at path, creating that path if needed. Calling it twice on one
    /// path puts two components on the same object.
    /// </summary>
    static T add<T>(GameObject root, string path) where T : Component, new()
    {
        return node(root, path).AddComponent<T>();
    }

    /// <summary>
    /// Returns the deactivated node so the caller can store it as a reference and show it later.
    /// </summary>
    static GameObject hidden(GameObject root, string path)
    {
        GameObject g = node(root, path);
        g.SetActive(false);
        return g;
    }

    static void tweenText(GameObject root, string path)
    {
        // The text and its tween go on one object, because both calls resolve the same path.
        add<TextMeshProUGUI>(root, path);
        add<DOTweenAnimation>(root, path);
    }

    // prefabs are built inactive and run nothing until spawned
    static GameObject prefab(string name)
    {
        GameObject g = new GameObject(name);
        g.SetActive(false);
        return g;
    }

    static GameObject projectile(string name)
    {
        GameObject p = prefab(name);
        // A 0.3-unit box on a kinematic rigidbody, so physics never pushes the projectile. The
        // trail is a child object, and Bullets sits on the root.
        p.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
        p.AddComponent<Rigidbody>().isKinematic = true;
        add<TrailRenderer>(p, "trail");
        p.AddComponent<Bullets>();
        return p;
    }

    /// <summary>
    /// The arguments land on the controller's fields. For example, the rabbit gets speed 2.5, start
    /// health 40, coin worth 5 and base attack 5. Every monster gets a dizzy time of 2.
    /// </summary>
    static GameObject monster(string name, ENEMY_TYPE type, float speed, float health, int coinWorth, float attack)
    {
        GameObject m = prefab(name);
        m.AddComponent<NavMeshAgent>().speed = speed;
        m.AddComponent<Animator>().addEvent("isAttacking", 0.5f, "attackHero", 1f);
        BoxCollider box = m.AddComponent<BoxCollider>();
        // A centre of 0.75 with a height of 1.5 makes the box span y 0 to 1.5, so it stands on the
        // ground plane.
        box.center = new Vector3(0, 0.75f, 0);
        box.size = new Vector3(1, 1.5f, 1);
        m.AddComponent<EnergyBarSpawnerUGUI>();
        idleHuntMonsterController c = m.AddComponent<idleHuntMonsterController>();
        c.enemyType = type;
        c.startHealth = health;
        c.coinWorth = coinWorth;
        c.baseAttkNum = attack;
        c.baseDizzyTime = 2;
        c._renderer = add<Renderer>(m, "model");
        // The crown and the two effects start hidden; spawnEnemy turns the crown and bossEffect on
        // for bosses.
        c.boosCrown = hidden(m, "boosCrown");
        c.bossEffect = hidden(m, "bossEffect");
        c.dizzyEffect = hidden(m, "dizzyEffect");
        // The body and head are separate tagged child objects, each with a kinematic rigidbody and
        // its own box. The head sits higher (y 1.2) and forward (z 0.3).
        bodyPart(m, "body", "animalsBody", new Vector3(0, 0.6f, 0), new Vector3(0.8f, 1, 0.8f));
        bodyPart(m, "head", "animalsHead", new Vector3(0, 1.2f, 0.3f), new Vector3(0.5f, 0.5f, 0.5f));
        return m;
    }

    static void bodyPart(GameObject m, string name, string tag, Vector3 pos, Vector3 size)
    {
        GameObject part = node(m, name);
        part.tag = tag;
        part.transform.localPosition = pos;
        part.AddComponent<Rigidbody>().isKinematic = true;
        part.AddComponent<BoxCollider>().size = size;
    }

    static Transform textEffect(string name, float tilt)
    {
        GameObject t = prefab(name);
        t.AddComponent<TextMeshPro>();
        // Tilts the text about the z axis. The critical-damage text is built at 15 degrees and the
        // normal one at 0.
        t.transform.localEulerAngles = new Vector3(0, 0, tilt);
        return t.transform;
    }

    public static GameScene build(int seed = 0)
    {
        // The engine is reset with the seed before any object of this build exists.
        Engine.reset(seed);
        GameScene scene = new GameScene();
        // the scene loads inactive and wakes when every reference is set
        GameObject root = new GameObject("scene");
        root.SetActive(false);

        GameObject ground = node(root, "ground");
        ground.tag = "ground";
        BoxCollider groundBox = ground.AddComponent<BoxCollider>();
        // A centre of -0.5 with a height of 1 puts the 100×100 box's top face at y 0.
        groundBox.center = new Vector3(0, -0.5f, 0);
        groundBox.size = new Vector3(100, 1, 100);

        // One brick 4 units out on each axis. Enemies spawn 10 units out on the same axes, so each
        // brick stands between one spawn point and the centre.
        Vector3[] brickPos = { new Vector3(0, 0, 4), new Vector3(4, 0, 0), new Vector3(0, 0, -4), new Vector3(-4, 0, 0) };
        for (int i = 0; i < brickPos.Length; i++)
        {
            GameObject brick = node(root, "brick" + i);
            brick.tag = "wallBrick";
            brick.transform.position = brickPos[i];
            BoxCollider brickBox = brick.AddComponent<BoxCollider>();
            brickBox.isTrigger = true;
            // Even bricks lie on the z axis and are long along x; odd bricks lie on the x axis and
            // are long along z. Each therefore lies across the line a monster walks in from its
            // side.
            brickBox.size = i % 2 == 0 ? new Vector3(2, 1, 0.5f) : new Vector3(0.5f, 1, 2);
            brick.AddComponent<drawDenfenseWallController>().isEnableDizzy = true;
            scene.bricks.Add(brick);
        }

        GameObject canvas = node(root, "canvasGrp");
        UIController ui = canvas.AddComponent<UIController>();
        ui.canvasGrp = canvas;
        ui.normalUpdateColor = Color.white;
        ui.disableUpdateColor = new Color(0.5f, 0.5f, 0.5f);
        // This coin text sits directly under the canvas, and the game-state group gets its own
        // coinTxtGrp/moneyNum. These are two different objects with the same relative path.
        add<TextMeshProUGUI>(canvas, "coinTxtGrp/moneyNum");

        // The group and its tutorial and good-job panels start hidden; the tutorial loop polls
        // goodJobInfor's active state.
        ui.gamestateGrp = hidden(canvas, "gamestateGrp");
        hidden(ui.gamestateGrp, "mainTutorialGrp");
        hidden(ui.gamestateGrp, "goodJobInfor");
        add<EnergyBar>(ui.gamestateGrp, "progrssGrp");
        add<Image>(ui.gamestateGrp, "InkGrp/inkProgress");
        add<TextMeshProUGUI>(ui.gamestateGrp, "heroNumTxtGrp/heroNum");
        tweenText(ui.gamestateGrp, "coinTxtGrp/moneyNum");
        tweenText(ui.gamestateGrp, "diamondTxtGrp/diamondNum");

        // Unlike the other groups, the main menu is left active.
        ui.mainMunGrp = node(canvas, "mainMunGrp");
        add<TextMeshProUGUI>(ui.mainMunGrp, "playButtonBg/playButton/LvelNum");
        // Each upgrade button gets an image, level and price texts, and a notice icon. The icon's
        // active state is what the main-menu printout reads as not greyed.
        foreach (string button in new[] { "updateInkWallrButton", "updateHeroButton", "updateDizzyButton" })
        {
            add<Image>(ui.mainMunGrp, button);
            add<TextMeshProUGUI>(ui.mainMunGrp, button + "/levelNum");
            add<TextMeshProUGUI>(ui.mainMunGrp, button + "/moneyNum");
            node(ui.mainMunGrp, button + "/iconUpdateNotice");
        }
        hidden(ui.mainMunGrp, "tutorialUpdateGrp");

        ui.shopMenuGrp = hidden(canvas, "shopMenuGrp");
        add<TextMeshProUGUI>(ui.shopMenuGrp, "moneyNum");

        // The result menu starts hidden, and the fight loop runs until it becomes active.
        ui.resultMenu = hidden(canvas, "resultMenu");
        node(ui.resultMenu, "looseGrp");
        for (int i = 1; i <= 3; i++)
        {
            add<DOTweenAnimation>(ui.resultMenu, "winGrp/scoreSlotGrp/slotBg/score" + i);
        }
        tweenText(ui.resultMenu, "winGrp/moneyNum");
        // Hidden here, and hidden again on each continue, so the win screen only offers it after
        // the roll.
        hidden(ui.resultMenu, "winGrp/continueButton");
        add<Text>(ui.resultMenu, "levelProcessGrp/levelNumBg/levelTxt");
        // Five pass markers, one for each sub-level of a level.
        for (int i = 1; i <= 5; i++)
        {
            node(ui.resultMenu, "levelProcessGrp/levelNumSubBg" + i + "/passInforGrp");
        }

        ui.furyBtn = node(canvas, "furyBtn");
        add<Image>(ui.furyBtn, "furyBar");
        add<DOTweenAnimation>(ui.furyBtn, "furyBar");
        hidden(ui.furyBtn, "furyEffect");
        hidden(ui.furyBtn, "hand");

        ui.fightStateGrp = hidden(canvas, "fightStateGrp");
        ui.settingMenuObj = hidden(canvas, "settingMenuObj");
        ui.musicOptionBtn = add<Toggle>(canvas, "musicOptionBtn").gameObject;
        ui.soundOptionBtn = add<Toggle>(canvas, "soundOptionBtn").gameObject;
        node(ui.soundOptionBtn, "Background_on");
        ui.vibrateOptionBtn = add<Toggle>(canvas, "vibrateOptionBtn").gameObject;
        ui.powerIcon = node(canvas, "powerIcon");
        // The power icon starts with an empty fill.
        ui.powerIcon.AddComponent<Image>().fillAmount = 0;
        ui.scratchEffect = hidden(canvas, "scratchEffect");

        // The spear and arrow differ only in name; the first thrown projectile's name is what gets
        // printed.
        GameObject spear = projectile("spear");
        GameObject arrow = projectile("arrow");
        GameObject hero = prefab("hero");
        hero.AddComponent<NavMeshAgent>();
        Animator heroAnimator = hero.AddComponent<Animator>();
        // Two events on the "attackThrow" clip, at 0.15 and 0.25, naming startShotSpear and
        // finishShot.
        heroAnimator.addEvent("attackThrow", 0.15f, "startShotSpear", 0.5f);
        heroAnimator.addEvent("attackThrow", 0.25f, "finishShot", 0.5f);
        idleHuntHeroController heroController = hero.AddComponent<idleHuntHeroController>();
        // The manager uses the lead hero's attackDistance as its targeting radius around
        // mapCenter. Monsters spawning 10 out must walk within 8 before they are aimed at.
        heroController.attackDistance = 8;
        heroController.spearPrefab = spear;
        heroController.arrowPrefab = arrow;
        heroController.shotPos = node(hero, "shotPos").transform;
        heroController.shotPos.localPosition = new Vector3(0, 1, 0);
        heroController.handSpear = node(hero, "handSpear");

        GameObject managerObj = node(root, "gameManager");
        idleHeroGameManager manager = managerObj.AddComponent<idleHeroGameManager>();
        manager.uiController = ui;
        // mapCenter is a zero-position child of a root that was created at the origin. The hero
        // square and the spawn points are offsets around it.
        manager.mapCenter = node(root, "mapCenter").transform;
        manager.bgmController = add<AudioSource>(managerObj, "bgm");
        manager.soundEffectController = add<AudioSource>(managerObj, "soundEffect");
        manager.heroDeathEffect = new AudioClip();
        manager.heroPrefab = hero;
        // Order matters because spawnEnemy indexes this array by (int)ENEMY_TYPE: rabbit is 0 and
        // bear is 1. The bear is slower, with 200 health, 15 coins and 20 attack.
        manager.enemyPrefabs = new[] {
            monster("rabbit", ENEMY_TYPE.RABBIT, 2.5f, 40, 5, 5),
            monster("bear", ENEMY_TYPE.BEAR, 1.5f, 200, 15, 20) };
        manager.wallCrashEffectPrefab = prefab("wallCrashEffect");
        manager.boosCrownEffectPrefab = prefab("boosCrownEffect");
        manager.rabbitConinBlastPrefab = prefab("rabbitConinBlast");
        manager.monsterDmgCriticalTxtEffect = textEffect("monsterDmgCriticalTxt", 15);
        manager.monsterDmgNormalTxtEffect = textEffect("monsterDmgNormalTxt", 0);

        // Activation comes only after every manager and UI field is set, because the manager's
        // Awake records Instance and its Start calls uiController.showMainMenu.
        root.SetActive(true);
        scene.manager = manager;
        scene.ui = ui;
        return scene;
    }
}
