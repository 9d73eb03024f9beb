/*
 * Touch visual proxy that hides itself for touches coming from a RedirectInput source, then runs
 * the base per-touch setup.
 */
using TouchScript.Behaviors.Visualizer;
using TouchScript;

namespace TouchScript.Examples.Cube
{
    public class CustomTouchProxy : TouchProxy
    {

        #region Private functions

        protected override void updateOnce(TouchPoint touch)
        {
            if (touch.InputSource is RedirectInput)
            {
                Hide();
            }
            base.updateOnce(touch);
        }

        #endregion
    }
}
