// Stand-in for the Leguar Dot Matrix display asset: the text, pause and callback commands.
using System;

namespace Leguar.DotMatrix
{
    public abstract class AbsCommand { }

    public abstract class AbsCmdPosition : AbsCommand
    {
        public enum HorPositions { Center }

        public HorPositions HorPosition { get; set; }
    }

    public class TextCommand : AbsCmdPosition
    {
        internal readonly string Text;
        public TextCommand(string text) { Text = text ?? ""; }
    }

    public class PauseCommand : AbsCommand
    {
        internal readonly float Seconds;
        public PauseCommand(float seconds) { Seconds = seconds; }
    }

    public class CallbackCommand : AbsCommand
    {
        internal readonly Action Callback;
        public CallbackCommand(Action callback) { Callback = callback; }
    }
}
