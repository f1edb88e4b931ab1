/*
 * An FSMState subclass whose enter and exit handlers do nothing.
 */
using UnityEngine;

using BSKCore;

public class LittleSmoke : FSMState {

    public LittleSmoke(ushort stateName) : base(stateName) {
    }

    public override void OnEnter() {
    }

    public override void OnExit() {
    }


}
