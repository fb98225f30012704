// Stand-in for Unity's Animator, written from the scripts' own calls: parameters, and a controller that
// the host defines in code (states, behaviours, clip length, animation events, transitions). No renderer
// and no real physics engine.
namespace UnityEngine;

public struct AnimatorStateInfo { }

public class StateMachineBehaviour : Object
{
    public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
}

/// <summary>A state with its clip: length in seconds, and events (time, method) sent to the object.</summary>
public class AnimatorState
{
    public string name;
    public float length = 1;
    public List<StateMachineBehaviour> behaviours = new();
    public List<(float time, string method)> events = new();
}

/// <summary>
/// From a state (null: any state) to a state (null: exit, back to the default state). With no
/// param it waits for the clip's end; a trigger is consumed; a bool must equal value.
/// </summary>
public class AnimatorTransition
{
    public string from, to, param;
    public bool trigger, value = true;
}

/// <summary>The first state is the default one.</summary>
public class AnimatorController
{
    public List<AnimatorState> states = new();
    public List<AnimatorTransition> transitions = new();
}

public class Animator : Behaviour
{
    public AnimatorController runtimeAnimatorController;
    /// <summary>The state playing now, null before the first frame or with no controller.</summary>
    public AnimatorState state;
    float time;
    readonly Dictionary<string, float> parameters = new();

    public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
    public void SetFloat(string name, float value) => parameters[name] = value;
    public void SetTrigger(string name) => parameters[name] = 1;
    public bool GetBool(string name) => GetFloat(name) != 0;
    public float GetFloat(string name) => parameters.GetValueOrDefault(name);

    internal void Tick(float dt)
    {
        var c = runtimeAnimatorController;
        if (c == null)
            return;
        if (state == null)
            Enter(c.states[0]);
        float before = time;
        time += dt;
        foreach (var e in state.events)
            if (MathF.Floor((time - e.time) / state.length) > MathF.Floor((before - e.time) / state.length))
                Engine.Send(gameObject, e.method);
        var t = c.transitions.FirstOrDefault(t => (t.from ?? state.name) == state.name && Ready(t));
        if (t == null)
        {
            foreach (var b in state.behaviours)
                b.OnStateUpdate(this, default, 0);
            return;
        }
        if (t.trigger)
            parameters[t.param] = 0;
        foreach (var b in state.behaviours)
            b.OnStateExit(this, default, 0);
        Enter(c.states.Find(s => s.name == t.to) ?? c.states[0]);
    }

    bool Ready(AnimatorTransition t) => t.param == null ? time >= state.length : GetBool(t.param) == t.value;

    void Enter(AnimatorState s)
    {
        state = s;
        time = 0;
        foreach (var b in s.behaviours)
            b.OnStateEnter(this, default, 0);
    }
}
