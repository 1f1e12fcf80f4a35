/*
 * Plays the Dead clip on entry; PlayerControl.BackToOrignPosition handles the freeze, the return
 * move and the switch back to Run.
 */
using UnityEngine;

public class PlayerState_Dead : StateBase
{
    public override void Init(IStateMachineOwner owner, MyStateMachine stateMachine)
    {
        base.Init(owner, stateMachine);
    }

    public override void Enter()
    {
        base.Enter();
        stateMachine.animator.Play("Dead");
    }

    public override void Update()
    {
        // 外部调用暂停动画速度回归原点的代码

        base.Update();
    }
}
