using System;

namespace ReflectionStudio.Core.Events
{
    public enum StatusEventType
    {
        Start,
        Finish
    }

    /// <summary>
    /// Carries status messages from the screens to the shell, which shows them in its status line.
    /// </summary>
    public sealed class EventDispatcher
    {
        public static readonly EventDispatcher Instance = new EventDispatcher();

        public event Action<string, StatusEventType> OnStatus;

        public void RaiseStatus(string message, StatusEventType type)
        {
            OnStatus?.Invoke(message, type);
        }
    }

    /// <summary>
    /// Reports errors where the user of the running program sees them: on standard error.
    /// </summary>
    public static class Tracer
    {
        public static void Error(string message, Exception ex)
        {
            Console.Error.WriteLine(message);
            Console.Error.WriteLine(ex);
        }
    }
}
