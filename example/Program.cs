// Starts the game on the engine stand-in: a new game from 1-1, played as a player would (the calls
// are the ones the buttons make), printing what the screens show.
using System;
using UnityEngine;
using TMPro;

// Each step advances 0.02 s, so the fight's cap of 9000 steps is 180 s.
const float frame = 0.02f;
GameScene scene = GameScene.build();
idleHeroGameManager game = scene.manager;
UIController ui = scene.ui;
// gameDataInfo is a class, so this reference sees every later change the manager makes to level,
// coins and upgrades.
idleHeroGameManager.gameDataInfo data = game.gameStutasData.gameData;
Engine.step(frame);

printMainMenu();
// A new game has 0 coins, while the wall price is wallLevel 1 × 50 = 50.
ui.clickUpdateBtn(0);
Console.WriteLine("wall upgrade with " + data.gameMoney + " coins: wall level " + data.wallLevel + ", coins " + data.gameMoney);

// The loop plays level-1 sub-levels until a loss. It also stops after 1-5, because continuing from
// 1-5 moves the game to 2-1.
while (data.gameLevel == 1 && play())
{
    // The upgrade tutorial check runs when 1-2 comes up and upgrade tutorial 2 is still
    // unfinished.
    if (data.gameLevel == 1 && data.gameSubLevel == 2 && !game.isTutorialFinished(2))
    {
        printMainMenu();
        Console.WriteLine("upgrade tutorial shows: " + ui.mainMunGrp.transform.Find("tutorialUpdateGrp").gameObject.activeSelf);
        ui.clickUpdateBtn(0);
        Console.WriteLine("wall upgrade bought: wall level " + data.wallLevel + ", coins " + data.gameMoney +
                          ", upgrade tutorial shows: " + ui.mainMunGrp.transform.Find("tutorialUpdateGrp").gameObject.activeSelf);
    }
}
Console.WriteLine("final: level " + data.gameLevel + "-" + data.gameSubLevel + ", coins " + data.gameMoney);

string text(GameObject root, string path)
{
    // A path that Find cannot resolve yields null, and GetComponent then throws.
    return root.transform.Find(path).GetComponent<TMP_Text>().text;
}

void printMainMenu()
{
    Console.WriteLine(text(ui.mainMunGrp, "playButtonBg/playButton/LvelNum") + "  coins " + text(ui.canvasGrp, "coinTxtGrp/moneyNum"));
    foreach (string button in new[] { "updateInkWallrButton", "updateHeroButton", "updateDizzyButton" })
    {
        Console.WriteLine("  " + button + " " + text(ui.mainMunGrp, button + "/levelNum") + " price " + text(ui.mainMunGrp, button + "/moneyNum") +
                          (ui.mainMunGrp.transform.Find(button + "/iconUpdateNotice").gameObject.activeSelf ? "" : " (greyed)"));
    }
}

// one sub-level; true on a win
bool play()
{
    // the walls a player draws before the fight
    foreach (GameObject brick in scene.bricks)
    {
        // The bricks are set active again before each fight, whatever the last fight left them as.
        brick.SetActive(true);
    }
    game.clickPlayBtn();
    Console.WriteLine("play " + data.gameLevel + "-" + data.gameSubLevel + ": heroes " + text(ui.gamestateGrp, "heroNumTxtGrp/heroNum") +
                      ", music " + (game.bgmController.isPlaying ? "on" : "off"));
    // This snapshot means the difference printed after the loop counts only this fight's stuns.
    int vibrations = Engine.vibrations;
    float throwDamage = 0;
    // In 1-1 with tutorial 0 unfinished, clickPlayBtn queued only the first rabbit.
    bool tutorial = data.gameLevel == 1 && data.gameSubLevel == 1 && !game.isTutorialFinished(0);
    for (int i = 0; i < 9000 && !ui.resultMenu.activeSelf; i++)
    {
        // Step 50 is 1 s in. The touch lets the manager's Update call tutorialFirstStart on the
        // monsters on the field.
        if (tutorial && i == 50)
        {
            Console.WriteLine("  the rabbit waits " + Vector3.Distance(game.currMonsterList[0].transform.position, game.mapCenter.position) + " units out; tap the tutorial panel");
            Engine.touch(true);
        }
        // Fury is pressed as soon as the meter reaches 300 while rage is off.
        if (game.currentFuryValue >= game.baseFuryMaxValue && !game.isFuryStart)
        {
            ui.clickFuryBtn();
            Console.WriteLine("  fury: the heroes throw every " + game.currHero.repeatAttackDelay + " s");
        }
        Engine.step(frame);
        // A throwDamage of 0 means not yet seen, so only the first spear's damage is recorded.
        if (throwDamage == 0 && game.spearList.Count > 0)
        {
            throwDamage = game.spearList[0].GetComponent<Bullets>().attrib.currAttack;
            Console.WriteLine("  first throw: " + game.spearList[0].gameObject.name + " for " + throwDamage + " damage");
        }
        if (tutorial && ui.gamestateGrp.transform.Find("goodJobInfor").gameObject.activeSelf)
        {
            tutorial = false;
            Console.WriteLine("  good job! the second rabbit comes");
        }
    }
    // Each hero missing from the list counts a full heroMaxLifeNum, and survivors add their own
    // loss. For example, 2 started and 1 left at 60 of 100 life gives 100 + 40 = 140.
    float lifeLost = (game.currLevelHeroNum - game.currHeroList.Count) * game.heroMaxLifeNum;
    foreach (var hero in game.currHeroList)
    {
        lifeLost += hero.attrib.MaxLife - hero.attrib.currLife;
    }
    Console.WriteLine("  monsters stunned by bricks: " + (Engine.vibrations - vibrations) + ", hero life lost: " + lifeLost +
                      ", heroes left " + game.currHeroList.Count + "/" + game.currLevelHeroNum);

    string markers = "";
    for (int i = 1; i <= 5; i++)
    {
        // Builds one character per sub-level: '#' where the pass marker is active, '-' where it is
        // not.
        markers += ui.resultMenu.transform.Find("levelProcessGrp/levelNumSubBg" + i + "/passInforGrp").gameObject.activeSelf ? "#" : "-";
    }
    if (!ui.resultMenu.transform.Find("winGrp").gameObject.activeSelf)
    {
        Console.WriteLine("  lost, markers " + markers + "; back to the main menu");
        // Back keeps the same sub-level, and returning false ends the outer loop.
        game.clickBackBtn();
        return false;
    }
    Console.WriteLine("  won, markers " + markers + ", base coins " + text(ui.resultMenu, "winGrp/moneyNum"));
    // Frames are stepped until the roll reveals the continue button; clickContinueBtn hides it
    // again.
    while (!ui.resultMenu.transform.Find("winGrp/continueButton").gameObject.activeSelf)
    {
        Engine.step(frame);
    }
    Console.WriteLine("  roll: " + text(ui.resultMenu, "winGrp/moneyNum"));
    game.clickContinueBtn();
    Console.WriteLine("  continue: coins " + data.gameMoney);
    return true;
}
