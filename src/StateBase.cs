/*
 * A small state machine. Each state is a StateBase subclass, created on first use, cached under an
 * integer key and given the machine in Init. ChangeState exits the current state, then fetches or
 * creates the new one and enters it. Update forwards to the current state each frame. Stop exits
 * the current state, runs Uninit on every cached state and clears the cache.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class StateBase 
{
    /// <summary>
    /// Set in Init so that state code can change states and reach the animator.
    /// </summary>
    protected MyStateMachine stateMachine;

    /// <summary>
    /// 初始化状态时调用
    /// </summary>
    /// <param name="owner">状态机的拥有者</param>
    /// <param name="stateMachine">状态机</param>
    public virtual void Init(IStateMachineOwner owner, MyStateMachine stateMachine)
    {
        this.stateMachine = stateMachine;
    }

    /// <summary>
    /// 卸载/注销状态时调用
    /// </summary>
    public virtual void Uninit()
    {

    }

    public virtual void Enter()
    {

    }

    public virtual void Update()
    {

    }

    public virtual void FixedUpdate()
    {

    }

    public virtual void Exit()
    {

    }
}

public class MyStateMachine
{
    public Animator animator;
    // 离散的字典，处理具体人物状态，有限个
    Dictionary<int, StateBase> stateDic = new Dictionary<int, StateBase>();
    // 该状态机的拥有者外部传进来
    private IStateMachineOwner owner;
    // 当前运行状态
    StateBase currentStateObj=null;

    // 角色动画播放
    public void Init(IStateMachineOwner owner, Animator animator)
    {
        //暴露给外面结构，让其他脚本可以获得类对象
        this.owner = owner;
        this.animator = animator;
    }

    public int currentStateType { get;private set; } = -1;

    /// <summary>
    /// Always leaves the current state and enters the target, even when both are the same, so a
    /// re-entry restarts the state; it always returns true.
    /// </summary>
    public bool ChangeState<T>(int newStateType, bool reCurrentState = false) where T : StateBase, new()
    {
        if (currentStateObj != null)
        {
            currentStateObj.Exit();
        }

        currentStateObj = GetState<T>(newStateType);
        currentStateObj.Enter();
        // Set after Enter, so during Enter currentStateType still holds the previous state's key.
        currentStateType = newStateType;
        return true;
    }

    private StateBase GetState<T>(int stateType) where T : StateBase, new()
    {
        //先尝试从字典中获取，如果拿不到
        StateBase stateObj;
        // The lookup uses only the key: a state cached under this key is returned whatever T is.
        if (stateDic.TryGetValue(stateType, out stateObj))
        {
            return stateObj;
        }

        //创建新的
        T newStateObj = new T();
        // Each state is created and initialised once per key, then reused on every later change.
        newStateObj.Init(owner, this);
        stateDic.Add(stateType, newStateObj);
        return newStateObj;
    }

    public void Stop()
    {
        if (currentStateObj != null)
        {
            currentStateObj.Exit();
        }

        currentStateObj = null;
        currentStateType = -1;

        foreach (StateBase state in stateDic.Values)
        {
            state.Uninit();
        }

        // After clearing, the next ChangeState builds fresh state objects.
        stateDic.Clear();
    }

    // 每帧执行
    public void Update()
    {
        if (currentStateObj != null)
        {
            currentStateObj.Update();
        }
    }
}
