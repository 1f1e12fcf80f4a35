/// <summary>
/// Marks the owner of a MyStateMachine; the states receive it in Init.
/// </summary>
public interface IStateMachineOwner
{
}
