/*
 * Runs the fight loop from a config table, in which each of the two levels holds five sub-levels
 * listing heroes and timed enemy and boss spawns. clickPlayBtn reads the current sub-level, places
 * the heroes around mapCenter and queues one stg3DTime timer per enemy. While isFighting, Update
 * ticks those timers, aims at the monster nearest the centre and drains rage. A timer's target
 * ties it to the monster it spawned, so judgeAllMonsterDeath can drop timers whose monster has
 * left currMonsterList and reports a win once none remain. showLevelResult ends the fight once;
 * continue or back then clears the field and returns to the main menu, with continue also
 * advancing the sub-level or level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.CoreGameKit;
using BehaviorDesigner.Runtime.Tactical;

public enum HERO_TYPE { SPEAR, BOW, CROSSBOW }

/// <summary>
/// The values double as indexes into enemyPrefabs, so the two must keep the same order.
/// </summary>
public enum ENEMY_TYPE { RABBIT, BEAR }

public class idleHeroGameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the manager that last woke.
    /// </summary>
    public static idleHeroGameManager Instance;

    [Serializable]
    public struct heroAttrib
    {
        public HERO_TYPE type;
        public float MaxLife;
        public float currLife;
    }

    [Serializable]
    public struct spearAttrib
    {
        public float currAttack;
    }

    /// <summary>
    /// The defaults are a new game: 1-1, 0 coins and every upgrade at level 1.
    /// </summary>
    public class gameDataInfo
    {
        public int gameLevel = 1;
        public int gameSubLevel = 1;
        public int gameMoney = 0;
        public int wallLevel = 1;
        public int heroLevel = 1;
        public int dizzyLevel = 1;
        public bool isMusicOn = true;
        public bool isSoundOn = true;
        public bool isVibrateOn = true;
        // 0: first monster, 1: second monster, 2: first upgrade
        public bool[] tutorialFinished = new bool[3];
    }

    public class gameStutas
    {
        public gameDataInfo gameData = new gameDataInfo();
    }

    public class enemyConfig
    {
        public ENEMY_TYPE enemyType;
        public Vector3 spawnPos;
        public float delay;
    }

    public class subLevelConfig
    {
        public HERO_TYPE[] heroTypes;
        public enemyConfig[] enemyConfigs;
        public enemyConfig[] bossEnemyConfigs;
    }

    public class levelConfig
    {
        public subLevelConfig[] subLevelConfigs;
    }

    // The enemies come from the four sides in turn, 10 units out, the first `start` seconds after
    // the fight begins and then one every `gap` seconds.
    static enemyConfig[] enemies(float start, float gap, params ENEMY_TYPE[] types)
    {
        Vector3[] sides = { new Vector3(0, 0, 10), new Vector3(10, 0, 0), new Vector3(0, 0, -10), new Vector3(-10, 0, 0) };
        enemyConfig[] configs = new enemyConfig[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            // Sides cycle with i % 4, and delays grow by gap. For example, enemies(0, 2, RABBIT,
            // RABBIT, BEAR) gives a rabbit at (0,0,10) at 0 s, a rabbit at (10,0,0) at 2 s and a
            // bear at (0,0,-10) at 4 s. A call with no types, such as enemies(0, 0), yields an
            // empty array, meaning no bosses.
            configs[i] = new enemyConfig { enemyType = types[i], spawnPos = sides[i % 4], delay = start + i * gap };
        }
        return configs;
    }

    static subLevelConfig subLevel(HERO_TYPE[] heroTypes, enemyConfig[] enemyConfigs, enemyConfig[] bossEnemyConfigs)
    {
        return new subLevelConfig { heroTypes = heroTypes, enemyConfigs = enemyConfigs, bossEnemyConfigs = bossEnemyConfigs };
    }

    // Five sub-levels a level; 1-1 holds the tutorial's two rabbits.
    public levelConfig[] levelConfigs = {
        new levelConfig { subLevelConfigs = new[] {
            subLevel(new[] { HERO_TYPE.SPEAR, HERO_TYPE.SPEAR },
                enemies(0, 2, ENEMY_TYPE.RABBIT, ENEMY_TYPE.RABBIT), enemies(0, 0)),
            subLevel(new[] { HERO_TYPE.SPEAR, HERO_TYPE.BOW },
                enemies(0, 2, ENEMY_TYPE.RABBIT, ENEMY_TYPE.RABBIT, ENEMY_TYPE.RABBIT), enemies(0, 0)),
            subLevel(new[] { HERO_TYPE.SPEAR, HERO_TYPE.BOW },
                enemies(0, 2, ENEMY_TYPE.RABBIT, ENEMY_TYPE.RABBIT, ENEMY_TYPE.BEAR), enemies(6, 0, ENEMY_TYPE.RABBIT)),
            subLevel(new[] { HERO_TYPE.SPEAR, HERO_TYPE.BOW, HERO_TYPE.CROSSBOW },
                enemies(0, 2, ENEMY_TYPE.RABBIT, ENEMY_TYPE.BEAR, ENEMY_TYPE.RABBIT, ENEMY_TYPE.BEAR), enemies(8, 0, ENEMY_TYPE.BEAR)),
            subLevel(new[] { HERO_TYPE.SPEAR, HERO_TYPE.BOW, HERO_TYPE.CROSSBOW },
                enemies(0, 1.5f, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.RABBIT, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR), enemies(6, 1, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR)) } },
        new levelConfig { subLevelConfigs = new[] {
            subLevel(new[] { HERO_TYPE.SPEAR, HERO_TYPE.BOW, HERO_TYPE.CROSSBOW },
                enemies(0, 1.5f, ENEMY_TYPE.BEAR, ENEMY_TYPE.RABBIT, ENEMY_TYPE.BEAR, ENEMY_TYPE.RABBIT, ENEMY_TYPE.BEAR), enemies(6, 0, ENEMY_TYPE.BEAR)),
            subLevel(new[] { HERO_TYPE.SPEAR, HERO_TYPE.BOW, HERO_TYPE.CROSSBOW },
                enemies(0, 1.5f, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR), enemies(6, 1, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR)),
            subLevel(new[] { HERO_TYPE.SPEAR, HERO_TYPE.BOW, HERO_TYPE.CROSSBOW, HERO_TYPE.SPEAR },
                enemies(0, 1, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR), enemies(5, 1, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR)),
            subLevel(new[] { HERO_TYPE.SPEAR, HERO_TYPE.BOW, HERO_TYPE.CROSSBOW, HERO_TYPE.BOW },
                enemies(0, 1, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR), enemies(4, 1, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR)),
            subLevel(new[] { HERO_TYPE.SPEAR, HERO_TYPE.BOW, HERO_TYPE.CROSSBOW, HERO_TYPE.CROSSBOW },
                enemies(0, 0.8f, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR), enemies(4, 0.8f, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR, ENEMY_TYPE.BEAR)) } },
    };

    public gameStutas gameStutasData = new gameStutas();

    // tuning
    public float heroMaxLifeNum = 100;
    public float baseHeroAttack = 20;
    public float baseMinPitchPower = 8;
    public float baseMaxPower = 15;
    public float basePower = 2;
    public float currMaxPower = 15;
    public float currFullPowrTime = 0.6f;
    /// <summary>
    /// The meter's full value, which rage drains at 300 / 5 = 60 per second.
    /// </summary>
    public float baseFuryMaxValue = 300;
    /// <summary>
    /// Scaled by wall level in clickPlayBtn: level 1 gives 100 × 1040 / 1000 = 104, and level 2
    /// gives 108.
    /// </summary>
    public float baseInkWallNum = 100;
    public float baseWallInkCost = 10;
    public int baseCoinNum = 50;
    // the slot roll: below [2] pays 3x, below [1] 2x, else 1x
    public float[] coinBonusRate = { 1f, 0.4f, 0.1f };

    // scene
    public UIController uiController;
    public Transform mapCenter;
    public AudioSource bgmController;
    public AudioSource soundEffectController;
    public AudioClip heroDeathEffect;
    public GameObject heroPrefab;
    public GameObject[] enemyPrefabs; // one a ENEMY_TYPE
    public GameObject wallCrashEffectPrefab;
    public GameObject boosCrownEffectPrefab;
    public GameObject rabbitConinBlastPrefab;
    public Transform monsterDmgCriticalTxtEffect;
    public Transform monsterDmgNormalTxtEffect;

    // the fight
    public bool isPhoneVibrate = true;
    /// <summary>
    /// Always currHeroList[0] during a fight; its attackDistance is the targeting radius for every
    /// hero.
    /// </summary>
    public idleHuntHeroController currHero;
    public List<idleHuntHeroController> currHeroList = new List<idleHuntHeroController>();
    public List<idleHuntMonsterController> currMonsterList = new List<idleHuntMonsterController>();
    public List<Transform> spearList = new List<Transform>();
    public List<Transform> currStackList = new List<Transform>();
    public GameObject currAttackMonster;
    /// <summary>
    /// The hero count at the start of the fight, kept while heroes leave currHeroList.
    /// </summary>
    public int currLevelHeroNum;
    public int currLevelMonsterCoin;
    public float currInkWallNum;
    public float currentFuryValue;
    public bool isFuryStart;
    /// <summary>
    /// Gates Update and showLevelResult. It is set true only at the end of clickPlayBtn and false
    /// in showLevelResult.
    /// </summary>
    private bool isFighting;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        uiController.showMainMenu();
    }

    void Update()
    {
        // Between fights nothing ticks, so queued timers do not advance.
        if (!isFighting)
        {
            return;
        }
        // Ticking before targeting lets a monster spawned this frame be picked in the same frame.
        stg3DTime.time.tick(Time.deltaTime);

        // the heroes aim at the monster nearest the centre within their reach
        currAttackMonster = null;
        // Starting from attackDistance with a strict < leaves no target unless some monster is
        // nearer than that distance. For example, monsters at 9 and 7 with a distance of 8 target
        // the one at 7; a monster exactly at 8 is never picked.
        float nearestDist = currHero.attackDistance;
        for (int i = 0; i < currMonsterList.Count; i++)
        {
            float dist = Vector3.Distance(currMonsterList[i].transform.position, mapCenter.position);
            if (dist < nearestDist)
            {
                nearestDist = dist;
                currAttackMonster = currMonsterList[i].gameObject;
            }
        }

        if (isFirstTutorial() && uiController.getMobileTouched())
        {
            for (int i = 0; i < currMonsterList.Count; i++)
            {
                // Runs on every frame on which both hold, for every monster on the field.
                currMonsterList[i].tutorialFirstStart();
            }
        }

        // rage drains the full meter in 5 s; refreshFuryUI ends it at 0
        if (isFuryStart)
        {
            // At a frame of 0.02 s this removes 1.2 per frame and never goes below 0.
            currentFuryValue = Mathf.Max(currentFuryValue - baseFuryMaxValue / 5f * Time.deltaTime, 0);
        }
        uiController.refreshFuryUI();
    }

    bool isFirstTutorial()
    {
        return gameStutasData.gameData.gameLevel == 1 && gameStutasData.gameData.gameSubLevel == 1 && !isTutorialFinished(0);
    }

    subLevelConfig currSubLevelConfig()
    {
        // Levels and sub-levels are 1-based. For example, 1-2 reads
        // levelConfigs[0].subLevelConfigs[1].
        return levelConfigs[gameStutasData.gameData.gameLevel - 1].subLevelConfigs[gameStutasData.gameData.gameSubLevel - 1];
    }

    // the main menu's play button
    public void clickPlayBtn()
    {
        uiController.mainMunGrp.SetActive(false);
        uiController.fightStateGrp.SetActive(true);

        currLevelMonsterCoin = 0;
        currentFuryValue = 0;
        isFuryStart = false;
        currInkWallNum = baseInkWallNum * (1000 + gameStutasData.gameData.wallLevel * 40) / 1000f;
        spearList.Clear();
        currStackList.Clear();
        // Clears timers left by an earlier fight, including a lost one, so they neither spawn nor
        // count toward the win test.
        stg3DTime.time.timers.Clear();

        subLevelConfig config = currSubLevelConfig();
        for (int i = 0; i < config.heroTypes.Length; i++)
        {
            // up to four heroes on the corners of a square around the centre
            Vector3 pos = mapCenter.position + new Vector3((i % 2) * 1.2f - 0.6f, 0, (i / 2) * 1.2f - 0.6f);
            idleHuntHeroController hero = PoolBoss.Spawn(heroPrefab.transform, pos, heroPrefab.transform.rotation).GetComponent<idleHuntHeroController>();
            hero.attrib.type = config.heroTypes[i];
            hero.heroLevel = gameStutasData.gameData.heroLevel;
            // Each hero starts at the prefab's delay, whatever its component held before, so a
            // rage halving cannot carry into this fight.
            hero.repeatAttackDelay = heroPrefab.GetComponent<idleHuntHeroController>().repeatAttackDelay;
            currHeroList.Add(hero);
        }
        // Needs at least one hero type, and every shown sub-level lists two or more.
        currHero = currHeroList[0];
        currLevelHeroNum = currHeroList.Count;

        for (int i = 0; i < config.enemyConfigs.Length; i++)
        {
            // the tutorial's second monster comes from showLevelTutorialMonster
            if (isFirstTutorial() && i > 0)
            {
                // Only the first regular enemy is queued; boss timers below are still added.
                break;
            }
            addEnemyTimer(config.enemyConfigs[i], false);
        }
        for (int i = 0; i < config.bossEnemyConfigs.Length; i++)
        {
            addEnemyTimer(config.bossEnemyConfigs[i], true);
        }

        // Set only after the heroes and timers exist.
        isFighting = true;
        uiController.showFightStartMenu();
    }

    // the timer spawns its enemy when due and stays live until that enemy dies
    void addEnemyTimer(enemyConfig config, bool isBoss)
    {
        // The variable is declared first so the lambda can capture it. When the action fires on a
        // later tick, timer already holds the returned timerData, and the spawned monster becomes
        // its target.
        stg3DTime.timerData timer = null;
        timer = stg3DTime.time.addTimer(config.delay, () => timer.target = spawnEnemy(config.enemyType, isBoss, config.spawnPos));
    }

    idleHuntMonsterController spawnEnemy(ENEMY_TYPE type, bool isBoss, Vector3 pos)
    {
        GameObject prefab = enemyPrefabs[(int)type];
        idleHuntMonsterController monster = PoolBoss.Spawn(prefab.transform, pos, prefab.transform.rotation).GetComponent<idleHuntMonsterController>();
        if (isBoss)
        {
            monster.isBoss = true;
            monster.boosCrown.SetActive(true);
            monster.bossEffect.SetActive(true);
            // Bosses are half again as large as their oriScale.
            monster.transform.localScale = monster.oriScale * 1.5f;
        }
        monster.oriBurnPos = pos;
        currMonsterList.Add(monster);
        return monster;
    }

    public void showLevelTutorialMonster(int index, Vector3 pos)
    {
        enemyConfig config = currSubLevelConfig().enemyConfigs[index];
        // A timer with no action is never run by tick, yet it stays in the list holding its
        // monster until judgeAllMonsterDeath drops it. A zero pos falls back to the configured
        // spawn point; for example, index 1 in 1-1 is the second rabbit at (10,0,0).
        stg3DTime.time.addTimer(0, null).target = spawnEnemy(config.enemyType, false, pos == Vector3.zero ? config.spawnPos : pos);
    }

    public bool judgeAllMonsterDeath()
    {
        List<stg3DTime.timerData> timers = stg3DTime.time.timers;
        // Walking backwards keeps RemoveAt from skipping entries. Timers still pending have no
        // target and stay, so queued enemies keep the count above zero. A target that is not a
        // monster in currMonsterList is removed.
        for (int i = timers.Count - 1; i >= 0; i--)
        {
            if (timers[i].target != null && !currMonsterList.Contains(timers[i].target as idleHuntMonsterController))
            {
                timers.RemoveAt(i);
            }
        }
        return stg3DTime.time.getTimersCount() == 0;
    }

    public bool judgeAllHeroDeath()
    {
        return currHeroList.Count == 0;
    }

    public void showLevelResult(bool isSucceed)
    {
        // several heroes' deadOut may ask; the result shows once a fight
        if (!isFighting)
        {
            return;
        }
        isFighting = false;
        currAttackMonster = null;
        if (isFuryStart)
        {
            // Ends the fight with the meter empty.
            currentFuryValue = 0;
            uiController.refreshFuryUI();
        }
        uiController.fightStateGrp.SetActive(false);
        uiController.showBattleResultMenu(isSucceed);
    }

    // the win screen's continue button
    public void clickContinueBtn()
    {
        uiController.uiAddMoneyEffect();
        // hidden until the next roll shows it
        uiController.resultMenu.transform.Find("winGrp/continueButton").gameObject.SetActive(false);

        // Moves to the next sub-level, or from a level's last sub-level to the next level's first;
        // for example, 1-5 becomes 2-1. On the last level's last sub-level neither branch runs,
        // and 2-5 stays current.
        if (gameStutasData.gameData.gameSubLevel < levelConfigs[gameStutasData.gameData.gameLevel - 1].subLevelConfigs.Length)
        {
            gameStutasData.gameData.gameSubLevel++;
        }
        else if (gameStutasData.gameData.gameLevel < levelConfigs.Length)
        {
            gameStutasData.gameData.gameLevel++;
            gameStutasData.gameData.gameSubLevel = 1;
        }
        // The field is cleared before the menu shows, so no hero, monster or spear carries into
        // the next fight.
        clearField();
        uiController.showMainMenu();
    }

    // the lose screen's button: the same sub-level again
    public void clickBackBtn()
    {
        // Progress is left unchanged, so play retries the same sub-level.
        clearField();
        uiController.showMainMenu();
    }

    void clearField()
    {
        for (int i = 0; i < spearList.Count; i++)
        {
            spearList[i].SetParent(null);
            PoolBoss.Despawn(spearList[i]);
        }
        spearList.Clear();
        for (int i = 0; i < currHeroList.Count; i++)
        {
            PoolBoss.Despawn(currHeroList[i].transform);
        }
        currHeroList.Clear();
        for (int i = 0; i < currMonsterList.Count; i++)
        {
            PoolBoss.Despawn(currMonsterList[i].transform);
        }
        currMonsterList.Clear();
    }

    public void allHuntsVictory()
    {
        for (int i = 0; i < currHeroList.Count; i++)
        {
            currHeroList[i].victoryStart();
        }
    }

    // rage: the heroes throw twice as often
    public void allHuntsFuryStart()
    {
        for (int i = 0; i < currHeroList.Count; i++)
        {
            // Halving here and doubling in allHuntsFuryStop must be paired to bring the delay
            // back; for example, 0.5 becomes 0.25 and then 0.5 again.
            currHeroList[i].repeatAttackDelay /= 2;
        }
    }

    public void allHuntsFuryStop()
    {
        for (int i = 0; i < currHeroList.Count; i++)
        {
            currHeroList[i].repeatAttackDelay *= 2;
        }
    }

    // the price of the next level of upgrade index: 0 wall, 1 hero, 2 dizzy
    public int currLevelUpMoney(int index)
    {
        // Any index other than 0 or 1 prices dizzy. The price is level × 50: level 1 costs 50 and
        // level 3 costs 150.
        int level = index == 0 ? gameStutasData.gameData.wallLevel : index == 1 ? gameStutasData.gameData.heroLevel : gameStutasData.gameData.dizzyLevel;
        return level * 50;
    }

    public void updateInkLevel()
    {
        // No money is checked or taken here.
        gameStutasData.gameData.wallLevel++;
    }

    public void updateHeroLevel()
    {
        gameStutasData.gameData.heroLevel++;
        // Heroes already on the field get the new level as well.
        for (int i = 0; i < currHeroList.Count; i++)
        {
            currHeroList[i].heroLevel = gameStutasData.gameData.heroLevel;
        }
    }

    public void updateDizzyLevel()
    {
        gameStutasData.gameData.dizzyLevel++;
    }

    public void gameAddMoney(int num, bool isDiamond)
    {
        // Diamonds are added to gameMoney too; isDiamond only goes to the UI effect.
        gameStutasData.gameData.gameMoney += num;
        uiController.showMoneyEffect(isDiamond);
    }

    public bool isTutorialFinished(int index)
    {
        // tutorialFinished holds three flags, so index must be 0 to 2.
        return gameStutasData.gameData.tutorialFinished[index];
    }

    public void tutorialSetFinished(int index)
    {
        gameStutasData.gameData.tutorialFinished[index] = true;
    }
}
