using System;

namespace MVVM.Behaviors.Helpers
{
    /// <summary>
    /// Carries an event to a command: the control that raised it, its arguments and the control
    /// that handed it on.
    /// </summary>
    public class ParameterWrapper
    {
        public ParameterWrapper(object sender, EventArgs e, object source)
        {
            Sender = sender;
            E = e;
            Source = source;
        }

        public object Sender { get; private set; }

        public EventArgs E { get; private set; }

        public object Source { get; private set; }
    }
}
