namespace BSKCore
{
    /// <summary>
    /// A named state of a finite state machine, with enter and exit hooks.
    /// </summary>
    public abstract class FSMState
    {
        protected FSMState(ushort stateName)
        {
            StateName = stateName;
        }

        public ushort StateName { get; private set; }

        public abstract void OnEnter();

        public abstract void OnExit();
    }
}
