using AbCommons.ViewModels;

namespace PCFresh.ViewModel.ViewModels
{
    public class MiniToolsViewModel : BaseViewModel
    {
        private int _actualSizeX;
        private int _actualSizeY;
        private int _wideX;
        private int _wideY;

        /// <summary>
        /// class can be inherited through xaml-file and will be resized by resizing application, so it fits 100% in every window size.
        /// </summary>
        public void SetSize(int actualSizeX, int actualSizeY)
        {
            ActualSizeX = actualSizeX;
            ActualSizeY = actualSizeY;
        }


        /// <summary>
        ///  the x value of the actual window size. in every tool class which inherit from this class, all view automaticly are dynamically resized.
        /// </summary>
        public int ActualSizeX
        {
            get => _actualSizeX;
            set
            {
                SetProperty(ref _actualSizeX, value);
                // Two tiles sit side by side with 20 left over for margins. A width of 1000 gives
                // WideX and BigX of 480.
                WideX = (value / 2) - 20;
                BigX = WideX;
            }
        }

        /// <summary>
        /// the y value of the actual window size. in every tool class which inherit from this class, all view automaticly are dynamically resized. 
        /// </summary>
        public int ActualSizeY
        {
            get => _actualSizeY;
            set
            {
                SetProperty(ref _actualSizeY, value);
                // Three rows fit the height. BigY spans two rows plus the 10 gap between them, so
                // a height of 900 gives WideY 280 and BigY 570.
                WideY = (value / 3) - 20;
                BigY = (WideY * 2) + 10;
            }
        }

        /// <summary>
        /// a view in the UI which is used in a grid with definded x and y values should have this width value. The value is always half of the ActualSizeX. 
        /// </summary>
        public int WideX
        {
            get => _wideX;
            set => SetProperty(ref _wideX, value);
        }

        /// <summary>
        /// a view in the UI which is used in a grid with definded x and y values should have this height value. The value is always one third of the ActualSizeY. 
        /// </summary>
        public int WideY
        {
            get => _wideY;
            set => SetProperty(ref _wideY, value);
        }

        /// <summary>
        /// a view in the UI which is used in a grid with definded x and y values should have this width value. The value is equal to the WideX value.
        /// </summary>
        private int _bigX;

        public int BigX
        {
            get => _bigX;
            set => SetProperty(ref _bigX, value);
        }

        /// <summary>
        /// a view in the UI which is used in a grid with definded x and y values should have this height value. The value is the sum of two WideY values (because its always a part of two squares).
        /// </summary>
        private int _bigY;

        public int BigY
        {
            get => _bigY;
            set => SetProperty(ref _bigY, value);
        }
    }
}
