namespace BSKCore
{
    /// <summary>
    /// A state of a finite state machine, with enter and exit hooks.
    /// </summary>
    public abstract class FSMState
    {
        protected FSMState(ushort stateName)
        {
        }

        public abstract void OnEnter();

        public abstract void OnExit();
    }
}
