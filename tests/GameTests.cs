/*
 * Drives the game through simulated frames and checks what it shows and stores: the main menu,
 * upgrades, combat, stuns, rage, the result roll and the first-level tutorial. xUnit creates a new
 * instance for each test, so the field initialiser builds a fresh scene every time, and the
 * constructor takes the manager, UI controller and saved data from it. Time moves only through
 * Engine.step with a fixed frame. playAt and rabbitAt mark tutorials finished first so tutorial
 * pauses do not hold monsters back, and throwSpear registers each spear in the game's list so the
 * game tracks it and pools it again.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tactical;
using DarkTonic.CoreGameKit;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// the engine stand-in and the game are static singletons
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Fixed simulated step in seconds; all timings in the tests count in multiples of it, so 50
    /// steps make one second.
    /// </summary>
    const float frame = 0.02f;
    /// <summary>
    /// Built again for each test, so no test sees objects or data left by another.
    /// </summary>
    GameScene scene = GameScene.build();
    idleHeroGameManager game;
    UIController ui;
    idleHeroGameManager.gameDataInfo data;

    public GameTests()
    {
        game = scene.manager;
        ui = scene.ui;
        data = game.gameStutasData.gameData;
        // One step runs before any test body, so each test starts after one frame has already
        // passed.
        Engine.step(frame);
    }

    void run(float seconds)
    {
        // Adds frame until the total reaches seconds, so run(1) takes about 50 steps; durations
        // are only as precise as one step.
        for (float t = 0; t < seconds; t += frame) Engine.step(frame);
    }

    void runUntil(Func<bool> done)
    {
        // Gives up after 6000 steps, which is 120 simulated seconds, and then the assert fails
        // instead of the test looping forever.
        for (int i = 0; i < 6000 && !done(); i++) Engine.step(frame);
        Assert.True(done());
    }

    /// <summary>
    /// Throws if the path is missing, so a renamed UI object fails the test at the lookup.
    /// </summary>
    GameObject find(GameObject root, string path) { return root.transform.Find(path).gameObject; }

    string text(GameObject root, string path) { return find(root, path).GetComponent<TMP_Text>().text; }

    // a sub-level after the first-level tutorial
    void playAt(int level, int subLevel)
    {
        data.gameLevel = level;
        data.gameSubLevel = subLevel;
        // Marks tutorial indices 0, 1 and 2 done, so play starts at the chosen sub-level with no
        // tutorial waits or upgrade prompt.
        for (int i = 0; i < 3; i++) game.tutorialSetFinished(i);
        game.clickPlayBtn();
    }

    // a rabbit at pos after the first-level tutorial, standing or running to the centre
    idleHuntMonsterController rabbitAt(Vector3 pos, bool standing = true)
    {
        // Only the first tutorial is marked done, which is enough for a lone spawned rabbit to act
        // on its own.
        game.tutorialSetFinished(0);
        var rabbit = PoolBoss.Spawn(game.enemyPrefabs[0].transform, pos, game.enemyPrefabs[0].transform.rotation).GetComponent<idleHuntMonsterController>();
        // Stopping the agent keeps the rabbit in place, so throws aimed at its body points still
        // land; passing false lets it walk towards the centre.
        rabbit.navMeshAgent.isStopped = standing;
        Engine.step(frame);
        return rabbit;
    }

    Bullets throwSpear(Vector3 from, Vector3 at, float speed)
    {
        GameObject prefab = game.heroPrefab.GetComponent<idleHuntHeroController>().spearPrefab;
        Transform spear = PoolBoss.Spawn(prefab.transform, from, prefab.transform.rotation);
        // Registering the spear lets the game clean it up; the pooling test expects this list to
        // be empty again once spears return to the pool.
        game.spearList.Add(spear);
        Bullets bullet = spear.GetComponent<Bullets>();
        bullet.speed = speed;
        // The trajectory comes from the speed set just above, so the caller picks it, for example
        // baseMaxPower for a full throw or a value below baseMinPitchPower for a falling one.
        bullet.startSpearFly(at, 10);
        return bullet;
    }

    [Fact]
    public void mainMenuShowsLevelCoinsAndUpgrades()
    {
        Assert.Equal("关卡 1-1", text(ui.mainMunGrp, "playButtonBg/playButton/LvelNum"));
        Assert.Equal("0", text(ui.canvasGrp, "coinTxtGrp/moneyNum"));
        data.gameMoney = 70;
        data.heroLevel = 2;
        ui.refreshGameStatusUI();
        // The suffix around the level number comes from the UI controller's format; at 70 coins
        // the 50-coin wall upgrade is affordable and the 100-coin hero upgrade is not, hence the
        // two colours.
        Assert.Equal("2.级.", text(ui.mainMunGrp, "updateHeroButton/levelNum"));
        Assert.Equal("50", text(ui.mainMunGrp, "updateInkWallrButton/moneyNum"));
        Assert.Equal("100", text(ui.mainMunGrp, "updateHeroButton/moneyNum"));
        Assert.Equal(ui.normalUpdateColor, find(ui.mainMunGrp, "updateInkWallrButton").GetComponent<Image>().color);
        Assert.Equal(ui.disableUpdateColor, find(ui.mainMunGrp, "updateHeroButton").GetComponent<Image>().color);
        Assert.False(find(ui.mainMunGrp, "updateHeroButton/iconUpdateNotice").activeSelf);
    }

    [Fact]
    public void upgradesTakeTheCostOnlyWhenTheCoinsSuffice()
    {
        // With the starting 0 coins nothing is paid and the wall level stays at 1.
        ui.clickUpdateBtn(0);
        Assert.Equal(1, data.wallLevel);
        data.gameMoney = 120;
        ui.clickUpdateBtn(1);
        // The two upgrades take 100 of the 120 coins together, and the 20 left is below the wall's
        // 50, so the third click changes nothing.
        ui.clickUpdateBtn(2);
        Assert.Equal(2, data.heroLevel);
        Assert.Equal(2, data.dizzyLevel);
        ui.clickUpdateBtn(0);
        Assert.Equal(1, data.wallLevel);
        Assert.Equal("20", text(ui.canvasGrp, "coinTxtGrp/moneyNum"));
    }

    [Fact]
    public void settingsTogglesAreInvertedAndSetTheFlags()
    {
        Toggle music = ui.musicOptionBtn.GetComponent<Toggle>(), sound = ui.soundOptionBtn.GetComponent<Toggle>(), vibrate = ui.vibrateOptionBtn.GetComponent<Toggle>();
        // The toggles show the reverse of the flags: sound off appears as a checked toggle and
        // pauses the AudioListener.
        data.isSoundOn = false;
        ui.openSettingMenu();
        Assert.False(music.isOn);
        Assert.True(sound.isOn);
        Assert.True(AudioListener.pause);
        Assert.False(find(ui.soundOptionBtn, "Background_on").activeSelf);
        sound.isOn = false;
        Assert.True(data.isSoundOn);
        Assert.False(AudioListener.pause);
        music.isOn = true;
        Assert.False(data.isMusicOn);
        vibrate.isOn = true;
        // With vibrate checked, both the live flag and the saved flag read false, following the
        // same reversed mapping.
        Assert.False(game.isPhoneVibrate);
        Assert.False(data.isVibrateOn);
        // Unchecking music while the fight group is active has to start the background music, and
        // the test also checks that the Android call is recorded.
        ui.fightStateGrp.SetActive(true);
        music.isOn = false;
        Assert.True(game.bgmController.isPlaying);
        Assert.Contains("chaping", Engine.androidCalls);
    }

    [Fact]
    public void playPutsHeroesEnemiesAndBossesOnTheField()
    {
        playAt(1, 3);
        Assert.False(ui.mainMunGrp.activeSelf);
        Assert.True(ui.fightStateGrp.activeSelf);
        Assert.Equal("x2", text(ui.gamestateGrp, "heroNumTxtGrp/heroNum"));
        Assert.Equal(HERO_TYPE.BOW, game.currHeroList[1].attrib.type);
        Assert.True(game.bgmController.isPlaying);
        // The boss is on the field by 6.1 s and is drawn at 1.5 times normal scale, with its crown
        // and effect shown.
        run(6.1f);
        idleHuntMonsterController boss = game.currMonsterList.Find(m => m.isBoss);
        Assert.True(boss.boosCrown.activeSelf && boss.bossEffect.activeSelf);
        Assert.Equal(1.5f, boss.transform.localScale.x, 3);
    }

    [Fact]
    public void heroesThrowSpearsAndArrowsWithTheirDamage()
    {
        data.heroLevel = 3;
        playAt(1, 2);
        // Two heroes, one with a spear and one with a bow, so two projectiles are enough for both
        // names to show up.
        runUntil(() => game.spearList.Count >= 2);
        Assert.Contains(game.spearList, s => s.gameObject.name == "spear");
        Assert.Contains(game.spearList, s => s.gameObject.name == "arrow");
        // 20 × (1000 + 3 × 20) / 1000 / 2 heroes
        Assert.Equal(10.6f, game.spearList[0].GetComponent<Bullets>().attrib.currAttack, 3);
    }

    [Fact]
    public void spearsStickInBodiesOnceRestOnTheGroundOrTheirTargetAndGoBackToThePool()
    {
        idleHuntMonsterController rabbit = rabbitAt(new Vector3(0, 0, 5));
        // All three throws start at full power: one at a body point, one at the ground, one at a
        // point in the air.
        Bullets hit = throwSpear(new Vector3(0, 1, 0), rabbit.bodyHitPosList[0].position, game.baseMaxPower);
        Bullets ground = throwSpear(new Vector3(2, 1, 0), new Vector3(5, -0.05f, 0), game.baseMaxPower);
        Bullets air = throwSpear(new Vector3(-2, 1, 0), new Vector3(-2, 1, -3), game.baseMaxPower);
        run(1);
        // Going by the stun test below, the rabbit starts at 40, so one full-power hit leaves it
        // at 30.
        Assert.Equal(30f, rabbit.currentHealth);
        Assert.Same(rabbit.bodyHitPosList[0], hit.transform.parent);
        Assert.Equal("ground", ground.transform.parent.gameObject.tag);
        // With no collider at its target, the spear ends its flight close to the aimed point.
        Assert.True(Vector3.Distance(air.transform.position, new Vector3(-2, 1, -3)) < 0.1f);
        rabbit.Damage(100);
        // 1.6 s covers the death delay and the return to the pool for the rabbit and for the
        // spears stuck in it or in the ground.
        run(1.6f);
        Assert.False(hit.gameObject.activeSelf || ground.gameObject.activeSelf || rabbit.gameObject.activeSelf);
        Assert.Empty(game.spearList);
    }

    [Fact]
    public void monstersHitTheHeroesUntilTheLoseScreen()
    {
        // With hero attack at 0 no monster can die, so the heroes are bound to fall.
        game.baseHeroAttack = 0;
        game.heroMaxLifeNum = 30;
        playAt(1, 2);
        Engine.step(frame);
        idleHuntHeroController[] heroes = game.currHeroList.ToArray();
        idleHuntHeroController dead = null;
        // Runs until some hero's life reaches exactly 0 and keeps that hero for the checks below.
        runUntil(() => (dead = Array.Find(heroes, h => h.attrib.currLife == 0)) != null);
        // a dead hero throws no more during its death delay
        for (int i = 0; i < 60; i++)
        {
            Engine.step(frame);
            Assert.NotNull(game.currAttackMonster);
            Assert.False(dead.heroAnimatior.GetBool("attackThrow"));
        }
        // The lose screen appears only after every hero has been removed from currHeroList.
        runUntil(() => ui.resultMenu.activeSelf);
        Assert.True(find(ui.resultMenu, "looseGrp").activeSelf);
        Assert.False(find(ui.resultMenu, "winGrp").activeSelf);
        Assert.Empty(game.currHeroList);
        Assert.Same(game.heroDeathEffect, game.soundEffectController.clip);
        Assert.True(game.soundEffectController.isPlaying);
    }

    [Fact]
    public void aDeadMonsterHitsNoMoreDuringItsDeathDelay()
    {
        // With zero attack only the Damage call below can kill anything.
        game.baseHeroAttack = 0;
        playAt(1, 2);
        idleHuntMonsterController monster = null;
        runUntil(() => (monster = game.currMonsterList.Find(m => m.animator.GetBool("isAttacking"))) != null);
        // Hiding the other monsters makes sure that any life the hero loses could come only from
        // the monster being killed.
        foreach (idleHuntMonsterController other in game.currMonsterList.ToArray()) if (other != monster) other.gameObject.SetActive(false);
        idleHuntHeroController hero = monster.currAtkHero.GetComponent<idleHuntHeroController>();
        monster.Damage(1000);
        float life = hero.attrib.currLife;
        // 1.4 s covers the whole death delay, so an attack left over from before death would show
        // up as lost life.
        run(1.4f);
        Assert.Equal(life, hero.attrib.currLife);
    }

    [Fact]
    public void aBrickStunsForTheDizzyTimeAndBreaks()
    {
        data.dizzyLevel = 5;
        // Breaking the brick gives back 10 ink, so 50 becomes 60.
        game.currInkWallNum = 50;
        idleHuntMonsterController rabbit = rabbitAt(new Vector3(0, 0, 8), false);
        runUntil(() => rabbit.isDizzy);
        Assert.True(rabbit.dizzyEffect.activeSelf);
        // The rabbit started at z 8 and is stopped while still above z 5, at the brick.
        Assert.True(rabbit.transform.position.z > 5);
        Assert.False(scene.bricks[0].activeSelf);
        Assert.Equal(60f, game.currInkWallNum);
        Assert.Equal(1, Engine.vibrations);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "wallCrashEffect");
        // 2 × (1000 + 5 × 20) / 1000 = 2.2 s
        run(2.1f);
        Assert.True(rabbit.isDizzy);
        run(0.2f);
        Assert.False(rabbit.isDizzy);
    }

    [Fact]
    public void killsPayCoinsAndTheLastOneWins()
    {
        playAt(1, 2);
        runUntil(() => ui.resultMenu.activeSelf);
        // Level 1-2 pays 15 coins from kills, and the result screen starts at +65.
        Assert.Equal(15, game.currLevelMonsterCoin);
        Assert.True(find(ui.resultMenu, "winGrp").activeSelf);
        Assert.Equal("+65", text(ui.resultMenu, "winGrp/moneyNum"));
        Assert.True(game.currHeroList[0].heroAnimatior.GetBool("victory"));
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "rabbitConinBlast");
        // After 1.6 s the dead monsters and every projectile are gone from the scene.
        run(1.6f);
        Assert.Empty(Object.FindObjectsOfType<idleHuntMonsterController>());
        Assert.Empty(Object.FindObjectsOfType<Bullets>());
    }

    [Fact]
    public void theResultRollsAndContinuePaysIt()
    {
        playAt(1, 2);
        runUntil(() => ui.resultMenu.activeSelf);
        // Progress marks sub-level 2 as passed and not yet sub-level 3.
        Assert.True(find(ui.resultMenu, "levelProcessGrp/levelNumSubBg2/passInforGrp").activeSelf);
        Assert.False(find(ui.resultMenu, "levelProcessGrp/levelNumSubBg3/passInforGrp").activeSelf);
        // The roll finishes between 1.9 and 2.1 s, and only then does the continue button appear.
        run(1.9f);
        Assert.False(find(ui.resultMenu, "winGrp/continueButton").activeSelf);
        run(0.2f);
        Assert.True(find(ui.resultMenu, "winGrp/continueButton").activeSelf);
        Assert.Equal("+" + ui.currUIResultMoney, text(ui.resultMenu, "winGrp/moneyNum"));
        // Whatever the roll lands on, the payout is a whole multiple of the 65 base.
        Assert.Equal(0, ui.currUIResultMoney % 65);
        // Continue adds the rolled amount to the saved coins, moves to sub-level 3 and clears the
        // heroes.
        game.clickContinueBtn();
        Assert.Equal(ui.currUIResultMoney, data.gameMoney);
        Assert.Equal(3, data.gameSubLevel);
        Assert.True(ui.mainMunGrp.activeSelf);
        Assert.Empty(Object.FindObjectsOfType<idleHuntHeroController>());

        game.clickPlayBtn();
        game.showLevelResult(false);
        // Leaving after a loss keeps the sub-level at 3 and does not advance it again.
        game.clickBackBtn();
        Assert.Equal(3, data.gameSubLevel);
    }

    [Fact]
    public void aFullFuryMeterStartsRageUntilItDrains()
    {
        playAt(1, 2);
        runUntil(() => game.currMonsterList.Count > 0);
        // Damage equal to the fury maximum fills the meter at once, because fury grows by the
        // damage dealt.
        game.currMonsterList[0].Damage(game.baseFuryMaxValue);
        Engine.step(frame);
        Assert.True(find(ui.furyBtn, "furyBar").GetComponent<DOTweenAnimation>().isPlaying);
        Assert.True(find(ui.furyBtn, "hand").activeSelf);
        ui.clickFuryBtn();
        Assert.True(game.isFuryStart);
        // Rage halves the heroes' repeat delay from 0.5 to 0.25 s, and it lasts between 4.5 and
        // 5.2 s.
        Assert.Equal(0.25f, game.currHeroList[0].repeatAttackDelay);
        run(4.5f);
        Assert.True(game.isFuryStart);
        run(0.7f);
        Assert.False(game.isFuryStart);
        Assert.False(find(ui.furyBtn, "furyEffect").activeSelf);
        Assert.Equal(0.5f, game.currHeroList[0].repeatAttackDelay);
    }

    [Fact]
    public void powerChargeFillsRedYellowGreen()
    {
        game.clickPlayBtn();
        ui.startRaisePower();
        Image power = ui.powerIcon.GetComponent<Image>();
        var colors = new List<Color>();
        // 50 steps is one second; over that time the fill reaches 1 and the colour moves through
        // red, yellow and green, each colour counted once in order.
        for (int i = 0; i < 50; i++)
        {
            Engine.step(frame);
            if (power.fillAmount > 0 && !colors.Contains(power.color)) colors.Add(power.color);
        }
        Assert.Equal(new[] { Color.red, Color.yellow, Color.green }, colors);
        Assert.Equal(1f, power.fillAmount);
        ui.stopRaisePower();
        // Stopping the charge empties the fill at once.
        Assert.Equal(0f, power.fillAmount);
    }

    [Fact]
    public void theFirstLevelTutorial()
    {
        game.clickPlayBtn();
        run(1);
        Assert.True(find(ui.gamestateGrp, "mainTutorialGrp").activeSelf);
        Vector3 waiting = game.currMonsterList[0].transform.position;
        // Until the screen is touched, the first monster stays where it waits.
        Engine.touch(false);
        run(0.5f);
        Assert.Equal(waiting, game.currMonsterList[0].transform.position);
        Engine.touch(true);
        run(0.5f);
        Assert.NotEqual(waiting, game.currMonsterList[0].transform.position);
        runUntil(() => find(ui.gamestateGrp, "goodJobInfor").activeSelf);
        Assert.False(ui.resultMenu.activeSelf);
        // Tutorial 0 finishes and one monster is still left, which has to be killed to win.
        runUntil(() => game.isTutorialFinished(0) && game.currMonsterList.Count == 1);
        runUntil(() => ui.resultMenu.activeSelf);
        Assert.True(find(ui.resultMenu, "winGrp").activeSelf);
        Assert.True(game.isTutorialFinished(1));
        // After the roll finishes, continuing brings up the upgrade tutorial, and only the wall
        // upgrade at index 0 closes it.
        run(2.1f);
        game.clickContinueBtn();
        GameObject upgradeTutorial = find(ui.mainMunGrp, "tutorialUpdateGrp");
        Assert.True(upgradeTutorial.activeSelf);
        data.gameMoney = 200;
        ui.clickUpdateBtn(1);
        Assert.True(upgradeTutorial.activeSelf);
        ui.clickUpdateBtn(0);
        Assert.False(upgradeTutorial.activeSelf);
        Assert.True(game.isTutorialFinished(2));
    }

    [Fact]
    public void smallCalls()
    {
        playAt(1, 2);
        runUntil(() => Object.FindObjectsOfType<TextMeshPro>().Length > 0);
        TextMeshPro number = Object.FindObjectsOfType<TextMeshPro>()[0];
        // At hero level 1, 20 × (1000 + 1 × 20) / 1000 / 2 heroes = 10.2, which the floating
        // number shows with two decimals.
        Assert.Equal("10.20", number.text);
        Assert.Equal(game.monsterDmgNormalTxtEffect.rotation, number.transform.rotation);
        ui.showScrach();
        Assert.True(ui.scratchEffect.activeSelf);
        ui.showMoneyEffect(true);
        Assert.True(find(ui.gamestateGrp, "diamondTxtGrp/diamondNum").GetComponent<DOTweenAnimation>().isPlaying);
        ui.fightStateGrp.SetActive(false);
        ui.gamestateGrp.SetActive(false);
        ui.shopMenuGrp.SetActive(true);
        // Closing the shop brings the game state group back, and it is the only Android call made
        // after the fight state was shown.
        ui.clickShopCloseMenu();
        Assert.False(ui.shopMenuGrp.activeSelf);
        Assert.True(ui.gamestateGrp.activeSelf);
        Assert.Equal(new[] { "chaping" }, Engine.androidCalls);
    }

    [Fact]
    public void stunnedMonstersTakeSixTimesTheDamageInRedButFuryGrowsByThePlainAmount()
    {
        idleHuntMonsterController rabbit = rabbitAt(new Vector3(0, 0, 9));
        rabbit.dizzyStart();
        // A stunned rabbit takes 6 × 5 = 30 damage, leaving 10, yet fury grows by only 5.
        rabbit.Damage(5);
        Assert.Equal(10f, rabbit.currentHealth);
        Assert.Equal(5f, game.currentFuryValue);
        Engine.step(frame);
        Assert.Equal(Color.red, rabbit._renderer.colors["_Color"]);
        // The red tint is cleared again within 0.3 s.
        run(0.3f);
        Assert.False(rabbit._renderer.colors.ContainsKey("_Color"));
    }

    [Fact]
    public void aBrickWithoutDizzyBreaksWithoutStunning()
    {
        scene.bricks[0].GetComponent<drawDenfenseWallController>().isEnableDizzy = false;
        idleHuntMonsterController rabbit = rabbitAt(new Vector3(0, 0, 8), false);
        runUntil(() => !scene.bricks[0].activeSelf);
        // Once the brick breaks, a rabbit that was never stunned keeps walking and nothing
        // vibrates.
        run(0.1f);
        Assert.False(rabbit.isDizzy);
        Assert.Equal(0, Engine.vibrations);
    }

    [Fact]
    public void aBossPaysDoubleCoins()
    {
        playAt(1, 3);
        runUntil(() => game.currMonsterList.Exists(m => m.isBoss));
        int coins = game.currLevelMonsterCoin;
        game.currMonsterList.Find(m => m.isBoss).Damage(1000);
        // The boss adds 10, twice the 5 a plain kill pays.
        Assert.Equal(coins + 10, game.currLevelMonsterCoin);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "boosCrownEffect");
    }

    [Fact]
    public void theSlotRollPaysThreeTwoOrOneTimesByCoinBonusRate()
    {
        game.currLevelMonsterCoin = 10;
        data.gameLevel = 2;
        game.coinBonusRate = new[] { 1f, 1f, 1f };
        // With 10 coins at level 2 one share is 70; the roll pays 3, 2 or 1 shares by how many
        // rates are 1, giving 210, 140 and 70.
        ui.getScoreMultiResult();
        Assert.Equal(210, ui.currUIResultMoney);
        game.coinBonusRate = new[] { 1f, 1f, 0f };
        ui.getScoreMultiResult();
        Assert.Equal(140, ui.currUIResultMoney);
        game.coinBonusRate = new[] { 1f, 0f, 0f };
        ui.getScoreMultiResult();
        Assert.Equal(70, ui.currUIResultMoney);
    }

    [Fact]
    public void inkCapacityGrowsWithTheWallLevel()
    {
        data.wallLevel = 6;
        game.clickPlayBtn();
        // The ink capacity at wall level 6 is 124, and the bar starts full.
        Assert.Equal(124, game.currInkWallNum, 3);
        Assert.Equal(1f, find(ui.gamestateGrp, "InkGrp/inkProgress").GetComponent<Image>().fillAmount);
    }

    [Fact]
    public void aSlowThrowFallsAndDoesNoDamage()
    {
        idleHuntMonsterController rabbit = rabbitAt(new Vector3(0, 0, 2));
        // Thrown just under the minimum pitch power, the spear drops short: no damage, no parent,
        // and its rigidbody is left to physics.
        Bullets spear = throwSpear(new Vector3(0, 1, 0), rabbit.bodyHitPosList[0].position, game.baseMinPitchPower - 1);
        run(1);
        Assert.Equal(rabbit.startHealth, rabbit.currentHealth);
        Assert.Null(spear.transform.parent);
        Assert.False(spear.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void theLoseScreenShowsOnceAndEndsRageWhenHeroesDieTogether()
    {
        playAt(1, 2);
        Engine.step(frame);
        game.currentFuryValue = game.baseFuryMaxValue;
        ui.clickFuryBtn();
        Engine.androidCalls.Clear();
        // Both heroes die in the same frame while rage is active; the lose screen has to appear
        // only once, and the one Android call shows it.
        game.currHeroList[1].Damage(1000);
        game.currHeroList[0].Damage(1000);
        run(2);
        Assert.True(find(ui.resultMenu, "looseGrp").activeSelf);
        Assert.Single(Engine.androidCalls);
        Assert.False(game.isFuryStart);
    }

    [Fact]
    public void afterTheFirstMonsterTheTutorialWaitsNoMore()
    {
        game.tutorialSetFinished(0);
        game.clickPlayBtn();
        run(1);
        // With tutorial 0 done, the first monster moves within 9 units of the centre in a second
        // with no touch and no tutorial panel.
        Assert.True(Vector3.Distance(game.currMonsterList[0].transform.position, game.mapCenter.position) < 9);
        Assert.False(find(ui.gamestateGrp, "mainTutorialGrp").activeSelf);
    }
}
