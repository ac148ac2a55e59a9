/*
 * Lets listeners subscribe to slider updates carrying a blocked flag; raising it with no
 * subscribers does nothing.
 */
namespace FileFusion.Helper {
    public class SmoothSliderHelper {
        public delegate void SliderUpdateEvent(object sender, bool isBlocked);

        public event SliderUpdateEvent updateEvent;

        public void OnRaiseUpdateEvent(bool isBlocked) {
            if (updateEvent != null) {
                this.updateEvent(this, isBlocked);
            }
        }
    }
}
