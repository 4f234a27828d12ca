/*
 * Wraps a click handler so that a quick repeat tap is dropped: Click runs the handler only while
 * the flag is clear, then starts a timer that clears the flag 800 ms later.
 */
using System;
using System.Threading.Tasks;
namespace Pelrevel.Controls
{
    public class SingleButtonClick
    {
        private bool hasClicked = false;
        private Action<object, EventArgs> _setClick;
        public SingleButtonClick(Action<object, EventArgs> setClick)
        {
            _setClick = setClick;
        }
        public void Click(object s, EventArgs e)
        {
            if (!hasClicked)
            {
                _setClick(s, e);
                // The flag is set after the handler returns.
                hasClicked = true;
            }
            // Runs on every call, including ignored ones. The first timer clears the flag, so with
            // clicks at 0, 500 and 900 ms, the first and last run the handler and the middle one
            // is dropped.
            Reset();
        }
        /// <summary>
        /// Async void, so Click returns without waiting for the delay.
        /// </summary>
        private async void Reset()
        {
            await Task.Delay(800);
            await Task.Run(() => hasClicked = false);
        }
    }
}
