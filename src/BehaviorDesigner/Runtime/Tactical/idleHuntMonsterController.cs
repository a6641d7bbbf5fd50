/*
 * Runs an animal enemy that moves on a NavMeshAgent toward the map centre, then chases and attacks
 * the nearest living hero. On enable it resets health and, outside the first tutorial level,
 * starts running; in that level tutorialFirstStart starts the run instead. Bears re-aim every 0.6
 * s at a jittered point along the line from oriBurnPos to the centre. Near the centre, Update
 * calls findAtkHero each frame. An animation event calls attackHero to hurt the chosen hero.
 * Touching a wall brick can stun the monster, and a stunned monster takes six times the damage.
 * Damage also fills the manager's fury value. At zero health dead() pays coins, may end the level,
 * and schedules deadOut. OnDisable restores the scale, speed, acceleration and material so the
 * pooled instance can be reused.
 */
using System.Collections.Generic;
using UnityEngine;
using EnergyBarToolkit;
using UnityEngine.UI;
using DarkTonic.CoreGameKit;
using TMPro;
using BehaviorDesigner.Runtime.Tactical;
using System;

using Random = UnityEngine.Random;

namespace BehaviorDesigner.Runtime.Tactical
{
    public class idleHuntMonsterController : MonoBehaviour, IDamageable
    {
        /// <summary>
        /// Health on every enable and ResetHealth; the energy bar shows currentHealth as a fraction
        /// of this value.
        /// </summary>
        public float startHealth = 1000000f;

        public ENEMY_TYPE enemyType;

        public Animator animator;

        [SerializeField] public float baseAttkNum;

        [SerializeField] public float baseDizzyTime;

        public bool isDizzy = false;

        public bool isDamaged = false;

        public bool isBoss = false;

        [SerializeField] public float currentHealth;

        [SerializeField] public int coinWorth;

        public Rigidbody[] bodyParts;
        public List<Transform> bodyHitPosList;

        public UnityEngine.AI.NavMeshAgent navMeshAgent;

        public GameObject boosCrown;
        public GameObject bossEffect;

        public GameObject  dizzyEffect;

        /// <summary>
        /// Scale and agent speed are captured in Awake, and acceleration in Start; OnDisable puts
        /// the scale, speed and acceleration back.
        /// </summary>
        public Vector3 oriScale;

        public float oriSpeed;
        public float oriAccelration;

        public bool isTutorialMode;

        public Renderer _renderer;

        /// <summary>
        /// _propBlock is used for the red damage tint, and _Ori_propBlock holds the renderer's
        /// untinted properties.
        /// </summary>
        private MaterialPropertyBlock _propBlock;
        private MaterialPropertyBlock _Ori_propBlock;

        public GameObject currAtkHero;

        public Vector3 currDestinationPos;

        /// <summary>
        /// Start point of the bear's lerp toward the map centre.
        /// </summary>
        public Vector3 oriBurnPos;
        /// <summary>
        /// Bear progress along that lerp. It grows by 0.1–0.25 per bearChangeDir call and is reset
        /// on disable. Vector3.Lerp clamps it at 1, so after 4 to 10 calls the bear heads for the
        /// centre itself.
        /// </summary>
        private float lerpT;

        /// <summary>
        /// Scratch collections that findAtkHero clears and rebuilds on every search.
        /// </summary>
        public List<float> rabbitRunDistList;

        public Dictionary<float, idleHuntHeroController> rabbitRunDistDic;

        void Awake()
        {
            currentHealth = startHealth;
            oriScale = this.transform.localScale;
            // The agent must sit on this object, because its speed is read right away.
            navMeshAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
            oriSpeed = navMeshAgent.speed;

            animator = GetComponent<Animator>();

            _propBlock = new MaterialPropertyBlock();
            _Ori_propBlock = new MaterialPropertyBlock();
        }

        private void OnEnable()
        {
            currentHealth = startHealth;
            isTutorialMode = false;

            // Without a spawned energy bar instance, neither the bar reset nor the run start
            // happens on this enable.
            if (GetComponent<EnergyBarSpawnerUGUI>() != null && GetComponent<EnergyBarSpawnerUGUI>().instance != null)
            {
                GetComponent<EnergyBarSpawnerUGUI>().instance.GetComponent<EnergyBar>().ValueF = currentHealth / startHealth;

                // Skipped only on level 1-1 while tutorial 0 is unfinished.
                if (!(idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel == 1 && idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel == 1 && !idleHeroGameManager.Instance.isTutorialFinished(0)))
                {
                    runStart();

                    currDestinationPos = idleHeroGameManager.Instance.mapCenter.position;

                    navMeshAgent.SetDestination(currDestinationPos);

                    if (enemyType == ENEMY_TYPE.BEAR)
                    {
                        // A first delay of 0 gives the bear its first jittered destination
                        // immediately.
                        InvokeRepeating("bearChangeDir",0,0.6f);
                    }
                }
            }
        }

        private void OnDisable()
        {
            transform.localScale = oriScale;

            boosCrown.SetActive(false);
            bossEffect.SetActive(false);

            lerpT = 0;

            if (navMeshAgent != null)
            {
                // Restores the original speed on disable.
                navMeshAgent.speed = oriSpeed;
            }

            dizzyEffect.SetActive(false);
            if (isDizzy) {
                dizzyEffect.SetActive(false);

                // if extence ,stop
                if (currentHealth > 0 && navMeshAgent != null)
                {
                    // On the dizzy path, a monster disabled with health left also has its agent
                    // stopped.
                    navMeshAgent.isStopped = true;
                }
                isDizzy = false;
            }
            if (isDamaged) {
                isDamaged = false;
            }

            // Removes any red tint before reuse.
            _renderer.SetPropertyBlock(_Ori_propBlock);

            // Only the 1000 set by dizzyStart or dead is undone here; the 30 set by findAtkHero is
            // not.
            if (navMeshAgent.acceleration == 1000)
            {
                navMeshAgent.acceleration = oriAccelration;
            }

            // Drops pending dizzyEnd, damageEffectIntervalEnd, bearChangeDir and deadOut calls.
            CancelInvoke();
            currAtkHero = null;

            isBoss = false;
        }

        // Start is called before the first frame update
        void Start()
        {
            // Hit points are the rigidbodies tagged animalsBody or animalsHead; heroes aim at a
            // random one of them.
            bodyParts = GetComponentsInChildren<Rigidbody>();
            bodyHitPosList = new List<Transform>();
            for (int i = 0; i < bodyParts.Length; i++)
            {
                if (bodyParts[i].gameObject.tag == "animalsBody" || bodyParts[i].gameObject.tag == "animalsHead") {
                    bodyHitPosList.Add(bodyParts[i].gameObject.transform);
                }
            }


            // Captured once, before any tint, so dizzyEnd, damageEffectIntervalEnd and OnDisable
            // can restore it.
            _renderer.GetPropertyBlock(_Ori_propBlock);

            oriAccelration = navMeshAgent.acceleration;

            rabbitRunDistDic = new Dictionary<float, idleHuntHeroController>();
            rabbitRunDistList = new List<float>();
        }

        // Update is called once per frame
        void Update()
        {
            if (isDizzy)
            {
                // The red tint is reapplied every frame while the monster is dizzy and damaged;
                // damageEffectIntervalEnd clears isDamaged 0.2 s after the hit.
                if (isDamaged)
                {
                    _renderer.GetPropertyBlock(_propBlock);

                    _propBlock.SetColor("_Color", Color.red);

                    _renderer.SetPropertyBlock(_propBlock);
                }
            }

            // Within 1.5 units of the map centre the monster switches from running to the centre
            // to chasing a hero, checked every frame; a dead monster attacks no more during its
            // death delay.
            if (IsAlive() && Vector3.Distance(transform.position, idleHeroGameManager.Instance.mapCenter.position) < 1.5f)
            {
                findAtkHero();
            }
        }

        /// <summary>
        /// Tutorial counterpart of the run start in OnEnable; isTutorialMode makes repeated calls
        /// do nothing until the next enable.
        /// </summary>
        public void tutorialFirstStart() {
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel == 1 && idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel == 1 && !idleHeroGameManager.Instance.isTutorialFinished(0))
            {
                if (isTutorialMode) { 
                    return;
                }

                isTutorialMode = true;

                runStart();

                currDestinationPos =  idleHeroGameManager.Instance.mapCenter.position;

                navMeshAgent.SetDestination(currDestinationPos);

                if (enemyType == ENEMY_TYPE.BEAR)
                {
                    InvokeRepeating("bearChangeDir", 0, 0.6f);
                }

            }
        }
        public void bearChangeDir() {
            // Example: two steps of 0.15 give lerpT 0.3, so the target is 30% of the way from
            // oriBurnPos to the centre, shifted up to 1 unit along z.
            float lerpStep = Random.Range(0.1f, 0.25f);

            lerpT += lerpStep;

            currDestinationPos = Vector3.Lerp(oriBurnPos, idleHeroGameManager.Instance.mapCenter.position, lerpT);

            float zOffset = Random.Range(-1f, 1f);
            currDestinationPos = new Vector3(currDestinationPos.x, currDestinationPos.y, currDestinationPos.z + zOffset);
            navMeshAgent.SetDestination(currDestinationPos);
        }

        public void findAtkHero() {
            // A new target is searched for only when there is none or it is inactive; otherwise
            // the else branch handles the current hero.
            if (currAtkHero == null  || !currAtkHero.activeSelf)
            {
                if (enemyType == ENEMY_TYPE.BEAR)
                {
                    CancelInvoke("bearChangeDir");   
                }

                if (GetComponent<UnityEngine.AI.NavMeshAgent>().hasPath) {
                    GetComponent<UnityEngine.AI.NavMeshAgent>().ResetPath();
                }

                rabbitRunDistDic.Clear();
                rabbitRunDistList.Clear();

                if (idleHeroGameManager.Instance.currHeroList.Count == 0)
                {
                    return;
                }

                float disNum=0;
                for (int i = 0; i < idleHeroGameManager.Instance.currHeroList.Count; i++)
                {
                    // The tiny per-index offset separates equal distances, so they become separate
                    // keys: two heroes both 2.0 away become 2.0 and 2.000001, and the earlier one
                    // in the list wins after sorting.
                    disNum = Vector3.Distance(idleHeroGameManager.Instance.currHeroList[i].transform.position, transform.position) + i*0.000001f;

                    if (!rabbitRunDistDic.ContainsKey(disNum)) { 
                        rabbitRunDistDic.Add(disNum, idleHeroGameManager.Instance.currHeroList[i]);
                    }
                    if (!rabbitRunDistList.Contains(disNum))
                    {
                        rabbitRunDistList.Add(disNum);
                    }
                }

                // Ascending sort puts the nearest hero at index 0, and its key is always in the
                // dictionary.
                rabbitRunDistList.Sort();

                rabbitRunDistDic.TryGetValue(rabbitRunDistList[0], out idleHuntHeroController curr);

                currAtkHero = curr.gameObject;

                currDestinationPos = currAtkHero.transform.position;

                // The destination is the hero's position at selection time; the else branch does
                // not refresh it.
                navMeshAgent.SetDestination(currDestinationPos);

            }
            else {
                if (!isDizzy)
                {
                    // A chasing monster uses acceleration 30.
                    navMeshAgent.acceleration = 30f;

                    if (currAtkHero.activeSelf && currAtkHero.GetComponent<idleHuntHeroController>().attrib.currLife > 0) {
                        // Within 0.5 units only the attack animation starts; damage comes from the
                        // attackHero event.
                        if (Vector3.Distance(transform.position, currAtkHero.transform.position) < 0.5f)
                        {
                            attackStart();
                        }
                    }else {
                        // A dead or inactive target is dropped, so the next call searches again.
                        currAtkHero = null;

                        runStart();
                    }
                }
            }
        }

        private void OnTriggerEnter(Collider c)
        {
            if (c.tag == "wallBrick")
            {                
                // Only a brick with isEnableDizzy stuns; every wallBrick breaks.
                if (c.gameObject.GetComponent<drawDenfenseWallController>().isEnableDizzy && !isDizzy) {
                    dizzyStart();
                    transform.position = transform.position - Vector3.Normalize(c.transform.position - transform.position) * (0.75f * GetComponent<BoxCollider>().bounds.size.z);
                }

                PoolBoss.Spawn(idleHeroGameManager.Instance.wallCrashEffectPrefab.transform, c.transform.position, idleHeroGameManager.Instance.wallCrashEffectPrefab.transform.rotation);

                PoolBoss.Despawn(c.transform);

                if (idleHeroGameManager.Instance.currStackList.Contains(c.transform))
                {
                    idleHeroGameManager.Instance.currStackList.Remove(c.transform);
                }

                // 防止新添加墙后主界面更新墙数量时没有原有墙的计算问题，所以在改函数重新更新
                idleHeroGameManager.Instance.currInkWallNum += idleHeroGameManager.Instance.baseWallInkCost;

                idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
            }
        }

        public void dizzyStart()
        {          
            // Restarts the stun timer if the monster is stunned again.
            CancelInvoke("dizzyEnd");

            animator.SetBool("isRunning", false);
            animator.SetBool("isWalking", false);
            animator.SetBool("isAttacking", false);

            animator.Play("Idle");

            if (GetComponent<UnityEngine.AI.NavMeshAgent>().hasPath)
            {
                GetComponent<UnityEngine.AI.NavMeshAgent>().ResetPath();
                GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped = true;
            }


            dizzyEffect.SetActive(true);

            isDizzy = true;

            // Each dizzyLevel adds 2%: a base of 2 s at level 5 gives 2 × 1100 / 1000 = 2.2 s.
            float realDizzyTimeNum = baseDizzyTime * (1000f + (idleHeroGameManager.Instance.gameStutasData.gameData.dizzyLevel * 20)) / 1000f;

            Invoke("dizzyEnd", realDizzyTimeNum);

            // dizzyEnd brings back oriAccelration.
            navMeshAgent.acceleration = 1000;

            if (idleHeroGameManager.Instance.isPhoneVibrate) {
                Handheld.Vibrate();
            }
        }

        public void dizzyEnd()
        {
            CancelInvoke("dizzyEnd");

            dizzyEffect.SetActive(false);

            runStart();
            isDizzy = false;

            // if extence
            if (currentHealth > 0 && navMeshAgent != null)
            {
                navMeshAgent.isStopped = false;
                navMeshAgent.SetDestination(currDestinationPos);
            }
            _renderer.SetPropertyBlock(_Ori_propBlock);

            navMeshAgent.acceleration = oriAccelration;
        }

        public void damageEffectIntervalEnd() {
            isDamaged = false;

            _renderer.SetPropertyBlock(_Ori_propBlock);

        }
        public void runStop() { 
            animator.SetBool("isRunning", false);
            animator.SetBool("isWalking", false);
            animator.SetBool("isAttacking", false);

            if (GetComponent<UnityEngine.AI.NavMeshAgent>().hasPath)
            {
                GetComponent<UnityEngine.AI.NavMeshAgent>().ResetPath();
                GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped = true;
            }
        }
        public void runStart()
        {
            animator.SetBool("isRunning", true);
            animator.SetBool("isWalking", false);
            animator.SetBool("isAttacking", false);
        }
        public void walkStart()
        {
            animator.SetBool("isWalking", true);
            animator.SetBool("isRunning", false);
            animator.SetBool("isAttacking", false);
        }

        public void attackStart()
        {
            animator.SetBool("isRunning", false);
            animator.SetBool("isWalking", false);

            animator.SetBool("isAttacking", true);
        }

        // Not by collider but by code
        public void Damage(float amount)
        {
            // A dead monster ignores further hits, so dead() runs once per life.
            if (currentHealth == 0)
            {
                return;
            }

            float damage = amount;

            if (isDizzy) {
                // Example: a hit of 50 on a stunned monster removes 300 health, yet fury below
                // still grows by 50.
                damage = 6 * amount;
                // double spawn ? (maybe conflict)
                if (!isDamaged) {
                    // Only the first hit of a stun starts the 0.2 s tint window; later hits inside
                    // it do not extend it.
                    CancelInvoke("damageEffectIntervalEnd");
                    Invoke("damageEffectIntervalEnd", 0.2f);

                    isDamaged = true;
                }
            }

            currentHealth = Mathf.Max(currentHealth - damage, 0);

            // 根据数值计算出是否触发爆发值暴强模式
            if (!idleHeroGameManager.Instance.isFuryStart) {
                // Fury builds only outside fury mode and is capped at baseFuryMaxValue.
                idleHeroGameManager.Instance.currentFuryValue += amount;
                if (idleHeroGameManager.Instance.currentFuryValue > idleHeroGameManager.Instance.baseFuryMaxValue)
                {
                    idleHeroGameManager.Instance.currentFuryValue = idleHeroGameManager.Instance.baseFuryMaxValue;
                }
            }

            if (currentHealth == 0)
            {
                dead();
            }

            // E.g. 250000 health left of 1000000 shows the bar at 0.25.
            GetComponent<EnergyBarSpawnerUGUI>().instance.GetComponent<EnergyBar>().ValueF = currentHealth / startHealth;

            idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
        }

        public void spawnTxtEffect(float num, float damagepow) {
            // The text spawns 0.1 units above the monster, and N2 shows two decimals, e.g. 1234.5
            // becomes 1,234.50 in cultures with a comma group separator.
            float yOffset = 0.1f;
            Vector3 spawnPos = new Vector3(transform.position.x, transform.position.y + yOffset, transform.position.z);

            Transform txtEffect = null;

            // Values above 1 show the critical text; 1 or less shows the normal one.
            if (damagepow > 1)
            {
                txtEffect = PoolBoss.Spawn(idleHeroGameManager.Instance.monsterDmgCriticalTxtEffect, spawnPos, idleHeroGameManager.Instance.monsterDmgCriticalTxtEffect.rotation);
            }
            else {
                txtEffect = PoolBoss.Spawn(idleHeroGameManager.Instance.monsterDmgNormalTxtEffect, spawnPos, idleHeroGameManager.Instance.monsterDmgNormalTxtEffect.rotation);
            }

            txtEffect.position = spawnPos;

            txtEffect.gameObject.GetComponent<TextMeshPro>().text = string.Format("{0:N2}", num);
        }

        public bool IsAlive()
        {
            return currentHealth > 0;
        }
        public void ResetHealth()
        {
            // Reactivating the object also runs OnEnable, which resets health again and may
            // restart the run.
            currentHealth = startHealth;
            // demo version
            gameObject.SetActive(true);
        }

        public void dead()
        {
            // 攻击与跑动共存
            GetComponent<Animator>().SetBool("isAttacking", false);
            GetComponent<Animator>().SetBool("isRunning", false);
            GetComponent<Animator>().SetBool("isDead", true);

            // deadOut follows 1.5 s later.
            Invoke("deadOut", 1.5f);

            GetComponent<EnergyBarSpawnerUGUI>().instance.gameObject.SetActive(false);
            
            if (GetComponent<UnityEngine.AI.NavMeshAgent>().hasPath)
            {
                GetComponent<UnityEngine.AI.NavMeshAgent>().ResetPath();
                GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped = true;
            }

            navMeshAgent.acceleration = 1000;

            // Coins are added before judgeAllMonsterDeath, so the win screen that the last death
            // opens counts them.
            if (isBoss)
            {
                PoolBoss.Spawn(idleHeroGameManager.Instance.boosCrownEffectPrefab.transform, boosCrown.transform.position, boosCrown.transform.rotation);
                boosCrown.SetActive(false);
                bossEffect.SetActive(false);

                // A boss pays double, e.g. a coinWorth of 10 gives 20.
                idleHeroGameManager.Instance.currLevelMonsterCoin += coinWorth * 2;
            }
            else {
                idleHeroGameManager.Instance.currLevelMonsterCoin += coinWorth;
            }

            if (idleHeroGameManager.Instance.currMonsterList.Contains(this))
            {
                idleHeroGameManager.Instance.currMonsterList.Remove(this);
            }

            // 现在放在死亡的时候判断（1为了引导的步骤，2为了兔子全部死亡）
            if (idleHeroGameManager.Instance.judgeAllMonsterDeath())
            {
                // 如果是第一次游戏则括出游戏说明
                if (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel == 1 && idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel == 1 && !idleHeroGameManager.Instance.isTutorialFinished(0))
                {
                    // On the first tutorial run, clearing the level shows the good-job panel
                    // instead of the level result.
                    idleHeroGameManager.Instance.uiController.gamestateGrp.transform.Find("goodJobInfor").gameObject.SetActive(true);
                    idleHeroGameManager.Instance.uiController.gamestateGrp.transform.Find("mainTutorialGrp").gameObject.SetActive(false);
                }
                else {

                    // tutorial process: we need open tutorialList[1]
                    if (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel == 1 && idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel == 1 && idleHeroGameManager.Instance.isTutorialFinished(0) && !idleHeroGameManager.Instance.isTutorialFinished(1)) {
                        // Marks tutorial 1 finished before the victory result is shown.
                        idleHeroGameManager.Instance.tutorialSetFinished(1);
                    }

                    idleHeroGameManager.Instance.allHuntsVictory();
                    idleHeroGameManager.Instance.showLevelResult(true);
                }

            }

            // The coin blast spawns on every death.
            PoolBoss.Spawn(idleHeroGameManager.Instance.rabbitConinBlastPrefab.transform, transform.position, idleHeroGameManager.Instance.rabbitConinBlastPrefab.transform.rotation);

        }

        public void deadOut() {
            // Despawns every projectile in the shared spearList, including those thrown at other
            // monsters, detaching each from its parent first.
            for (int i = 0; i < idleHeroGameManager.Instance.spearList.Count; i++)
            {
                if (idleHeroGameManager.Instance.spearList.Contains(idleHeroGameManager.Instance.spearList[i]))
                {
                    idleHeroGameManager.Instance.spearList[i].SetParent(null);
                    PoolBoss.Despawn(idleHeroGameManager.Instance.spearList[i]);
                }
            }
            idleHeroGameManager.Instance.spearList.Clear();

            // is tutorial ?
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel == 1 && idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel == 1 && !idleHeroGameManager.Instance.isTutorialFinished(0))
            {
                // In the first tutorial run, the monster marks tutorial 0 finished, spawns the
                // next tutorial monster and reopens the tutorial panel.
                idleHeroGameManager.Instance.tutorialSetFinished(0);

                idleHeroGameManager.Instance.showLevelTutorialMonster(1, Vector3.zero);
                idleHeroGameManager.Instance.uiController.gamestateGrp.transform.Find("mainTutorialGrp").gameObject.SetActive(true);
            }
            
            PoolBoss.Despawn(transform);
        }

        // for attack Event in Animator
        public void attackHero() {
            // Deals baseAttkNum only to an active hero with life left; with no target or an
            // inactive one, the monster drops it and goes back to running.
            if (currAtkHero != null && currAtkHero.activeSelf) {
                if (currAtkHero.GetComponent<idleHuntHeroController>().attrib.currLife > 0)
                {
                    currAtkHero.GetComponent<idleHuntHeroController>().Damage(baseAttkNum);
                }
            }
            else
            {
                currAtkHero = null; 

                runStart();
            }
        }
    }
}
