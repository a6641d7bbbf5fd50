/*
 * A pooled spear projectile flies on a computed arc toward a target point and then sticks into
 * whatever it hits. startSpearFly sets the travel direction, the initial vertical speed and the
 * pitch rate. Update then moves and rotates the spear each frame until a collision sets one of the
 * three hit flags. OnCollisionEnter damages monsters and parents the spear to what it hit.
 * autoDisappear returns the spear to the pool and is scheduled from OnEnable and after each
 * collision, while OnDisable resets state for reuse.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Bullets : MonoBehaviour {
    public Vector3 target;
    public float speed = 10f;

    /// <summary>
    /// The same g sets the launch vertical speed and slows it each frame, so the spear reaches its
    /// highest point at half the flight time.
    /// </summary>
    public const float g = 9.8f;
    public idleHeroGameManager.spearAttrib attrib;

    public bool isHited = false;
    public bool isHitGround = false;
    public bool isPitched = false;
    //竖直方向的初始速度
    private float verticalSpeed;
    //移动方向
    private Vector3 moveDirection;
    //角度改变的速度
    private float angleSpeed;
    //当前枪头的角度
    private float angle;
    //飞行时间
    private float time;

    // Use this for initialization
    void Start ()
    {
    }

    //đạn bắn ra n giây tối đa sẽ tự hủy 
    void OnDisable()
    {
        // These flags are cleared so a reused spear can fly again, because Update does nothing
        // while any of them is set.
        isHited = false;
        isHitGround = false;
        isPitched = false;
        // Stops an old despawn timer from firing on the next reuse of this instance.
        CancelInvoke("autoDisappear");

        if (GetComponent<Rigidbody>()!=null)
        {
            GetComponent<Rigidbody>().isKinematic = true;
        }
    }
    void OnEnable()
    {
        // A spear that never collides is despawned after 10 seconds.
        Invoke("autoDisappear", 10f);
        transform.GetComponent<BoxCollider>().enabled = true;
        //Add Rigidbody
        if (GetComponent<Rigidbody>() == null)
        {
            // The Rigidbody is kinematic, so physics forces do not move the spear while it flies;
            // only Update's translations do.
            gameObject.AddComponent<Rigidbody>();
            GetComponent<Rigidbody>().isKinematic = true;
        }

        //sets the trail back to visible.
        transform.Find("trail").GetComponent<TrailRenderer>().enabled = true;
    }

    //このオブジェクトが他のコライダーに接触した際に実行される
    void OnCollisionEnter(Collision c)
    {
        if (c.gameObject.tag == "animalsBody" || c.gameObject.tag == "animalsHead")//如果击中动物 停在动物身上无法拔出
        {
            {
                // Only the first contact counts, so a spear that is already stuck, has already hit
                // or has landed ignores later contacts.
                if (!isPitched&&!isHited&&!isHitGround)
                {
                    //sets the trail back to invisible.
                    transform.Find("trail").GetComponent<TrailRenderer>().enabled = false;
                    isHited = true;
                    CancelInvoke("autoDisappear");

                    // A throw slower than baseMinPitchPower does no damage and drops under physics
                    // instead of sticking.
                    if (speed < idleHeroGameManager.Instance.baseMinPitchPower)
                    {
                        GetComponent<Rigidbody>().isKinematic = false;
                    }
                    else
                    {
                        float damagepow = 1f;
                        if (c.gameObject.tag=="animalsHead")
                        {
                            damagepow = 1f;
                        }
                        if (c.gameObject.GetComponentInParent<BehaviorDesigner.Runtime.Tactical.idleHuntMonsterController>()!=null)
                        {
                          c.gameObject.GetComponentInParent<BehaviorDesigner.Runtime.Tactical.idleHuntMonsterController>().Damage(
                                  attrib.currAttack*damagepow);
                          c.gameObject.GetComponentInParent<BehaviorDesigner.Runtime.Tactical.idleHuntMonsterController>().spawnTxtEffect(attrib.currAttack*damagepow, damagepow);
                        }

                        // Parenting the spear to the hit object makes it move with the animal.
                        transform.SetParent(null);
                        transform.SetParent(c.gameObject.transform);

                        isPitched = true;
                        // With its collider off and its Rigidbody removed, the stuck spear cannot
                        // collide again; OnEnable turns the collider back on and adds the
                        // Rigidbody again on reuse.
                        GetComponent<BoxCollider>().enabled = false;
                        //Rigidbody。もう使われていないので削除
                        Destroy(GetComponent<Rigidbody>());

                    }
                }
            }
        }
        else if (c.gameObject.tag == "ground")//击中地面
        {
            // Only isPitched is checked here, so a weak spear that bounced off an animal can still
            // land on the ground.
            if (!isPitched)
            {
                //sets the trail back to invisible.
                transform.Find("trail").GetComponent<TrailRenderer>().enabled = false;
                isHitGround = true;
                if (speed < idleHeroGameManager.Instance.baseMinPitchPower)
                {
                    GetComponent<Rigidbody>().isKinematic = false;
                }
                else
                {
                    transform.SetParent(null);
                    transform.SetParent(c.gameObject.transform);
                    // The collider stays on and isPitched stays false, so each later ground
                    // contact runs this branch again.
                    Destroy(GetComponent<Rigidbody>());
                }
            }
        }

        // This runs for every contact, even ignored ones, so more than one despawn call can be
        // pending.
        Invoke("autoDisappear", 5f);
    }
    public void autoDisappear()
    {
        // The Contains check lets only the first pending call remove and despawn the spear, so
        // later calls do nothing.
        if (idleHeroGameManager.Instance.spearList.Contains(transform))
        {
            idleHeroGameManager.Instance.spearList.Remove(transform);
            DarkTonic.CoreGameKit.PoolBoss.Despawn(transform, false);
        }
    }

    public void startSpearFly(Vector3 targetPos,float attack)
    {
        time = 0;//飞行时间
        //计算出发射到目标点的时间  = 距离/速度
        float overTime = Vector3.Distance(transform.position, targetPos) / speed;
        attrib.currAttack = attack;
        target = targetPos;
        //假设归宿的时间为 b 则竖直方向上升时间为 a=b/2
        float halfTime = overTime / 2;

        //上升阶段速度与下降阶段速度**等大反方向**
        //则需要在上升时间内下降 v0*t-1/2*g*t*t = 1/2(v0-gt)*t  v0-gt 为末速度 v0为初速度
        //那么初速度为 v0 = g*a;
        if (speed< idleHeroGameManager.Instance.baseMinPitchPower)
        { 
            // A weak throw always gets this fixed vertical speed, whatever the distance.
            verticalSpeed = 2.94f;
        }
        else
        { 
            // Worked example: a distance of 20 at speed 10 gives overTime 2, halfTime 1 and
            // verticalSpeed 9.8. Vertical speed is 0 at t=1 and -9.8 at t=2, so the spear ends at
            // its launch height.
            verticalSpeed = g * halfTime;
        }

        //自转 使枪头看向目标点
        transform.LookAt(targetPos);


        //现在想要计算飞镖自转的角度，上升/下落阶段 v竖直方向的速度  s移动的速度
        //那么，当前枪头角度为（直角三角形斜边与底边的夹角） angle = Math.Atan(v/s)
        // tan angle = v/s --> angle = Atan(v/s)
        // angle = 180 * ( v/s ) /pi;

        angle = (float)((180 / Math.PI) * Math.Atan(verticalSpeed / speed));//使飞镖角度与P位向量一致 此时可以使飞镖自转角度等于要自旋的角度
        // With vertical speed 9.8 and speed 10, angle is atan(0.98), about 44.4 degrees, and the
        // negative X rotation tips the nose up. angleSpeed then turns it to +44.4 degrees, nose
        // down, by t=2.
        transform.eulerAngles = new Vector3(-angle, transform.eulerAngles.y, transform.eulerAngles.z);

        //计算出来每秒应该改变多少角度
        angleSpeed = angle / halfTime;

        // Update normalizes this vector, so speed applies along the straight line to the target
        // and the vertical arc is added on top.
        moveDirection = targetPos - transform.position;
    }

    // Update is called once per frame
    void Update ()
    {
        if (!isHited && !isHitGround && !isPitched)
        {
            // target is the aim point that startSpearFly keeps.
            if (Vector3.Distance(transform.position, target) < 0.1f)//到达目标之后不再执行
            {
                // Movement stops once the spear is within 0.1 of the target.
                return;
            }

            //1.时间更新
            time += Time.deltaTime;
            //2.改变移动方向
            transform.Translate(moveDirection.normalized * speed * Time.deltaTime, Space.World);
            //3.竖直方向上，速度不断改变  v(t) = v0-g*t;
            float currVerticalSpeed = verticalSpeed - g * time;
            transform.Translate(Vector3.up * currVerticalSpeed * Time.deltaTime, Space.World);
            //4.自旋
            //枪头的角度(之前计算出来的角度自转的速度一致)
            float currAngle = -angle + angleSpeed * time;
            //控制飞镖自转 使飞镖枪头顶住物体  eulerAngles
            transform.eulerAngles = new Vector3(currAngle, transform.eulerAngles.y, transform.eulerAngles.z);
        }
    }
 

}
