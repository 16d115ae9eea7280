// Stand-in for the Leguar Dot Matrix display asset: the controller runs its commands in order. A text
// command shows its text at once, a pause holds the queue for its seconds of simulated time, a callback
// calls its method.
using System.Collections.Generic;

namespace Leguar.DotMatrix
{
    public class Controller
    {
        readonly Queue<AbsCommand> commands = new Queue<AbsCommand>();
        float wait;

        /// <summary>The text on show ("" before the first text command).</summary>
        public string Text { get; private set; } = "";

        public void AddCommand(AbsCommand command) => commands.Enqueue(command);

        internal void Run(float deltaTime)
        {
            wait -= deltaTime;
            while (wait <= 0 && commands.Count > 0)
            {
                switch (commands.Dequeue())
                {
                    case TextCommand t: Text = t.Text; break;
                    case PauseCommand p: wait += p.Seconds; break;
                    case CallbackCommand c: c.Callback(); break;
                }
            }
            // Time left over carries into a pause queued in the same frame, but not into later commands.
            if (commands.Count == 0 && wait < 0) wait = 0;
        }
    }
}
