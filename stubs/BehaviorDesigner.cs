// Stand-in for Behavior Designer's Tactical Pack interfaces (BehaviorDesigner.Runtime.Tactical):
// the members the game's hero and monster implement.
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tactical
{
    public interface IAttackAgent
    {
        float AttackDistance();
        bool CanAttack();
        float AttackAngle();
        void Attack(Vector3 targetPosition);
    }

    public interface IDamageable
    {
        void Damage(float amount);
        bool IsAlive();
    }
}
