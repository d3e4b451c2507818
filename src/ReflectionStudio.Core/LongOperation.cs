using System;
using System.Windows;
using System.Windows.Input;

namespace ReflectionStudio.Core.Helpers
{
    /// <summary>
    /// Shows a wait cursor on the owner while a long operation, named by the message, runs;
    /// Dispose restores the owner's cursor.
    /// </summary>
    public sealed class LongOperation : IDisposable
    {
        private readonly FrameworkElement owner;
        private readonly Cursor previousCursor;

        public LongOperation(FrameworkElement owner, string message)
        {
            this.owner = owner;
            previousCursor = owner.Cursor;
            owner.Cursor = Cursors.Wait;
        }

        public void Dispose()
        {
            owner.Cursor = previousCursor;
        }
    }
}
