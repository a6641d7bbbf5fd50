/*
 * Runs a pooled hero that throws spears or arrows at the manager's current target monster and dies
 * when monsters wear its life down. Update calls TryAttack every frame. When the hero is alive, a
 * target exists and the cooldown has passed, Attack turns the hero toward the target and sets the
 * attackThrow animator flag. The projectile itself is spawned later, in startShotSpear. Monsters
 * call Damage; at zero life deadStart plays the death animation and removes the hero from
 * currHeroList, and deadOut runs 1.5 s later to check for defeat and return the hero to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using EnergyBarToolkit;
using UnityEngine.UI;
using DarkTonic.CoreGameKit;
using TMPro;
using BehaviorDesigner.Runtime.Tactical;
using System;

namespace BehaviorDesigner.Runtime.Tactical
{
    public class idleHuntHeroController : MonoBehaviour, IAttackAgent
    {
        /// <summary>
        /// Holds currLife, MaxLife and type; both life values are filled from the manager's
        /// heroMaxLifeNum whenever the hero is enabled.
        /// </summary>
        public idleHeroGameManager.heroAttrib attrib;

        // demo version
        public GameObject bullet;

        public float attackDistance;
        public float attackAngle;

        private float lastAttackTime;
        public float repeatAttackDelay = 0.5f;

        public Vector3 hitPointPos;

        public GameObject spearPrefab;
        public GameObject arrowPrefab;
        public GameObject rabbitSpearPrefab;
        public Transform currSpear;

        public Animator heroAnimatior;

        public Transform shotPos;

        public GameObject handSpear;

        public float currShotSpeed;

        public int heroLevel;

        void Awake()
        {
            // Starting at -repeatAttackDelay makes CanAttack true as soon as Time.time is above
            // zero, so the first throw needs no wait.
            lastAttackTime = -repeatAttackDelay;
        }
        // Start is called before the first frame update
        void Start()
        {
            heroAnimatior = GetComponent<Animator>();
            attrib.MaxLife = idleHeroGameManager.Instance.heroMaxLifeNum;
        }

        public float AttackDistance()
        {
            return attackDistance;
        }

        public bool TryAttack()
        {
            // a dead hero throws no more during its death delay
            if (attrib.currLife > 0 && idleHeroGameManager.Instance.currAttackMonster != null && CanAttack())
            {
                Attack(idleHeroGameManager.Instance.currAttackMonster.transform.position);
                return true;
            }
            return false;
        }

        public bool CanAttack() {
            // The comparison is strict: with a 0.5 s delay and a throw at 2.0 s, the next throw is
            // allowed only once Time.time passes 2.5 s.
            return lastAttackTime + repeatAttackDelay < Time.time;
        }

        private void OnDisable() {
            // Drops a pending stopNavFunc or deadOut, so a pooled hero that is disabled early does
            // not run them later.
            CancelInvoke();

            // Turns back on the agent that stopNavFunc switched off.
            GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = true;
        }
        private void OnEnable() {
            attrib.MaxLife = idleHeroGameManager.Instance.heroMaxLifeNum;
            attrib.currLife = idleHeroGameManager.Instance.heroMaxLifeNum;

            // The agent stays active for 0.1 s after enabling and is then switched off by
            // stopNavFunc.
            Invoke("stopNavFunc",0.1f);
        }

        public void stopNavFunc() {
            GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
        }
        // Update is called once per frame
        void Update()
        {
            TryAttack();
        }

        public float AttackAngle()
        {
            return attackAngle;
        }

        public void Attack(Vector3 targetPosition)
        {
            // The full vector is used, so a height difference between hero and target also tilts
            // the hero.
            transform.rotation = Quaternion.LookRotation(targetPosition - transform.position);

            // Only sets animator flags; lastAttackTime below restarts the cooldown whether or not
            // a projectile is spawned.
            shotSpear();

            lastAttackTime = Time.time;
        }

        public void Damage(float amount)
        {
            // Life is clamped at zero, so the equality test below catches every fatal hit.
            attrib.currLife = Mathf.Max(attrib.currLife - amount, 0);
            
            if(attrib.currLife == 0) { 
                deadStart();
            }

            idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
        }
        public void victoryStart()
        {
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("forwardRun", false);

            heroAnimatior.SetBool("victory", true);
        }
        public void runStart()
        {
            heroAnimatior.SetBool("victory", false);
            heroAnimatior.SetBool("attackThrow", false);

            heroAnimatior.SetBool("forwardRun", true);
        }

        public void runStop()
        {
            heroAnimatior.SetBool("victory", false);
            heroAnimatior.SetBool("attackThrow", false);

            heroAnimatior.SetBool("forwardRun", false);
        }

        public void deadStart()
        {
            heroAnimatior.SetBool("victory", false);
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("forwardRun", false);

            // Jumps straight to the die2 state rather than waiting for the cleared flags to take
            // effect.
            heroAnimatior.Play("die2");

            // Cancelling first means repeated calls leave a single deadOut, due 1.5 s after the
            // latest call.
            CancelInvoke("deadOut");
            Invoke("deadOut", 1.5f);

            if (idleHeroGameManager.Instance.currHeroList.Contains(gameObject.GetComponent<idleHuntHeroController>()))
            {
                idleHeroGameManager.Instance.currHeroList.Remove(gameObject.GetComponent<idleHuntHeroController>());
            }

            if (idleHeroGameManager.Instance.gameStutasData.gameData.isSoundOn) {
                idleHeroGameManager.Instance.soundEffectController.clip = idleHeroGameManager.Instance.heroDeathEffect;
                idleHeroGameManager.Instance.soundEffectController.Play();
            }
            idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
        }

        public void deadOut()
        {
            // When judgeAllHeroDeath reports true, the failed level result is shown before the
            // hero goes back to the pool.
            if (idleHeroGameManager.Instance.judgeAllHeroDeath()) {
                idleHeroGameManager.Instance.showLevelResult(false);
            }

            PoolBoss.Despawn(transform);
        }

        public void shotSpear()
        {
            heroAnimatior.SetBool("attackThrow",false);
            heroAnimatior.SetBool("forwardRun", false);
            heroAnimatior.SetBool("attackThrow", true);
        }
        public void startShotSpear()
        {
            // Damage per projectile is baseHeroAttack × (1000 + 20 × heroLevel) / 1000 split
            // across currLevelHeroNum heroes; e.g. attack 100, level 10, 2 heroes gives 100 × 1200
            // / 1000 / 2 = 60.
            if (idleHeroGameManager.Instance.currAttackMonster != null) {
                if (attrib.type == HERO_TYPE.SPEAR) {
                    // Spear heroes throw spearPrefab, and bow and crossbow heroes throw
                    // arrowPrefab; any other type spawns nothing and reuses the previous
                    // currSpear.
                    currSpear = PoolBoss.Spawn(spearPrefab.transform, shotPos.position, spearPrefab.transform.rotation);
                } else if(attrib.type == HERO_TYPE.BOW|| attrib.type == HERO_TYPE.CROSSBOW) {
                    currSpear = PoolBoss.Spawn(arrowPrefab.transform, shotPos.position, arrowPrefab.transform.rotation);
                }

                // N多判断，主要是预判是否为暴强期间来定义方法飞行速度
                if (!idleHeroGameManager.Instance.isFuryStart)
                {
                    currShotSpeed = idleHeroGameManager.Instance.baseMaxPower;
                }
                else {
                    currShotSpeed = idleHeroGameManager.Instance.baseMaxPower;
                    // eg 达到临界是为0
                    if (idleHeroGameManager.Instance.currentFuryValue < 0) {
                        idleHeroGameManager.Instance.currentFuryValue = 0;
                    }
                }

                // Overrides the prefab rotation so the projectile leaves along the hero's aim from
                // shotPos.
                currSpear.position = shotPos.position;
                currSpear.rotation = shotPos.rotation;

                currSpear.gameObject.GetComponent<Bullets>().speed = currShotSpeed;

                // With no hit points on the monster, hitPointPos keeps its previous value.
                if (idleHeroGameManager.Instance.currAttackMonster.GetComponent<idleHuntMonsterController>().bodyHitPosList.Count > 0)
                {
                    // The integer Random.Range excludes its upper bound, so the index always falls
                    // within the list.
                    int randomVal = UnityEngine.Random.Range(0, idleHeroGameManager.Instance.currAttackMonster.GetComponent<idleHuntMonsterController>().bodyHitPosList.Count);
                    hitPointPos = idleHeroGameManager.Instance.currAttackMonster.GetComponent<idleHuntMonsterController>().bodyHitPosList[randomVal].position;
                }

                currSpear.gameObject.GetComponent<Bullets>().startSpearFly(hitPointPos, 
                    idleHeroGameManager.Instance.baseHeroAttack * (1000f + heroLevel * 20f) / 1000f / idleHeroGameManager.Instance.currLevelHeroNum);

                // The hand spear stays hidden while the projectile flies, until showSpear or
                // finishShot turns it back on.
                handSpear.SetActive(false);

                // The monster's deadOut despawns every projectile in this shared list and then
                // clears it.
                idleHeroGameManager.Instance.spearList.Add(currSpear);
            }
        }

        public void showSpear() {
            if (!handSpear.activeSelf)
            {
                handSpear.SetActive(true);
            }
        }

        public void finishShot()
        {
            // Clearing the flag lets the next Attack set it again.
            heroAnimatior.SetBool("attackThrow", false);

            handSpear.SetActive(true);
        }
    }
}
