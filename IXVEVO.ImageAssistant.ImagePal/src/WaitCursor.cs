using System;
using System.Windows.Input;

namespace IXVEVO.ImageAssistant.ImagePal
{
    /// <summary>
    /// Shows the wait cursor over the whole application until disposed.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor _previous;

        public WaitCursor()
        {
            _previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previous;
        }
    }
}
