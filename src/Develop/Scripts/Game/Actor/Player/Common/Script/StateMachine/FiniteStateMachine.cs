/*
 * Keeps one current state for an owner and calls that state's Execute on each Update. ChangeState
 * runs the old state's Exit, swaps in the new state, then runs its Enter; a null state is allowed
 * and makes Update do nothing.
 */
using UnityEngine;

// Finite State Machine
public class FiniteStateMachine<TComponent> where TComponent : class
{
    private IStates<TComponent> _currentState;
    private TComponent _owner;

    public void Init(TComponent T, IStates<TComponent> initialState)
    {
        _owner = T;
        // Clearing the current state first means the initial state gets Enter with no Exit before
        // it.
        _currentState = null;
        ChangeState(initialState);
    }

    public void Update()
    {
        if(_currentState != null)
        {
            _currentState.Execute(_owner);
        }
    }

    public void ChangeState(IStates<TComponent> nextState)
    {
        if(_currentState != null)
        {
            _currentState.Exit(_owner);
        }

        _currentState = nextState;

        if(_currentState != null)
        {
            _currentState.Enter(_owner);
        }
    }

    public bool IsState(IStates<TComponent> state)
    {
        return state == _currentState;
    }
    
    public IStates<TComponent> CurrentState()
    {
        return _currentState;
    }
}
