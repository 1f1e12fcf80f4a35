/*
 * Performs a two-tween jump. Enter locks canJump, scores the jump mark and plays JumpUp. It moves
 * the player up to jumpPosition over jumpDuration, then down to ground height over the same time.
 * Only the downward tween's callback ends the state, and only while JumpDown is playing. In
 * Update, J interrupts with an attack, and D starts another jump or a flight when allowed.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerState_Jump : StateBase
{
    public override void Init(IStateMachineOwner owner, MyStateMachine stateMachine)
    {
        base.Init(owner, stateMachine);
    }

    public override void Enter()
    {
        base.Enter();
        PlayerControl.canJump = false;//锁定跳跃，防止跳跃时再次触发跳跃事件
        AudioManager.jumpEmpty.Play();

        //播放SFX、动画以及特效
        stateMachine.animator.gameObject.GetComponent<PlayerControl>().JumpTrigger();
        stateMachine.animator.Play("JumpUp", 0, 0f);

        // Kills the tweens of a jump still in the air, so only this jump moves the player.
        stateMachine.animator.gameObject.transform.DOKill();
        //不使用transform是为了得到绝对位置
        stateMachine.animator.gameObject.transform.DOMoveY(
            PlayerControl.jumpPosition.y,
            PlayerControl.jumpDuration
        ).SetEase(Ease.OutQuad)
        .OnComplete(() =>
            {
                // If an attack took over during the rise, its clip keeps playing and only the
                // descent runs. With jumpDuration 0.25 the player peaks at 0.25 s and lands at 0.5
                // s.
                if (stateMachine.animator.GetCurrentAnimatorClipInfo(0)[0].clip.name != "Attack")
                {
                    stateMachine.animator.Play("JumpDown", 0, 0f);
                }

                // The descent eases in, so the player speeds up toward the ground, mirroring the
                // eased-out rise.
                stateMachine.animator.gameObject.transform.DOMoveY(
                    PlayerControl.originPosition.y,
                    PlayerControl.jumpDuration
                ).SetEase(Ease.InQuad)
                .OnComplete(() =>
                    {
                        // Only the jump that still owns the animation ends the state; an attack
                        // changing the clip, or the fall after it, skips this.
                        if (stateMachine.animator.GetCurrentAnimatorClipInfo(0)[0].clip.name == "JumpDown")
                        {
                            if (PlayerControl.isGround)
                            {
                                stateMachine.ChangeState<PlayerState_Run>((int)EState.eState_Run);
                            }
                            else
                            {
                                stateMachine.ChangeState<PlayerState_Fall>((int)EState.eState_Fall);
                            }
                        }
                    }
                );
            }
        );
    }

    public override void Update()
    {
        // Attack is checked first, so pressing J and D in the same frame attacks.
        if (AutoInputManager.GetKeyDown(KeyCode.J) || AutoInputManager.GetKeyDown("J"))
        {
            stateMachine.ChangeState<PlayerState_Attack>((int)EState.eState_Attack);
            return;
        }

        if (AutoInputManager.GetKeyDown(KeyCode.D) || AutoInputManager.GetKeyDown("D"))
        {
            // 连跳
            if (PlayerControl.canJump) 
            {
                // This branch has no return, so when canFly is also true the Fly change below
                // follows in the same frame and replaces the new jump.
                stateMachine.ChangeState<PlayerState_Jump>((int)EState.eState_Jump);
            }

            // 飞
            if (PlayerControl.canFly)
            {
                stateMachine.ChangeState<PlayerState_Fly>((int)EState.eState_Fly);
                return;
            }
        }

        base.Update();
    }
}
