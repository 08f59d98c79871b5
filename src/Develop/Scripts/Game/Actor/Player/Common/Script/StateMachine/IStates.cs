using UnityEngine;

// State of a FiniteStateMachine, run on its owner
public interface IStates<TComponent>
{
    void Enter(TComponent owner);
    void Execute(TComponent owner);
    void Exit(TComponent owner);
}
