/*
 * Drives the game's screen-level UI: it switches between the main menu, fight HUD, shop, result
 * and setting panels, and keeps their texts, bars and button states in step with the game manager
 * singleton. Most state lives in idleHeroGameManager.Instance. This component reads saved data and
 * runtime values from it, writes purchases, flags and settings back, and then calls
 * refreshGameStatusUI to redraw whichever panels are active. Shot charging runs on a repeating
 * Invoke that startRaisePower begins and that increaseShotPower or stopRaisePower cancels. A win
 * takes two steps: showBattleResultMenu shows the base reward and schedules getScoreMultiResult,
 * which picks a multiplier and stores the reward that uiAddMoneyEffect later credits. Children are
 * found by path with transform.Find, so renaming hierarchy objects makes those lookups return
 * null.
 */
using UnityEngine;
using DG;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
public class UIController : MonoBehaviour
{
    /// <summary>
    /// Serves two roles: it is the tick period of the repeating charge Invoke, and the divisor that
    /// turns the full-charge time into a tick count.
    /// </summary>
    private float powerInterval = 0.03f;  //蓄力条每秒增加的间隔
    public GameObject powerIcon;
    public GameObject heroLifeTxt;
    public GameObject spearNumTxt;  //所剩矛的数量
    public GameObject levleNumTxt;   //当前关卡数
    public GameObject monsterBloodBar;
    public GameObject lowBloodEffect;
    public GameObject scratchEffect;
    public GameObject resultMenu;
    public GameObject furyBtn;

    /// <summary>
    /// Holds its own coinTxtGrp with the saved money total, separate from the coin text inside
    /// gamestateGrp that refreshFuryUI recolours.
    /// </summary>
    public GameObject canvasGrp;
    public GameObject gamestateGrp;
    public GameObject fightStateGrp;
    public GameObject mainMunGrp;
    public GameObject shopMenuGrp;
    public GameObject settingMenuObj;
    public GameObject aimIcon;
    public GameObject joystick;

    public GameObject musicOptionBtn;
    public GameObject soundOptionBtn;
    public GameObject vibrateOptionBtn;

    /// <summary>
    /// True from the moment startRaisePower schedules ticks until stopRaisePower runs. Reaching
    /// full power does not clear it.
    /// </summary>
    public bool isRaisingPower;
    /// <summary>
    /// Speed added on each charge tick. It is recomputed in startRaisePower from the manager's
    /// current power limits, so it changes when those limits change between charges.
    /// </summary>
    private float powerAdd;
    public Color normalUpdateColor;
    /// <summary>
    /// Applied to an upgrade button's background in refreshGameStatusUI when the saved money is
    /// below that upgrade's price. normalUpdateColor is used otherwise.
    /// </summary>
    public Color disableUpdateColor;
    /// <summary>
    /// Final win reward chosen by getScoreMultiResult and later credited by uiAddMoneyEffect. It
    /// keeps its last value until the next win overwrites it.
    /// </summary>
    public int currUIResultMoney;
    // Start is called before the first frame update
    void Start()
    {
        isRaisingPower = false;
        // The three setting toggles use an inverted convention: isOn true means the option is off.
        // refreshSettingUI and the handlers below both follow this.
        musicOptionBtn.GetComponent<Toggle>().onValueChanged.AddListener(musicOptionClick);
        soundOptionBtn.GetComponent<Toggle>().onValueChanged.AddListener(soundEffectOptionClick);
        vibrateOptionBtn.GetComponent<Toggle>().onValueChanged.AddListener(vibrateOptionClick);

        // Music stays paused at start-up. showFightStartMenu and musicOptionClick are the only
        // places here that start it.
        idleHeroGameManager.Instance.bgmController.Pause();

     }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void showFightStartMenu() {
        resultMenu.SetActive(false);

        // The fight HUD must be active before refreshGameStatusUI runs at the end, because that
        // method only fills the HUD while gamestateGrp.activeSelf is true.
        gamestateGrp.SetActive(true);
        // The first tutorial step appears only on sub-level 1-1 and only while tutorial 0 is
        // unfinished.
        if (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel==1 &&
            idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel==1&&
            !idleHeroGameManager.Instance.isTutorialFinished(0)) {

            gamestateGrp.transform.Find("mainTutorialGrp").gameObject.SetActive(true);
        }
        // The canvas-level coin display is hidden during a fight. showMainMenu and
        // showBattleResultMenu turn it back on.
        canvasGrp.transform.Find("coinTxtGrp").gameObject.SetActive(false);
        // Follows the saved music setting. Play is skipped when the track is already playing, so
        // re-entering a fight does not restart it.
        if (idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn) {
            if (!idleHeroGameManager.Instance.bgmController.isPlaying)
            {
                 idleHeroGameManager.Instance.bgmController.Play();

            }

        }
        else {
            idleHeroGameManager.Instance.bgmController.Pause();
        }

        refreshGameStatusUI();

    }
    public void showAimIcon() {

    }
    //判定是否手机被按住
    public bool getMobileTouched() {
        // Returns true only for a touch that began this frame over a UI element, as the
        // EventSystem reports it. Touches held from earlier frames and touches over the game world
        // give false.
        for (var i = 0; i < Input.touchCount; ++i)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.phase == TouchPhase.Began && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                return true;
            }
        }
        return false;
    }
    public void startRaisePower() {
        // Charging starts only from an empty bar. stopRaisePower resets the fill to 0, so repeated
        // presses during a charge cannot stack extra InvokeRepeating calls.
        if (powerIcon.GetComponent<Image>().fillAmount == 0f)
        {
            isRaisingPower = true;
             // The first tick fires one interval later. That is why powerAdd and the starting
             // speed, set just after, are ready before increaseShotPower first runs.
             InvokeRepeating("increaseShotPower", powerInterval, powerInterval);
             // Spreads the range from base to max power over fullTime / interval ticks. Example:
             // max 30, base 10, fullTime 1.2 s and interval 0.03 s give 40 ticks of 0.5 each, so
             // the speed reaches 30 after about 1.2 s.
             powerAdd = (idleHeroGameManager.Instance.currMaxPower - idleHeroGameManager.Instance.basePower) / (idleHeroGameManager.Instance.currFullPowrTime / powerInterval);
            // Each charge starts the hero's shot speed from the base value, not from whatever the
            // last shot used.
            idleHeroGameManager.Instance.currHero.currShotSpeed = idleHeroGameManager.Instance.basePower;
        }
        
    }
    //对矛的发射速度进行操作
    public void increaseShotPower() {
        idleHeroGameManager.Instance.currHero.currShotSpeed += powerAdd;
        // Overshoot is clamped to the maximum and ticking stops. The shot speed then stays at full
        // power until stopRaisePower clears the bar.
        if (idleHeroGameManager.Instance.currHero.currShotSpeed > idleHeroGameManager.Instance.currMaxPower) {
            idleHeroGameManager.Instance.currHero.currShotSpeed = idleHeroGameManager.Instance.currMaxPower;
            CancelInvoke("increaseShotPower");
        }
        // The bar shows speed as a fraction of the maximum, so it starts at base/max rather than
        // 0. For example, base 10 and max 30 start it near 0.33.
        powerIcon.GetComponent<Image>().fillAmount = idleHeroGameManager.Instance.currHero.currShotSpeed / idleHeroGameManager.Instance.currMaxPower;
        //change color
        if (idleHeroGameManager.Instance.currHero.currShotSpeed <= idleHeroGameManager.Instance.currMaxPower / 3f)
        {
            powerIcon.GetComponent<Image>().color = Color.red;
        }
        else if (idleHeroGameManager.Instance.currHero.currShotSpeed <= 2 * idleHeroGameManager.Instance.currMaxPower / 3f
            && idleHeroGameManager.Instance.currHero.currShotSpeed > idleHeroGameManager.Instance.currMaxPower / 3f)
        {
            powerIcon.GetComponent<Image>().color = Color.yellow;
        }
        else if (idleHeroGameManager.Instance.currHero.currShotSpeed > 2 * idleHeroGameManager.Instance.currMaxPower / 3f
            && idleHeroGameManager.Instance.currHero.currShotSpeed <= idleHeroGameManager.Instance.currMaxPower)
        {
            powerIcon.GetComponent<Image>().color = Color.green;
        }        
    }
    //停止蓄力
    public void stopRaisePower()
    {
        // Only stops the ticking and empties the bar. currShotSpeed keeps its last value for
        // whatever fires the spear.
        CancelInvoke("increaseShotPower");
        powerIcon.GetComponent<Image>().fillAmount = 0f;
        isRaisingPower = false;
    }
    public void showMainMenu() {
        resultMenu.SetActive(false);
        mainMunGrp.SetActive(true);
        canvasGrp.transform.Find("coinTxtGrp").gameObject.SetActive(true);
        // Music is paused on the main menu whatever the music setting is.
        idleHeroGameManager.Instance.bgmController.Pause();
        // The upgrade tutorial appears only on sub-level 1-2, after tutorials 0 and 1 are done and
        // while tutorial 2 is not. clickUpdateBtn checks the same condition to dismiss it.
        if (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel == 1 &&
            idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel == 2 &&
            idleHeroGameManager.Instance.isTutorialFinished(0)&&
            idleHeroGameManager.Instance.isTutorialFinished(1) &&
            !idleHeroGameManager.Instance.isTutorialFinished(2)) {

            mainMunGrp.transform.Find("tutorialUpdateGrp").gameObject.SetActive(true);
        }
        refreshGameStatusUI();
    }
    public void refreshFuryUI() {
        // Fill is current fury over the maximum, so a full meter gives 1.
        furyBtn.transform.Find("furyBar").gameObject.GetComponent<Image>().fillAmount = idleHeroGameManager.Instance.currentFuryValue / idleHeroGameManager.Instance.baseFuryMaxValue;
        if (idleHeroGameManager.Instance.isFuryStart)
        {
            // While fury is active this method is what ends it: once the value drains to 0 or
            // below, it clears the flag, hides the effect and tells the hunts to stop fury.
            if (idleHeroGameManager.Instance.currentFuryValue <= 0f)
            {
                idleHeroGameManager.Instance.isFuryStart = false;
                furyBtn.transform.Find("furyEffect").gameObject.SetActive(false);
                idleHeroGameManager.Instance.allHuntsFuryStop();
            }
        }
        else if (idleHeroGameManager.Instance.currentFuryValue >= idleHeroGameManager.Instance.baseFuryMaxValue&&
            !furyBtn.transform.Find("furyEffect").gameObject.activeSelf) {
            furyBtn.transform.Find("furyBar").gameObject.GetComponent<DOTweenAnimation>().DOPlay();
            furyBtn.transform.Find("hand").gameObject.SetActive(true);

        }

        // Both HUD currency numbers turn red for the whole fury period and white otherwise.
        if (idleHeroGameManager.Instance.isFuryStart)
        {
            gamestateGrp.transform.Find("coinTxtGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.red;
            gamestateGrp.transform.Find("diamondTxtGrp/diamondNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.red;
        }
        else {
            gamestateGrp.transform.Find("coinTxtGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
            gamestateGrp.transform.Find("diamondTxtGrp/diamondNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
        }
            
    }

    public  void clickFuryBtn(){
        // Fury starts only with a full meter and no fury already running. Other taps change
        // nothing except the Android call below.
        if (idleHeroGameManager.Instance.currentFuryValue >= idleHeroGameManager.Instance.baseFuryMaxValue &&
            !idleHeroGameManager.Instance.isFuryStart) {
            furyBtn.transform.Find("hand").gameObject.SetActive(false);
            idleHeroGameManager.Instance.isFuryStart = true;
            idleHeroGameManager.Instance.allHuntsFuryStart();
            furyBtn.transform.Find("furyEffect").gameObject.SetActive(true);
            // Pauses the pulsing bar tween that refreshFuryUI started when the meter filled.
            furyBtn.transform.Find("furyBar").gameObject.GetComponent<DOTweenAnimation>().DOPause();
        }
        // Runs on every tap, including ones that did not start fury.
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }
    public void showMoneyEffect(bool isDiamond) {
        if (isDiamond)
        {
            // DORestart replays the number's tween from its beginning, so rapid pickups restart
            // the effect rather than queue it.
            gamestateGrp.transform.Find("diamondTxtGrp/diamondNum").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        }
        else
        {
            gamestateGrp.transform.Find("coinTxtGrp/moneyNum").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        }
    }
    public void refreshGameStatusUI() {
        // The canvas coin text is updated on every call, whatever panel is showing.
        canvasGrp.transform.Find("coinTxtGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney.ToString();
        //底部关卡进度显示
        if (gamestateGrp.activeSelf)
        {
            // Saved level and sub-level are 1-based, so 1 is subtracted to index the config
            // arrays. The total counts regular enemies plus bosses of the current sub-level.
            int allEnemyNum = idleHeroGameManager.Instance.levelConfigs[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1].subLevelConfigs[idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel - 1].enemyConfigs.Length;
            allEnemyNum += idleHeroGameManager.Instance.levelConfigs[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1].subLevelConfigs[idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel - 1].bossEnemyConfigs.Length;
            // The number of active timers is taken as the number of enemies left. Example: 8
            // enemies + 2 bosses = 10 total, 4 timers give 6 killed and a fill of 0.6.
            int alreadyKillNum = allEnemyNum - stg3DTime.time.getTimersCount();
            float fillValue = (float)alreadyKillNum / allEnemyNum;
            //显示敌人数量进度
            gamestateGrp.transform.Find("progrssGrp").gameObject.GetComponent<EnergyBar>().ValueF = fillValue;
            // The wall capacity grows by 4% of the base per wall level. Example: base 50 at wall
            // level 5 gives 50 × 1200 / 1000 = 60.
            float maxInkNum = idleHeroGameManager.Instance.baseInkWallNum * ((1000 + idleHeroGameManager.Instance.gameStutasData.gameData.wallLevel*40)/1000f);
            gamestateGrp.transform.Find("InkGrp/inkProgress").gameObject.GetComponent<Image>().fillAmount = idleHeroGameManager.Instance.currInkWallNum / maxInkNum;
            // Shows the current number of heroes with an "x" prefix.
            gamestateGrp.transform.Find("heroNumTxtGrp/heroNum").gameObject.GetComponent<TextMeshProUGUI>().text = "x" + idleHeroGameManager.Instance.currHeroList.Count.ToString();
        }
        if (mainMunGrp.activeSelf)
        {
            // Upgrade indices follow one mapping used here and in clickUpdateBtn: 0 is the ink
            // wall, 1 the hero, and 2 dizzy.
            mainMunGrp.transform.Find("playButtonBg/playButton/LvelNum").gameObject.GetComponent<TextMeshProUGUI>().text = "关卡 " + idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel.ToString() + "-" + idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel.ToString();
            mainMunGrp.transform.Find("updateInkWallrButton/levelNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.gameStutasData.gameData.wallLevel.ToString() + ".级";
            mainMunGrp.transform.Find("updateHeroButton/levelNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.gameStutasData.gameData.heroLevel.ToString() + ".级." ;
            mainMunGrp.transform.Find("updateDizzyButton/levelNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.gameStutasData.gameData.dizzyLevel.ToString() + ".级";
            mainMunGrp.transform.Find("updateInkWallrButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.currLevelUpMoney(0).ToString();
            mainMunGrp.transform.Find("updateHeroButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.currLevelUpMoney(1).ToString();
            mainMunGrp.transform.Find("updateDizzyButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.currLevelUpMoney(2).ToString();
            // Each upgrade button is greyed out, loses its notice icon and shows a red price when
            // the saved money is below its price. Otherwise it gets the normal colour, the icon
            // and a white price.
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney < idleHeroGameManager.Instance.currLevelUpMoney(0))
            {
                mainMunGrp.transform.Find("updateInkWallrButton").gameObject.GetComponent<Image>().color = disableUpdateColor;
                mainMunGrp.transform.Find("updateInkWallrButton/iconUpdateNotice").gameObject.SetActive(false);
                mainMunGrp.transform.Find("updateInkWallrButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.red;

            }
            else {
                mainMunGrp.transform.Find("updateInkWallrButton").gameObject.GetComponent<Image>().color = normalUpdateColor;
                mainMunGrp.transform.Find("updateInkWallrButton/iconUpdateNotice").gameObject.SetActive(true);
                mainMunGrp.transform.Find("updateInkWallrButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
            }
            //Hero升级钱不足时的显示
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney < idleHeroGameManager.Instance.currLevelUpMoney(1))
            {
                mainMunGrp.transform.Find("updateHeroButton").gameObject.GetComponent<Image>().color = disableUpdateColor;
                mainMunGrp.transform.Find("updateHeroButton/iconUpdateNotice").gameObject.SetActive(false);
                mainMunGrp.transform.Find("updateHeroButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.red;

            }
            else
            {
                mainMunGrp.transform.Find("updateHeroButton").gameObject.GetComponent<Image>().color = normalUpdateColor;
                mainMunGrp.transform.Find("updateHeroButton/iconUpdateNotice").gameObject.SetActive(true);
                mainMunGrp.transform.Find("updateHeroButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
            }
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney < idleHeroGameManager.Instance.currLevelUpMoney(2))
            {
                mainMunGrp.transform.Find("updateDizzyButton").gameObject.GetComponent<Image>().color = disableUpdateColor;
                mainMunGrp.transform.Find("updateDizzyButton/iconUpdateNotice").gameObject.SetActive(false);
                mainMunGrp.transform.Find("updateDizzyButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.red;

            }
            else
            {
                mainMunGrp.transform.Find("updateDizzyButton").gameObject.GetComponent<Image>().color = normalUpdateColor;
                mainMunGrp.transform.Find("updateDizzyButton/iconUpdateNotice").gameObject.SetActive(true);
                mainMunGrp.transform.Find("updateDizzyButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
            }


        }
        // The shop shows the same saved money total as the canvas coin text.
        if (shopMenuGrp.activeSelf) {
            shopMenuGrp.transform.Find("moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney.ToString();
        }
        
    }
    public void refreshResultMenu() { 
    
    }
    public void clickAdsBonusBtn() { 
    
    }
    public void clickUpdateBtn(int index) {
        //响应主界面上升级按钮
        int needMoneyNum = idleHeroGameManager.Instance.currLevelUpMoney(index);
        if (index == 0)
        {
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney >= needMoneyNum)
            {
                // Money is spent before the level-up call, so the manager sees the reduced
                // balance. An index other than 0–2, or too little money, changes nothing but still
                // refreshes the UI.
                idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney -= needMoneyNum;
                idleHeroGameManager.Instance.updateInkLevel();
                // Buying the first ink wall upgrade under the conditions that showMainMenu uses to
                // show the tutorial hides it and records tutorial 2 as finished.
                if (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel == 1 &&
                    idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel == 2 &&
                    idleHeroGameManager.Instance.isTutorialFinished(0) &&
                    idleHeroGameManager.Instance.isTutorialFinished(1) &&
                    !idleHeroGameManager.Instance.isTutorialFinished(2))
                {
                    mainMunGrp.transform.Find("tutorialUpdateGrp").gameObject.SetActive(false);
                    idleHeroGameManager.Instance.tutorialSetFinished(2);

                }
            }
        }
        else if (index == 1)
        {
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney >= needMoneyNum)
            {
                idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney -= needMoneyNum;
                idleHeroGameManager.Instance.updateHeroLevel();
            }
        }
        else if (index == 2)
        {
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney >= needMoneyNum)
            {
                idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney -= needMoneyNum;
                idleHeroGameManager.Instance.updateDizzyLevel();
            }
        }
        
        refreshGameStatusUI();
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }
    //展示英雄进入墨水前的特效
    public void showScrach() { 
        // Gives each scratch effect a random rotation around the screen axis from 0 to 360
        // degrees.
        float randomAngle = Random.Range(0f, 360f);
        scratchEffect.SetActive(true);
        scratchEffect.transform.localEulerAngles = new Vector3(0, 0, randomAngle);
    }
    public void clickShopCloseMenu() {
        // Closing the shop brings the HUD group back only when the fight-state group is not
        // active.
        if (!fightStateGrp.activeSelf) {
            gamestateGrp.SetActive(true);
        }
        shopMenuGrp.SetActive(false);
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    //战斗胜利 展示完成结算界面
    public void showBattleResultMenu(bool isSucceed) {
        //出现结算界面
        canvasGrp.transform.Find("coinTxtGrp").gameObject.SetActive(true);
        resultMenu.SetActive(true);
        // The HUD is hidden, and both win and lose groups start hidden so that only one is
        // switched on below.
        gamestateGrp.SetActive(false);
        resultMenu.transform.Find("looseGrp").gameObject.SetActive(false);
        resultMenu.transform.Find("winGrp").gameObject.SetActive(false);
        idleHeroGameManager.Instance.bgmController.Pause();
        resultMenu.transform.Find("levelProcessGrp/levelNumBg/levelTxt").gameObject.GetComponent<Text>().text = idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel.ToString();
        // Updates five sub-level markers named levelNumSubBg1 to levelNumSubBg5. Earlier
        // sub-levels show their pass marker, later ones hide it, and the current one shows it only
        // on success. Example: sub-level 3 won gives markers 1–3 on; lost gives only 1–2 on.
        for (int i = 0; i < 5; i++) {
            if (i + 1 == idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel)
            {
                //当前关卡
                if (isSucceed)
                {
                    //过关展示插旗帜那一类动效
                    resultMenu.transform.Find("levelProcessGrp/levelNumSubBg"+(i+1).ToString()+"/passInforGrp").gameObject.SetActive(true);

                }
                else {
                    resultMenu.transform.Find("levelProcessGrp/levelNumSubBg" + (i + 1).ToString() + "/passInforGrp").gameObject.SetActive(false);

                }
                   

            }
            else if (i + 1 < idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel)
            {
                //已经通过关卡
                resultMenu.transform.Find("levelProcessGrp/levelNumSubBg" + (i + 1).ToString() + "/passInforGrp").gameObject.SetActive(true);
            }
            else {
                //还没通过的
                resultMenu.transform.Find("levelProcessGrp/levelNumSubBg" + (i + 1).ToString() + "/passInforGrp").gameObject.SetActive(false);
            }
        }
        
        if (isSucceed)
        {
            // Starts the three slot tweens spinning. getScoreMultiResult stops them two seconds
            // later.
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").gameObject.GetComponent<DOTweenAnimation>().DORestart();
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").gameObject.GetComponent<DOTweenAnimation>().DORestart();
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").gameObject.GetComponent<DOTweenAnimation>().DORestart();
            resultMenu.transform.Find("winGrp").gameObject.SetActive(true);
            // Base win reward: base coins plus this level's monster coins plus 10 for each level
            // after the first. For example, level 3 adds 20. getScoreMultiResult recomputes the
            // same sum, so the two must stay identical.
            int baseCoin = idleHeroGameManager.Instance.baseCoinNum + idleHeroGameManager.Instance.currLevelMonsterCoin + (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel-1)*10;
            resultMenu.transform.Find("winGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = "+"+ baseCoin.ToString();
            // Picks the multiplier after a two-second delay. The continue button that this method
            // does not show is switched on only there.
            Invoke("getScoreMultiResult", 2f);

            // Restarting then pausing the money tween resets it to its start and holds it there
            // until getScoreMultiResult plays it.
            resultMenu.transform.Find("winGrp/moneyNum").gameObject.GetComponent<DOTweenAnimation>().DORestart();
            resultMenu.transform.Find("winGrp/moneyNum").gameObject.GetComponent<DOTweenAnimation>().DOPause();
        }
        else {
            resultMenu.transform.Find("looseGrp").gameObject.SetActive(true);
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");

    }
    //得到胜利倍率，并修改界面
    public void getScoreMultiResult() { 
        // Restart followed by pause snaps each slot tween back to its start and freezes it, so the
        // positions set below are not overwritten by a running tween.
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").gameObject.GetComponent<DOTweenAnimation>().DOPause();
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").gameObject.GetComponent<DOTweenAnimation>().DOPause();
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").gameObject.GetComponent<DOTweenAnimation>().DOPause();
        float randomSelect = Random.Range(0f, 1f);
        int baseCoin = idleHeroGameManager.Instance.baseCoinNum + idleHeroGameManager.Instance.currLevelMonsterCoin + (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1) * 10;
        // Rates are checked as thresholds from highest multiplier down on one random draw.
        // Example: coinBonusRate[2] = 0.1 and [1] = 0.4 give ×3 for draws below 0.1, ×2 for
        // 0.1–0.4 and ×1 otherwise.
        if (randomSelect < idleHeroGameManager.Instance.coinBonusRate[2])
        {
            // The chosen score image is placed at the centre of the slot and the other two 102.5
            // units above and below it.
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").localPosition = new Vector3(0, 0, 0);
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").localPosition = new Vector3(0, 102.5f, 0);
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").localPosition = new Vector3(0, -102.5f, 0);
            currUIResultMoney= 3* baseCoin;
        }
        else if (randomSelect < idleHeroGameManager.Instance.coinBonusRate[1])
        {
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").localPosition = new Vector3(0, 0, 0);
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").localPosition = new Vector3(0, 102.5f, 0);
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").localPosition = new Vector3(0, -102.5f, 0);
            currUIResultMoney = 2 * baseCoin;
        }
        else
        {
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").localPosition = new Vector3(0, 0, 0);
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").localPosition = new Vector3(0, 102.5f, 0);
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").localPosition = new Vector3(0, -102.5f, 0);
            currUIResultMoney = baseCoin;
        }
        resultMenu.transform.Find("winGrp/continueButton").gameObject.SetActive(true);
        // Replaces the base reward text with the multiplied amount. Money is not credited here:
        // that waits for uiAddMoneyEffect.
        resultMenu.transform.Find("winGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = "+"+currUIResultMoney.ToString();
        resultMenu.transform.Find("winGrp/moneyNum").gameObject.GetComponent<DOTweenAnimation>().DOPlay();

        refreshGameStatusUI();

    }
    //增加不广告的收益
    public void uiAddMoneyEffect() {
        // Credits whatever currUIResultMoney holds, so it must follow getScoreMultiResult. Called
        // before any win, it adds 0 or the previous result.
        idleHeroGameManager.Instance.gameAddMoney(currUIResultMoney,false);
        refreshGameStatusUI();
    }
    public void resetUI() {

    }
    //设置菜单相关
    public void openSettingMenu() {
        settingMenuObj.SetActive(true);
        refreshSettingUI();
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }
    public void refreshSettingUI() {
        // Only updates the toggles while the menu is visible. Since the isOn setter raises
        // onValueChanged when the value changes, the handlers registered in Start can run from
        // here too.
        if (settingMenuObj.activeSelf) {
            if (idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn)
            {
                // A saved "on" setting shows as an unchecked toggle, and an "off" setting as a
                // checked one.
                musicOptionBtn.GetComponent<Toggle>().isOn = false;
            }
            else {
                musicOptionBtn.GetComponent<Toggle>().isOn = true;
            }
            if (idleHeroGameManager.Instance.gameStutasData.gameData.isSoundOn)
            {
                soundOptionBtn.GetComponent<Toggle>().isOn = false;
            }
            else {
                soundOptionBtn.GetComponent<Toggle>().isOn = true;
            }
            if (idleHeroGameManager.Instance.gameStutasData.gameData.isVibrateOn)
            {
                vibrateOptionBtn.GetComponent<Toggle>().isOn = false;
            }
            else {
                vibrateOptionBtn.GetComponent<Toggle>().isOn = true;
            }

        }
    }
    public void musicOptionClick(bool isOn) {
        if (!isOn)
        {
            // Turning music on starts playback only during a fight and only if it is not already
            // playing. The saved flag is set either way, so showFightStartMenu can start it later.
            if (!idleHeroGameManager.Instance.bgmController.isPlaying&&
                fightStateGrp.activeSelf)
            {
                idleHeroGameManager.Instance.bgmController.Play();

            }
            idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn = true;
        }
        else {
            idleHeroGameManager.Instance.bgmController.Pause();
            idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn = false;
        }
        
        CallAndroidUtil.GetInstance.CallAndroid("chaping");

    }
    public void soundEffectOptionClick(bool isOn) {
        if (!isOn)
        {
            // AudioListener.pause mutes every audio source in the scene at once, not just effects.
            AudioListener.pause = false;
            // The Background_on child is shown only while sound is on.
            soundOptionBtn.transform.Find("Background_on").gameObject.SetActive(true);
            idleHeroGameManager.Instance.gameStutasData.gameData.isSoundOn = true;
        }
        else
        {
            AudioListener.pause = true;
            soundOptionBtn.transform.Find("Background_on").gameObject.SetActive(false);
            idleHeroGameManager.Instance.gameStutasData.gameData.isSoundOn = false;
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");

    }
    /// <summary>
    /// 震动
    /// </summary>
    public void vibrateOptionClick(bool isOn)
    {

        if (!isOn)
        {
           
            // Keeps the manager's runtime flag and the saved setting in step, so vibration works
            // right away and is kept after the game restarts.
            idleHeroGameManager.Instance.isPhoneVibrate = true;
            idleHeroGameManager.Instance.gameStutasData.gameData.isVibrateOn = true;
        }
        else
        {
            idleHeroGameManager.Instance.isPhoneVibrate = false;
            idleHeroGameManager.Instance.gameStutasData.gameData.isVibrateOn = false;

        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");

    }
}
