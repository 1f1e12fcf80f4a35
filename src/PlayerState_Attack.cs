/*
 * Plays the attack clip and drives the attack hitbox from the clip's progress. The player can
 * chain attacks, jumps or flight and keeps descending in mid-air. Enter restarts the clip and
 * clears isAttackActive. Update checks timing and input in a fixed priority order, and Exit
 * switches the hitbox off.
 */
using UnityEngine;

public class PlayerState_Attack : StateBase
{
    public override void Init(IStateMachineOwner owner, MyStateMachine stateMachine)
    {
        base.Init(owner, stateMachine);
    }

    public override void Enter()
    {
        base.Enter();
        stateMachine.animator.Play("Attack", 0, 0f);
        AudioManager.attackEmpty.Play();
        // Clearing the flag lets Update enable the hitbox once for this swing.
        PlayerControl.isAttackActive = false;
    }

    public override void Update()
    {
        //启动和关闭攻击碰撞体
        if (!PlayerControl.isAttackActive)
        {
            // The hitbox switches on once, between 10% and 50% of the clip. The flag then stays
            // true, so after HitSuccess turns the hitbox off it stays off for the rest of the
            // swing.
            if (stateMachine.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.1)
            {
                if (stateMachine.animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 0.5)
                {
                    stateMachine.animator.gameObject.GetComponent<PlayerControl>().attackCollider2D.enabled = true;
                    PlayerControl.isAttackActive = true;
                }
            }
        }
        // Past half the clip the hitbox is off, whether or not it hit anything.
        if (stateMachine.animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.5)
        {
            stateMachine.animator.gameObject.GetComponent<PlayerControl>().attackCollider2D.enabled = false;
        }

        // 攻击音效内部可实现连续跳跃攻击
        if (AutoInputManager.GetKeyDown(KeyCode.J) || AutoInputManager.GetKeyDown("J"))
        {
            // Re-entering the same state runs Exit and then Enter on the cached object, which
            // restarts the clip and the hitbox window.
            stateMachine.ChangeState<PlayerState_Attack>((int)EState.eState_Attack);
            return;
        }

        // 攻击过程中落地，从空中落下
        if (!PlayerControl.isGround && stateMachine.animator.gameObject.transform.position == PlayerControl.originPosition)
        {
            // This comes before the end-of-clip test: when the player is off the ground and
            // exactly at originPosition, it switches to Fall at once.
            stateMachine.ChangeState<PlayerState_Fall>((int)EState.eState_Fall);
            return;
        }

        // 攻击当动画结束时
        if (stateMachine.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95)
        {
            // At 95% of the clip the attack ends: Run on the ground, Fall in the air.
            if (PlayerControl.isGround)
            {
                stateMachine.ChangeState<PlayerState_Run>((int)EState.eState_Run);
                return;
            }
            else
            {
                stateMachine.ChangeState<PlayerState_Fall>((int)EState.eState_Fall);
                return;
            }
        }

        // Flight takes priority over a jump; if neither is allowed, the press is ignored and the
        // attack continues.
        if (AutoInputManager.GetKeyDown(KeyCode.D) || AutoInputManager.GetKeyDown("D"))
        {
            // 飞行
            if (PlayerControl.canFly)
            {
                stateMachine.ChangeState<PlayerState_Fly>((int)EState.eState_Fly);
                return;
            }

            // 连跳
            if (PlayerControl.canJump)
            {
                stateMachine.ChangeState<PlayerState_Jump>((int)EState.eState_Jump);
                return;
            }
        }

        // 攻击过程中落地，一直往下走
        if (!PlayerControl.isGround && stateMachine.animator.gameObject.transform.position.y < PlayerControl.originPosition.y)
        {
            // Moves down at 2 * jumpHeight / jumpDuration per second, the same speed as Fall: 0.88
            // / 0.25 = 3.52 units per second with the defaults.
            stateMachine.animator.gameObject.transform.position -= new Vector3(0, (2 * PlayerControl.jumpHeight / PlayerControl.jumpDuration) * Time.deltaTime, 0);
        }

        base.Update();
    }

    public override void Exit()
    {
        // Runs on every exit, including a re-entered attack, so the next state never starts with a
        // live hitbox.
        stateMachine.animator.gameObject.GetComponent<PlayerControl>().attackCollider2D.enabled = false;
    }
}
